/*
 * Selects what lies under the cursor when the left mouse button is released in a view. It reports
 * the hit-test result to an optional callback and then passes it to the selection manager.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Infrastructure;
using System;
using System.Windows;
using Zalvetor.Common.UI.Utils;

namespace Zalvetor.Common.UI.Tools 
{
    
    public class SelectionTool : ToolBase 
    {

        public SelectionTool()
        {
        }

        /// <summary>
        /// The given callback replaces the empty default and is invoked on every release, so it
        /// must not be null.
        /// </summary>
        public SelectionTool(Action<SelectionTool, IEnumerable<object>> OnNewSelection)
        {
            _OnNewSelection = OnNewSelection;
        }

        Action<SelectionTool, IEnumerable<object>> _OnNewSelection = delegate { };

        public override bool OnViewMouseLeftButtonUp(IView view, MouseButtonEventArgs e)
        {
            Point point;
            WinApi.GetCursorPos(out point);
            var selection = view.HitTest(point);

            _OnNewSelection(this, selection);

            // Either Ctrl key toggles the hit objects; without Ctrl they are added in New mode.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                ServiceManager.Get<ISelectionManager>().AddRange(selection, ESelectionMode.Toggle);
            else
                ServiceManager.Get<ISelectionManager>().AddRange(selection, ESelectionMode.New);

            return false;
        }
    }
}
