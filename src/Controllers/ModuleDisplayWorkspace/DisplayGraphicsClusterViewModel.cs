using System.Collections.ObjectModel;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// A graphic element made of several elements drawn together (the header and the footer of a
    /// page): the elements are kept in _clusterElements and disposed with it.
    /// </summary>
    public abstract class DisplayGraphicsClusterViewModel : DisplayGraphicsBaseViewModel
    {
        /// <summary>
        /// The elements drawn by the cluster.
        /// </summary>
        protected ObservableCollection<DisplayGraphicsBaseViewModel> _clusterElements = new ObservableCollection<DisplayGraphicsBaseViewModel>();

        /// <summary>
        /// Gets the elements drawn by the cluster.
        /// </summary>
        public ObservableCollection<DisplayGraphicsBaseViewModel> ClusterElements
        {
            get { return _clusterElements; }
        }

        /// <summary>
        /// Disposes the elements, then the cluster.
        /// </summary>
        public override void Dispose()
        {
            _clusterElements.ToList().ForEach(element => element.Dispose());
            _clusterElements.Clear();
            base.Dispose();
        }
    }
}
