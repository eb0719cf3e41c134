/*
 * Wraps one question group for display, listing only its gallery questions as QuestionVM objects;
 * other question types are skipped.
 */
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Data.Definition;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.PhoneFilter.GalleryItemsEditor.ViewModels
{
   public class GroupVM : BaseVM
   {
      public GroupVM(QuestionGroup group)
      {
         Group = group;

         // Materialised once, so bindings see stable view models.
         Items = group.OfType<GalleryQuestion>().Select(i => new QuestionVM(i)).ToList();
      }

      public QuestionGroup Group { get; set; }

      public IEnumerable<QuestionVM> Items { get; private set; }

      public string Name
      {
         get
         {
            return Group.Name;
         }
      }
   }
}
