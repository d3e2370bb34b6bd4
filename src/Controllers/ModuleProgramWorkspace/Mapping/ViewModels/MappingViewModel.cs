/*
 * Represents one row of a mapping grid holding up to NumberOfColumns data configuration view
 * models. They are exposed as the fixed properties _0_ through _9_ so that each grid column can
 * bind to one property. The constructor fills the private slot fields by index through reflection,
 * using the name pattern _dataConfigurationViewModel_{index}, and the slots never change after
 * that. The constant, the ten field names and the ten properties must be kept in step for the
 * lookup to succeed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class MappingViewModel
    {
        /// <summary>
        /// Maximum number of view models per row; it must not exceed the number of declared slot
        /// fields, or the constructor throws.
        /// </summary>
        public const int NumberOfColumns = 10;

        /// <summary>
        /// Slot fields are written only by the constructor's reflection lookup; reflection can
        /// assign readonly instance fields, so they can stay readonly.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_0;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_1;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_2;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_3;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_4;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_5;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_6;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_7;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_8;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification="Can't implement IDisposable on ViewModels which are here to represent data. It is a layer 1 responsibility"), SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Change field via reflexion")]
        private readonly IDataConfigurationViewModel _dataConfigurationViewModel_9;

        /// <summary>
        /// Returns the first supplied view model, or null when none was supplied; every other
        /// numbered property follows the same rule for its own index.
        /// </summary>
        public IDataConfigurationViewModel _0_
        {
            get { return _dataConfigurationViewModel_0; }
        }

        public IDataConfigurationViewModel _1_
        {
            get { return _dataConfigurationViewModel_1; }
        }

        public IDataConfigurationViewModel _2_
        {
            get { return _dataConfigurationViewModel_2; }
        }

        public IDataConfigurationViewModel _3_
        {
            get { return _dataConfigurationViewModel_3; }
        }

        public IDataConfigurationViewModel _4_
        {
            get { return _dataConfigurationViewModel_4; }
        }

        public IDataConfigurationViewModel _5_
        {
            get { return _dataConfigurationViewModel_5; }
        }

        public IDataConfigurationViewModel _6_
        {
            get { return _dataConfigurationViewModel_6; }
        }

        public IDataConfigurationViewModel _7_
        {
            get { return _dataConfigurationViewModel_7; }
        }

        public IDataConfigurationViewModel _8_
        {
            get { return _dataConfigurationViewModel_8; }
        }

        public IDataConfigurationViewModel _9_
        {
            get { return _dataConfigurationViewModel_9; }
        }

        /// <summary>
        /// A null sequence is rejected, because Enumerable.Count throws ArgumentNullException on
        /// it.
        /// </summary>
        public MappingViewModel(IEnumerable<IDataConfigurationViewModel> dataViewModels)
        {
            // Example with three view models: iterations 0 to 2 fill slots 0 to 2 and iterations 3
            // to 9 skip, so _3_ to _9_ return null; view models past the tenth are ignored.
            for (int cpt = 0; cpt < NumberOfColumns; cpt++)
            {
                // Count and ElementAt can enumerate the sequence again on every iteration, so a
                // lazily built sequence is evaluated repeatedly and must yield the same items each
                // time.
                if (dataViewModels.Count() > cpt)
                {
                    IDataConfigurationViewModel dataConfigurationViewModel = dataViewModels.ElementAt(cpt);
                    Type type = typeof(MappingViewModel);
                    // Only private instance fields are searched, which matches the slot
                    // declarations.
                    FieldInfo field = type.GetField(string.Format("_dataConfigurationViewModel_{0}", cpt), BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field != null)
                    {
                        field.SetValue(this, dataConfigurationViewModel);
                    }
                    else
                    {
                        // A missing field means the slot names and NumberOfColumns no longer
                        // agree.
                        throw new InvalidOperationException();
                    }
                }
            }
        }
    }
}
