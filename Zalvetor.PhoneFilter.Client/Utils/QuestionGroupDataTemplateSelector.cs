/*
 * Picks a question group's template: measurement groups supply their own, while other groups get
 * the shared QuestionGroupContentTemplate resource.
 */
using System.Windows.Controls;
using Zalvetor.PhoneFilter.Client.ViewModels;
using System.Windows;
using Zalvetor.Common.UI;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class QuestionGroupDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is MeasurementQuestionGroupVM)
                return ((MeasurementQuestionGroupVM)item).Template;

            // In the designer this returns null instead of looking up application resources.
            if (ApplicationHost.IsDesignMode)
                return null;

            return (DataTemplate)Application.Current.FindResource("QuestionGroupContentTemplate");
        }
    }
}
