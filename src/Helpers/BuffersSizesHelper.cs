/*
 * Asks the code generator service for the instruction-list and program buffer sizes and stores
 * them in the current project's software configuration. The request runs only while connected and
 * in sync with a PLC, and not in simulation. One callback applies the result in both modes. In
 * asynchronous mode the service's completion callback runs it. In synchronous mode the caller
 * blocks on the wait handle and runs it itself.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
	/// <summary>
	/// BuffersSizesHelper class
	/// </summary>
	public class BuffersSizesHelper
	{
		/// <summary>
		/// Update project buffers sizes (IL & PROGRAM)
		/// </summary>
		/// <param name="synchronious">Indicate if this call must be synchronious or not</param>
		public static void UpdateBufferSize(bool synchronious)
		{
			ProjectDescriptor descriptor = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;

			var applicationContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext;

			// With no project, no connection, an unsynchronised PLC or a running simulation, the
			// method returns without touching the stored sizes.
			if (descriptor != null && applicationContext.IsConnected && applicationContext.IsSyncWithPlc && !applicationContext.IsSimuLaunched)
			{
				IAsyncCodeGeneratorService service = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
				IProjectDirtyService dirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>();
			
				if (service == null)
				{
					return; // Nothing to do
				}
			
				Action<IAsyncResult> callbackAction = (asyncResult) =>
				{
					ActionResult actionResult = service.EndGetBuffersSizes(asyncResult);
					AsyncHelper.TestActionResult(actionResult, false);
					BuffersSizes result = actionResult.Result as BuffersSizes;
					if (actionResult.Success && result != null)
					{
						descriptor.SoftwareConfiguration.InstListBufferSize = result.InstListBufferSize;
						descriptor.SoftwareConfiguration.ProgramBufferSize = result.ProgramBufferSize;
						// Marking the descriptor clean and requesting a local dirty check lets the
						// new sizes be stored without the project showing as modified.
						descriptor.SetLocalDeepClean();
						dirtyService.RequestMonitorLocalDirty();
					}
				};
				
				// The completion callback forwards only in asynchronous mode, so the synchronous
				// branch below does not apply the result twice.
				IAsyncResult generationAsyncResult = service.BeginGetBuffersSizes(t=>{if(!synchronious){callbackAction(t);}},null);

				// If the service returns no async result or no wait handle, a synchronous call
				// ends without applying any sizes.
				if (synchronious && generationAsyncResult != null && generationAsyncResult.AsyncWaitHandle != null)
				{
					generationAsyncResult.AsyncWaitHandle.WaitOne();
					callbackAction(generationAsyncResult);
				}
			}
		}
	}
}
