using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
	/// <summary>
	/// Backup Helper
	/// </summary>
	public static class BackupHelper
	{
		/// <summary>
		/// Return a boolean that indicate if we have to do backup
		/// </summary>
		/// <returns>answer</returns>
		public static bool AskDoBackup()
		{
			// A null current project is not handled here and would throw on the next line.
			ProjectDescriptor currentProject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;

			// a locked project cannot be backup
			if (currentProject.IsPasswordLocked )
			{
				return false;
			}

			// The result is bit 4 of system word %SW7; for example a value of 16 sets bit 4 and a
			// value of 15 leaves it clear.
			SystemWord word = (SystemWord)SoMachineBasicContext.Instance.PlcObjects.GetPlcObject("%SW7", false, true);
			return ConversionHelper.GetBitFromWord((int)word.NonNullableUnsignedValue, 4);
		}
	}
}
