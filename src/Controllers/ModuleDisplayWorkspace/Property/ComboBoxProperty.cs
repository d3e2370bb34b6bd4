namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  /// <summary>
  /// Represent property with a value selected in a defined list.
  /// </summary>
  public class ComboBoxProperty : AbstractProperty
  {
    /// <summary>
    /// Initialize a new instance of <see cref="ComboBoxProperty"/> property class.
    /// </summary>
    /// <param name="name">Name of the created property.</param>
    public ComboBoxProperty(string name)
      : base(name)
    {
      // Starts empty; callers fill or replace the items later.
      AvailableItems = new ObservableCollection<Tuple<object, object>>();
    }

    /// <summary>
    /// Initialize a new instance of <see cref="ComboBoxProperty"/> property class.
    /// </summary>
    /// <param name="name">Name of the created property.</param>
    /// <param name="enumeration">All item created by the values of this enumeration.</param>
    public ComboBoxProperty(string name, Enum enumeration)
      : this(name)
    {
      foreach (object obj in Enum.GetValues(enumeration.GetType()))
      {
        // The display name is "<property name>_<enum member>", a key that is localized later;
        // every enum member is listed, including ones removed afterward.
        AddAvailableItem(name + "_" + obj.ToString(), obj);
      }
      // The enum passed in is both the type of the list and the first selected value.
      Value = enumeration;
    }

    /// <summary>
    /// Initialize a new instance of <see cref="ComboBoxProperty"/> property class.
    /// </summary>
    /// <param name="comboBox">Property in copy.</param>
    public ComboBoxProperty(ComboBoxProperty comboBox)
      : base(comboBox)
    {
      // The copy gets new tuples in a new collection, so later edits to either list don't affect
      // the other.
      this.AvailableItems = new ObservableCollection<Tuple<object, object>>();
      foreach (Tuple<object, object> availableItem in comboBox.AvailableItems)
      {
        this.AvailableItems.Add(new Tuple<object, object>(availableItem.Item1, availableItem.Item2));
      }
    }

    /// <summary>
    /// Represents the value.
    /// The type could be a string, an enumeraton or any other object.
    /// </summary>
    public new object Value { get { return base.Value; } set { base.Value = value; } }

    /// <summary>
    /// Available item in the combo box.
    /// The collection could contain diffrents object and theirDisplayedName (localized String).
    /// The display name is use in KeyConverter to set the item.
    /// </summary>
    public ObservableCollection<Tuple<object, object>> AvailableItems { get; set; }

    /// <summary>
    /// Add an available an available item in the cimbo box.
    /// </summary>
    /// <param name="displayedName">Display name of the item.</param>
    /// <param name="value">Value which represent name seected in the combo box.</param>
    public void AddAvailableItem(string displayedName, object value)
    {
      AvailableItems.Add(new Tuple<object, object>(displayedName, value));
    }

    /// <summary>
    /// Remove the specific item from availables items.
    /// </summary>
    /// <param name="value">Value of the item to remove.</param>
    public void RemoveAvailableItem(object value)
    {
      // Matches are gathered first because removing items while Where still enumerates the
      // collection would throw; every entry with that value is removed, and null matches null
      // values.
      List<Tuple<object, object>> itemsToRemove = new List<Tuple<object, object>>();
      foreach (Tuple<object, object> item in AvailableItems.Where(item => value == null ? item.Item2 == null : value.Equals(item.Item2)))
      {
        itemsToRemove.Add(item);
      }
      foreach (Tuple<object, object> item in itemsToRemove) { AvailableItems.Remove(item); }
    }

    /// <summary>
    /// Method to implement in class which inherit AbstractProperty, return a new Abstract represented, the copy type dependant of the property type.
    /// </summary>
    /// <returns>New abstract properties which contains a copy of representation values.</returns>
    public override AbstractProperty GetCopy()
    {
      return new ComboBoxProperty(this);
    }

    /// <summary>
    /// Valid the value of the property which contain.
    /// </summary>
    public override void Valid()
    {
    }
  }
}
