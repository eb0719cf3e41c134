using System.Collections;
using System.Collections.Generic;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Data.Values
{
    /// <summary>
    /// Map from gallery question to the chosen item, one item per question
    /// </summary>
    public class GalleryValuesCollection : IEnumerable<KeyValuePair<IGalleryQuestion, GalleryItem>>
    {
        private readonly Dictionary<IGalleryQuestion, GalleryItem> _values = new Dictionary<IGalleryQuestion, GalleryItem>();

        /// <summary>
        /// Set the item for the question, replacing an earlier one
        /// </summary>
        public void Set(IGalleryQuestion question, GalleryItem value)
        {
            _values[question] = value;
        }

        /// <summary>
        /// Get the item for the question, or null if not set
        /// </summary>
        public GalleryItem Get(IGalleryQuestion question)
        {
            GalleryItem result;
            return _values.TryGetValue(question, out result) ? result : null;
        }

        public IEnumerator<KeyValuePair<IGalleryQuestion, GalleryItem>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
