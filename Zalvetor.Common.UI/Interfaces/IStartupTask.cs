namespace Zalvetor.Common.Interfaces
{
    /// <summary>
    /// A task of the entry assembly that ApplicationHost creates and runs once at start-up.
    /// </summary>
    public interface IStartupTask
    {
        void Run();
    }
}
