using System;
using System.Collections.ObjectModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// A named list of watched objects. A renaming is announced first and may be refused.
    /// </summary>
    [Serializable]
    public class WatchListEntity : EntityId
    {
        private readonly ObservableCollection<WatchListItemEntity> _watchListItemEntities = new ObservableCollection<WatchListItemEntity>();
        private string _name;

        /// <summary>Raised before the name changes; setting Cancel keeps the old name.</summary>
        [field: NonSerialized]
        public event EventHandler<PropertyChangingCancelEventArgs> Renaming;

        /// <summary>Creates an empty list.</summary>
        public WatchListEntity()
        {
            _name = string.Empty;
        }

        /// <summary>Watched objects.</summary>
        public ObservableCollection<WatchListItemEntity> WatchListItemEntities
        {
            get { return _watchListItemEntities; }
        }

        /// <summary>Name of the list.</summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                {
                    return;
                }
                var handler = Renaming;
                if (handler != null)
                {
                    var args = new PropertyChangingCancelEventArgs(value, _name);
                    handler(this, args);
                    if (args.Cancel)
                    {
                        RaisePropertyChanged("Name");
                        return;
                    }
                }
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
    }
}
