using System;
using System.Linq;
using Xunit;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.UI.Data.Tree;
using Zalvetor.Common.UI.Services.ViewModels;
using Zalvetor.Common.Utils.WPF.Commands;

namespace Security.Tests.Framework
{
    public class TreeAndViewModelsTests
    {
        private static int Compare(object first, object second)
        {
            return string.CompareOrdinal((string)first, (string)second);
        }

        [Fact]
        public void TreeEnumeratesItsNodesInLevelOrderWithSortedChildrenAndReportsChanges()
        {
            var tree = new Tree(Compare);
            // Only nodes given a comparer sort their children. The root uses the tree's comparer,
            // so "a" comes before "b". Here b's children come out b1, b2, while a's stay in
            // insertion order a2, a1.
            var b = tree.AddItem(tree.ROOT, "b", Compare);
            var a = tree.AddItem(tree.ROOT, "a");
            tree.AddItem(b, "b2");
            tree.AddItem(b, "b1");
            tree.AddItem(a, "a2");
            var changes = 0;
            // The handler is attached after setup, so it counts one add and one successful remove.
            // The failed remove raises nothing.
            tree.CollectionChanged += (sender, e) => changes++;
            tree.AddItem(a, "a1");

            // Level order: the roots first, then a's children, then b's.
            Assert.Equal(new[] { "a", "b", "a2", "a1", "b1", "b2" }, tree.Select(node => (string)node.Data));
            Assert.True(tree.RemoveItem(b, "b1"));
            Assert.False(tree.RemoveItem(b, "b1"));
            Assert.Equal(new[] { "b2" }, b.Children.Select(node => (string)node.Data));
            Assert.Equal(2, changes);
        }

        [Fact]
        public void GenericCommandPassesAParameterOfAnotherTypeAsDefault()
        {
            string received = "unset";
            var command = new ActionCommand<string>(s => received = s, s => s == null);

            // A parameter that is not a string reaches both the predicate and the action as null.
            Assert.True(command.CanExecute(new object()));
            command.Execute(42);
            Assert.Null(received);
        }

        private class ItemViewModel : IViewModel
        {
        }

        [Fact]
        public void ViewModelIsCreatedForItsKeysOrForADataTypeDerivedFromItsSecondKey()
        {
            IViewModelsManager viewModels = new ViewModelsManager();
            viewModels.RegisterViewModel<ItemViewModel>(typeof(string), typeof(Exception));

            var first = viewModels.GetViewModel(typeof(string), typeof(Exception));
            Assert.IsType<ItemViewModel>(first);
            // ArgumentException derives from Exception, so it finds the registration. Object is a
            // base type, not a derived one, so it finds nothing. The first key must match exactly.
            Assert.IsType<ItemViewModel>(viewModels.GetViewModel(typeof(string), typeof(ArgumentException)));
            // Each call creates a new view model.
            Assert.NotSame(first, viewModels.GetViewModel(typeof(string), typeof(Exception)));
            Assert.Null(viewModels.GetViewModel(typeof(string), typeof(object)));
            Assert.Null(viewModels.GetViewModel(typeof(int), typeof(Exception)));
            Assert.Throws<ArgumentException>(() => viewModels.RegisterViewModel<ItemViewModel>(typeof(string), typeof(Exception)));
        }
    }
}
