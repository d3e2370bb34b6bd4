namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    using System;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;

    public static partial class ProgramConverter
    {
        /// <summary>
        /// Builds a failed ladder conversion result holding exactly one error; a line of -1 appears
        /// as 0 in the message text only.
        /// </summary>
        public static ConversionResult.LadderConversionResult UnexpectedInstructionError(int line)
        {
            // in case rung index ends up being -1, I chose to set it to 0, that way it's kind of consistent with the DebugMessageView (index is also set to 0)
            var errorMessage = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Resources.LocalizationResources.UnexpectedInstruction,
                Math.Max(0, line));

            // The collection initializer adds to the existing Errors list, so
            // LadderConversionResult must create that list itself. The correction flags mark the
            // message as already handled, with nothing to apply.
            var result = new LadderConversionResult
            {
                Errors =
                {
                    new DebugMessageViewModelBase(
                        errorMessage,
                        line,
                        Entities.Program.MessageLevel.Error,
                        MessageSource.Conversion,
                        false,
                        true)
                }
            };
            return result;
        }
    }
}
