/*
 * User control whose data context is an optional model; it names itself to the view infrastructure
 * by a fixed name and a lazily cached unique name.
 */
using System.Windows;
using System.Windows.Controls;
using Zalvetor.Common.UI.WPF.Views;
using Zalvetor.Common.Interfaces;

namespace Zalvetor.Common.UI.WPF.Views.TreeView
{
    /// <summary>
    /// A Base User control as a Container for the TreeModel Datacontext
    /// </summary>
    public partial class TreeViewControl : ViewBaseUserControl
    {
        private string _uniqueName;

        public TreeViewControl()
        {
            this.InitializeComponent();
        }
        public TreeViewControl(object Model)
        {
            this.DataContext = Model;
            this.InitializeComponent();
        }

        public override string UniqueName
        {
            get
            {
                if (_uniqueName == null)
                {
                    // Computed once from GetHashCode and cached, so it stays fixed for this
                    // instance.
                    _uniqueName = this.GetHashCode().ToString();
                }
                return _uniqueName;
            }
        }

        public override string Name
        {
            get { return "TreeView"; }
        }

        public override System.Collections.Generic.IEnumerable<object> HitTest(Point pScreen)
        {
            // Returns null, not an empty sequence; callers must check for null.
            return null;
        }
    }
}
