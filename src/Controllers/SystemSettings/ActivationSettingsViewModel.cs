/*
 * Holds one LicenseActivationViewModel per FamilyType value except None, listing activated
 * families first, and combines their dirty and valid states with its own. Saving and cancelling
 * are handed to each child, and then everything is marked clean. Saving also counts the activated
 * families through the catalogue service before and after the children save, and sets
 * RestartVisibility when that count changes.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
	public class ActivationSettingsViewModel :DirtyViewModelBase, IDirtyViewModel
	{
	    private readonly ObservableCollection<LicenseActivationViewModel> _licenseActivations;
	    private readonly ICatalogueService _catalogueService;
	    /// <summary>
	    /// Set only by SaveCurrentViewModel and never reset here; the setter raises its
	    /// notification only on an actual change.
	    /// </summary>
	    private bool _restartVisibility;

        public ObservableCollection<LicenseActivationViewModel> LicenseActivations
	    {
            get
            {
                return _licenseActivations;
            }
        }

	    public bool RestartVisibility
	    {
            get
            {
                return _restartVisibility;
            }

            set
            {
                if (_restartVisibility != value)
                {
                    _restartVisibility = value;
                    OnCleanPropertyChanged("RestartVisibility");
                }
            }
        }


        /// <summary>
        /// ctor
        /// </summary>
        public ActivationSettingsViewModel()
		{
		    _catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
		    _licenseActivations = new ObservableCollection<LicenseActivationViewModel>();
		    // None is excluded so each remaining enum value gets exactly one child.
		    var familyTypes = Enum.GetValues(typeof(FamilyType)).Cast<FamilyType>().Where(m => m != FamilyType.None);
		    var licenseActivationViewModels = new List<LicenseActivationViewModel>();
		    foreach (var familyType in familyTypes)
		    {
		        licenseActivationViewModels.Add(new LicenseActivationViewModel(_catalogueService, familyType));
		    }
		    // True sorts before false, so activated families come first; OrderByDescending is
		    // stable, so enum order is kept inside each group.
		    _licenseActivations.AddRange(licenseActivationViewModels.OrderByDescending(license => license.IsActivated));
		}

        public bool DeepDirty
        {
            get
            {
                // True when this object or any child reports DeepDirty.
                return Dirty || _licenseActivations.Any(license => license.DeepDirty);
            }
        }

        public void SetDeepClean()
        {
            // Children are cleaned before this object's own flag.
            foreach (var license in _licenseActivations)
            {
                license.SetClean();
            }

            SetClean();
        }

	    public void SaveCurrentViewModel()
	    {
	        // Activation state is read from the catalogue service rather than from the children,
	        // so the second count sees whatever the children's saves changed there.
	        var familyTypes = Enum.GetValues(typeof(FamilyType)).Cast<FamilyType>().Where(m => m != FamilyType.None);
            //Count all Licences Active  
	        var licenceActif = familyTypes.Count(f => _catalogueService.GetFamilyActivationInformations(f).Item1);

            foreach (LicenseActivationViewModel license in _licenseActivations)
            {
                license.SaveCurrentViewModel();
            }

            var licenceActif1 =  familyTypes.Count(f => _catalogueService.GetFamilyActivationInformations(f).Item1);
            // Any change in the number of activated families, up or down, shows the restart
            // indicator; swapping which families are active without changing the count does not.
            if (licenceActif != licenceActif1)
            {
                //Restart Softwrae Licenses ==> Activated
                RestartVisibility = true;
            }

            SetDeepClean();
        }

        public void CleanCurrentViewModel()
        {
            foreach (LicenseActivationViewModel license in _licenseActivations)
            {
                // Each child is cleaned through its own CleanCurrentViewModel before everything is
                // marked clean.
                license.CleanCurrentViewModel();
            }
            SetDeepClean();
        }

        public bool IsValid
        {
            get
            {
                // Starts from true, so an empty list counts as valid; the result is false if any
                // child is invalid.
                return _licenseActivations.Aggregate(true, (current, license) => current && license.IsValid);
            }
        }
    }
}
