/*
 * Edits one navigation action of a display page: a destination page, a history mode and up to
 * DisplayConstant.MaxPageParameter page parameters, and converts it to and from the KP_Navigation
 * model. Every instance registers itself in a static list. This lets SetAvailableDestinations push
 * one shared list of destination choices to all of them, and Dispose or Flush removes that
 * registration. Parameters are edited through selector properties. Filled selectors live in
 * _parameters, while one extra empty selector, when there is room, waits for a type to be picked
 * and is then moved into the list by its change handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class NavigationViewModel : ActionBaseViewModel
    {
        #region Static
        /// <summary>
        /// Holds every constructed instance until Dispose removes it; each constructor path adds
        /// the new instance once (the parameter constructor through this()), so an undisposed view
        /// model stays reachable from here.
        /// </summary>
        private static List<NavigationViewModel> _listOfAllNVMInstances = new List<NavigationViewModel>();
        public static List<NavigationViewModel> ViewModelInstances
        {
            get { return _listOfAllNVMInstances; }
        }
        #endregion


        #region properties
        private ComboBoxProperty _historyType;
        private ObservableCollection<PageParameterSelectorProperty> _parameters;
        /// <summary>
        /// The empty selector offered for adding one more parameter; it is registered as a property
        /// but kept out of _parameters, and is null once the list is full.
        /// </summary>
        private PageParameterSelectorProperty _newParameterSelector;
        private ComboBoxProperty _destination;
        #endregion

        #region ctor
        /// <summary>
        /// The static field declared further down has no initializer, so this constructor gives it
        /// its first empty collection.
        /// </summary>
        static NavigationViewModel()
        {
            _availableDestinations = new ObservableCollection<Tuple<object, object>>();
        }

        public NavigationViewModel()
        {
            _historyType = new ComboBoxProperty("HistoryType", NavigationHistoryType.Keep); //On le cache pour l'instant, par de visuel du mode explorateur
            _historyType.IsVisible = false;
            AddAbstractProperty(_historyType);

            _destination = new ComboBoxProperty("Destination"); //ou s'y rendre
            _destination.AvailableItems = _availableDestinations;
            AddAbstractProperty(_destination);

            _parameters = new ObservableCollection<PageParameterSelectorProperty>(); //et avec quels paramètres

            CreateNewParameterSelector();

            _listOfAllNVMInstances.Add(this);
        }

        /// <summary>
        /// Each parameter goes through AddParameter, so ones whose TypeContent is None, and any
        /// beyond the maximum, are dropped without error, while a null entry in the array throws.
        /// </summary>
        public NavigationViewModel(string destination, NavigationHistoryType historyType, params DisplayDataObjectViewModel[] parameters)
            : this()
        {
            Destination = destination;
            HistoryType = historyType;
            if (parameters == null) return;
            for (int i = 0; i < parameters.Length; i++)
                AddParameter(parameters[i]);
        }

        /// <summary>
        /// Does not chain to this(), so it repeats the setup: each filled selector is cloned and
        /// wired to ParameterChanged, and a fresh empty selector is created only while there is
        /// room rather than copying the source's one.
        /// </summary>
        public NavigationViewModel(NavigationViewModel obj)
        {
            //On le cache pour l'instant, par de visuel du mode explorateur
            _historyType = new ComboBoxProperty(obj._historyType) { IsVisible = false };
            AddAbstractProperty(_historyType);

            _destination = new ComboBoxProperty(obj._destination);
            _destination.AvailableItems = _availableDestinations;
            AddAbstractProperty(_destination); //ou s'y rendre

            //et avec quels paramètres
            _parameters = new ObservableCollection<PageParameterSelectorProperty>();
            foreach (PageParameterSelectorProperty item in obj._parameters)
            {
                var prop = new PageParameterSelectorProperty(item);
                prop.PropertyChanged += ParameterChanged;
                _parameters.Add(prop);
            }

            if (DisplayConstant.MaxPageParameter > _parameters.Count)
                CreateNewParameterSelector();

            _listOfAllNVMInstances.Add(this);
        }

        /// <summary>
        /// Each saved parameter is cast to KP_DataObject, which throws for any other IDataObject
        /// type, and parameters past the limit are ignored.
        /// </summary>
        public NavigationViewModel(KP_Navigation kpNavigation)
        {
            //On le cache pour l'instant, par de visuel du mode explorateur
            _historyType = new ComboBoxProperty("HistoryType", kpNavigation.History) {IsVisible = false};
            AddAbstractProperty(_historyType);

            _destination = new ComboBoxProperty("Destination");
            AddAbstractProperty(_destination); //ou s'y rendre

            _destination.AvailableItems = _availableDestinations;
            Destination = kpNavigation.Name;

            //et avec quels paramètres
            _parameters = new ObservableCollection<PageParameterSelectorProperty>();
            foreach (IDataObject kpParam in kpNavigation.Parameters)
            {
                var prop = new PageParameterSelectorProperty((KP_DataObject)kpParam);
                prop.PropertyChanged += ParameterChanged;
                _parameters.Add(prop);
                // With N as the limit and N+2 saved parameters, the first N are kept and no empty
                // selector is added afterwards.
                if (DisplayConstant.MaxPageParameter == _parameters.Count)
                    break;
            }

            if (DisplayConstant.MaxPageParameter > _parameters.Count)
                CreateNewParameterSelector();

            _listOfAllNVMInstances.Add(this);
        }
        #endregion

        #region utils
        #region AvailableDestinations
        private static ObservableCollection<Tuple<object, object>> _availableDestinations;

        public static ObservableCollection<Tuple<object, object>> AvailableDestinations
        {
            // SetAvailableDestinations replaces the field, so a caller holding an earlier result
            // keeps the old collection.
            get { return _availableDestinations ?? (_availableDestinations = new ObservableCollection<Tuple<object, object>>()); }
        }

        public string Destination
        {
            set { _destination.Value = value; }
            get { return (string)_destination.Value; }
        }

        //Par défaut on envoi sur la page associé
        public NavigationHistoryType HistoryType
        {
            set { _historyType.Value = value; }
            get { return (NavigationHistoryType)_historyType.Value; }
        }

        /// <summary>
        /// Returns null for a negative index or one past the last filled parameter; the empty
        /// selector is never reachable through it.
        /// </summary>
        public DisplayDataObjectViewModel this[int index]
        {
            get
            {
                if ((0 > index) || (_parameters.Count <= index)) return null;
                return _parameters[index].DataObject;
            }
        }

        #endregion

        /// <summary>
        /// Joins the parameters' texts with ", ", writing a single space for a selector without a
        /// data object, e.g. "Param 1" then an empty one gives "Param 1,  ". The separator depends
        /// on the text built so far, so if the first text is empty the second is appended without a
        /// comma.
        /// </summary>
        private string ParametersText
        {
            get
            {
                string txt = "";
                foreach (PageParameterSelectorProperty item in _parameters)
                {
                    string prefix = (string.IsNullOrEmpty(txt))
                                        ? ""
                                        : ", ";
                    txt = txt + prefix + ((item.DataObject != null)
                                                      ? item.DataObject.DisplayedText
                                                      : " ");
                }
                return txt;
            }
        }
        #endregion

        #region AbstractViewModel
        public override string DisplayedText
        {
            get
            {
                return string.Format(LocalizationResources.DisplayNavigation,Destination,ParametersText);
            }
        }
        #endregion

        #region DataObjectViewModel
        /// <summary>
        /// Reports no content type, so AddParameter rejects a navigation action passed in as a
        /// parameter.
        /// </summary>
        public override ContentType TypeContent
        {
            get { return ContentType.None; }
        }
        #endregion

        #region ActionBaseViewModel

        public override ActionType TypeAction
        {
            get { return ActionType.Navigation; }
        }

        private delegate void AvailableDestinationChangedHandler(ObservableCollection<Tuple<object, object>> availableDestinations);

        /// <summary>
        /// Setup-application pages that may still be destinations; the array is rebuilt on every
        /// read, once per page inside the filter of SetAvailableDestinations.
        /// </summary>
        private static string[] AvailableSetupApplicationPageNames
        {
            get
            {
                return new[]
                           {
                               CtrlInfosPage.SetupAppPageName, CtrlStatePage.SetupAppPageName, 
                               CtrlStatusPage.SetupAppPageName, CtrlSetupPage.SetupAppPageName, 
                               DisplaySetupPage.SetupAppPageName, SetupAppPage.SetupAppPageName, 
                               "D#AlmV"
                           };
            }
        }

        #region Event

        private static event AvailableDestinationChangedHandler AvailableDestinationChangedEvent;

        #endregion

        /// <summary>
        /// Builds a new list of pages owned by the operating application plus the listed setup
        /// pages, each as a pair of localized list name and page name; a null argument gives an
        /// empty list. Because a new collection object replaces the old one, every registered
        /// instance is re-pointed to it by the final loop.
        /// </summary>
        public static void SetAvailableDestinations(ObservableCollection<DisplayPage> pages)
        {
            _availableDestinations = new ObservableCollection<Tuple<object, object>>();
            if (null != pages)
            {
                pages.Where(item => (Enum.ApplicationOwnerType.OperatingApplication == item.ApplicationOwner) || (AvailableSetupApplicationPageNames.Contains(item.PageName)))
                     .ToList()
                     .ForEach(
                         item =>
                         _availableDestinations.Add(new Tuple<object, object>(item.LocalizedPageNameForPageList,
                                                                              item.PageName)));
            }
            foreach (var nvm in _listOfAllNVMInstances)
                nvm.OnAvailableDestinationChanged(_availableDestinations);
        }

        private void OnAvailableDestinationChanged(ObservableCollection<Tuple<object, object>> availableDestinations)
        {
            _destination.AvailableItems = availableDestinations;
        }

        private void CreateNewParameterSelector()
        {
            _newParameterSelector = new PageParameterSelectorProperty();
            _newParameterSelector.PropertyChanged += AddParameterChanged;
            AddAbstractProperty(_newParameterSelector);
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new NavigationViewModel(this);
        }

        /// <summary>
        /// Once the empty selector's PageParameter becomes anything but None, it is promoted into
        /// _parameters and switched to ParameterChanged, so later edits take the removal path
        /// instead of adding it again. A new empty selector follows only below the limit; at the
        /// limit the field is cleared and OnActionBaseChanged is not raised here.
        /// </summary>
        protected void AddParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            var prop = sender as PageParameterSelectorProperty;
            if ((prop == null) || ("PageParameter" != e.PropertyName)) return;

            if (prop.Parameter != ContentType.None)
            {
                prop.PropertyChanged -= AddParameterChanged;
                _parameters.Add(prop);

                prop.PropertyChanged += ParameterChanged;

                if (DisplayConstant.MaxPageParameter > _parameters.Count)
                {
                    CreateNewParameterSelector();
                    OnActionBaseChanged();
                }
                else
                    _newParameterSelector = null;
            }
        }

        /// <summary>
        /// Returns false when the list is full or the parameter has no content type; parameter must
        /// not be null. If this add fills the list, the empty selector is unhooked and removed.
        /// </summary>
        public bool AddParameter(DisplayDataObjectViewModel parameter)
        {
            if (DisplayConstant.MaxPageParameter <= _parameters.Count) return false;
            if (ContentType.None == parameter.TypeContent) return false;
            var prop = new PageParameterSelectorProperty();
            prop.Parameter = parameter.TypeContent;
            prop.DataObject = parameter;
            _parameters.Add(prop);

            prop.PropertyChanged += ParameterChanged;
            if ((DisplayConstant.MaxPageParameter <= _parameters.Count) && (_newParameterSelector != null))
            {
                _newParameterSelector.PropertyChanged -= AddParameterChanged;
                RemoveItem(_newParameterSelector);
                _newParameterSelector = null;
            }
            return true;
        }

        /// <summary>
        /// A filled selector reset to None is removed from both _parameters and the property list,
        /// and an empty selector is recreated if none exists and there is room again.
        /// </summary>
        protected void ParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            var prop = sender as PageParameterSelectorProperty;
            if ((prop == null) || ("PageParameter" != e.PropertyName)) return;

            if (prop.Parameter == ContentType.None)
            {
                _parameters.Remove(prop);
                RemoveItem(prop);
                if ((DisplayConstant.MaxPageParameter > _parameters.Count) && (_newParameterSelector == null))
                    CreateNewParameterSelector();
                OnActionBaseChanged();
            }
        }
        /// <summary>
        /// Writes parameters in list order; the empty selector is not in _parameters and so is
        /// never saved.
        /// </summary>
        public override IAction SaveActionModel()
        {
            var navigationItem = new KP_Navigation();
            navigationItem.History = HistoryType;
            navigationItem.Name = Destination;
            foreach (PageParameterSelectorProperty property in _parameters)
            {
                navigationItem.Parameters.Add(property.SaveToModel());
            }
            return navigationItem;
        }
        public override IDataObject SaveToModel()
        {
            return SaveActionModel();
        }
        #endregion


        #region IDisposable
        /// <summary>
        /// Removing this instance from the static list stops SetAvailableDestinations from updating
        /// it.
        /// </summary>
        public override void Dispose()
        {
            AvailableDestinationChangedEvent -= OnAvailableDestinationChanged;
            for (int i = 0; i < _parameters.Count; i++)
            {
                _parameters[i].PropertyChanged -= AddParameterChanged;
                _parameters[i].PropertyChanged -= ParameterChanged;
            }
            _parameters.Clear();
            _listOfAllNVMInstances.Remove(this);
            base.Dispose();
        }
        #endregion

        #region ISetupValidable
        public override void Valid()
        {
            if (string.IsNullOrEmpty(Destination))
            {
                // An empty destination is an error only for the Keep and Pop history types.
                if ((NavigationHistoryType.Keep == HistoryType) || (NavigationHistoryType.Pop == HistoryType))
                    AddError(LocalizationResources.DisplayNavigationEmpty);
            }
        }

        public override void SetValidatorOwner(DisplayPage page, IDisplayValidator parent)
        {
        }
        #endregion

        #region Flash
        /// <summary>
        /// Clears the shared collection in place, which instances still display, then disposes them
        /// all. The loop runs backwards because Dispose removes each instance from the list being
        /// walked; a forward loop would skip entries.
        /// </summary>
        public static void Flush()
        {
            _availableDestinations.Clear();
            for (int i = _listOfAllNVMInstances.Count - 1; 0 <= i; i--)
                _listOfAllNVMInstances[i].Dispose();
            _listOfAllNVMInstances.Clear();
        }
        #endregion
    }
}
