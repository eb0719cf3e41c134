using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.UI.Services.Events;
using Zalvetor.Common.UI.Utils;

namespace Zalvetor.Common.UI.Services.Tools
{
    /// <summary>
    /// Uesful extension methods for that.
    /// </summary>
    public static class IToolExtensions
    {
        /// <summary>
        /// Returns the current state of this tool
        /// </summary>
        public static EToolState State(this ITool tool)
        {
            // State is held by the tools manager and fetched on every call; nothing is stored on
            // the tool.
            return ServiceManager.Get<IToolsManager>().GetToolState(tool);
        }
    }
}
