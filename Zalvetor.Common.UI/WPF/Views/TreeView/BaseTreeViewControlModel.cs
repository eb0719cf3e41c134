/*
 * Mirrors a shared tree, fetched by key, into a hierarchy of view models that a WPF tree view can
 * bind to. The constructor hands the tree to a synchronizer and maps the tree's root to a private
 * root model, whose children become ItemsSource. Each Add or Remove event from the synchronizer
 * creates or drops one child view model. Two maps are kept in step with those events: one from
 * node to view model, and one from data object to the set of nodes carrying it. Lookups by node or
 * by data read those maps, and the nested selectors choose templates for the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.UI.Data.Tree;


namespace Zalvetor.Common.UI.WPF.Views.TreeView
{
  public class BaseTreeViewControlModel : DependencyObject
  {
    TreeSynchronizer _Synchronizer;

    public INotifyCollectionChanged ItemsSource
    {
      get { return (INotifyCollectionChanged)GetValue(ItemsSourceProperty); }
      set { SetValue(ItemsSourceProperty, value); }
    }
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register("ItemsSource", typeof(INotifyCollectionChanged), typeof(BaseTreeViewControlModel), new UIPropertyMetadata(null));

    public DataTemplateSelector TreeViewItemsDataTemplateSelector { get { return _TreeViewTemplateSelector; } }
    TreeViewItemTemplateSelector _TreeViewTemplateSelector = new TreeViewItemTemplateSelector();

    public DataTemplateSelector SelectedItemPropertiesDataTemplateSelector { get { return _SelectedItemPropertiesTemplateSelector; } }
    SelectedItemPropertiesTemplateSelector _SelectedItemPropertiesTemplateSelector = new SelectedItemPropertiesTemplateSelector();
    
    RootModel _RootModel = new RootModel();

    /// <summary>
    /// Each mirrored node maps to its view model; Add looks up the parent here, so the parent's
    /// entry must already exist.
    /// </summary>
    Dictionary<TreeNode, TreeViewItemModelBase> _TreeNode2ViewModel = new Dictionary<TreeNode, TreeViewItemModelBase>();
    /// <summary>
    /// Reverse index: one data object can sit under several nodes, so each key holds a set; a key
    /// is removed once its set empties.
    /// </summary>
    Dictionary<object, HashSet<TreeNode>> _DataToTreeNodeCollection = new Dictionary<object, HashSet<TreeNode>>();

    static readonly string s_DefaultTemplateXaml = "<HierarchicalDataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ItemsSource='{Binding Path=Children}'><TextBlock Text='{Binding Path=Data}'/></HierarchicalDataTemplate>";

    public BaseTreeViewControlModel(string Key)
    {
      // The synchronizer gets this object's Dispatcher; the handler is attached after
      // SynchronizeWith, and the root is mapped after that.
      _Synchronizer = new TreeSynchronizer(this.Dispatcher);

      var tree = ServiceManager.Get<IObjectsManager>().GetOrCreateAndGetSingletonObjectByKey<Tree>(Key);
      _Synchronizer.SynchronizeWith(tree);
      _Synchronizer.TreeChanged += Synchronizer_TreeChanged;

      // Without this entry, the first Add under the root would throw KeyNotFoundException at the
      // parent lookup.
      _TreeNode2ViewModel.Add(tree.ROOT, _RootModel);

      // Only the root's children are exposed, so the root itself never appears as an item.
      ItemsSource = _RootModel.Children;
    }

    private void Synchronizer_TreeChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // The sender is the parent node whose child list changed.
      TreeNode parent = sender as TreeNode;
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          // Only the first new item is handled; its data is used with GetType below, so it must
          // not be null.
          object data = (e.NewItems[0] as TreeNode).Data;
          TreeViewItemModelBase itemModel;
          // The model is looked up by this control type and the data's runtime type; a null
          // result, or one that is not a TreeViewItemModelBase, falls back to the default model.
          itemModel = ServiceManager.Get<IViewModelsManager>().GetViewModel(typeof(TreeViewControl), data.GetType()) as TreeViewItemModelBase;
          if (itemModel == null)
          {
            itemModel = new DefaultTreeViewItemModel();
          }
          
          var child = (e.NewItems[0] as TreeNode);
          itemModel.Data = data;
          
          // The event's index keeps the same order in the model, e.g. index 0 makes the new model
          // the parent's first child.
          _TreeNode2ViewModel[parent].AddChild(itemModel, e.NewStartingIndex);

          // Dictionary.Add throws if this node is already mapped.
          _TreeNode2ViewModel.Add(child, itemModel);

          HashSet<TreeNode> treeNodesList;
          if (_DataToTreeNodeCollection.TryGetValue(data, out treeNodesList))
          {
            treeNodesList.Add(child);
          }
          else
          {
            treeNodesList = new HashSet<TreeNode>();
            treeNodesList.Add(child);
            _DataToTreeNodeCollection.Add(data, treeNodesList);
          }

          break;

        case NotifyCollectionChangedAction.Remove:
          var oldChild = (e.OldItems[0] as TreeNode);
          itemModel = _TreeNode2ViewModel[oldChild];
          _TreeNode2ViewModel[parent].RemoveChild(itemModel);
          _TreeNode2ViewModel.Remove(oldChild);

          // The data is read from the model rather than the node; after the last node for an
          // object goes, GetModels returns nothing for it.
          if (_DataToTreeNodeCollection.TryGetValue(itemModel.Data, out treeNodesList))
          {
            treeNodesList.Remove(oldChild);

            if(treeNodesList.Count == 0)
            {
              _DataToTreeNodeCollection.Remove(itemModel.Data);
            }
          }
          break;
      }
    }

    public TreeViewItemModelBase GetModel(TreeNode node)
    {
      TreeViewItemModelBase result;
      // An unknown node yields null instead of throwing.
      _TreeNode2ViewModel.TryGetValue(node, out result);
      return result;
    }

    public IEnumerable<TreeViewItemModelBase> GetModels(object item)
    {
      // ToList runs the iterator at once, so callers get a snapshot instead of a sequence that
      // reads the live set later.
      return GetModelsLazy(item).ToList();
    }

    IEnumerable<TreeViewItemModelBase> GetModelsLazy(object item)
    {
      HashSet<TreeNode> nodes;
      if (_DataToTreeNodeCollection.TryGetValue(item, out nodes))
      {
        foreach (var node in nodes)
        {
          yield return GetModel(node);
        }
      }
    }

    class RootModel : TreeViewItemModelBase
    {
    }

    class TreeViewItemTemplateSelector : DataTemplateSelector
    {
      /// <summary>
      /// Parsed once per selector from the XAML above: child items come from Children and the text
      /// from Data.
      /// </summary>
      DataTemplate defaultTemplate = XamlReader.Parse(s_DefaultTemplateXaml) as DataTemplate;
      public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
        // This is an exact type match, so subclasses of the default model go to the template
        // manager.
        if (item.GetType() == typeof(DefaultTreeViewItemModel))
        {
          return defaultTemplate;
        }

        DataTemplate result = ServiceManager.Get<IDataTemplatesManager>().GetTemplate(typeof(TreeViewControl), item.GetType());

        return result;
      }
    }

    class SelectedItemPropertiesTemplateSelector : DataTemplateSelector
    {
      public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
        // No template is chosen for any item.
        return null;
      }
    }
  }
}
