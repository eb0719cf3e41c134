#if DEBUG
namespace SafeNet
{
	/// <summary>
	/// Switches for debug builds, set by a developer (e.g. from the debugger); both start off.
	/// </summary>
	internal static class DevelopmentHelpers
	{
		public static bool LogDebug { get; set; }
		public static bool PauseProcessing { get; set; }
	}
}
#endif
