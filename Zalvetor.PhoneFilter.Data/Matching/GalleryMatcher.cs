using System.Collections.Generic;
using System.Linq;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Data.Matching
{
    /// <summary>
    /// Matches phones whose item for the question is one of the selected items
    /// </summary>
    public class GalleryMatcher : IQuestionMatcher
    {
        private readonly HashSet<GalleryItem> _selectedItems;

        public GalleryMatcher(IEnumerable<GalleryItem> selectedItems, IGalleryQuestion question)
        {
            _selectedItems = new HashSet<GalleryItem>(selectedItems);
            Question = question;
        }

        public IQuestion Question { get; private set; }

        /// <summary>
        /// Null when the phone has no item for the question, so it is not rejected
        /// </summary>
        public bool? IsMatch(Phone phone)
        {
            var value = phone.GalleryValues.Get((IGalleryQuestion)Question);
            return value == null ? (bool?)null : _selectedItems.Contains(value);
        }

        public IEnumerable<string> SelectedValues
        {
            get { return _selectedItems.Select(i => i.Name); }
        }
    }
}
