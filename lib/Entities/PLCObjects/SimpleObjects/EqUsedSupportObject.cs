using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A memory or constant object that overlaps others (%MD0 overlaps %MW0 and %MW1): it is
    /// "equivalently used" while one of the objects registered as its equivalents is used.
    /// </summary>
    [Serializable]
    public abstract class EqUsedSupportObject : BasePlcObject
    {
        [NonSerialized]
        private List<BasePlcObject> _equivalents = new List<BasePlcObject>();
        private bool _subscribed = true;

        /// <summary>
        /// Registers an object overlapping this one and follows its "used" state.
        /// </summary>
        public void Register(BasePlcObject equivalent)
        {
            if (equivalent == null || ReferenceEquals(equivalent, this) || Equivalents.Contains(equivalent))
            {
                return;
            }

            Equivalents.Add(equivalent);
            if (_subscribed)
            {
                equivalent.PropertyChanged += OnEquivalentPropertyChanged;
            }

            UpdateEqUsed();
        }

        /// <summary>
        /// Forgets every equivalent.
        /// </summary>
        public void UnregisterAll()
        {
            foreach (BasePlcObject equivalent in Equivalents)
            {
                equivalent.PropertyChanged -= OnEquivalentPropertyChanged;
            }

            Equivalents.Clear();
            EqUsed = false;
        }

        /// <summary>
        /// Follows the equivalents again.
        /// </summary>
        public void Subscribe()
        {
            if (_subscribed)
            {
                return;
            }

            _subscribed = true;
            foreach (BasePlcObject equivalent in Equivalents)
            {
                equivalent.PropertyChanged += OnEquivalentPropertyChanged;
            }

            UpdateEqUsed();
        }

        /// <summary>
        /// Stops following the equivalents (they stay registered).
        /// </summary>
        public void UnSubscribe()
        {
            if (!_subscribed)
            {
                return;
            }

            _subscribed = false;
            foreach (BasePlcObject equivalent in Equivalents)
            {
                equivalent.PropertyChanged -= OnEquivalentPropertyChanged;
            }
        }

        /// <summary>
        /// Copies the object without its equivalents.
        /// </summary>
        public override object Clone()
        {
            var clone = (EqUsedSupportObject)base.Clone();
            clone._equivalents = new List<BasePlcObject>();
            clone._subscribed = true;
            clone.EqUsed = false;
            return clone;
        }

        private List<BasePlcObject> Equivalents
        {
            get { return _equivalents ?? (_equivalents = new List<BasePlcObject>()); }
        }

        private void OnEquivalentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Used")
            {
                UpdateEqUsed();
            }
        }

        private void UpdateEqUsed()
        {
            EqUsed = Equivalents.Any(equivalent => equivalent.Used);
        }
    }
}
