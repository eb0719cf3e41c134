using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Zalvetor.Common.Interfaces
{
    /// <summary>
    /// A view whose input the views input manager forwards to the tools.
    /// </summary>
    public interface IView
    {
        string UniqueName { get; }

        string Name { get; }

        object Tag { get; }

        /// <summary>
        /// The objects under the given screen point.
        /// </summary>
        IEnumerable<object> HitTest(Point pScreen);

        event MouseButtonEventHandler MouseDown;

        event MouseButtonEventHandler MouseUp;
    }

    /// <summary>
    /// Marks a view model that the view models manager can create.
    /// </summary>
    public interface IViewModel
    {
    }
}
