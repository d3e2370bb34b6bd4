/*
 * Covers two timers chained on one row, in both directions, with the project at the management
 * service's maximum level. Ladder to IL must give one MULTIFB body in which the first timer's Q is
 * stored to a temp bit that the second timer loads as its IN. A second temp bit then carries the
 * second Q to the coil. IL to ladder must lay the same chain out on a single row that fills all 11
 * columns. Temp addresses come from the parser engine in the test container, and each test
 * unsubscribes its POU controller in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    /// <summary>
    /// Rungs with two timers in series, on a rung of the program (its controller registered with the parser engine, which
    /// hands out the temp bits that link the blocks) in a project of the highest level, as a new project is.
    /// </summary>
    [Collection("Program")]
    public class MultiFunctionBlockConversionTests
    {
        private const Connections Through = Connections.Left | Connections.Right;

        /// <summary>
        /// Resolved from the container on every access; the temp addresses it lists are the ones
        /// the expected IL is built from.
        /// </summary>
        private static IInstructionParserEngine Engine
        {
            get { return TestStart.Container.GetInstance<IInstructionParserEngine>(); }
        }

        [Fact]
        public void TwoTimersInSeriesConvertToMultiFbIlLinkedByTempBits()
        {
            RungController rung = NewRung();
            try
            {
                // Layout: contact at 0, %TM0 at 1, a connector at 3, %TM1 at 4, connectors 6 to 9
                // and the coil at 10, leaving columns 2 and 5 to the timers.
                var drawn = new List<LadderEntity> { Cell(ProgramElementTypes.ContactNO, 0, "%M0"), Timer(1, "%TM0"), Cell(ProgramElementTypes.HorizontalConnector, 3, null), Timer(4, "%TM1") };
                drawn.AddRange(Enumerable.Range(6, 4).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)));
                drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M1"));

                ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

                // Take(2): the first temp bit links %TM0's Q to %TM1's IN, and the second links
                // %TM1's Q to the coil.
                string[] temp = Engine.GetMultiFbTempMemoryAddresses.Take(2).ToArray();
                Assert.True(result.Success);
                Assert.Equal(new[] { "LD 1", "MULTIFB", "BLK %TM0", "LD 1", "AND %M0", "IN", "OUT_BLK", "LD Q", "ST " + temp[0], "END_BLK", "BLK %TM1", "LD " + temp[0], "IN", "OUT_BLK", "LD Q", "ST " + temp[1], "END_BLK", "LD " + temp[1], "ST %M1", "MULTIFB" }, result.Instructions.Select(i => i.Instruction.Trim()).ToArray());
            }
            finally
            {
                rung.PouController.UnsubscribeEvent();
            }
        }

        [Fact]
        public void MultiFbIlOfTwoTimersMergesIntoOneLadderLine()
        {
            RungController rung = NewRung();
            try
            {
                Engine.GetMultiFunctionBlocksInSameRung(rung.Entity.Id).ForceTreatment();
                string temp = Engine.GetMultiFbTempMemoryAddresses.First();

                // In this hand-written IL the first Q goes to the temp bit, while the second Q is
                // stored straight to %M1 inside the block.
                LadderConversionResult result = ProgramConverter.ConvertILToLadder(new[] { "LD 1", "MULTIFB", "BLK %TM0", "LD %M0", "IN", "OUT_BLK", "LD Q", "ST " + temp, "END_BLK", "BLK %TM1", "LD " + temp, "IN", "OUT_BLK", "LD Q", "ST %M1", "END_BLK", "MULTIFB" }, 11, false, rung);

                Assert.True(result.Success);
                // The result must meet all of these: every entity on row 0, no entity showing the
                // temp bit, the four named cells left to right, the coil at column 10, and no
                // column left empty or covered twice.
                Assert.All(result.LadderEntities, e => Assert.Equal(0, e.Row));
                Assert.DoesNotContain(result.LadderEntities, e => e.Descriptor == temp);
                Assert.Equal(new[] { "%M0", "%TM0", "%TM1", "%M1" }, result.LadderEntities.Where(e => !string.IsNullOrEmpty(e.Descriptor)).OrderBy(e => e.Column).Select(e => e.Descriptor).ToArray());
                Assert.Equal(10, result.LadderEntities.Single(e => e.Descriptor == "%M1").Column);
                // Each entity is expanded to the columns it covers using GetWidth, and the list is
                // sorted. For example, a width-2 timer at column 1 adds 1 and 2. The result must
                // be 0 to 10 with each column exactly once.
                Assert.Equal(Enumerable.Range(0, 11), result.LadderEntities.SelectMany(e => Enumerable.Range(e.Column, e.ElementType.GetWidth())).OrderBy(c => c));
            }
            finally
            {
                rung.PouController.UnsubscribeEvent();
            }
        }

        private static RungController NewRung()
        {
            RungController rung = ConversionRung.New(false);
            // The level is raised right after the rung is created and before any test converts
            // cells.
            TestStart.Container.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
            return rung;
        }

        private static LadderEntity Timer(int column, string descriptor)
        {
            // Timer cells set no ChosenConnection, unlike Cell, so it keeps its default value.
            return new LadderEntity { ElementType = ProgramElementTypes.TimerBlock, Row = 0, Column = column, Descriptor = descriptor, ElementName = "TIMER" };
        }

        private static LadderEntity Cell(ProgramElementTypes type, int column, string descriptor)
        {
            return new LadderEntity { ElementType = type, Row = 0, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = Through };
        }
    }
}
