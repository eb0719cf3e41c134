/*
 * Measurement question group that looks up its member questions by name through a string indexer.
 * It also finds its display template in the application resources by group key.
 */
using System.Linq;
using Zalvetor.PhoneFilter.Data.Definition;
using System.Windows;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public class MeasurementQuestionGroupVM : QuestionGroupVM
    {
        public MeasurementQuestionGroupVM(QuestionGroup questionGroup) : base(questionGroup) {}
        public DataTemplate Template
        {
            get
            {
                // A key of "Screen Size" looks up "ScreenSizeMeasurmentTemplate". The result is
                // null if that resource is not a DataTemplate.
                return (Application.Current.FindResource(QuestionGroup.Key.Replace(" ", "") + "MeasurmentTemplate") as DataTemplate);
            }
        }

        private MeasurmentQuestionVM GetItem(string key)
        {
            // Spaces are removed from the question name but not from the key. The result is null
            // when no name matches or the match is not a measurement question.
            return Questions.FirstOrDefault(q => q.Question.Name.ToLower().Replace(" ", "") == key.ToLower()) as MeasurmentQuestionVM;
        }

        public MeasurmentQuestionVM this[string key]
        {
            get
            {
                return GetItem(key);
            }
        }
    }
}
