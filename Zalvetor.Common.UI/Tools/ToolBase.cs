/*
 * Gives tools a do-nothing implementation of ITool, so a concrete tool overrides only the
 * lifecycle and input hooks it needs, as SelectionTool does for the left-button release.
 */
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Infrastructure;
using System.Windows;
using System.Windows.Input;

namespace Zalvetor.Common.UI.Tools 
{
    public abstract class ToolBase : ITool
    {
        #region ITool Members

        /// <summary>
        /// The six lifecycle hooks are empty, so a tool that ignores activation, deactivation or
        /// suspension needs no code for them.
        /// </summary>
        public virtual void OnGoingToBeActivated()
        {
        }

        public virtual void OnActivated()
        {
        }

        public virtual void OnGoingToBeDeactivated()
        {
        }

        public virtual void OnDeactivated()
        {
        }

        public virtual void OnGoingToBeSuspended()
        {
        }

        public virtual void OnSuspended()
        {
        }

        /// <summary>
        /// Every input hook returns false unless overridden; SelectionTool also returns false after
        /// acting on its event.
        /// </summary>
        public virtual bool OnViewMouseWheel(IView sender, MouseWheelEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseUp(IView sender, MouseButtonEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseRightButtonUp(IView sender, MouseButtonEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseRightButtonDown(IView sender, MouseButtonEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseMove(IView sender, MouseEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseLeftButtonUp(IView sender, MouseButtonEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseLeftButtonDown(IView sender, MouseButtonEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseLeave(IView sender, MouseEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseEnter(IView sender, MouseEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewMouseDown(IView sender, MouseButtonEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewKeyUp(IView sender, KeyEventArgs e)
        {
            return false;
        }

        public virtual bool OnViewKeyDown(IView sender, KeyEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Resolved from ServiceManager on every access rather than stored, so a tool needs no
        /// setup step and gets whatever manager is registered at the time of the call.
        /// </summary>
        public IToolsManager ToolsManager { get { return ServiceManager.Get<IToolsManager>(); } }
        #endregion

    }
}
