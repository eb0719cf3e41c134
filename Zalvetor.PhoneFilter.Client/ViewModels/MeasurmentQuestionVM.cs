/*
 * Holds a nullable integer answer for one measurement question. The question is always enabled and
 * counts as dirty whenever a value is present. Clear resets the answer through the property, which
 * raises the change notification.
 */
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.Common.Utils.WPF.MVVM;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public class MeasurmentQuestionVM : BaseVM, IQuestionVM
    {
        public MeasurementQuestion Question { get; private set; }

        public MeasurmentQuestionVM(MeasurementQuestion question)
        {
            Question = question;
        }

        IQuestion IQuestionVM.Question
        {
            get { return Question; }
        }

        public bool IsEnabled
        {
            get { return true; }
        }

        public bool IsDirty
        {
            // Any stored value makes the question dirty, including 0.
            get { return Value.HasValue; }
        }

        public void Refresh()
        {
        }

        public void Clear()
        {
           Value = null;
        }

        private int? _value;
        public int? Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
    }
}
