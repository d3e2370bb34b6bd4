using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Display ;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    public class DisplayBaseViewModel : DisplayValidatorViewModel, IDisposable
    {
        #region Event

        /// <summary>
        /// Used to notify of the value change, and to indicate which property has been modified
        /// </summary>
        /// <param name="sender">The class of which the Id is the argument of the event</param>
        /// <param name="e">The property changed event arguments</param>
        public delegate void ChangedEventHandler(Object sender,PropertyChangedEventArgs e);

        // Attached event. Can be null.
        private ChangedEventHandler _changed;

        /// <summary>
        /// C.c.
        /// </summary>
        public event ChangedEventHandler Changed
        {
            // The add and remove accessors swap the handler list with a compare-and-swap loop, so
            // concurrent subscribers never overwrite each other; a lost race just rebuilds from
            // the newer list and retries.
            add
            {
                ChangedEventHandler preChanged;
                ChangedEventHandler was;
                do
                {
                    preChanged = _changed;
                    ChangedEventHandler now = (ChangedEventHandler)Delegate.Combine(preChanged, value);
                    // CompareExchange stores the new list only if _changed still holds the list
                    // read above; otherwise it returns the newer value and the loop repeats.
                    was = System.Threading.Interlocked.CompareExchange(ref _changed, now, preChanged);
                } while (was != preChanged);
            }

            remove
            {
                ChangedEventHandler preChanged;
                ChangedEventHandler wasChanged;
                do
                {
                    preChanged = _changed;
                    // Removing a handler that was never attached leaves the list unchanged, so the
                    // exchange still succeeds and the loop ends.
                    ChangedEventHandler now = (ChangedEventHandler)Delegate.Remove(preChanged, value);
                    wasChanged = System.Threading.Interlocked.CompareExchange(ref _changed, now, preChanged);
                } while (wasChanged != preChanged);
            }
        
        }
       
        #endregion
        #region Constructor

        /// <summary>
        /// C.c.
        /// </summary>
        public DisplayBaseViewModel()
        {
        
        }

        /// <summary>
        /// C.c.
        /// </summary>
        /// <param name="displayBaseViewModel"></param>
        public DisplayBaseViewModel(DisplayBaseViewModel displayBaseViewModel)
        {
            
        }
        #endregion

        #region Method


        /// <summary>
        /// Used to add an object to the collection
        /// </summary>
        /// <param name="item"></param>
        public void AddAbstractProperty(AbstractProperty item)
        {
            // Handlers are attached before the item joins the collection, so a change raised
            // during Add is already passed on.
            item.PropertyChanged += ViewModelChanged;
            item.VisibilityChanged += VisibilityChanged;
            Add(item);

            // Items marked IgnorePropertyChanged join silently; the rest announce their name as if
            // they had just changed.
            if (!item.IgnorePropertyChanged)
            {
                OnChanged(new PropertyChangedEventArgs(item.Name));
            }
        }
        /// <summary>
        /// Used to remove an object from the collection
        /// </summary>
        /// <param name="item"></param>
        public void RemoveItem(AbstractProperty item)
        {
            item.PropertyChanged -= ViewModelChanged;
            item.VisibilityChanged -= VisibilityChanged;
            Remove(item);
        }
        /// <summary>
        /// Insert a new abstract propery before
        /// </summary>
        /// <param name="propertyToInsert"></param>
        /// <param name="beforeProperty"></param>
        protected void InsertPropertyBefore(AbstractProperty propertyToInsert, AbstractProperty beforeProperty)
        {
            int index = IndexOf(beforeProperty);
            // If the anchor property is not in the collection, the new property goes at the end
            // through the normal add path.
            if (-1 == index)
            {
                AddAbstractProperty(propertyToInsert);
                return;
            }
            propertyToInsert.PropertyChanged += ViewModelChanged;
            propertyToInsert.VisibilityChanged += VisibilityChanged;
            Insert(index, propertyToInsert);

            // This path raises Changed even for items marked IgnorePropertyChanged, unlike
            // AddAbstractProperty.
            OnChanged(new PropertyChangedEventArgs(propertyToInsert.Name));
        }

        /// <summary>
        /// Handler used to put an object back in the collection at its position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void VisibilityChanged(object sender, EventArgs e)
        {
            // The index is read before removal so the property can be put back at the same
            // position, which makes the collection announce it again.
            int indexProperty = IndexOf((AbstractProperty)sender);

            if (indexProperty >= 0)
            {
                // RemoveItem detaches the handlers, so they are attached again after the
                // property is put back.
                RemoveItem((AbstractProperty)sender);
                Insert(indexProperty, (AbstractProperty)sender);
                ((AbstractProperty)sender).PropertyChanged += ViewModelChanged;
                ((AbstractProperty)sender).VisibilityChanged += VisibilityChanged;
            }
        }
        /// <summary>
        /// Method To override if it seems necessary, it is released after the Change to the value of a child abstract property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ViewModelChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Listeners bound to this view model see the child's change first; Changed subscribers
            // are told afterwards.
            OnPropertyChanged(e);
            OnChanged(e);
        }

        /// <summary>
        /// Method To either override it or use the event Changed, it is released after the Change to the value of a child abstract property.
        /// </summary>
        /// <param name="e">Arguments naming the property modified</param>
        public virtual void OnChanged(PropertyChangedEventArgs e)
        {
            // The field is read twice, so a handler removed by another thread between the check
            // and the call can leave it null.
            if (_changed != null)
                _changed(this, e);
        }

       


        /// <summary>
        /// Notify changes and Check IsValid
        /// </summary>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Only a change named "Value" runs Check; other property names are just passed on.
            if (e.PropertyName == "Value")
                Check();
            base.OnPropertyChanged(e);
        }
        /// <summary>
        /// Valid
        /// </summary>
        public override void Valid()
        {
            //For the moment do Nothing
        }
        /// <summary>
        /// Dispose
        /// </summary>
        public virtual void Dispose()
        {
            // The validator is unregistered first so no check runs on properties that are being
            // torn down.
            DisplayValidatorManager.Instance.RemoveValidator(this);
            foreach (AbstractProperty item in this)
            {
                if (item.HasPropertyChanged())
                {
                    item.PropertyChanged -= ViewModelChanged;
                }
                if (item.HasVisibilityChanged())
                {
                    item.VisibilityChanged -= VisibilityChanged;
                }
                item.Dispose();
            }
            // The collection is cleared after every item is disposed, so it never keeps disposed
            // properties.
            Clear();
        }
     #endregion

    }
}
