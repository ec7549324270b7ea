using System.ComponentModel;

namespace LauncherCommon.ComponentModel
{
    /// <summary>
    /// Base of the bound view-models: raises PropertyChanged for the names its subclasses pass.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        private readonly bool _notifyChanges;

        /// <param name="notifyChanges">Whether OnPropertyChanged reaches the listeners; the view-models
        /// are bound, so they pass true.</param>
        protected ObservableObject(bool notifyChanges)
        {
            _notifyChanges = notifyChanges;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (_notifyChanges)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
