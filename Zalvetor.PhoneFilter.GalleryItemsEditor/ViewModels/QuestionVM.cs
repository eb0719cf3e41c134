/*
 * Presents a gallery question and its items, shown through a view sorted by name. The Filter set
 * by MainVM decides which items pass, and FilteredTotal reports how many did, which MainVM uses to
 * keep the question visible.
 */
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Data.Definition;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Zalvetor.PhoneFilter.GalleryItemsEditor.ViewModels
{
   public class QuestionVM : BaseVM
   {
      private string _filter;
      private ListCollectionView _collectionView;

      public QuestionVM(GalleryQuestion question)
      {
         Question = question;

         Items = question.Select(i => new ItemVM(i)).ToList();

         _collectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(Items);
         _collectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
         _collectionView.Filter = FilterFunc;
      }

      private bool FilterFunc(object obj)
      {
         if (string.IsNullOrEmpty(Filter))
         {
            return true;
         }

         // A matching question name shows every item; otherwise each item is matched by its own
         // name, ignoring case.
         if (Name.ToLower().Contains(Filter.ToLower()))
         {
            return true;
         }

         var vm = (ItemVM)obj;

         return vm.Name.ToLower().Contains(_filter.ToLower());
      }

      public GalleryQuestion Question { get; set; }

      public string Filter
      {
         get
         {
            return _filter;
         }
         set
         {
            _filter = value;
            _collectionView.Refresh();
         }
      }

      internal int FilteredTotal
      {
         get
         {
            // The view's Count reflects the last Refresh, so it is current only after Filter has
            // been set.
            return _collectionView.Count;
         }
      }

      public IEnumerable<ItemVM> Items { get; private set; }

      public string Name
      {
         get
         {
            return Question.Name;
         }
      }
   }
}
