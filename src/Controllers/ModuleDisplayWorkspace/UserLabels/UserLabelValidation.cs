/*
 * Checks whether a user label fits the keypad limit for its context by calling
 * DisplayValidationHelper.IsFittingKeyPad with a limit chosen per context. ValidateTranslation
 * first stores a strategy object for the context in a shared static field and then asks that
 * object to validate, so the two steps must run in that order. Alarm passes 120, CtrlTable and
 * Menu pass 228, and Monitor and Title pass 116.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Mapping;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    public static class UserLabelValidation
    {
        /// <summary>
        /// Holds the strategy set by the most recent call; each matched context replaces it with a
        /// new instance instead of keeping one per context.
        /// </summary>
        private static LabelValidationContext _validationContext;

        public static bool ValidateTranslation(UserLabelValidationContext context, string value)
        {
            // Must run before IsValid, because until then the field still holds the previous
            // call's strategy.
            SetLabelValidationContext(context);
            return _validationContext.IsValid(value);
        }

        private static void SetLabelValidationContext(UserLabelValidationContext context)
        {
            // A context value not listed in these cases leaves the field unchanged.
            switch (context)
            {
                case UserLabelValidationContext.Alarm:
                    _validationContext = new LabelValidationAlarm();
                    break;
                case UserLabelValidationContext.CtrlTable:
                    _validationContext = new LabelValidationCtrlTable();
                    break;
                case UserLabelValidationContext.Menu:
                    _validationContext = new LabelValidationMenu();
                    break;
                case UserLabelValidationContext.Monitor:
                    _validationContext = new LabelValidationMonitor();
                    break;
                case UserLabelValidationContext.Title:
                    _validationContext = new LabelValidationTitle();
                    break;
            }
        }

        #region Validation Class Definition

        /// <summary>
        /// Each subclass differs only in the numeric limit it passes to IsFittingKeyPad.
        /// </summary>
        private abstract class LabelValidationContext
        {
            public abstract bool IsValid(string value);
        }

        private class LabelValidationAlarm : LabelValidationContext
        {
            public override bool IsValid(string value)
            {
                return DisplayValidationHelper.IsFittingKeyPad(value, 120);
            }
        }

        private class LabelValidationCtrlTable : LabelValidationContext
        {
            public override bool IsValid(string value)
            {
                return DisplayValidationHelper.IsFittingKeyPad(value, 228);
            }
        }

        private class LabelValidationMenu : LabelValidationContext
        {
            public override bool IsValid(string value)
            {
                // Uses the same limit as CtrlTable, so both contexts accept the same values.
                return DisplayValidationHelper.IsFittingKeyPad(value, 228);
            }
        }

        private class LabelValidationMonitor : LabelValidationContext
        {
            public override bool IsValid(string value)
            {
                return DisplayValidationHelper.IsFittingKeyPad(value, 116);
            }
        }

        private class LabelValidationTitle : LabelValidationContext
        {
            public override bool IsValid(string value)
            {
                // Uses the same limit as Monitor.
                return DisplayValidationHelper.IsFittingKeyPad(value, 116);
            }
        }

        #endregion
    }
}
