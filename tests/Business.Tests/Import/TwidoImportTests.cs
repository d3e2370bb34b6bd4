/*
 * Tests the import of Twido projects. Each test writes a Line.xpr project file, plus a
 * Line/Twido1.xtwd program when one is given, into a fresh temp folder. It then loads them through
 * TwidoProjectHelper into a project prepared with the default controller. Failures are read from
 * the helper's static ConversionReport and compared with texts taken from the business assembly's
 * resources, so the checks follow the same localization as the import. Validation is suspended
 * from the constructor until Dispose, which also deletes the folder; xUnit makes a new instance
 * for each test, so every test gets its own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Import
{
    [Collection("Program")]
    public class TwidoImportTests : IDisposable
    {
        private readonly IProgramValidationService _validation = TestStart.Container.GetInstance<IProgramValidationService>();
        /// <summary>
        /// A random name under the temp path keeps tests from sharing files. The folder and its
        /// Line subfolder are created in the constructor.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TwidoImportTests()
        {
            _validation.UserSuspendValidation = true;
            Directory.CreateDirectory(Path.Combine(_folder, "Line"));
        }

        public void Dispose()
        {
            _validation.UserSuspendValidation = false;
            Directory.Delete(_folder, true);
        }

        private FileInfo ProjectFile(string content, string programFile)
        {
            string path = Path.Combine(_folder, "Line.xpr");
            File.WriteAllText(path, content);
            if (programFile != null)
            {
                // The program file always goes into the Line folder as Twido1.xtwd, and a null
                // content leaves it out, which the missing-file test needs.
                File.WriteAllText(Path.Combine(_folder, "Line", "Twido1.xtwd"), programFile);
            }

            return new FileInfo(path);
        }

        private static ProjectDescriptor Load(FileInfo file, params LoopCondLabelRelation[] relations)
        {
            // The project the open path prepares before converting: the default controller from the catalogue
            // (and, on an upload, the loop labels its metadata gives).
            var project = new ProjectDescriptor(false);
            project.HardwareConfiguration.Plc.Cpu.Reference = TestProject.DefaultCpu;
            PlcHelper.CheckCpu(TestProject.DefaultCpu, project);
            foreach (LoopCondLabelRelation relation in relations)
            {
                project.SoftwareConfiguration.LoopCondLabelRelations.Add(relation);
            }

            bool valid;
            // The valid flag is discarded. The tests judge a load by the returned project, which
            // is null for the bad-format cases, and by the conversion report.
            return TwidoProjectHelper.LoadProjectFromTwidoFile(file, out valid, project, true);
        }

        private static string Text(string name)
        {
            // The base name has to match the resources embedded in TwidoProjectHelper's assembly,
            // because GetString returns null for a key it can't find.
            return new ResourceManager("JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources", typeof(TwidoProjectHelper).Assembly).GetString(name);
        }

        private static IEnumerable<string> Failures()
        {
            // Only messages at the Failed level are returned, read right after the test's load.
            return TwidoProjectHelper.ConversionReport.Where(m => m.Level == DeviceMessageLevel.Failed).Select(m => m.Message);
        }

        [Fact]
        public void ProgramFileThatIsNotXmlIsReportedAsBadFormat()
        {
            FileInfo file = ProjectFile("<Project/>", "not xml <");

            // Text that isn't XML gives a null project and a bad-format failure naming the program
            // file's full path.
            Assert.Null(Load(file));
            Assert.Contains(string.Format(Text("XmlTwidoFileBadFormat"), Path.Combine(_folder, "Line", "Twido1.xtwd")), Failures());
        }

        [Fact]
        public void ProgramFileOfAnotherApplicationIsReportedAsUnexpected()
        {
            FileInfo file = ProjectFile("<Project/>", "<OtherApplication/>");

            Assert.Null(Load(file));
            Assert.Contains(string.Format(Text("XmlTwidoFileUnexpectedFormat"), Path.Combine(_folder, "Line", "Twido1.xtwd")), Failures());
        }

        [Fact]
        public void MissingProgramFileIsAnErrorAndTheProjectKeepsItsName()
        {
            FileInfo file = ProjectFile("<Project/>", null);

            // Without Twido1.xtwd the project still loads and takes its name from Line.xpr.
            // XtwdNotFound then appears both in the report and in ErrorsList.
            ProjectDescriptor project = Load(file);

            Assert.Equal("Line", project.GlobalProperties.ProjectInformations.Name);
            Assert.Contains(Text("XtwdNotFound"), Failures());
            Assert.Contains(TwidoProjectHelper.ErrorsList, m => m.Message == Text("XtwdNotFound"));
        }

        [Fact]
        public void ControllerUnknownToTheCatalogueIsReportedAfterTheProgramAndApplicationTableAreRead()
        {
            // The part number is one the catalogue lacks, so a hardware error naming it is
            // reported, yet the signature 1234 and the three sections are still read. Those
            // sections give one MAST, one free and one periodic POU, and the periodic one becomes
            // the fast task subroutine. With GlobalFlags 5 the test expects MaintainOnFallback set
            // and the zero-length string end chars.
            FileInfo file = ProjectFile("<Project/>",
                "<TwidoApplication><Resources><AppTable><GlobalFlags>5</GlobalFlags><AppSignature>1234</AppSignature>" +
                "<HardwarePartNumber>TWDXXX99</HardwarePartNumber></AppTable></Resources>" +
                "<Program><Section SType=\"0\" SectionNum=\"0\" /><Section SType=\"1\" SectionNum=\"1\" /><Section SType=\"2\" SectionNum=\"2\" /></Program>" +
                "</TwidoApplication>");

            ProjectDescriptor project = Load(file);

            Assert.Contains("TWDXXX99", project.HardwareNameError);
            Assert.Contains(string.Format(Text("ErrorOpenProjectInvalidDevice"), "TWDXXX99"), Failures());
            Assert.Equal(1234u, project.Signature);
            Assert.Single(project.SoftwareConfiguration.MastPous);
            Assert.Single(project.SoftwareConfiguration.FreePous);
            Assert.Equal(project.SoftwareConfiguration.PeriodicPous.Single().Name, project.SoftwareConfiguration.FastTask.FastTaskSubroutine);
            Assert.True(project.SoftwareConfiguration.CpuBehavior.MaintainOnFallback);
            Assert.Equal(StringEndChars.EndChars0Length, project.SoftwareConfiguration.CpuBehavior.StringEndChar);
        }

        [Fact]
        public void ProjectDescriptionAndWatchListsComeAlong()
        {
            // CR LF in the comments comes back as LF, and the Index element doesn't reach the
            // dictionary. The watch list takes its name from the .tat file name and keeps an item
            // with an empty address for the second data object.
            FileInfo file = ProjectFile(
                "<Project><ProjectInfo><Comments>Pumps\r\nline 2</Comments><Author>Ann</Author><Owner>Water Co</Owner><Index>$</Index></ProjectInfo></Project>", null);
            File.WriteAllText(Path.Combine(_folder, "Line", "Tank.tat"),
                "<WatchList><DataObject><DataAddress>%MW10</DataAddress></DataObject><DataObject><DataAddress>$</DataAddress></DataObject></WatchList>");
            var project = new ProjectDescriptor(false);

            Dictionary<string, string> description = TwidoProjectHelper.RetrieveProjectDescription(file, project);
            TwidoProjectHelper.RetrieveWatchLists(new FileInfo(Path.Combine(_folder, "Line", "Tank.tat")), project);

            Assert.Equal("Pumps\nline 2", description["desc"]);
            Assert.Equal("Ann", description["author"]);
            Assert.Equal("Water Co", description["owner"]);
            Assert.False(description.ContainsKey("index"));
            WatchListEntity watchList = Assert.Single(project.SoftwareConfiguration.WatchLists);
            Assert.Equal("Tank", watchList.Name);
            Assert.Equal(new[] { "%MW10", string.Empty }, watchList.WatchListItemEntities.Select(i => i.Address));
        }

        [Fact]
        public void CommentsAroundARungLabelBecomeItsTitleAndTheLabelLineStays()
        {
            // The first rung's trailing comment moves to the next rung, ahead of its label.
            string lines = string.Concat(new[] { "LD %I0.0", "ST %Q0.0", "(* Pump *)", "%L1:", "(* Starts the pump *)", "LD %I0.1", "ST %Q0.1", "END" }
                .Select(l => "<ListInstruction>" + l + "</ListInstruction>"));
            // Rung 1 starts at the label. The comment before %L1 becomes its name and the one
            // after it its main comment, and END is not among its instruction lines.
            FileInfo file = ProjectFile("<Project/>",
                "<TwidoApplication><Resources><AppTable><HardwarePartNumber>TWDXXX99</HardwarePartNumber></AppTable></Resources>" +
                "<Program><Section SType=\"0\" SectionNum=\"0\">" + lines + "</Section></Program></TwidoApplication>");

            var pou = (IlLadderPou)Load(file).SoftwareConfiguration.MastPous.Single();

            RungEntity rung = pou.RungEntities[1];
            Assert.Equal("Pump", rung.Name);
            Assert.Equal("Starts the pump", rung.MainComment);
            Assert.Equal(new[] { "%L1:", "LD %I0.1", "ST %Q0.1" }, rung.InstructionLines.Select(l => l.InstructionLine));
        }

        [Fact]
        public void ForLoopOfTheControllerComesBackAsItsForAndEndforLines()
        {
            // The IL form of a loop: %MW0 is set to 10, a jump goes to the test at %L2, and the
            // body at %L1 subtracts %MW5. A conditional jump then returns to %L1 while %MW0 is
            // above 0.
            string lines = string.Concat(new[] { "LD 1", "MULTIOP", "AND 1", "[%MW0 := 10]", "MULTIOP", "JMP %L2", "%L1:", "LD 1", "ST %Q0.0", "MULTIOP", "AND 1", "[%MW0 := %MW0 - %MW5]", "MULTIOP", "%L2:", "LD [%MW0 > 0]", "JMPC %L1", "END" }
                .Select(l => "<ListInstruction>" + l + "</ListInstruction>"));
            FileInfo file = ProjectFile("<Project/>",
                "<TwidoApplication><Resources><AppTable><HardwarePartNumber>TWDXXX99</HardwarePartNumber></AppTable></Resources>" +
                "<Program><Section SType=\"0\" SectionNum=\"0\">" + lines + "</Section></Program></TwidoApplication>");

            // The For relation (index 1, label 1) and the EndFor relation (label 2) tie both
            // labels to loop 1. The import then folds the lines into FOR1 and ENDFOR1 around the
            // body's ST, all in one rung.
            var pou = (IlLadderPou)Load(file, new ForLabelRelation { Type = ProgramElementTypes.For, Index = 1, Label = 1 }, new LoopCondLabelRelation(ProgramElementTypes.EndFor, 1) { Label = 2 }).SoftwareConfiguration.MastPous.Single();

            Assert.Equal(new[] { "FOR1 (%MW0 ,10,>,0,-%MW5)", "ST %Q0.0", "ENDFOR1" }, pou.RungEntities[0].InstructionLines.Select(l => l.InstructionLine));
        }
    }
}
