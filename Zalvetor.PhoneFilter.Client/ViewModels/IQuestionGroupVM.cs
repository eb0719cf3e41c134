namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    /// <summary>
    /// A question group's view model as the clear-group command sees it.
    /// </summary>
    public interface IQuestionGroupVM
    {
        bool IsDirty { get; }

        void Clear();
    }
}
