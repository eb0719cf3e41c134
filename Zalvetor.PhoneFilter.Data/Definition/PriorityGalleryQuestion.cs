/*
 * A GalleryQuestion with an extra list of high-priority items, which the constructor starts empty.
 * Because it inherits the base equality, it equals any GalleryQuestion with the same Id.
 */
using System.Collections.Generic;

namespace Zalvetor.PhoneFilter.Data.Definition
{
    public class PriorityGalleryQuestion : GalleryQuestion
    {
        public PriorityGalleryQuestion()
        {
            HighPriorityItems = new List<GalleryItem>();
        }

        public List<GalleryItem> HighPriorityItems { get; set; }


        public override string ToString()
        {
            // Formats the list object itself, not its elements.
            return string.Format("PriorityGalleryQuestion: {0}, HighPriorityItems: {1}", Id, HighPriorityItems);
        }
    }
}
