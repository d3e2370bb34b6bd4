/*
 * Editable, serializable row for one serial-line I/O scanner initialization request: id, access
 * type, offset, length, initial value, comment, and an edit flag.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
  [Serializable]
  public class IoScannerInitRequestLightViewModel
  {
    public int RequestId { get; set; }
    public Entities.PLCObjects.SerialLine.IoScannerInitRequestAccessType AccessType { get; set; }
    public string Offset { get; set; }
    public string Length { get; set; }
    public string InitializationValue { get; set; }
    public string Comment { get; set; }
    public bool CanEditInitRequest { get; set; }
  }
}
