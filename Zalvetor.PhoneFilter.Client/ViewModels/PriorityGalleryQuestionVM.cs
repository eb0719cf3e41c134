/*
 * Splits a priority gallery question's items into the high-priority ones the question lists and
 * the rest, with a flag, initially true, that a command flips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    class PriorityGalleryQuestionVM : GalleryQuestionVM
    {
        private List<GalleryItemVM> _highPriorityItems;

        private bool _onlyHighPriority = true;


        public PriorityGalleryQuestionVM(PriorityGalleryQuestion question)
            : base(question) 
        { 
        }

        public bool OnlyHighPriority
        {
            get
            {
                return _onlyHighPriority;
            }
            set
            {
                _onlyHighPriority = value;
                OnPropertyChanged("OnlyHighPriority");
            }
        }


        public IEnumerable<GalleryItemVM> HighPriorityItems
        {
            get 
            {
                // Computed on first read and cached, so later changes to the question's
                // high-priority list are not picked up.
                if (_highPriorityItems != null)
                    return _highPriorityItems;

                var highPriorityItems = new HashSet<GalleryItem>(((PriorityGalleryQuestion)Question).HighPriorityItems);
                return _highPriorityItems = GalleryItems.Where(g => highPriorityItems.Contains(g.Item)).ToList();
            }
        }

        public ICommand ToggleHighPriority
        {
            get
            {
                // A new command is created on every read of this property.
                return new ActionCommand(() => OnlyHighPriority = !OnlyHighPriority);
            }
        }

        public int LowPriorityCount
        {
            get
            {
                // All items minus the high-priority ones; 10 items with 3 high priority give 7.
                return GalleryItems.Count() - HighPriorityItems.Count();
            }
        }
    }
}
