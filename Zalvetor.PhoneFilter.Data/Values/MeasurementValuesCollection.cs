using System.Collections;
using System.Collections.Generic;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Data.Values
{
    /// <summary>
    /// Map from measurement question to its value
    /// </summary>
    public class MeasurementValuesCollection : IEnumerable<KeyValuePair<MeasurementQuestion, int>>
    {
        private readonly Dictionary<MeasurementQuestion, int> _values = new Dictionary<MeasurementQuestion, int>();

        /// <summary>
        /// Set the value for the question, replacing an earlier one
        /// </summary>
        public void Set(MeasurementQuestion question, int value)
        {
            _values[question] = value;
        }

        /// <summary>
        /// Get the value for the question, or null if not set
        /// </summary>
        public int? Get(MeasurementQuestion question)
        {
            int result;
            return _values.TryGetValue(question, out result) ? result : (int?)null;
        }

        public IEnumerator<KeyValuePair<MeasurementQuestion, int>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
