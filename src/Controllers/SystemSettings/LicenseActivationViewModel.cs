/*
 * Edits the license activation of one product family. The stored key and its validity are read
 * from the catalogue service, and the key the user types is compared with the stored key to decide
 * whether the family counts as activated. Saving writes any change of state back through the
 * service. CleanCurrentViewModel loads this state at construction and again after each save. The
 * UserActivationKey setter feeds SetActivation, and setting RemoveLicense clears everything
 * through ResetActivation. A license is removable only while the family is absent from the
 * deployed product versions.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    public class LicenseActivationViewModel : DirtyViewModelBase, IDirtyViewModel
    {
        #region Fields
        private readonly ICatalogueService _catalogueService;
        private readonly FamilyType _familyType;
        private bool _isActivated;
        /// <summary>
        /// Key the catalogue service reports for the family; a typed key activates only when it
        /// equals this value exactly, using ordinal, case-sensitive string Equals.
        /// </summary>
        private string _activationKey;
        private string _userActivationKey;
        private bool _canLicenseBeRemoved;
        #endregion

        #region Properties
        public string FamilyTypeStatus
        {
            get
            {
                // The status resource is a format string whose placeholder receives the offer
                // name; families other than the two listed get an empty offer.
                var status = _isActivated ? LocalizationResources.lblLicenseActivated : LocalizationResources.lblLicenseNotActivated;
                string offer;
                switch (_familyType)
                {
                    case FamilyType.MicroSeries:
                        offer = LocalizationResources.lblM221Offer;
                        break;
                    case FamilyType.Xintu:
                        offer = LocalizationResources.lblXintuOffer;
                        break;
                    default:
                        offer = string.Empty;
                        break;
                }
                return string.Format(status, offer);
            }
        }

        public string UserActivationKeyTooltip
        {
            get
            {
                // Activated shows the status text, a non-empty key that failed to match shows the
                // invalid-key message, and an empty key shows nothing.
                if (_isActivated)
                {
                    return FamilyTypeStatus;
                }

                if (!string.IsNullOrEmpty(_userActivationKey))
                {
                    return LocalizationResources.lblLicenseKeyInvalid;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Behaves as a one-shot trigger for a binding: the getter always returns false, and
        /// writing true clears the activation in memory only, so the stored key is reset later by
        /// SaveCurrentViewModel.
        /// </summary>
        public bool RemoveLicense
        {
            get
            {
                return false;
            }
            set
            {
                if (value)
                {
                    ResetActivation();
                }
            }
        }

        public bool IsActivated
        {
            get
            {
                return _isActivated;
            }
        }

        public string UserActivationKey
        {
            get { return _userActivationKey; }
            set
            {
                // Every change re-derives activation. With stored key "K1", typing "K1" activates,
                // while "k1" or an empty box deactivates. This notification uses
                // OnPropertyChanged, where the other notifications here use
                // OnCleanPropertyChanged.
                if (_userActivationKey != value)
                {
                    _userActivationKey = value;
                    SetActivation((!string.IsNullOrEmpty(_userActivationKey)) && _userActivationKey.Equals(_activationKey));
                    OnPropertyChanged("UserActivationKey");
                }
            }
        }

        public bool CanLicenseBeRemoved
        {
            get
            {
                return _canLicenseBeRemoved;
            }
            set
            {
                if (_canLicenseBeRemoved != value)
                {
                    _canLicenseBeRemoved = value;
                    OnCleanPropertyChanged("CanLicenseBeRemoved");
                }
            }
        }
        #endregion

        public LicenseActivationViewModel(ICatalogueService catalogueService, FamilyType familyType)
        {
            _catalogueService = catalogueService;
            _familyType = familyType;

            CleanCurrentViewModel();
        }

        public bool DeepDirty
        {
            get { return Dirty; }
        }

        public void SaveCurrentViewModel()
        {
            // Item1 is re-read so the comparison is made against the persisted state. Only a
            // change of state writes: invalid to activated saves, valid to deactivated resets, and
            // any other combination writes nothing.
            bool isCurrentKeyValid = _catalogueService.GetFamilyActivationInformations(_familyType).Item1;

            // If current key was invalid but new key is valid
            if (!isCurrentKeyValid)
            {
                if (_isActivated)
                {
                    _catalogueService.SaveActivationKey(_familyType);
                }
            }
            else
            {
                // If current key was valid but new key is invalid
                if (!_isActivated)
                {
                    _catalogueService.ResetActivationKey(_familyType);
                }
            }
            // Reloads from the service so the view shows what was actually stored and is marked
            // clean again.
            CleanCurrentViewModel();
        }

        public void CleanCurrentViewModel()
        {
            // Item1 is the stored validity and Item2 the stored key; the key is assigned first
            // because the UserActivationKey setter compares against it.
            Tuple<bool, string> activation = _catalogueService.GetFamilyActivationInformations(_familyType);
            _activationKey = activation.Item2;
            InitializeActivation(activation.Item1);

            SetClean();
        }

        /// <summary>
        /// Always true, so no entry is rejected; a wrong key just leaves the family deactivated.
        /// </summary>
        public bool IsValid
        {
            get { return true; }
        }

        private void InitializeActivation(bool isActivated)
        {
            _isActivated = isActivated;
            if (_isActivated)
            {
                // Goes through the property setter, which, when the value changes, calls
                // SetActivation and recomputes _isActivated from the key comparison.
                UserActivationKey = _activationKey;
                // Removal is allowed only while this family is not among the deployed product
                // versions.
                if (!ServiceLocator.Current.GetInstance<IProductVersionProvider>().GetProductVersionsDeployed().Contains(_familyType))
                {
                    CanLicenseBeRemoved = true;
                }
                else
                {
                    CanLicenseBeRemoved = false;
                }
            }
            else
            {
                UserActivationKey = string.Empty;
                CanLicenseBeRemoved = false;
            }

            OnCleanPropertyChanged("IsActivated");
            OnCleanPropertyChanged("UserActivationKeyTooltip");
            OnCleanPropertyChanged("FamilyTypeStatus");
        }

        private void SetActivation(bool isActivated)
        {
            _isActivated = isActivated;
            if (_isActivated)
            {
                if (!ServiceLocator.Current.GetInstance<IProductVersionProvider>().GetProductVersionsDeployed().Contains(_familyType))
                {
                    CanLicenseBeRemoved = true;
                }
                else
                {
                    CanLicenseBeRemoved = false;
                }
            }
            else
            {
                CanLicenseBeRemoved = false;
            }

            OnCleanPropertyChanged("IsActivated");
            OnCleanPropertyChanged("UserActivationKeyTooltip");
            OnCleanPropertyChanged("FamilyTypeStatus");
        }

        private void ResetActivation()
        {
            // The empty key assigned next also passes through the setter, which calls
            // SetActivation(false) if the key changed, in agreement with this flag.
            _isActivated = false;
            UserActivationKey = string.Empty;
            CanLicenseBeRemoved = false;

            OnCleanPropertyChanged("IsActivated");
            OnCleanPropertyChanged("UserActivationKeyTooltip");
            OnCleanPropertyChanged("FamilyTypeStatus");
        }
    }
}
