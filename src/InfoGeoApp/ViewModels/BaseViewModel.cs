/*
 * Gives view models an IsBusy flag and a Title that announce every assignment through
 * PropertyChanged by way of SetProperty.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace InfoGeoApp.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Raises PropertyChanged even when the value is unchanged; CallerMemberName supplies the
        /// calling property's name.
        /// </summary>
        protected void SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            backingStore = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
