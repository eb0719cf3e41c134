/*
 * Wraps one gallery question for display, building a fixed, read-only list of item view models in
 * the constructor and deriving all other state from those items' IsSelected and IsEnabled flags.
 * Selection, dirty and enabled state are worked out on each read rather than stored, so nothing
 * raises change notifications for them by itself; callers must call Refresh after selections
 * change, and Clear does this itself. Equality and hashing rest only on the wrapped question.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Common.Resources;
using Zalvetor.Logger;
using System.ComponentModel;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public class GalleryQuestionVM : BaseVM, IQuestionVM,INotifyPropertyChanged 
    {
        #region Properties
		/// <summary>
		/// Gets or sets the question.
        /// </summary>
        private IGalleryQuestion question;
        public IGalleryQuestion Question
        {
            get { return question; }
            private set { question = value; }
        }

        IQuestion IQuestionVM.Question 
        {
            get { return Question; }
        }



        private ReadOnlyCollection<GalleryItemVM> galleryItems;
        public ReadOnlyCollection<GalleryItemVM> GalleryItems
        {
            get { return galleryItems; }
            private set { galleryItems = value; }
        }

        

        public bool IsEnabled
        {
            get 
            {
                // True when something is selected or more than one item is still enabled; with no
                // selection and one enabled item out of three, 1 > 1 fails and the result is
                // false.
                return IsDirty || GalleryItems.Count(i => i.IsEnabled) > 1;
            }
        }

        /// <summary>
        /// Lazy query run again on each enumeration, so it reflects the items' current IsSelected
        /// flags.
        /// </summary>
        public IEnumerable<GalleryItem> SelectedItems
        {
            get
            {
                return from i in GalleryItems
                       where i.IsSelected
                       select i.Item;
            }
        }

        public bool IsDirty
        {
            get
            {
                return SelectedItems.Any();
            }
        }

        #endregion


        public GalleryQuestionVM( IGalleryQuestion question)
        {
            Question = question;
            SetupGalleryItems();
        }


        #region Private methods

        private void SetupGalleryItems()
        {
            // Each item view model receives this question as its parent; position questions keep
            // the question's own order, and all others are sorted by Name.
            var items = Question.Select<GalleryItem, GalleryItemVM>(i => new GalleryItemVM(i,this));
            if (!(Question is PositionQuestion))
                items = items.OrderBy(i => i.Name);

            GalleryItems = new ReadOnlyCollection<GalleryItemVM>(items.ToList());
        }

        #endregion 

        #region Public Methods

        /// <summary>
        /// Raises change notifications for the computed IsDirty and IsEnabled, which have no
        /// setters to raise them.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("IsDirty");
            OnPropertyChanged("IsEnabled");
        }

        public void Clear()
        {
            foreach (var i in GalleryItems)
            {
                i.IsSelected = false;
            }

            Refresh();
        }

        #region Equality members

        public bool Equals(GalleryQuestionVM other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.Question, Question);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only an object whose runtime type is exactly GalleryQuestionVM reaches the question
            // comparison; a derived instance returns false here unless it is the same reference.
            if (obj.GetType() != typeof (GalleryQuestionVM)) return false;
            return Equals((GalleryQuestionVM) obj);
        }

       

        public override int GetHashCode()
        {
            return (Question != null ? Question.GetHashCode() : 0);
        }

        #endregion

        #endregion

        public IEnumerable<GalleryItemVM> AvailiableItems
        {
            get
            {
                return GalleryItems.Where(i=>i.IsEnabled);
            }
        }

        public IEnumerable<GalleryItemVM> NonAvailiableItems
        {
            get
            {
                return GalleryItems.Where(i => !i.IsEnabled);
            }
        }


        public bool SplitAvailiable
        {
            get
            {
                // False when the wrapped question is not a GalleryQuestion, and also when its
                // SplitAvailiable is false.
                var galleryQuestion = this.Question as GalleryQuestion;
                return (galleryQuestion !=null) && galleryQuestion.SplitAvailiable;
            }
        }
    }
}
