/*
 * Specialises ContentBoxViewModel to always show a memory variable: the constructor fixes the
 * content type to Memory, hides the content selector, and adds the selector's data object
 * properties to this box's property list. Memory and Address pass through to that data object,
 * cast to MemoryVariableViewModel.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
  using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
  using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
  using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
  using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
  using System;

  /// <summary>
  /// Represents the specific Option Memory Box.
  /// </summary>
  public class MemoryBoxViewModel : ContentBoxViewModel
  {
    public MemoryBoxViewModel()
    {
      _contentSelector.IsVisible = false;
      base.TypeContent = ContentType.Memory;
      foreach (Property.AbstractProperty prop in _contentSelector.DataObject) { AddAbstractProperty(prop); }
    }

    /// <summary>
    /// Re-declared without a setter so callers holding this type cannot change the content type
    /// away from Memory.
    /// </summary>
    public new ContentType TypeContent { get { return base.TypeContent; } }

    public MemoryType Memory
    {
      get { return ((MemoryVariableViewModel)_contentSelector.DataObject).Memory; }
      set { ((MemoryVariableViewModel)_contentSelector.DataObject).Memory = value; }
    }

    public int Address
    {
      get { return ((MemoryVariableViewModel)_contentSelector.DataObject).Address; }
      set { ((MemoryVariableViewModel)_contentSelector.DataObject).Address = value; }
    }
  }
}
