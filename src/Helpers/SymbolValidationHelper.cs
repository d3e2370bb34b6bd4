using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class SymbolValidationHelper
    {
        /// <summary>
        /// Checks whether the symbol has a valid syntax.
        /// </summary>
        /// <paramref name="symbol">The symbol to check.</param>
        /// <returns>True if the symbol has a valid syntax, False otherwise.</returns>
        public static bool IsValidSyntaxForSymbol(string symbol)
        {
            // An empty or null symbol counts as valid, so callers can leave a symbol unset.
            if (string.IsNullOrEmpty(symbol))
            {
                return true;
            }

            // A symbol must match the name pattern and must not match the reserved pattern. For
            // example "Motor_1" passes, "1Motor" fails the first test, and "SR12" fails the
            // second.
            return SymbolValidationRegExpr.Match(symbol).Success && !SymbolValidationIncorrectRegExpr.Match(symbol).Success;
        }

        /// <summary>
        /// Check the collection of symbol to detect conflicts and correctly update hasSymbolConflict  property
        /// </summary>
        /// <typeparam name="T">The view model type (in parameter)</typeparam>
        /// <paramref name="viewModels">The collection of symbol to check</param>
        public static void RefreshSymbolUnicity<T>(IEnumerable<IViewModelBase<T>> viewModels) where T : BasePlcObject
        {
            foreach (IViewModelBase<T> vm in viewModels)
            {
                if (!string.IsNullOrEmpty(vm.Symbol))
                {
                    // Two view models conflict when they have the same symbol, ignoring case, at
                    // different addresses. An item never conflicts with itself here because its
                    // own address is equal.
                    bool hasSymbolConflict = viewModels.Any(
                        model => vm.BaseObject.Address != model.BaseObject.Address
                                 && vm.Symbol.Equals(model.Symbol, StringComparison.OrdinalIgnoreCase));
                    if (!hasSymbolConflict)
                    {
                        // When there is no conflict inside the list, the symbol is looked up in
                        // the global PLC object table, which is keyed by the upper-case symbol.
                        string addressAlreadyAssigned = SoMachineBasicContext.Instance.PlcObjects.GetAddress(vm.Symbol.ToUpperInvariant());

                        if (! string.IsNullOrEmpty(addressAlreadyAssigned))
                        {
                            if (addressAlreadyAssigned != vm.BaseObject.Address)
                            {
                                // When the global owner of the symbol is also in the list, its
                                // current symbol decides the conflict, since it may have been
                                // renamed in this edit. When the owner is not in the list, the
                                // symbol is taken elsewhere.
                                IViewModelBase<T> model2 = viewModels.FirstOrDefault(x => addressAlreadyAssigned.Equals(x.BaseObject.Address, StringComparison.OrdinalIgnoreCase));
                                if (model2 != null)
                                {
                                    hasSymbolConflict = vm.Symbol.Equals(model2.Symbol, StringComparison.OrdinalIgnoreCase);
                                }
                                else
                                {
                                    hasSymbolConflict = true;
                                }
                            }
                        }
                    }
                    vm.HasSymbolUnicityError = hasSymbolConflict;
                }
                else
                {
                    vm.HasSymbolUnicityError = false;
                }
            }
        }

        /// <summary>
        /// Check the collection of address to detect conflicts and correctly update hasAddressConflict  property
        /// </summary>
        /// <paramref name="viewModels">The collection of symbol to check</param>
        public static void RefreshAddressUnicity(IEnumerable<SymbolListItemViewModel> viewModels)
        {
            foreach (SymbolListItemViewModel vm in viewModels)
            {
                // This is the first conflict case: this item's address was edited away from its
                // base address, and another item with a different symbol now has that address.
                if (viewModels.Any(x => !vm.Symbol.Equals(x.Symbol, StringComparison.OrdinalIgnoreCase)
                    && !vm.Address.Equals(vm.BaseObject.Address, StringComparison.OrdinalIgnoreCase)
                    && vm.Address.Equals(x.Address, StringComparison.OrdinalIgnoreCase)))
                {
                    vm.HasAddressUnicityError = true;
                }
                else if (viewModels.Any(x => vm.Address.Equals(x.Address, StringComparison.OrdinalIgnoreCase)
                    && !vm.BaseObject.Address.Equals(x.BaseObject.Address, StringComparison.OrdinalIgnoreCase)))
                {
                    vm.HasAddressUnicityError = true;
                }
                else
                {
                    vm.HasAddressUnicityError = false;
                }
            }
        }

        /// <summary>
        /// Determines whether the wanted address is already used or not.
        /// </summary>
        /// <paramref name="address">The user entered address.</param>
        /// <returns>true if the address is already used, false otherwise.</returns>
        /// <remarks>Only for 'writing' variables (excluding constants)</remarks>
        public static bool IsAddressExist(string address)
        {
            bool unusedFlag;
            // The lookup key is upper-cased with the invariant culture, to match how addresses are
            // stored. A null address throws here.
            if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(address.ToUpper(CultureInfo.InvariantCulture), out unusedFlag))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The name must start with a letter and may go on with letters, digits or underscores. The
        /// outer optional group also lets the empty string match.
        /// </summary>
        private static readonly Regex SymbolValidationRegExpr = new Regex(@"^([\p{L}]{1}[\p{L}0-9_]*)?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// This pattern is case-sensitive, so only an upper-case "SR" followed by 0 to 63 is
        /// rejected. Lower-case "sr12" still passes.
        /// </summary>
        private static readonly Regex SymbolValidationIncorrectRegExpr = new Regex(@"^SR(([0-5]?[0-9])|(6[0-3]))$", RegexOptions.CultureInvariant);
    }
}
