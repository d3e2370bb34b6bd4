/*
 * Drives one commissioning round trip against a connected controller: a project opened from two IL
 * lines gets a POU name, a rung name, a line comment and a memory-word symbol, then is sent and
 * read back. The metadata read back is restored into a second project built by hand. That project
 * mirrors the first only in structure (same section number, same two lines, the %MW5 word without
 * a symbol), so every name it ends with must come from the uploaded metadata. Disconnect sits in
 * finally, so a failed assertion still releases the connection opened by Connect.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    [Collection("Program")]
    public class UploadTests
    {
        /// <summary>
        /// Download as the download command's chain sends it (compile with the metadata, transfer, metadata), then
        /// the upload read as the restore reads it (RestaureUploadedProject: its result as MetaDataEntity) and
        /// restored into the uploaded program (UploadProject's RestoreMetadatas); the rest of the restore
        /// (the program file, SetCpu) needs WPF.
        /// </summary>
        [Fact]
        public void UploadedMetadataRestoresTheDownloadedNamesSymbolsAndComments()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            // The asserts below take this last mast POU's first rung to hold the two opened lines,
            // so InstructionLines[1] is the ST %Q0.0 line.
            var pou = (IlLadderPou)project.SoftwareConfiguration.MastPous.Last();
            pou.Name = "Filling";
            pou.RungEntities[0].Name = "Pump";
            pou.RungEntities[0].InstructionLines[1].Comment = "pump on";
            project.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW5", Index = 5, Symbol = "Level" });
            // This is set before BuildMetadata runs, so the metadata is built with IL comments
            // enabled.
            project.GlobalProperties.DownloadSettings.DownloadIlComments = true;
            Commissioning.Connect();
            try
            {
                IAsyncCodeGeneratorService plc = Commissioning.Plc;
                // The same metadata bytes go to the compile and, after the program transfer, to
                // the separate metadata transfer.
                byte[] metadata = MetadatasHelper.BuildMetadata(project);
                // Each Begin result is passed straight to its End, so the steps run one after
                // another, and each must report Success before the next starts.
                Assert.True(plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null)).Success);
                Assert.True(plc.EndCompileProject(plc.BeginCompileProject(project, metadata, null, null, null)).Success);
                Assert.True(plc.EndPcToPlcTransfert(plc.BeginPcToPlcTransfert(project, null, null, null)).Success);
                Assert.True(plc.EndPcToPlcTransfertMetadata(plc.BeginPcToPlcTransfertMetadata(metadata, null, null)).Success);

                // The upload is given only the management level; its Result is read below with an
                // as cast, so a result of another type would reach RestoreMetadatas as null.
                ActionResult upload = plc.EndPlcToPcTransfert(plc.BeginPlcToPcTransfert(project.ManagementLevel, null, null, null));
                var uploaded = new ProjectDescriptor("Uploaded", false) { ManagementLevel = project.ManagementLevel };
                uploaded.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW5", Index = 5 });
                // SectionNumber is copied from the downloaded POU while the name is left as Pou,
                // so Filling afterwards can only come from the metadata.
                var uploadedPou = new IlLadderPou("Pou") { SectionNumber = pou.SectionNumber };
                var rung = new RungEntity();
                rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = "LD %I0.0" });
                rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = "ST %Q0.0" });
                uploadedPou.RungEntities.Add(rung);
                uploaded.SoftwareConfiguration.MastPous.Add(uploadedPou);
                MetadatasHelper.RestoreMetadatas(upload.Result as MetaDataEntity, uploaded, TestStart.Container.GetInstance<IManagementLevelService>());

                Assert.Equal("Filling", uploadedPou.Name);
                Assert.Equal("Pump", rung.Name);
                Assert.Equal("pump on", rung.InstructionLines[1].Comment);
                Assert.Equal("Level", uploaded.SoftwareConfiguration.MemoryWords.Single(w => w.Address == "%MW5").Symbol);
            }
            finally
            {
                Commissioning.Disconnect();
            }
        }
    }
}
