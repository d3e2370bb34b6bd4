/*
 * Keeps a comma-separated summary string of a user-defined function block's instance links current
 * as its instances change. The constructor subscribes to each existing instance and its indexed
 * user function object, then listens for the instance collection changing. Added or removed
 * instances gain or lose those subscriptions, and collection or address changes rebuild the
 * summary. UnsubscribeEvent detaches every handler and then the base's.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class UserDefineFunctionBlockViewModel : DataConfigurationViewModelBase
    {
        private readonly UserDefineFunctionBlock _userDefineFunctionBlock = null;
        private string _functionBlockLinks;

        /// <summary>
        /// Existing instances are subscribed before the collection handler is attached, and the
        /// summary is computed once so the property has a value before any change arrives.
        /// </summary>
        public UserDefineFunctionBlockViewModel(UserDefineFunctionBlock userDefineFunctionBlock) : base(userDefineFunctionBlock, true)
        {
            _userDefineFunctionBlock = userDefineFunctionBlock;
            SubscribeAll(_userDefineFunctionBlock.InstanceFunctionBlocks);
            _userDefineFunctionBlock.InstanceFunctionBlocks.CollectionChanged += InstanceFunctionBlocks_CollectionChanged;

            ComputeFunctionBlockLinks();
        }

        /// <summary>
        /// Bindable summary; only this class sets it.
        /// </summary>
        public string FunctionBlockLinks
        {
            get { return _functionBlockLinks; }
            private set
            {
                // Notification is raised only when the text actually differs, so recomputing after
                // unrelated changes does not fire extra events.
                if (_functionBlockLinks != value)
                {
                    _functionBlockLinks = value;
                    OnCleanPropertyChanged("FunctionBlockLinks");
                }
            }
        }

        /// <summary>
        /// Walks the instances in order and formats each as "template -&gt; instance". It stops at
        /// the first instance without an instance address and adds the localized not-allocated text
        /// in its place. For example, T1 -&gt; I1 followed by an unallocated instance gives "T1
        /// -&gt; I1, " plus that text, and later instances are not listed.
        /// </summary>
        private void ComputeFunctionBlockLinks()
        {
            var list = new List<string>();
            foreach (var instanceFunctionBlock in _userDefineFunctionBlock.InstanceFunctionBlocks)
            {
                var destination = instanceFunctionBlock.InstanceAddress;
                if (string.IsNullOrEmpty(destination))
                {
                    list.Add(LocalizationResources.InstanceNotAllocated);
                    break;
                }

                list.Add(string.Format("{0} -> {1}", instanceFunctionBlock.TemplateAddress, destination));
            }

            FunctionBlockLinks = string.Join(", ", list);
        }

        /// <summary>
        /// Reset, Add and Remove update the subscriptions. Any other action changes no
        /// subscriptions, but every action ends with a recompute.
        /// </summary>
        private void InstanceFunctionBlocks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    UnsubscribeAll(_userDefineFunctionBlock.InstanceFunctionBlocks);
                    break;
                case NotifyCollectionChangedAction.Add:
                    // NewItems can be null, and OfType drops entries of other types before
                    // subscribing.
                    var addItems = e.NewItems != null ? e.NewItems.OfType<InstanceFunctionBlock>() : null;
                    if (addItems != null)
                    {
                        SubscribeAll(addItems);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removeItems = e.OldItems != null ? e.OldItems.OfType<InstanceFunctionBlock>() : null;
                    if (removeItems != null)
                    {
                        UnsubscribeAll(removeItems);
                    }
                    break;
            }

            ComputeFunctionBlockLinks();
        }

        private void SubscribeAll(IEnumerable<InstanceFunctionBlock> instanceFunctionBlocks)
        {
            foreach (var instanceFunctionBlock in instanceFunctionBlocks)
                SubscribeToPropertyChanged(instanceFunctionBlock);
        }

        /// <summary>
        /// Both the instance and its IndexedUserFunctionObject report through the same handler, so
        /// either one can trigger a rebuild.
        /// </summary>
        private void SubscribeToPropertyChanged(InstanceFunctionBlock instanceFunctionBlock)
        {
            instanceFunctionBlock.PropertyChanged += Internal_PropertyChanged;
            instanceFunctionBlock.IndexedUserFunctionObject.PropertyChanged += Internal_PropertyChanged;
        }

        private void UnsubscribeAll(IEnumerable<InstanceFunctionBlock> instanceFunctionBlocks)
        {
            foreach (var instanceFunctionBlock in instanceFunctionBlocks)
                UnsubscribeToPropertyChanged(instanceFunctionBlock);
        }

        /// <summary>
        /// Must remove exactly the two handlers that SubscribeToPropertyChanged added.
        /// </summary>
        private void UnsubscribeToPropertyChanged(InstanceFunctionBlock instanceFunctionBlock)
        {
            instanceFunctionBlock.PropertyChanged -= Internal_PropertyChanged;
            instanceFunctionBlock.IndexedUserFunctionObject.PropertyChanged -= Internal_PropertyChanged;
        }

        private void Internal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names cause a rebuild. Any other property change is ignored.
            if (e.PropertyName == "InstanceAddress" || e.PropertyName == "CompiledAddress")
            {
                ComputeFunctionBlockLinks();
            }
        }

        /// <summary>
        /// Detaches from every current instance first, then from the collection, and finally lets
        /// the base class release its own subscriptions.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            UnsubscribeAll(_userDefineFunctionBlock.InstanceFunctionBlocks);
            _userDefineFunctionBlock.InstanceFunctionBlocks.CollectionChanged -= InstanceFunctionBlocks_CollectionChanged;

            base.UnsubscribeEvent();
        }
    }
}
