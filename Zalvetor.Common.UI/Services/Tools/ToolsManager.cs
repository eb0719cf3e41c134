using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Infrastructure;
using System.Collections.Generic;
using System.Windows.Input;

namespace Zalvetor.Common.UI.Services.Tools
{
    /// <summary>
    /// Routes view input to a default tool and then to a stack of active tools. The head of
    /// _ActiveTools is the top of the stack and, after any activation, equals _ActiveToolCurrent.
    /// </summary>
    internal class ToolsManager : IToolsManager
    {
        private ITool _ActiveToolCurrent;
        private IViewsInputManager _InputService;

        private LinkedList<ITool> _ActiveTools = new LinkedList<ITool>();
        private ITool _defaultTool;

        public ToolsManager()
        {
            RegisterToViewsInputService();
        }

        private void RegisterToViewsInputService()
        {
            // The input manager must already be registered with ServiceManager before this class
            // is constructed.
            _InputService = ServiceManager.Get<IViewsInputManager>();

            _InputService.ViewKeyDown           += InputService_ViewKeyDown;
            _InputService.ViewKeyUp             += InputService_ViewKeyUp;
            _InputService.ViewMouseDown         += InputService_ViewMouseDown;
            _InputService.ViewMouseEnter        += InputService_ViewMouseEnter;
            _InputService.ViewMouseLeave        += InputService_ViewMouseLeave;
            _InputService.ViewMouseLeftButtonDown   += InputService_ViewMouseLeftButtonDown;
            _InputService.ViewMouseLeftButtonUp     += InputService_ViewMouseLeftButtonUp;
            _InputService.ViewMouseMove         += InputService_ViewMouseMove;
            _InputService.ViewMouseRightButtonDown  += InputService_ViewMouseRightButtonDown;
            _InputService.ViewMouseRightButtonUp    += InputService_ViewMouseRightButtonUp;
            _InputService.ViewMouseUp           += InputService_ViewMouseUp;
            _InputService.ViewMouseWheel        += InputService_ViewMouseWheel;
        }

        #region IToolsManager

        public void ActivateTool(ITool tool, EToolActivationOptions option)
        {
            switch (option)
            {
                // Unknown options are ignored, and the tool is not activated.
                default: break;
                // With a null current tool, DeactivateTool only clears the field, and the new tool
                // is simply pushed on top.
                case EToolActivationOptions.DeactivateCurrentToolAndActivateNewone:
                    {
                        // deactivate current, if exists
                        DeactivateTool(_ActiveToolCurrent);

                        // activate new one
                        ActivateTool(tool);
                    }
                    break;

                case EToolActivationOptions.DeactivateAllToolsAndActivateNewone:
                    {
                        // deactivate all
                        DeactivateAllTools();

                        // activate new one
                        ActivateTool(tool);
                    }
                    break;

                // With no current tool this is a plain push. Otherwise the new tool goes just
                // beneath the current one, which stays current.
                case EToolActivationOptions.ActivateNewOneUnderCurrentToolIfOneExists:
                    {
                        if (_ActiveToolCurrent == null || _ActiveToolCurrent == tool)
                            ActivateTool(tool);
                        else if (tool != null)
                        {
                            _ActiveTools.Remove(tool);
                            tool.OnGoingToBeActivated();
                            _ActiveTools.AddAfter(_ActiveTools.First, tool);
                            tool.OnActivated();
                        }
                    }
                    break;
            }
        }

        private void ActivateTool(ITool tool)
        {
            if (tool == null)
            {
                return;
            }

            // Reactivating the tool that is already current does nothing, so its activation
            // callbacks don't fire twice.
            if (_ActiveToolCurrent != tool)
            {
                // If this tool was not current, but it was active, then deactivate it before reactivating it
                // Notice: this case occures when serveral tools are active in a stack
                //         and we wish to active old tool that is not on top of the stack (but still active)
                var activeTool = _ActiveTools.Find(tool);
                // Removing an existing node first keeps each tool in the list at most once.
                // Otherwise it could receive the same event twice.
                if (activeTool != null)
                {
                    _ActiveTools.Remove(activeTool);
                }

                // OnGoingToBeActivated runs before the tool is in the list or current, and
                // OnActivated runs after both are set. A tool can therefore see the old state
                // first and the new state second.
                tool.OnGoingToBeActivated();

                // The newly activated tool always goes on top. Earlier tools stay active beneath
                // it and still get input after it, in stack order.
                _ActiveTools.AddFirst(tool);
                _ActiveToolCurrent = tool;
                tool.OnActivated();
            }
        }

        private void DeactivateAllTools()
        {
            //deactivate all Tools
            var currentToolNode = _ActiveTools.First;
            while (currentToolNode != null)
            {
                var currentTool = currentToolNode.Value;
                // The next node is read before Remove, because a removed node's Next is null and
                // the walk would stop after the first tool.
                var nextToolNode = currentToolNode.Next;
                currentTool.OnGoingToBeDeactivated();

                // This is cleared before OnDeactivated, so a tool querying the manager in that
                // callback is no longer reported as current.
                if (_ActiveToolCurrent == currentTool)
                {
                    _ActiveToolCurrent = null;
                }

                _ActiveTools.Remove(currentToolNode);
                currentToolNode = nextToolNode;
                
                currentTool.OnDeactivated();
            }
        }


        public void DeactivateTool(ITool tool)
        {
            // The current field is cleared before the lookup. Passing the current tool, or null
            // when nothing is current, still leaves no current tool even if the tool is not in the
            // list.
            if (_ActiveToolCurrent == tool)
            {
                _ActiveToolCurrent = null;
            }

            var toolNode = _ActiveTools.Find(tool);
            if (toolNode != null)
            {
                tool.OnGoingToBeDeactivated();
                _ActiveTools.Remove(toolNode);
                tool.OnDeactivated();

                if (_ActiveTools.First != null)
                {
                    // After a removal the next tool down becomes current, so input keeps reaching
                    // a current tool. If the stack is now empty, the current tool stays null.
                    ActivateTool(_ActiveTools.First.Value);
                }
            }
        }


        /// <summary>
        /// Activated means top of the stack. Active means lower in the stack and still receiving
        /// input.
        /// </summary>
        public EToolState GetToolState(ITool tool)
        {
            if (_ActiveToolCurrent == tool)
            {
                return EToolState.Activated;
            }
            else if (_ActiveTools.Contains(tool))
            {
                return EToolState.Active;
            }
            else
            {
                return EToolState.NotActive;
            }            
        }


        public ITool ActiveTool
        {
            get { return _ActiveToolCurrent; }
        }

        #endregion


        #region Input Handling

        /// <summary>
        /// Every input handler follows the same order. The default tool always sees the event, and
        /// its return value is ignored. Then tools are tried from the top of the stack down until
        /// one returns true.
        /// </summary>
        private void InputService_ViewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                // A sender that is not an IView is passed on as null.
                _defaultTool.OnViewMouseWheel(sender as IView, e);
            }

            // If no tool is current, the stack is skipped entirely. A stack left with tools but no
            // current one gets no input.
            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseWheel(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseUp(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseUp(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseRightButtonUp(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseRightButtonUp(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseRightButtonDown(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseRightButtonDown(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseMove(object sender, MouseEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseMove(sender as IView, e);
            }
            
            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseMove(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseLeftButtonUp(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseLeftButtonUp(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseLeftButtonDown(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseLeftButtonDown(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseLeave(object sender, MouseEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseLeave(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseLeave(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseEnter(object sender, MouseEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseEnter(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseEnter(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewMouseDown(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewMouseDown(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewKeyUp(object sender, KeyEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewKeyUp(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewKeyUp(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        private void InputService_ViewKeyDown(object sender, KeyEventArgs e)
        {
            // Give first chance to default tool (If exists)
            if (_defaultTool != null)
            {
                _defaultTool.OnViewKeyDown(sender as IView, e);
            }

            if (_ActiveToolCurrent != null)
            {
                // Give each tool a shot at the event - bottom up tools policy
                var currentToolNode = _ActiveTools.First;
                while (currentToolNode != null)
                {
                    if (currentToolNode.Value.OnViewKeyDown(sender as IView, e))
                    {
                        return;
                    }

                    currentToolNode = currentToolNode.Next;
                }
            }
        }

        /// <summary>
        /// A null value removes the default tool. The default tool is kept apart from the stack and
        /// is never activated or deactivated here.
        /// </summary>
        public void SetDefaultTool(ITool tool)
        {
            _defaultTool = tool;
        }

        #endregion
    }
}
