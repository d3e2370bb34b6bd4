// Stand-in for the maker's shell toolkit (JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel), which no
// registry serves: the base of view models, raising property change. Called members only.
using System.ComponentModel;

namespace JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel
{
    /// <summary>Base class of view models: notifies property changes.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>Raised when a property value changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises <see cref="PropertyChanged"/> for <paramref name="propertyName"/>.</summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
