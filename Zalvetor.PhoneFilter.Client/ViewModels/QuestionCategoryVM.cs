/*
 * Wraps a question category as a read-only list of group view models built once in the
 * constructor, and reports the category as enabled or dirty when any group is. These flags are
 * worked out on each read, so Refresh must be called to push new values to bindings; it refreshes
 * every group first, then raises its own notifications. Equality and hashing rest only on the
 * wrapped category.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.Logger;
using Zalvetor.Common.Utils.WPF.MVVM;



namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public class QuestionCategoryVM : BaseVM
    {
        private QuestionCategory questionCategory;
        public QuestionCategory QuestionCategory
        {
            get { return questionCategory; }
            private set { questionCategory = value; }
        }
		
        private ReadOnlyCollection<QuestionGroupVM> groups;
        public ReadOnlyCollection<QuestionGroupVM> Groups
        {
            get { return groups; }
            private set { groups = value; }
        }

        public QuestionCategoryVM(QuestionCategory questionCategory)
        {
            QuestionCategory = questionCategory;
            SetupGroups();
        }

        #region Private Methods


        private void SetupGroups()
        {
            Groups = new ReadOnlyCollection<QuestionGroupVM>(QuestionCategory.Select(GetQuestionGroup).ToList());

        }

        private QuestionGroupVM GetQuestionGroup(QuestionGroup q)
        {
            // A group made only of MeasurementQuestion items gets the measurement-specific view
            // model; since All is true for an empty sequence, an empty group gets it too.
            return q.All(i => i is MeasurementQuestion) 
                ? new MeasurementQuestionGroupVM(q) 
                : new QuestionGroupVM(q);
        }

        #endregion

        #region Public Methods 

        public bool IsEnabled
        {
            get
            {
                // False when there are no groups.
                return Groups.Any(q => q.IsEnabled);
            }
        }

        public bool IsDirty
        {
            get
            {
                return Groups.Any(q => q.IsDirty);
            }
        }

        public void Refresh()
        {
            foreach (var i in Groups)
            {
                i.Refresh();
            }

            OnPropertyChanged("IsEnabled");
            OnPropertyChanged("IsDirty");
        }

        #region Equality members
        
        public bool Equals(QuestionCategoryVM other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.QuestionCategory, QuestionCategory);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime type must be exactly QuestionCategoryVM; a derived instance compares
            // unequal unless it is the same reference.
            if (obj.GetType() != typeof (QuestionCategoryVM)) return false;
            return Equals((QuestionCategoryVM) obj);
        }

        public override int GetHashCode()
        {
            return (QuestionCategory != null ? QuestionCategory.GetHashCode() : 0);
        }

        #endregion

        #endregion
    }
}
