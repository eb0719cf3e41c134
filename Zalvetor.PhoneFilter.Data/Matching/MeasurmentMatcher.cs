using System.Collections.Generic;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Data.Matching
{
    /// <summary>
    /// Matches phones whose measurement for the question is the given value
    /// </summary>
    public class MeasurmentMatcher : IQuestionMatcher
    {
        private readonly int _value;

        public MeasurmentMatcher(MeasurementQuestion question, int value)
        {
            Question = question;
            _value = value;
        }

        public IQuestion Question { get; private set; }

        /// <summary>
        /// Null when the phone has no value for the question, so it is not rejected
        /// </summary>
        public bool? IsMatch(Phone phone)
        {
            var value = phone.MeasurementsValues.Get((MeasurementQuestion)Question);
            return value == null ? (bool?)null : value == _value;
        }

        public IEnumerable<string> SelectedValues
        {
            get { return new[] { _value.ToString() }; }
        }
    }
}
