using System.Windows.Input;

namespace Zalvetor.Common.Interfaces
{
    public enum EToolState
    {
        /// <summary>
        /// Not in the tools manager's stack.
        /// </summary>
        NotActive,
        /// <summary>
        /// In the stack, below the current tool.
        /// </summary>
        Active,
        /// <summary>
        /// The current tool, on top of the stack.
        /// </summary>
        Activated
    }

    public enum EToolActivationOptions
    {
        DeactivateCurrentToolAndActivateNewone,
        DeactivateAllToolsAndActivateNewone,
        ActivateNewOneUnderCurrentToolIfOneExists
    }

    /// <summary>
    /// A tool gets the views' input through the tools manager. An input hook returns true when it
    /// handled the event, so the tools below it don't get it.
    /// </summary>
    public interface ITool
    {
        void OnGoingToBeActivated();
        void OnActivated();
        void OnGoingToBeDeactivated();
        void OnDeactivated();
        void OnGoingToBeSuspended();
        void OnSuspended();

        bool OnViewMouseWheel(IView sender, MouseWheelEventArgs e);
        bool OnViewMouseUp(IView sender, MouseButtonEventArgs e);
        bool OnViewMouseRightButtonUp(IView sender, MouseButtonEventArgs e);
        bool OnViewMouseRightButtonDown(IView sender, MouseButtonEventArgs e);
        bool OnViewMouseMove(IView sender, MouseEventArgs e);
        bool OnViewMouseLeftButtonUp(IView sender, MouseButtonEventArgs e);
        bool OnViewMouseLeftButtonDown(IView sender, MouseButtonEventArgs e);
        bool OnViewMouseLeave(IView sender, MouseEventArgs e);
        bool OnViewMouseEnter(IView sender, MouseEventArgs e);
        bool OnViewMouseDown(IView sender, MouseButtonEventArgs e);
        bool OnViewKeyUp(IView sender, KeyEventArgs e);
        bool OnViewKeyDown(IView sender, KeyEventArgs e);

        IToolsManager ToolsManager { get; }
    }

    public interface IToolsManager
    {
        void ActivateTool(ITool tool, EToolActivationOptions option);

        void DeactivateTool(ITool tool);

        EToolState GetToolState(ITool tool);

        ITool ActiveTool { get; }

        /// <summary>
        /// The default tool sees every input before the stack of active tools.
        /// </summary>
        void SetDefaultTool(ITool tool);
    }

    /// <summary>
    /// Forwards the input of the registered views as its own events.
    /// </summary>
    public interface IViewsInputManager
    {
        void RegisterView(IView view);

        void UnregisterView(IView view);

        IView ActiveView { get; }

        event MouseButtonEventHandler ViewMouseDown;
        event MouseEventHandler ViewMouseEnter;
        event MouseEventHandler ViewMouseLeave;
        event MouseButtonEventHandler ViewMouseLeftButtonDown;
        event MouseButtonEventHandler ViewMouseLeftButtonUp;
        event MouseEventHandler ViewMouseMove;
        event MouseButtonEventHandler ViewMouseRightButtonDown;
        event MouseButtonEventHandler ViewMouseRightButtonUp;
        event MouseButtonEventHandler ViewMouseUp;
        event MouseWheelEventHandler ViewMouseWheel;
        event KeyEventHandler ViewKeyDown;
        event KeyEventHandler ViewKeyUp;
    }
}
