/*
 * Adds lookups over a position question's items, which keep the question's own order, by the group
 * name stored on each PositionGalleryItem: one main group searched by localized name and four grid
 * groups.
 */
using System.Collections.Generic;
using System.Linq;
using Zalvetor.PhoneFilter.Data.Definition;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    class PositionQuestionVM : GalleryQuestionVM
    {
        public PositionQuestionVM(PositionQuestion question)
            : base(question)
        {
        }

        public GalleryItemVM this[string key]
        {
            get
            {
                // Matches the resource text for PositionQuestion_{key} against item names,
                // ignoring case through ToLower, and returns null when no main-group item matches.
                string localizedName = ResourceService.GetString(string.Format("PositionQuestion_{0}",key));
                return GalleryItemsByGroup("main").FirstOrDefault(i => i.Name.ToLower() == localizedName.ToLower());
            }
        }

        public IEnumerable<GalleryItemVM> Grid1
        {
            get
            {
                return GalleryItemsByGroup("Grid1");
            }
        }

        public IEnumerable<GalleryItemVM> Grid2
        {
            get { return GalleryItemsByGroup("Grid2"); }
        }


        public IEnumerable<GalleryItemVM> Grid3
        {
            get { return GalleryItemsByGroup("Grid3"); }
        }

        public IEnumerable<GalleryItemVM> Grid4
        {
            get { return GalleryItemsByGroup("Grid4"); }
        }

        private IEnumerable<GalleryItemVM> GalleryItemsByGroup(string groupName)
        {

            // Every item is cast to PositionGalleryItem, so a question holding any other item type
            // throws InvalidCastException when this is enumerated.
            return from g in GalleryItems
                   let i = (PositionGalleryItem)g.Item
                   where i.Group == groupName
                   select g;
        }

        
    }
}
