namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
   public partial class MetadatasHelper 
    {
    }
}
