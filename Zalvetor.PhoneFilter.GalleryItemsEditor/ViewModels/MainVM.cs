/*
 * Top-level view model: flattens every category and group of the question catalogue into one list
 * of gallery questions, shown through a view sorted by name and filtered by Filter. Setting Filter
 * refreshes the view, which passes the text to each QuestionVM so questions and their items filter
 * together.
 */
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Definition;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Zalvetor.PhoneFilter.GalleryItemsEditor.ViewModels
{
   public class MainVM : BaseVM
   {
      private ListCollectionView _collectionView;

      public MainVM()
      {
         BuildQuestions(new Questions());
      }

      private void BuildQuestions(QuestionContainer questions)
      {
         Questions = questions
             .SelectMany(c => c)
             .SelectMany(g => g)
             .OfType<GalleryQuestion>()
             .Select((q) => new QuestionVM(q))
             .ToList();

         // Filter's setter needs this view, so Filter must not be set before BuildQuestions has
         // run.
         _collectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(Questions);
         _collectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
         _collectionView.Filter = FilterFunc;
      }

      private bool FilterFunc(object obj)
      {
         var vm = (QuestionVM)obj;
         // Must come before FilteredTotal is read, since setting it refreshes the question's item
         // view; it also runs on empty text so items reset. With filter "red", a question named
         // "Colour" stays if one item is named "Red".
         vm.Filter = Filter;

         if (string.IsNullOrEmpty(Filter))
         {
            return true;
         }

         return vm.Name.ToLower().Contains(Filter.ToLower()) || vm.FilteredTotal > 0;
      }

      private string _filter;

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

      public IEnumerable<QuestionVM> Questions { get; private set; }
   }
}
