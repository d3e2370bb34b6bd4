/*
 * Checks the metadata built for download. Symbols, comments, POU and rung names, and a subroutine
 * number must come back into a bare project that stands for an upload. The light variant must be
 * smaller without changing the project, and the full variant must give the same checksum each time
 * it is built. Restoring passes the built bytes through the persistence layer's conversion before
 * MetadatasHelper.RestoreMetadatas applies them.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    [Collection("Program")]
    public class MetadataTests
    {
        [Fact]
        public void MetadataBuiltForDownloadNameTheObjectsAndPousOfAnUploadedProject()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            project.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW3", Index = 3, Symbol = "Level", Comment = "tank level" });
            var pou = (IlLadderPou)project.SoftwareConfiguration.MastPous.Last();
            pou.Name = "Filling";
            pou.RungEntities[0].Name = "Pump";
            var levels = TestStart.Container.GetInstance<IManagementLevelService>();

            byte[] metadata = MetadatasHelper.BuildMetadata(project);
            // The uploaded project shares only the memory word's address and the POU's section
            // number with the source, so those are all the restored names can be matched on.
            var uploaded = new ProjectDescriptor("Uploaded", false) { ManagementLevel = project.ManagementLevel };
            uploaded.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW3", Index = 3 });
            // This POU has the source POU's section number; its name "Pou" is expected to be
            // replaced by "Filling".
            var uploadedPou = new IlLadderPou("Pou") { SectionNumber = pou.SectionNumber };
            uploadedPou.RungEntities.Add(new RungEntity());
            uploaded.SoftwareConfiguration.MastPous.Add(uploadedPou);
            MetadatasHelper.RestoreMetadatas(TestStart.Container.GetInstance<IMetadataPersistence>().ConvertMetadatasCompiloToPc(metadata), uploaded, levels);

            MemoryWord word = uploaded.SoftwareConfiguration.MemoryWords.Single(w => w.Address == "%MW3");
            Assert.Equal("Level", word.Symbol);
            Assert.Equal("tank level", word.Comment);
            Assert.Equal("Filling", uploadedPou.Name);
            Assert.Equal("Pump", uploadedPou.RungEntities[0].Name);
        }

        [Fact]
        public void SubroutineNumberOfANewProjectComesBackFromItsMetadata()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            project.SoftwareConfiguration.FreePous.Add(new FreePou(5) { SectionNumber = 7 });
            var levels = TestStart.Container.GetInstance<IManagementLevelService>();

            byte[] metadata = MetadatasHelper.BuildMetadata(project);
            var uploaded = new ProjectDescriptor("Uploaded", false) { ManagementLevel = project.ManagementLevel };
            // The number starts at 0 here; the restore is expected to set it to 5, from the source
            // POU with the same section number 7.
            var subroutine = new FreePou(0) { SectionNumber = 7 };
            uploaded.SoftwareConfiguration.FreePous.Add(subroutine);
            MetadatasHelper.RestoreMetadatas(TestStart.Container.GetInstance<IMetadataPersistence>().ConvertMetadatasCompiloToPc(metadata), uploaded, levels);

            Assert.Equal(5, subroutine.Number);
        }

        [Fact]
        public void LightMetadataLeaveOutCommentsWithoutTouchingTheProjectAndMetadataChecksumsAreStable()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            // A 200-character comment makes leaving comments out give a clear difference in size.
            var word = new MemoryWord { Address = "%MW4", Index = 4, Symbol = "Speed", Comment = new string('c', 200) };
            project.SoftwareConfiguration.MemoryWords.Add(word);
            // Comments are requested for download, yet the light build must leave this setting and
            // the symbol as they were.
            project.GlobalProperties.DownloadSettings.DownloadSymbolsComments = true;

            byte[] full = MetadatasHelper.BuildMetadata(project);
            byte[] light = MetadatasHelper.BuildLightMetadatas(project);

            Assert.True(light.Length < full.Length);
            Assert.True(project.GlobalProperties.DownloadSettings.DownloadSymbolsComments);
            Assert.Equal("Speed", word.Symbol);
            // Two builds from the unchanged project give the same checksum, so the full metadata
            // holds nothing that varies between builds.
            Assert.Equal(CodeGeneratorHelper.ComputeChecksum(full), CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadata(project)));
        }
    }
}
