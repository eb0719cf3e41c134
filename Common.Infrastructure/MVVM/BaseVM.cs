using System.ComponentModel;

namespace Zalvetor.Common.Utils.WPF.MVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for a property's name.
    /// </summary>
    public class BaseVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
