/*
 * Wraps a question category for display, gathering the gallery questions of all its groups into
 * one list of QuestionVM; groups without gallery questions add nothing.
 */
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Data.Definition;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.PhoneFilter.GalleryItemsEditor.ViewModels
{
   public class CategoryVM : BaseVM
   {
      public CategoryVM(QuestionCategory category)
      {
         Category = category;

         // ToList creates each QuestionVM once, so each keeps its own item view.
         Items = category.
            Where(g => g.OfType<GalleryQuestion>().Any()).
             SelectMany(g => g.OfType<GalleryQuestion>()).
            Select(gq => new QuestionVM(gq)).
            ToList();
      }

      public QuestionCategory Category { get; set; }

      public IEnumerable<QuestionVM> Items { get; private set; }

      public string Name
      {
         get
         {
            return Category.Name;
         }
      }
   }
}
