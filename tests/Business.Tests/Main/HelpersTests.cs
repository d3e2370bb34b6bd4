/*
 * Tests search-and-replace matching, symbol syntax, symbolization rules and the backup prompt on
 * the shared test project. xUnit builds a new instance for each test, so the constructor suspends
 * validation and opens the project before every test. Dispose clears the password lock and the
 * suspension after it.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.SearchReplace;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    [Collection("Program")]
    public class HelpersTests : IDisposable
    {
        private readonly IProgramValidationService _validation = TestStart.Container.GetInstance<IProgramValidationService>();
        private readonly ISoMachineBasicContext _context = TestStart.Container.GetInstance<ISoMachineBasicContext>();

        public HelpersTests()
        {
            _validation.UserSuspendValidation = true;
            TestProject.Open();
        }

        public void Dispose()
        {
            _context.CurrentProject.IsPasswordLocked = false;
            _validation.UserSuspendValidation = false;
        }

        [Fact]
        public void SearchMatchesWholeWordsWithWildcards()
        {
            var search = new SearchReplaceManager();

            // ? stands for one character. Brackets count as word edges, and spaces around the
            // pattern do not stop a match.
            Assert.True(search.Contains("LD %I0.1", "%I0.?"));
            Assert.True(search.Contains("(%I0.1)", " %I0.1 "));
            // Letters touching the address make it part of a longer word, so it is not found.
            Assert.False(search.Contains("LD A%I0.1B", "%I0.1"));
            // * stands for any run of characters, and matching ignores case. Plain Motor fails
            // because only whole words match.
            Assert.True(search.Contains("ST Motor_Speed", "motor*"));
            Assert.False(search.Contains("ST Motor_Speed", "Motor"));
            // Once the several-character wildcard becomes #, * is no longer a wildcard.
            search.SeveralWildcard = "#";
            Assert.True(search.Contains("ST Motor_Speed", "Motor#"));
            Assert.False(search.Contains("ST Motor_Speed", "Motor*"));
        }

        [Fact]
        public void ReplaceChangesOnlyWholeWords()
        {
            var search = new SearchReplaceManager();

            // %Q0.10 is left alone because %Q0.1 is only part of that word.
            Assert.Equal("ST %Q0.2 ST %Q0.10", search.Replace("ST %Q0.1 ST %Q0.10", "%Q0.1", "%Q0.2"));
            Assert.Equal("LD Pump LD Pump", search.Replace("LD Pump1 LD Pump2", "Pump?", "Pump"));
            // An empty replacement leaves the text unchanged.
            Assert.Equal("LD Pump1", search.Replace("LD Pump1", "Pump1", string.Empty));
        }

        [Fact]
        public void SymbolsStartWithALetterAndAreNotReservedWords()
        {
            Assert.True(SymbolValidationHelper.IsValidSyntaxForSymbol("Motor_1"));
            Assert.True(SymbolValidationHelper.IsValidSyntaxForSymbol("Pompe_é"));
            Assert.False(SymbolValidationHelper.IsValidSyntaxForSymbol("1Motor"));
            Assert.False(SymbolValidationHelper.IsValidSyntaxForSymbol("Motor 1"));
            // SR12 starts with a letter yet is refused, being a reserved word.
            Assert.False(SymbolValidationHelper.IsValidSyntaxForSymbol("SR12"));
        }

        [Fact]
        public void AnAddressCanBeSymbolizedOnceWhenItExists()
        {
            _context.CurrentProject.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW0", Index = 0 });

            // The lookup accepts a lowercase address.
            Assert.True(SymbolValidationHelper.IsAddressExist("%mw0"));
            Assert.True(DescriptorValidationHelper.CanDescriptorBeSymbolized("%MW0"));

            _context.PlcObjects.Associate("%MW0", "Level", null);

            Assert.False(DescriptorValidationHelper.CanDescriptorBeSymbolized("%MW0"));
            Assert.True(DescriptorValidationHelper.IsAlreadySymbolized("%MW0"));
            // A non-existent address and the ':4' form cannot be symbolized either.
            Assert.False(DescriptorValidationHelper.CanDescriptorBeSymbolized("%MW99999"));
            Assert.False(DescriptorValidationHelper.CanDescriptorBeSymbolized("%MW0:4"));
        }

        [Fact]
        public void BackupIsAskedWhenTheControllerSetsBit4OfSw7AndTheProjectIsNotLocked()
        {
            _context.CurrentProject.SoftwareConfiguration.SystemWords.Add(new SystemWord { Address = "%SW7", Index = 7 });
            var sw7 = (SystemWord)_context.PlcObjects.GetPlcObject("%SW7", false, true);

            // 16 is binary 10000, so bit 4 is set and a backup is asked for. 15 is binary 01111,
            // so bit 4 is clear and no backup is asked for. Locking the project stops the question
            // even with bit 4 set.
            sw7.Value = 16;
            Assert.True(BackupHelper.AskDoBackup());
            sw7.Value = 15;
            Assert.False(BackupHelper.AskDoBackup());
            sw7.Value = 16;
            _context.CurrentProject.IsPasswordLocked = true;
            Assert.False(BackupHelper.AskDoBackup());
        }
    }
}
