using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Client.Utils.Tacs;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    /// <summary>
    /// A view model to encapsulate a TacQuestion with the TAC value
    /// the user entered
    /// </summary>
    public class TacQuestionVM : BaseVM, IQuestionVM
    {
        /// <summary>
        /// Holds the TAC text the user entered, as typed.
        /// </summary>
        private string _tacValue;

        /// <summary>
        /// The associated question
        /// </summary>
        public IQuestion Question { get; private set; }

        /// <summary>
        /// Whether this question is enabled or not
        /// </summary>
        public bool IsEnabled 
        {
            // The TAC question is never greyed out.
            get { return true; }
        }

        public bool IsDirty 
        {
            // Dirty as soon as any text is entered. The text's format is not checked here.
            get { return !string.IsNullOrEmpty(TacValue); }
        }

        /// <summary>
        /// Creates a new instance of the TacQuestionVM class
        /// </summary>
        /// <param name="question">The question to associate</param>
        public TacQuestionVM(TacQuestion question)
        {
            Question = question;
        }

        /// <summary>
        /// Refreshes the question state
        /// </summary>
        public void Refresh()
        {
        }

        /// <summary>
        /// Clears the value of this IQuestionVM
        /// </summary>
        public void Clear()
        {
            // Null makes IsDirty false again.
            TacValue = null;
        }

        /// <summary>
        /// The TAC value to filter by
        /// </summary>
        public string TacValue
        {
            get { return _tacValue; }
            set
            {
                _tacValue = value;
                // Raised even when the value is unchanged.
                OnPropertyChanged("TacValue");
            }
        }
    }
}
