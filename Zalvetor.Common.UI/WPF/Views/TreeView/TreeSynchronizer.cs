/*
 * Relays a Tree's CollectionChanged notifications onto the given dispatcher's thread and re-raises
 * them there as TreeChanged, so handlers can touch UI objects. SynchronizeWith must be called
 * before any notification can arrive.
 */
using System.Windows;
using System.Windows.Threading;
using Zalvetor.Common.UI.Data.Tree;
using System.Windows.Controls;
using System.Collections.Specialized;
using System;

namespace Zalvetor.Common.UI.WPF.Views.TreeView
{
    public class TreeSynchronizer
    {
        Dispatcher _Dispatcher;

        public TreeSynchronizer(System.Windows.Threading.Dispatcher aDispatcher)
        {
            _Dispatcher = aDispatcher;
        }

        public void SynchronizeWith(Tree aTree)
        {
            Subscribe(aTree);
        }
        private void Subscribe(Tree aTree)
        {
            aTree.CollectionChanged += new NotifyCollectionChangedEventHandler(Tree_CollectionChanged);
        }
        private void Tree_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Invoke is synchronous: the thread that changed the tree waits until the dispatcher
            // has run OnTreeChanged at Background priority.
            _Dispatcher.Invoke(new NotifyCollectionChangedEventHandler(OnTreeChanged),
                DispatcherPriority.Background,
                new Object[] { sender, e });
        }
        private void OnTreeChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.TreeChanged(sender, e);
        }
        /// <summary>
        /// Starts with an empty handler so raising it never finds null.
        /// </summary>
        public event NotifyCollectionChangedEventHandler TreeChanged = delegate { };
    }
}
