/*
 * Base for view models: OnPropertyChanged raises PropertyChanged once per given name, in order,
 * and does nothing when no one listens.
 */
using System.ComponentModel;

namespace MashupImageSearch.View
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(params string[] parameters)
        {
            if (PropertyChanged == null) return;

            foreach (string parameter in parameters)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(parameter));
            }
        }
    }
}
