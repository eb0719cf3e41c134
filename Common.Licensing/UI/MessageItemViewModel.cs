using Zalvetor.Common.Utils.WPF.MVVM;

namespace Common.Licensing.UI
{
    #region Item view model

    /// <summary>
    /// Represents a message item
    /// </summary>
    class MessageItemViewModel : BaseVM
    {
        /// <summary>
        /// Gets or sets the message
        /// </summary>
        string _message;

        /// <summary>
        /// Gets or sets the message state
        /// </summary>
        MessageStates _state;

        /// <summary>
        /// True if the message should be bold, false otherwise
        /// </summary>
        bool _isBold;

        /// <summary>
        /// Gets or sets the message state
        /// </summary>
        public MessageStates State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// True if the message should be bold, false otherwise
        /// </summary>
        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                if (_isBold != value)
                {
                    _isBold = value;
                    OnPropertyChanged("IsBold");
                }
            }
        }

        /// <summary>
        /// Clears the view model
        /// </summary>
        public void Clear()
        {
            // State is left unchanged, and only the text and bold flag are reset.
            Message = null;
            IsBold = false;
        }

        /// <summary>
        /// Sets text, state and weight together. Each setter raises a change only when the value
        /// differs.
        /// </summary>
        public void SetMessage(string message, MessageStates state, bool bold = false)
        {
            Message = message;
            State = state;
            IsBold = bold;
        }
    }

    #endregion Item view model
}
