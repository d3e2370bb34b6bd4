using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// Helpers of the code generator: checksums of the blocks sent to the controller and the order and
    /// numbering of the code sections.
    /// </summary>
    public static class CodeGeneratorHelper
    {
        private static readonly uint[] CrcTable = BuildCrcTable();

        /// <summary>
        /// Computes the CRC-32 of a block (0 for no block).
        /// </summary>
        public static long ComputeChecksum(byte[] data)
        {
            if (data == null)
            {
                return 0;
            }

            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }

            return ~crc;
        }

        /// <summary>
        /// Gets the POUs in the order of the code sections: master task POUs (an empty IL POU when there is
        /// none), free POUs, user functions, user function blocks, the first periodic POU (a system FAST
        /// POU when there is none), then event POUs.
        /// </summary>
        public static IEnumerable<ProgramOrganizationUnits> GetAllSections(ProjectDescriptor project)
        {
            var software = project.SoftwareConfiguration;
            var sections = new List<ProgramOrganizationUnits>(software.MastPous);
            if (sections.Count == 0)
            {
                sections.Add(new IlLadderPou());
            }

            sections.AddRange(software.FreePous);
            sections.AddRange(software.UserFunctionPous);
            sections.AddRange(software.UserFunctionBlockPous);

            PeriodicPou periodicPou = software.PeriodicPous.FirstOrDefault();
            if (periodicPou == null)
            {
                periodicPou = new PeriodicPou("FAST");
                periodicPou.RungEntities.Add(new RungEntity());
            }

            sections.Add(periodicPou);
            sections.AddRange(software.EventPous);
            return sections;
        }

        /// <summary>
        /// Numbers the sections of the POUs from 1: one per IL/ladder POU, one per Grafcet step in step
        /// order, and one for the closing step between Grafcet steps and a following IL/ladder POU.
        /// </summary>
        public static void BuildSections(IEnumerable<ProgramOrganizationUnits> pous)
        {
            bool isPreviousPouGrafcetPou = false;
            int sectionNumber = 1;
            foreach (ProgramOrganizationUnits pou in pous.ToList())
            {
                var ilLadderPou = pou as IlLadderPou;
                if (ilLadderPou != null)
                {
                    if (isPreviousPouGrafcetPou)
                    {
                        isPreviousPouGrafcetPou = false;
                        sectionNumber++;
                    }

                    ilLadderPou.SectionNumber = sectionNumber;
                    sectionNumber++;
                    continue;
                }

                var grafcetPou = pou as GrafcetPou;
                if (grafcetPou != null)
                {
                    foreach (GrafcetNodeStep step in grafcetPou.Elements.OfType<GrafcetNodeStep>().OrderBy(s => s.StepIlLadderPou.StepNumber))
                    {
                        isPreviousPouGrafcetPou = true;
                        step.StepIlLadderPou.SectionNumber = sectionNumber;
                        sectionNumber++;
                    }
                }
            }
        }

        private static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < table.Length; i++)
            {
                uint value = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 1) != 0 ? 0xEDB88320 ^ (value >> 1) : value >> 1;
                }

                table[i] = value;
            }

            return table;
        }
    }
}
