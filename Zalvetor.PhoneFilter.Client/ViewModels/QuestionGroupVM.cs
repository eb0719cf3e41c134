/*
 * Wraps a QuestionGroup and builds one view model per question at construction, choosing the type
 * from each question's runtime type. The group's enabled and dirty states come from its questions.
 * Clear resets every question and then raises notifications for both states.
 */
using System.Collections.Generic;
using Zalvetor.PhoneFilter.Data.Definition;
using System.Collections.ObjectModel;
using Zalvetor.PhoneFilter.Client.Utils.Tacs;
using Zalvetor.Common.Utils.WPF.MVVM;
using System.Linq;


namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public class QuestionGroupVM: BaseVM, IQuestionGroupVM
    {
        public QuestionGroup QuestionGroup { get; private set; }
        public IEnumerable<IQuestionVM> Questions { get; private set; }

        public QuestionGroupVM(QuestionGroup questionGroup)
        {
            QuestionGroup = questionGroup;
            SetupQuestions();
        }

        private void SetupQuestions()
        {
            // ToList runs the iterator once, so the same view model instances keep their state.
            // Enumerating the iterator again would create fresh, empty view models.
            Questions = new ReadOnlyCollection<IQuestionVM>(GetQuestionVms(QuestionGroup).ToList());
        }

        private static IEnumerable<IQuestionVM> GetQuestionVms(IEnumerable<IQuestion> questions)
        {
            foreach (var q in questions)
            {
                // A question that matches none of these types gets no view model.
                if (q is MeasurementQuestion)
                {
                    yield return new MeasurmentQuestionVM((MeasurementQuestion)q);
                }
                if(q is TacQuestion)
                {
                    yield return new TacQuestionVM((TacQuestion)q);
                }
               if (q is IGalleryQuestion)
               {
                   // The specific gallery types are checked first, and continue stops them from
                   // also producing a plain GalleryQuestionVM.
                   if (q is PositionQuestion)
                   {
                       yield return new PositionQuestionVM((PositionQuestion)q);
                       continue;
                   }
                   if (q is PriorityGalleryQuestion)
                   {
                       yield return new PriorityGalleryQuestionVM((PriorityGalleryQuestion)q);
                       continue;
                   }
                   yield return new GalleryQuestionVM((IGalleryQuestion)q);    
               }
            }
        }

        public bool IsEnabled
        {
            // An empty group is neither enabled nor dirty.
            get { return Questions.Any(q => q.IsEnabled); }
        }

        public bool IsDirty
        {
            get { return Questions.Any(q => q.IsDirty); }
        }
      
        /// <summary>
        /// Both properties are computed from the questions, so their change has to be raised here
        /// after the questions change.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("IsEnabled");
            OnPropertyChanged("IsDirty");
        }

        public void Clear()
        {
            foreach (var item in Questions)
            {
                item.Clear();
            }
            Refresh();
        }
    }
}
