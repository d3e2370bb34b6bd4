/*
 * Specialises ContentBoxViewModel to always show an IO variable: the constructor fixes the content
 * type to IO, hides the content selector, and lifts the selector's data object properties into
 * this box's own property list. IO, Module and Channel read and write through that data object,
 * cast to IOVariableViewModel.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
  using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
  using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
  using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
  using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

  /// <summary>
  /// Represents the specific Option IO Box.
  /// </summary>
  public class IOBoxViewModel : ContentBoxViewModel
  {
    public IOBoxViewModel()
    {
      _contentSelector.IsVisible = false;
      base.TypeContent = ContentType.IO;
      foreach (Property.AbstractProperty prop in _contentSelector.DataObject) { AddAbstractProperty(prop); }
    }

    /// <summary>
    /// Re-declared without a setter so callers holding this type cannot change the content type
    /// away from IO.
    /// </summary>
    public new ContentType TypeContent { get { return base.TypeContent; } }

    public IOType IO
    {
      get { return ((IOVariableViewModel)_contentSelector.DataObject).IO; }
      set { ((IOVariableViewModel)_contentSelector.DataObject).IO = value; }
    }

    public int Module
    {
      get { return ((IOVariableViewModel)_contentSelector.DataObject).Module; }
      set { ((IOVariableViewModel)_contentSelector.DataObject).Module = value; }
    }

    public int Channel
    {
      get { return ((IOVariableViewModel)_contentSelector.DataObject).Channel; }
      set { ((IOVariableViewModel)_contentSelector.DataObject).Channel = value; }
    }
  }
}
