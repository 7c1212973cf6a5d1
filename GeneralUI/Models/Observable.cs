using System.ComponentModel;

namespace GeneralUI.Models
{
    /// <summary>
    /// Base for bindable models: NotifyPropertyChanged raises PropertyChanged for the named property.
    /// </summary>
    public class Observable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
