using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    /// <summary>
    /// A question's view model as the navigator, the groups and the clear command see it.
    /// </summary>
    public interface IQuestionVM
    {
        IQuestion Question { get; }

        bool IsEnabled { get; }

        bool IsDirty { get; }

        void Refresh();

        void Clear();
    }
}
