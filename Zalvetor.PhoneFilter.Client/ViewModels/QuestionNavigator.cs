using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Client.Utils.Tacs;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.PhoneFilter.Data.Matching;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    /// <summary>
    /// Holds the category, group and question view models and the current position. The phone type
    /// group is never part of Groups or any category, so Next and Prev never step onto it.
    /// </summary>
    public class QuestionNavigator : BaseVM
    {
        /// <summary>
        /// Built from the distinct question view models. Two different view models for the same
        /// question would make ToDictionary throw.
        /// </summary>
        private Dictionary<IQuestion, IQuestionVM> _questionToVm;
        private Dictionary<IQuestion, QuestionGroupVM> _questionsToGroup;
        private Dictionary<QuestionGroupVM, QuestionCategoryVM> _groupToCategory;
        private QuestionGroupVM _currentGroup;
        private QuestionCategoryVM _currentCategory;
        /// <summary>
        /// Created on first read of PhoneTypeQuestionGroup and cached afterwards, because that
        /// property's callers compare it by reference.
        /// </summary>
        private QuestionGroupVM _phoneTypeQuestionGroup;

        /// <summary>
        /// The question container this QuestionNavigator refers to
        /// </summary>
        public QuestionContainer Container { get; private set; }

        /// <summary>
        /// A list of all categories available
        /// </summary>
        public List<QuestionCategoryVM> Categories { get; private set; }

        private readonly AvialiableQuestionsFilter _questionsFilter = new AvialiableQuestionsFilter();

        /// <summary>
        /// Creates a new instance of the QuestionNavigator
        /// </summary>
        /// <param name="container">The question container</param>
        public QuestionNavigator(QuestionContainer container)
        {
            // SetupCategories must run first. The CurrentGroup setter reads _groupToCategory and
            // then refreshes every category.
            Container = container;
            SetupCategories(container);
            // The phone type group has no category, so this also leaves CurrentCategory null.
            CurrentGroup = PhoneTypeQuestionGroup;
        }

        /// <summary>
        /// Sets the categories
        /// </summary>
        /// <param name="container">The question container</param>
        private void SetupCategories(QuestionContainer container)
        {
            // Itarate over the categories in the container and create a corresponding QuestionCategoryVM for each
            Categories = new List<QuestionCategoryVM>(container.Select(c => new QuestionCategoryVM(c)));
            // Apply a filter so that only categories of interest (searchable ones) are shown in the browse list
            var view = CollectionViewSource.GetDefaultView(Categories) as ListCollectionView;
            // The filter only hides categories in views bound to the default view. Categories
            // still holds hidden ones, so Groups and Questions include their groups and questions.
            if (view != null)
                view.Filter = o => !((QuestionCategoryVM) o).QuestionCategory.HideFromFiltering;
            // Create a flat list of all the groups in all the categories
            Groups = Categories.SelectMany(c => c.Groups).ToList();
            // Create a flat list of all the questions in all the groups
            Questions = Groups.SelectMany(g => g.Questions).ToList();
            // Create an index from IQuestion --> IQuestionVM
            _questionToVm = Questions.Distinct().ToDictionary(k => k.Question);
            // Create simple indices from the categories to quickly run backwards a bit
            SetupIndices();
        }

        /// <summary>
        /// Sets up all the indices the QuestionNavigator uses to quickly transition backwards
        /// </summary>
        private void SetupIndices()
        {
            // Create an index from IQuestion --> QuestionGroupVM
            _questionsToGroup = new Dictionary<IQuestion, QuestionGroupVM>();
            // If a question sits in several groups, the last group enumerated wins.
            foreach (var g in Groups)
                foreach (var q in g.Questions)
                    _questionsToGroup[q.Question] = g;

            // Create an index from QuestionGroupVM --> QuestionCategoryVM
            _groupToCategory = new Dictionary<QuestionGroupVM, QuestionCategoryVM>();
            // Likewise, a group listed in several categories maps to the last of them.
            foreach (var c in Categories)
                foreach (var g in c.Groups)
                    _groupToCategory[g] = c;
        }

        /// <summary>
        /// A list of question groups in all categories combined
        /// </summary>
        protected List<QuestionGroupVM> Groups { get; private set; }

        /// <summary>
        /// An IList is bindable to in XAML and comes with IndexOf
        /// </summary>
        public IList<IQuestionVM> Questions { get; private set; }

        /// <summary>
        /// Gets all the selected gallery items, grouped by their respective question
        /// </summary>
        public IEnumerable<IGrouping<IGalleryQuestion, GalleryItem>> SelectedGalleryItems
        {
            // The query is deferred, so each enumeration reads the questions' current selections.
            get
            {
                // Find all the gallery questions that are filled (have a selected value)
                return Questions.OfType<GalleryQuestionVM>()
                    .Where(q => q.IsDirty)
                    .Select(q => new GroupingHelper<IGalleryQuestion, GalleryItem>(q.Question, q.SelectedItems)); // We use a grouping helper class to make it easier to use all the same
            }
        }

        /// <summary>
        /// Gets all the measurment values, flat
        /// </summary>
        public IEnumerable<KeyValuePair<MeasurementQuestion, int>> SelectedMeasurementValues
        {
            // Relies on IsDirty implying Value is set; reading Value of an empty nullable throws.
            get { return Questions.OfType<MeasurmentQuestionVM>().Where(q => q.IsDirty).Select(q => new KeyValuePair<MeasurementQuestion, int>(q.Question, q.Value.Value)); }
        }

        /// <summary>
        /// Updates the availability and suggested values of all the gallery questions based on the new set of (fitting) phones
        /// </summary>
        /// <param name="phones">The fitting phones</param>
        public void ApplyPhones(IEnumerable<Phone> phones)
        {
            // A null skipQuestion excludes no question from the update.
            ApplyPhones(phones, null);
        }

        /// <summary>
        /// Updates the availability and suggested values of all the gallery questions based on the new set of (fitting) phones. All values of the specified question
        /// will be untouched.
        /// </summary>
        /// <param name="phones">The fitting phones</param>
        /// <param name="skipQuestion">The question to skip updating</param>
        public void ApplyPhones(IEnumerable<Phone> phones, IGalleryQuestion skipQuestion)
        {
            // Update the avialiable questions filter
            _questionsFilter.UpdateFromPhones(phones);
            // Go over all the gallery questions and update their availiablity
            foreach (var q in Questions.OfType<GalleryQuestionVM>())
            {
                // If this is the question the user just focused we ignore it and leave its state untouched
                if(q.Question == skipQuestion)
                    continue;
                // Find the avialiable gallery items the question should show
                var availableItems = new HashSet<GalleryItem>(_questionsFilter.GetAvailableItems(q.Question));
                // Update all gallery items to see if they are currently avialiable
                // NOTE: The gallery items that are visible but not enabled are the ones the user is currently trying to filter out himself
                foreach (var item in q.GalleryItems)
                {
                    // The HashSet gives constant-time lookups instead of rescanning the available
                    // items for every gallery item.
                    item.IsEnabled = availableItems.Contains(item.Item);
                }
                // Refresh the question now that the availiability of the suggestions has changed
                q.Refresh();
            }
            // Finally refresh all the other questions
            Refresh();
        }

        /// <summary>
        /// Refreshes all the questions. Or in other words runs all the filters on the questions
        /// </summary>
        private void Refresh()
        {
            // Next and Prev read the groups' IsEnabled, so they are raised only after all
            // categories are refreshed.
            foreach (var c in Categories) 
                c.Refresh();
            // Refresh the next/prev states
            OnPropertyChanged("Next");
            OnPropertyChanged("Prev");
        }

        /// <summary>
        /// The next group
        /// </summary>
        public QuestionGroupVM Next
        {
            // On the phone type group IndexOf gives -1, so index is 0 and Next is the first
            // enabled group overall.
            get
            {
                // If we have no current group we just give the first group. If we don't have any groups then null is too good
                if (CurrentGroup == null)
                    return Groups.FirstOrDefault(g => g.IsEnabled);
                // Find the index of the current group
                int index = Groups.IndexOf(CurrentGroup) + 1;
                // Return the position if we have one
                return Groups.Skip(index).FirstOrDefault(g => g.IsEnabled);
            }
        }

        /// <summary>
        /// The previous group
        /// </summary>
        public QuestionGroupVM Prev
        {
            // Example: at index 3 this checks groups 2, 1, 0 in that order. On the phone type
            // group IndexOf is -1, Take(-1) yields nothing and the result is null.
            get
            {
                // If we have no current group then there is no previous one
                if (CurrentGroup == null)
                    return null;
                // Find the index of the current group
                int index = Groups.IndexOf(CurrentGroup);
                // Return the position if we have one
                return Groups.Take(index).Reverse().FirstOrDefault(g => g.IsEnabled);
            }
        }

        /// <summary>
        /// The currently selected question group
        /// </summary>
        public QuestionGroupVM CurrentGroup
        {
            get { return _currentGroup; }
            // Null is ignored, so once set the current group can never be cleared. Stepping past
            // the last group with a null Next leaves it unchanged.
            set
            {
                // Silently ignore null values 
                if (value == null)
                    return;
                // Set the current group to the new one
                _currentGroup = value;
                OnPropertyChanged("CurrentGroup");
                // Pass this on to the phones viewer so it can block editing of question while editing the phone type
                OnPropertyChanged("IsEditingPhoneType");
                // Find the category of the current group
                QuestionCategoryVM cat;
                // Fails only for groups outside every category, such as the phone type group.
                if (_groupToCategory.TryGetValue(_currentGroup, out cat))
                {
                    // Setting the same category again would only raise a redundant change
                    // notification.
                    if (CurrentCategory != cat)
                        CurrentCategory = cat;
                }else// If we have no corresponding category the group is the phone type question group
                    CurrentCategory = null;
                // Update the question states in case the order of the questions dynamically changes
                Refresh();
            }
        }

        /// <summary>
        /// The currently active category
        /// </summary>
        public QuestionCategoryVM CurrentCategory
        {
            get { return _currentCategory; }
            set
            {
                // Stored before the group check so the re-entrant CurrentGroup setter finds this
                // category already current and does not set it again.
                _currentCategory = value;
                OnPropertyChanged("CurrentCategory");
                // Silently ignore null values
                if (value == null)
                    return;
                // Silently ignore if the group is of the current category
                if (!value.Groups.Contains(CurrentGroup))
                    CurrentGroup = _currentCategory.Groups.FirstOrDefault();
            }
        }

        /// <summary>
        /// The command to transition to the next question
        /// </summary>
        public ICommand GoNext
        {
            get
            {
                // Moving forward needs a chosen phone type as well as an enabled later group.
                return new ActionCommand(() => CurrentGroup = Next, () =>
                    // Can transition to the next page if we are not on the phone type question and there is a next
                    Next != null && CurrentPhoneType != PhoneType.None);

            }
        }

        /// <summary>
        /// The command to transition to the previous question
        /// </summary>
        public ICommand GoPrev
        {
            get
            {
                // Prev is null on the first enabled group or on the phone type group; either way
                // this falls back to the phone type group. The command is disabled only while on
                // that group.
                return new ActionCommand(() => CurrentGroup = Prev ?? PhoneTypeQuestionGroup, () =>
                    // There is a previous question if we are not at the first question, or if we are at the first question and the phone type isn't set
                    CurrentGroup != PhoneTypeQuestionGroup);
            }
        }

        /// <summary>
        /// The group specifically for the phone type question
        /// </summary>
        public QuestionGroupVM PhoneTypeQuestionGroup
        {
            get
            {
                if (_phoneTypeQuestionGroup != null)
                    return _phoneTypeQuestionGroup;

                // Built here rather than taken from the container, which is why no category maps
                // to it.
                var g = new QuestionGroup
                          {
                              Name = ResourceService.GetString("MainWindow_PhoneType"),
                              Key = "PhoneType",
                          };
                g.Add(new PhoneTypeQuestion());
                g.Add(new TacQuestion());
                return _phoneTypeQuestionGroup = new QuestionGroupVM(g);
            }
        }

        /// <summary>
        /// The current phone type
        /// </summary>
        public PhoneType CurrentPhoneType { get; set; }

        /// <summary>
        /// Whether the user is editing
        /// </summary>
        public bool IsEditingPhoneType 
        {
            // A reference comparison that depends on PhoneTypeQuestionGroup always returning the
            // cached instance.
            get { return CurrentGroup == PhoneTypeQuestionGroup; }
        }

        #region Helper types
        /// <summary>
        /// Implements IGrouping in a class
        /// </summary>
        /// <typeparam name="TKey">The key type</typeparam>
        /// <typeparam name="TValue">The value type</typeparam>
        private class GroupingHelper<TKey, TValue> : IGrouping<TKey, TValue>
        {
            /// <summary>
            /// The values
            /// </summary>
            private readonly IEnumerable<TValue> _values;

            /// <summary>
            /// The key for the grouping
            /// </summary>
            public TKey Key { get; private set; }

            /// <summary>
            /// Creates a new instance of the GroupingHelper class
            /// </summary>
            /// <param name="key">The key</param>
            /// <param name="values">The values</param>
            public GroupingHelper(TKey key, IEnumerable<TValue> values)
            {
                Key = key;
                _values = values;
            }

            /// <summary>
            /// Gets the enumerator for the items in this moduel
            /// </summary>
            /// <returns>The enumerator</returns>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// Gets the enumerator for the items in this module
            /// </summary>
            /// <returns>The enumerator for this module</returns>
            public IEnumerator<TValue> GetEnumerator()
            {
                // Each enumeration re-reads the stored sequence rather than a snapshot.
                return _values.GetEnumerator();
            }
        }
        #endregion
    }
}
