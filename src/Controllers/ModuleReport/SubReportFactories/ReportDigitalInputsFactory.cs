/*
 * Builds the digital inputs table sub-report for a device. The Create overload without an entity
 * uses the current project's CPU. The entity overload resolves the device object and returns null
 * when there is no device or it has no digital inputs. ReportDigitalInputs picks the CPU or
 * non-CPU column format, fetches the input rows from the repository and has
 * ReportControl.TableBand build the title and table bands.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	#region Using directives

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    using DevExpress.XtraReports.UI;

    using System.Collections.Generic;

	#endregion

	internal class ReportDigitalInputsFactory : IReportFactory2
	{
		#region IReportFactory2 Members

		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
			XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
		{
			// Every property in this chain, from SoMachineBasicContext.Instance down to Cpu, must
			// be non-null, or this call throws before any report is built.
			return Create(reportRepository, pageSetup, subReport, tocParent, width, height, level, isFirstChild,
				SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu, out tocTitle);
		}

		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
			XRControl tocParent, float width, float height, int level, bool isFirstChild, BaseEntity baseEntity, out XRControl tocTitle)
		{
			DeviceObject deviceObject = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);
			// With no device or zero inputs, both the sub-report and tocTitle are null, so the
			// section and its table-of-contents entry are left out.
			if(deviceObject == null || deviceObject.DigitalInputs.Count == 0)
			{
				tocTitle = null;
				return null;
			}
			
			// level sets the title's depth in the table of contents; the constructor defaults it
			// to 1 when no value is passed.
			var report = new ReportDigitalInputs(reportRepository, deviceObject, width, tocParent, out tocTitle, level)
			{
				PaperKind = pageSetup.PaperKind,
				Landscape = pageSetup.IsLandscape,
				KeepTogether = true
			};

			var sub = new SombSubReport
							{
								ReportSource = report
							};

			return sub;
		}

		#endregion

		#region Nested type: ReportDigitalInputs

		private class ReportDigitalInputs : SombReport
		{
			#region Constants and Fields

			private const int UsedSize = 63;
			private const int AddressSize = 62;
			private const int FilteringSize = 80;
			private const int LatchSize = 75;
			private const int RunStopSize = 75;
			private const int EventSize = 105;
			private const int PrioritySize = 58;

			#endregion

			#region Constructors and Destructors

		    internal ReportDigitalInputs(IReportRepository repository, DeviceObject deviceObject, float width, 
                XRControl tocParent, out XRControl tocTitle, int level = 1)
            {
                // Only a CpuDeviceObject gets the CPU input format; every other device type gets
                // the non-CPU format.
                List<CellFormatOptions> formatOptions = (deviceObject is CpuDeviceObject) ? KReport.CpuDigitalInputsFormat : KReport.NoCpuDigitalInputsFormat;

                // The rows come from the repository for this specific device, and the same level
                // value is passed to both the table and the title.
                var tableOptions = new TableBandOptions
                                       {
                                           Level = level,
                                           Values = repository.GetDigitalInputFrom(deviceObject),
                                           FormatOptions = formatOptions
                                       };

                var titleOptions = new TitleOptions(LocalizationResources.DigitalInputs, level, tocParent);

                var titleBandOptions = new TitleBandOptions(titleOptions, false);

                // The bands start at top 0 and are all added to this report. TableBand also
                // returns the title control through tocTitle.
                var bands = ReportControl.TableBand(0, width, tableOptions, titleBandOptions, out tocTitle);

                Bands.AddRange(bands);
            }

			#endregion
		}

		#endregion
	}
}
