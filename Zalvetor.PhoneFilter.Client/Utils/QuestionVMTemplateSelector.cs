/*
 * Picks a question's DataTemplate from application resources by its view-model type, checking
 * position, priority-gallery, TAC and gallery questions in that order, and gives null for any
 * other item.
 */
using Zalvetor.PhoneFilter.Client.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class QuestionVMTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PositionQuestionVM)
            {
                return (DataTemplate)Application.Current.FindResource("PositionQuestionDataTemplate");
            }

            // Checked ahead of GalleryQuestionVM, so any item matching both types gets the
            // priority-gallery template.
            if (item is PriorityGalleryQuestionVM)
            {
                return (DataTemplate)Application.Current.FindResource("PriorityGalleryQuestionDataTemplate");
            }

            if (item is TacQuestionVM)
            {
                return (DataTemplate)Application.Current.FindResource("TacQuestionDataTemplate");
            }

            if (item is GalleryQuestionVM)
            {
                // Gallery questions use the split list template only when SplitAvailiable is true.
                if (((GalleryQuestionVM)item).SplitAvailiable)
                {
                    return (DataTemplate)Application.Current.FindResource("GalleryQuestionSplittedListTemplate");
                }
                else
                {
                    return (DataTemplate)Application.Current.FindResource("GalleryQuestionListTemplate");
                }
            }

            return null;
        }
    }
}
