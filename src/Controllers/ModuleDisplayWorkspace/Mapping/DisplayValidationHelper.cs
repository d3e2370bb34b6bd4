/*
 * Static helpers that check display pages and the text and addresses used on them. The page, zone
 * and scroll-panel checks compare counts with the limit constants. The title, button and help-text
 * checks look for characters that cannot be serialized. Address checks join the anchored regex
 * constants into one pattern, or look the address up in SoMachineBasicContext.Instance.PlcObjects.
 * SetVariableValueComplex turns typed text into a data object on a parameter selector, and the
 * keypad methods measure text with a lazily cached Font and StringFormat. Most validators return a
 * bool and pass their messages back through an out list or string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using BusinessLocalizationResources = JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources;
using FontFamily = System.Drawing.FontFamily;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Mapping
{
    /// <summary>
    ///     Tool to validate model displays.
    /// </summary>
    public static class DisplayValidationHelper
    {
        #region Properties

        public const string DISPLAY_INVALID_VALUE_KEY = "DisplayInvalidValue";

        /// <summary>
        ///     Help text max char per line.
        /// </summary>
        public const int HELPTEXT_MAX_CHAR_PER_LINE = 30;

        /// <summary>
        ///     Help text max lines.
        /// </summary>
        public const int HELPTEXT_MAX_LINES = 15;

        /// <summary>
        ///     Page max.
        /// </summary>
        public const int PAGE_MAX = 100;

        /// <summary>
        /// Upper bound on zones per page, checked by IsValidAboutZone. The test is strictly
        /// greater, so six zones pass and seven produce an error.
        /// </summary>
        public const int PAGE_MAX_ZONES = 6;

        /// <summary>
        ///     Zone max objects.
        /// </summary>
        public const int ZONE_MAX_OBJECTS = 8;

        /// <summary>
        ///     Scroll panel maximum objects contained.
        /// </summary>
        public const int SCROLLPANEL_MAX_OBJECTS = 30;

        /// <summary>
        /// Scroll panel maximum graphs contained.
        /// </summary>
        public const int SCROLLPANEL_MAX_GRAPHS = 10;

        /// <summary>
        ///     Alarm max
        /// </summary>
        public const int ALARM_MAX = 20;

        /// <summary>
        ///     Alarm historical depth
        /// </summary>
        public const int ALARM_HISTORICAL_DEPTH = 40;

        /// <summary>
        ///     Maximum events number per reference button
        /// </summary>
        public const int MAX_EVENTS_PER_BUTTON = 2;

        /// <summary>
        ///     Regional Expression for B1 or B2 element
        /// </summary>
        public const string mI = "^%I[0-9]{1,2}\\.[0-9]{1,3}$";

        /// <summary>
        ///     Regional Expression for B2 element
        /// </summary>
        public const string mQ = "^%Q[0-9]{1,2}\\.[0-9]{1,3}$";

        /// <summary>
        ///     Regional Expression for I/O Word Expert Embedded
        /// </summary>
        public const string mIW = "^%IW(?:[0-9]{3}\\.)?[0-9]{1,2}\\.[0-9]{1,3}$";

        /// <summary>
        ///     Regional Expression for I/O Word Expert External
        /// </summary>
        public const string mIWS = "^%IWS(?:[0-9]{3}\\.)?[0-9]{1,2}\\.[0-9]{1,3}$";

        /// <summary>
        ///     Regional Expression for Q Word Expert Embedded
        /// </summary>
        public const string mQW = "^%QW(?:[0-9]{3}\\.)?[0-9]{1,2}\\.[0-9]{1,3}$";

        /// <summary>
        ///     Regional Expression for Q Word Expert External
        /// </summary>
        public const string mQWS = "^%QWS(?:[0-9]{3}\\.)?[0-9]{1,2}\\.[0-9]{1,3}$";

        /// <summary>
        /// Bit-of-word address such as %MW12:X3: a word index of one to four digits, then :X, then
        /// a bit number of one or two digits. IsValidVariableType adds this pattern whenever the M
        /// flag is allowed.
        /// </summary>
        public const string mMWX = "^%MW[0-9]{1,4}\\:X[0-9]{1,2}$";

        /// <summary>
        ///     Regional Expression for BIT element
        /// </summary>
        public const string mM = "^%M[0-9]{1,4}$";

        /// <summary>
        ///     Regional Expression for SBit element
        /// </summary>
        public const string mS = "^%S[0-9]{1,4}$";

        /// <summary>
        ///     Regional Expression for MW element
        /// </summary>
        public const string mMW = "^%MW[0-9]{1,4}$";

        /// <summary>
        ///     Regional Expression for MD element
        /// </summary>
        public const string mMD = "^%MD[0-9]{1,4}$";

        /// <summary>
        ///     Regional Expression for KW element
        /// </summary>
        public const string mKW = "^%KW[0-9]{1,4}$";

        /// <summary>
        ///     Regional Expression for SW element
        /// </summary>
        public const string mSW = "^%SW[0-9]{1,4}$";

        /// <summary>
        ///     Regional Expression for decimal element
        /// </summary>
        public const string mNUM = "^-{0,1}[0-9]{1,10}$";

        /// <summary>
        ///     Regex for discret I/O
        /// </summary>
        private const string DiscretIORegularExpression = "^%(I|Q)\\d+\\.\\d+$";

        /// <summary>
        ///     Regex for analog I/O
        /// </summary>
        private const string AnalogIORegularExpression = "^%(IW|QW|IWS|QWS)\\d+\\.\\d+$";

        /// <summary>
        /// Family, size and style of the keypad text, used by the cached Font property; changing
        /// any of them changes every width result of ShrinkToFitKeyPadControl and IsFittingKeyPad.
        /// </summary>
        public const string KeypadFont = "Arial";
        public const int KeypadFontSize = 9;
        public const FontStyle KeypadFontStyle = FontStyle.Regular;
        /// <summary>
        /// Width limits meant to be passed as maxWidth to the keypad measuring methods, in the
        /// units Graphics.MeasureString returns for the keypad font; a text fits only when its
        /// rounded-up width is strictly below the limit.
        /// </summary>
        public const int MaxWidthForR3R4 = 56;
        public const int MaxWidthForTitle = 116;
        public const int MaxWidthForAlarm = 120;
        public const int MaxWidthForMonitor = 116;
        public const int MaxWidthForMenu = 228;
        public const int MaxWidthForHelpText = 228;
        public const int MaxWidthForCtrlTable = 228;
        /// <summary>
        /// Origin handed to every MeasureString call; only the measured size is used, so this
        /// position does not change the result.
        /// </summary>
        public static readonly PointF PointF = new PointF(0, 0);

        /// <summary>
        /// Storage class of a display data object as worked out by GetMemorySize; Unknown marks
        /// objects that VariableCompatible never pairs with anything.
        /// </summary>
        public enum MemorySize
        {
            Unknown = 0,
            Bit = 1,
            Int16 = 2,
            /// <summary>
            /// Int16 and UInt16 are separate values, so a signed memory word and an unsigned system
            /// word never count as compatible.
            /// </summary>
            UInt16 = 3,
            Int32 = 4
        };

        #endregion Properties

        #region Methods

        /// <summary>
        /// Is valid kp application ?
        /// </summary>
        /// <param name="kpa">The kpa.</param>
        /// <param name="dp"></param>
        /// <param name="errors">The errors.</param>
        /// <returns></returns>
        public static bool IsValidKPApplication(KP_Application kpa, DisplayPage dp, out List<string> errors)
        {
            // Starts valid with an empty list; each failed check adds a localized message, so
            // several problems can be reported from one call.
            errors = new List<string>();
            var isValidKPApplication = true;

            // Pages whose name begins with D# are left out of the count, so only the other pages
            // are measured against PAGE_MAX: 101 such pages fail, 100 pass.
            if (kpa.Pages.Where(kpp => !kpp.Name.StartsWith("D#")).Count() > PAGE_MAX)
            {
                errors.Add(BusinessLocalizationResources.ApplicationTooManyPages);
                isValidKPApplication = false;
            }

            // Name uniqueness is checked only when a page is supplied; a null dp skips this part.
            if (dp != null)
            {
                // Counts entries of kpa.Pages whose name equals the page name exactly (ordinal,
                // case-sensitive); a count above one means the name occurs more than once.
                var nbElmt = kpa.Pages.Where(kpp => kpp.Name == dp.PageName).Count();

                if (nbElmt > 1)
                {
                    // The D#SUApp name may occur several times without any message being added.
                    if (dp.PageName == "D#SUApp")
                    {
                        isValidKPApplication = true;
                    }
                    else
                    {
                        // Other D# names get the system-page message and ordinary names the plain
                        // duplicate-page message; both are formatted with the page name.
                        if (dp.PageName.StartsWith("D#"))
                        {
                            errors.Add(string.Format(BusinessLocalizationResources.DisplaySystemPageAlreadyExist, dp.PageName));
                        }
                        else
                        {
                            errors.Add(string.Format(BusinessLocalizationResources.PageAlreadyExist, dp.PageName));
                        }

                        isValidKPApplication = false;
                    }
                }
            }

            return isValidKPApplication;
        }

        /// <summary>
        /// Compares the panel's ItemsCount with the limit the caller passes, so a count equal to
        /// maxElt is accepted. The error text is built from literal English, not from a localized
        /// resource.
        /// </summary>
        public static bool IsValidScrollPanel(ScrollPanelViewModel elt, int maxElt, out string error)
        {
            error = "";
            var valid = true;

            if (elt.ItemsCount > maxElt)
            {
                error = "Scroll panel contain "
                        + elt.ItemsCount
                        + ", that's too many objects. (limit: "
                        + maxElt
                        + " )";
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Classifies a data object by its view-model type. IOBitVariableViewModel is tested first
        /// and is always Bit, while IOVariableViewModel and MemoryVariableViewModel are mapped by
        /// their IO or Memory kind. Any other type, or a kind not listed in the switches, yields
        /// Unknown.
        /// </summary>
        public static MemorySize GetMemorySize(DisplayDataObjectViewModel variable)
        {
            if (variable is IOBitVariableViewModel)
                return MemorySize.Bit;

            if (variable is IOVariableViewModel)
            {
                var var = variable as IOVariableViewModel;
                switch (var.IO)
                {
                    case IOType.BitInput:
                    case IOType.BitOutput:
                        return MemorySize.Bit;

                    case IOType.LocalAnalogInput:
                    case IOType.LocalAnalogOutput:
                    case IOType.RemoteAnalogInput:
                    case IOType.RemoteAnalogOutput:
                        return MemorySize.Int16;
                }
            }
            if (variable is MemoryVariableViewModel)
            {
                var var = variable as MemoryVariableViewModel;
                switch (var.Memory)
                {
                    case MemoryType.System:
                    case MemoryType.MemoryBit:
                        return MemorySize.Bit;

                    case MemoryType.MemoryWord:
                    case MemoryType.ConstantWord:
                        return MemorySize.Int16;

                    // Memory double words are the only kind mapped to Int32.
                    case MemoryType.MemoryDoubleWord:
                        return MemorySize.Int32;

                    // System words map to UInt16, unlike memory and constant words, which map to
                    // Int16.
                    case MemoryType.SystemWord:
                        return MemorySize.UInt16;
                }
            }
            return MemorySize.Unknown;
        }

        /// <summary>
        /// Two objects are compatible only when neither is null and both have the same known size.
        /// For example, a MemoryWord and a ConstantWord (both Int16) match, while a MemoryWord and
        /// a SystemWord (UInt16) or a MemoryDoubleWord (Int32) do not.
        /// </summary>
        public static bool VariableCompatible(DisplayDataObjectViewModel variable1, DisplayDataObjectViewModel variable2)
        {
            if (variable1 == null || variable2 == null)
                return false;

            var memSize1 = GetMemorySize(variable1);
            var memSize2 = GetMemorySize(variable2);

            return (memSize1 != MemorySize.Unknown && memSize2 != MemorySize.Unknown && memSize1 == memSize2);
        }

        /// <summary>
        /// médthode de validation déléguée
        /// </summary>
        /// <param name="lstZ"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static bool IsValidAboutZone(ObservableCollection<Zone> lstZ, out List<String> errors)
        {
            // Every violation is collected rather than stopping at the first, so a page with too
            // many zones and overloaded zones gets one message for each.
            errors = new List<string>();
            var isValidAboutZone = true;
            // Exceeding PAGE_MAX_ZONES adds an error, but every zone is still checked one by one
            // afterwards.
            if (lstZ.Count > PAGE_MAX_ZONES)
            {
                errors.Add("Page contain " + lstZ.Count + ", that's  too many zones. (limit: " + PAGE_MAX_ZONES + " )");
                isValidAboutZone = false;
            }

            for (var i = 0; i < lstZ.Count; ++i)
            {
                // Zones are reported with one-based numbers, so the first zone in the list appears
                // as Zone 1. A zone with nine ObjectsInfo entries fails against ZONE_MAX_OBJECTS,
                // and eight is allowed.
                if (lstZ[i].ObjectsInfo.Count > ZONE_MAX_OBJECTS)
                {
                    errors.Add("Zone " + (i + 1) + " contain " + lstZ[i].ObjectsInfo.Count + ", that's too many objects. (limit: " + ZONE_MAX_OBJECTS + " )");
                    isValidAboutZone = false;
                }
            }

            return isValidAboutZone;
        }

        /// <summary>
        /// Determines whether [is valid help text] [the specified help text].
        /// </summary>
        /// <param name="helpText">The help text.</param>
        /// <param name="ownerPage">The owner page.</param>
        /// <param name="errors">The errors.</param>
        /// <returns>
        ///   <c>true</c> if [is valid help text] [the specified help text]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidHelpText(string helpText, DisplayPage ownerPage, out List<Tuple<DeviceMessageLevel, string>> errors)
        {
            // Null or empty help text produces no messages and so returns true.
            errors = new List<Tuple<DeviceMessageLevel, string>>();

            if (!String.IsNullOrEmpty(helpText))
            {
                // Splitting on '\n' alone treats every newline as a break. Fifteen lines followed
                // by a final newline give sixteen parts and exceed HELPTEXT_MAX_LINES.
                var lines = helpText.Split('\n');

                if (lines.Count() > DisplayValidationHelper.HELPTEXT_MAX_LINES)
                {
                    var msgTooManyLines = string.Format(BusinessLocalizationResources.HelpTextTooManyLines, ownerPage.PageName);
                    errors.Add(new Tuple<DeviceMessageLevel, string>(DeviceMessageLevel.Error, msgTooManyLines));
                }

                //find first char non ASCII
                var searchCount = helpText.IsSerializable(!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsDisplayStep3(DisplayHelper.CurrentFunctionalLevel), '\r', '\n');
                // IsSerializable is treated as giving the index of the first offending character,
                // or -1 when there is none. The flag passed is the negation of
                // SupportsDisplayStep3 for the current functional level, and this check also
                // passes '\r' and '\n', which the title and button checks do not.
                if (searchCount != -1)
                {
                    // Only the single offending character is quoted in the message, taken with
                    // Substring(searchCount, 1) together with the page name.
                    var nonAsciiChar = string.Format(LocalizationResources.DisplayPageHelpTextWithNonAsciiChars, ownerPage.PageName, helpText.Substring(searchCount, 1));
                    // Non-serializable characters give a Warning and too many lines an Error; both
                    // count the same toward the return value.
                    errors.Add(new Tuple<DeviceMessageLevel, string>(DeviceMessageLevel.Warning, nonAsciiChar));
                }
            }

            // Any entry, warning or error, makes the result false; the level stored in each tuple
            // is the only way to tell them apart.
            return errors.Count == 0;
        }

        /// <summary>
        /// Determines whether [is valid title] [the specified title].
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="ownerPage">The owner page.</param>
        /// <param name="errors">The errors.</param>
        /// <returns>
        ///   <c>true</c> if [is valid title] [the specified title]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidTitle(string title, DisplayPage ownerPage, out List<Tuple<DeviceMessageLevel, string>> errors)
        {
            // Titles get only the character check, with no length or line limit; a null or empty
            // title returns true.
            errors = new List<Tuple<DeviceMessageLevel, string>>();

            if (!String.IsNullOrEmpty(title))
            {
                //find first char non ASCII
                var searchCount = title.IsSerializable(!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsDisplayStep3(DisplayHelper.CurrentFunctionalLevel));
                // As in IsValidHelpText, -1 means no offending character; otherwise the character
                // at that index is quoted in a Warning together with the page name.
                if (searchCount != -1)
                {
                    var nonAsciiChar = string.Format(LocalizationResources.DisplayPageTitleWithNonAsciiChars, ownerPage.PageName, title.Substring(searchCount, 1));
                    errors.Add(new Tuple<DeviceMessageLevel, string>(DeviceMessageLevel.Warning, nonAsciiChar));
                }
            }

            // A warning alone is enough to return false.
            if (errors.Count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [is valid button text] [the specified button text].
        /// </summary>
        /// <param name="buttonText">The button text.</param>
        /// <param name="buttonId">The button id.</param>
        /// <param name="ownerPage">The owner page.</param>
        /// <param name="errors">The errors.</param>
        /// <returns>
        ///   <c>true</c> if [is valid button text] [the specified button text]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidButtonText(string buttonText, ButtonId buttonId, DisplayPage ownerPage, out List<Tuple<DeviceMessageLevel, string>> errors)
        {
            // Same character check as IsValidTitle, except that the message also names the button
            // through ButtonId.ToString().
            errors = new List<Tuple<DeviceMessageLevel, string>>();

            if (!String.IsNullOrEmpty(buttonText))
            {
                //find first char non ASCII
                var searchCount = buttonText.IsSerializable(!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsDisplayStep3(DisplayHelper.CurrentFunctionalLevel));
                if (searchCount != -1)
                {
                    var nonAsciiChar = string.Format(LocalizationResources.DisplayButtonTextWithNonAsciiChars, buttonId.ToString(), ownerPage.PageName, buttonText.Substring(searchCount, 1));
                    errors.Add(new Tuple<DeviceMessageLevel, string>(DeviceMessageLevel.Warning, nonAsciiChar));
                }
            }

            if (errors.Count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Returns whether or not an address is present in the machinebasic PLC environment.
        /// </summary>
        /// <param name="ioString">The address.</param>
        /// <returns>True if address is present</returns>
        public static bool IsAddressPresent(string ioString)
        {
            // The initial true is overwritten through the out parameter. The result is true only
            // when ContainsAddress succeeds and the flag it returns is also true; an unknown
            // address gives false whatever the flag holds.
            var isPresent = true;
            if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(ioString, out isPresent))
            {
                return isPresent;
            }

            return false;
        }

        /// <summary>
        ///     Determines whether the address passed is valid according to the type of variable.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="functionType"></param>
        /// <returns></returns>
        public static bool IsValidFunctionVariable(string address, FunctionType functionType)
        {
            // Maps the function type to the set of address patterns it allows and matches the text
            // against them; any function type not listed returns false. For example, %MW5 passes
            // for Pulse but not for Local, while %MW5:X3 passes for Local because the M flag also
            // admits bit-of-word addresses.
            switch (functionType)
            {
                // If it is a variable of input output, then the type must be %Q or %I
                case FunctionType.Animation_Output:
                case FunctionType.Animation_Input:
                    return IsValidVariableType(address, DisplayVariableTypeAllowedEnum.I | DisplayVariableTypeAllowedEnum.Q);

                // If it is a variable of system, then the type must be M or S or Q
                case FunctionType.Local:
                    return IsValidVariableType(address, DisplayVariableTypeAllowedEnum.Q | DisplayVariableTypeAllowedEnum.M | DisplayVariableTypeAllowedEnum.S);

                // If it is a variable of input display, then the type can be all (except %KW)
                case FunctionType.Global:
                    return IsValidVariableType(address, DisplayVariableTypeAllowedEnum.Q | DisplayVariableTypeAllowedEnum.QW | DisplayVariableTypeAllowedEnum.M | DisplayVariableTypeAllowedEnum.S | DisplayVariableTypeAllowedEnum.MW | DisplayVariableTypeAllowedEnum.MD | DisplayVariableTypeAllowedEnum.SW);

                // If it is a variable of output, then the type is a word (QW or MW or MD)
                case FunctionType.Pulse:
                    return IsValidVariableType(address, DisplayVariableTypeAllowedEnum.QW | DisplayVariableTypeAllowedEnum.MW | DisplayVariableTypeAllowedEnum.MD);
            }
            return false;
        }

        /// <summary>
        ///     Determines whether the address passed is valid according to the type of variable.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="functionType"></param>
        /// <returns></returns>
        public static bool IsValidFunctionValue(string address, FunctionType functionType)
        {
            // Only Global and Pulse accept a value. Global allows every pattern that the all
            // combination enables, and Pulse only plain %MW words, with no :X bit form because M
            // is not set. Other types return false.
            switch (functionType)
            {
                // If it is a variable of input display, then the type can be all
                case FunctionType.Global:
                    return IsValidVariableType(address, DisplayVariableTypeAllowedEnum.all);

                // If it is a variable of output, then the type is a word (MW)
                case FunctionType.Pulse:
                    return IsValidVariableType(address, DisplayVariableTypeAllowedEnum.MW);
            }
            return false;
        }

        /// <summary>
        ///     Determines whether there is such a variable exist in PLC opject Context and need such a type.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static bool IsValidVariable(string address, DisplayVariableTypeAllowedEnum typeAllowed)
        {
            // Unlike IsAddressPresent, this ignores the presence flag from ContainsAddress: the
            // address only has to be known to the PLC object set and match one of the allowed
            // patterns.
            var isPresent = true;
            return SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(address, out isPresent) && IsValidVariableType(address, typeAllowed);
        }

        /// <summary>
        ///     Determines whether the address passed to match the regular expression corresponding to the type of variable.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="typeAllowed"></param>
        /// <returns></returns>
        public static bool IsValidVariableType(string s, DisplayVariableTypeAllowedEnum typeAllowed)
        {
            // Null or empty text is never valid.
            if (string.IsNullOrEmpty(s))
                return false;
            var finalPattern = "";

            #region Discr-Analog-IO

            // Each allowed flag appends its pattern as one more alternative joined with '|'. Every
            // pattern carries its own ^ and $ anchors, so each alternative must still match the
            // whole text: for I|Q the result is the mI pattern, '|', then the mQ pattern. The test
            // requires every bit of the flag to be set in typeAllowed.
            if ((typeAllowed & DisplayVariableTypeAllowedEnum.I) == DisplayVariableTypeAllowedEnum.I)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mI : (finalPattern + "|" + mI);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.Q) == DisplayVariableTypeAllowedEnum.Q)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mQ : (finalPattern + "|" + mQ);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.IW) == DisplayVariableTypeAllowedEnum.IW)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mIW : (finalPattern + "|" + mIW);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.IWS) == DisplayVariableTypeAllowedEnum.IWS)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mIWS : (finalPattern + "|" + mIWS);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.QW) == DisplayVariableTypeAllowedEnum.QW)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mQW : (finalPattern + "|" + mQW);
            }
            if ((typeAllowed & DisplayVariableTypeAllowedEnum.QWS) == DisplayVariableTypeAllowedEnum.QWS)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mQWS : (finalPattern + "|" + mQWS);
            }

            #endregion Discr-Analog-IO

            #region Bits-Words

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.M) == DisplayVariableTypeAllowedEnum.M)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mM : (finalPattern + "|" + mM);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.S) == DisplayVariableTypeAllowedEnum.S)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mS : (finalPattern + "|" + mS);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.MW) == DisplayVariableTypeAllowedEnum.MW)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mMW : (finalPattern + "|" + mMW);
            }

            // The bit-of-word pattern is tied to M, not to MW. With MW alone %MW10:X2 is rejected;
            // with M alone it is accepted while %MW10 is not.
            if ((typeAllowed & DisplayVariableTypeAllowedEnum.M) == DisplayVariableTypeAllowedEnum.M)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mMWX : (finalPattern + "|" + mMWX);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.MD) == DisplayVariableTypeAllowedEnum.MD)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mMD : (finalPattern + "|" + mMD);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.KW) == DisplayVariableTypeAllowedEnum.KW)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mKW : (finalPattern + "|" + mKW);
            }

            if ((typeAllowed & DisplayVariableTypeAllowedEnum.SW) == DisplayVariableTypeAllowedEnum.SW)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mSW : (finalPattern + "|" + mSW);
            }

            #endregion Bits-Words

            #region Num

            // NUM accepts an optional minus sign and one to ten digits, as in -123. The pattern
            // does not check that the number fits any integer range.
            if ((typeAllowed & DisplayVariableTypeAllowedEnum.NUM) == DisplayVariableTypeAllowedEnum.NUM)
            {
                finalPattern = string.IsNullOrEmpty(finalPattern) ? mNUM : (finalPattern + "|" + mNUM);
            }

            #endregion Num

            // When no known flag is set there is no pattern, and the text is rejected instead of
            // being matched against an empty pattern, which would match anything.
            if (string.IsNullOrEmpty(finalPattern))
                return false;
            // A new Regex is built on each call. IgnoreCase makes %mw10 as valid as %MW10.
            var regex = new Regex(finalPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            return regex.Match(s).Success;
        }

        /// <summary>
        /// Turns typed text into a data object on csp. Text without a leading % is parsed as a
        /// constant; otherwise it is resolved through the PLC object set, and failing that through
        /// the discrete and analog I/O patterns. Returns true once a data object is set;
        /// unparseable constants return false with csp untouched. A null text throws at the Length
        /// access.
        /// </summary>
        public static bool SetVariableValueComplex(string _variableMonitored, JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.ParameterSelectorProperty csp, string errorKey, bool? IsDouble = false)
        {
            // tempAdd is the lookup form of the address: %IWS and %QWS prefixes are rewritten
            // case-insensitively to %IW and %QW, so %IWS1.2 becomes %IW1.2. Later code treats a
            // tempAdd that differs from the original text as the sign of a remote analog channel.
            var tempAdd = _variableMonitored;
            // The length test keeps Substring(1, 3) in range; texts of four characters or fewer
            // keep their form.
            if (_variableMonitored.Length > 4)
            {
                if (_variableMonitored.Substring(1, 3).Equals("IWS", StringComparison.InvariantCultureIgnoreCase))
                    tempAdd = "%IW" + _variableMonitored.Substring(4);
                if (_variableMonitored.Substring(1, 3).Equals("QWS", StringComparison.InvariantCultureIgnoreCase))
                    tempAdd = "%QW" + _variableMonitored.Substring(4);
            }

            if (!_variableMonitored.StartsWith("%"))
            {
                int result;
                // IsDouble selects the constant's range: null accepts only 0 or 1, true any Int32,
                // and false (the default) any Int16. For example, 40000 fails with false but
                // passes with true, and 2 passes with either but fails with null.
                if (!IsDouble.HasValue)
                {
                    if (!Int32.TryParse(_variableMonitored, out result))
                        return false;
                    if (result > 1 || result < 0)
                        return false;

                    // Every accepted constant, whatever its range, is wrapped in a
                    // WordValueViewModel.
                    csp.SetDataObject(new WordValueViewModel(result));
                    return true;
                }

                if ((bool)IsDouble)
                {
                    int resultDouble;
                    if (!Int32.TryParse(_variableMonitored, out resultDouble))
                        return false;
                    if (resultDouble > Int32.MaxValue || resultDouble < Int32.MinValue)
                        return false;

                    csp.SetDataObject(new WordValueViewModel(resultDouble));
                    return true;
                }
                Int16 resultShort;
                if (!Int16.TryParse(_variableMonitored, out resultShort))
                    return false;
                if (resultShort > Int16.MaxValue || resultShort < Int16.MinValue)
                    return false;

                csp.SetDataObject(new WordValueViewModel(resultShort));
                return true;
            }
            // The lookup uses the rewritten, upper-cased address, so neither letter case nor the S
            // of a remote analog word changes which PLC object is found.
            var obj = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(tempAdd.ToUpperInvariant(), false, true);
            if (obj == null)
            {
                // An address unknown to the PLC object set can still be accepted by its shape. The
                // discrete pattern is case-sensitive and allows any number of digits; %I0.3 gives
                // a BitInput with Module 0 and Channel 3, taken from the text after the
                // two-character prefix.
                var regexIO = new Regex(DiscretIORegularExpression);
                if (regexIO.IsMatch(_variableMonitored))
                {
                    var array = _variableMonitored.Substring(2).Split('.');
                    csp.SetDataObject(new IOBitVariableViewModel
                    {
                        IO = _variableMonitored.StartsWith("%I") ? IOType.BitInput : IOType.BitOutput,
                        Module = Int32.Parse(array[0]),
                        Channel = Int32.Parse(array[1])
                    });
                    return true;
                }

                // The analog shape is %IW, %QW, %IWS or %QWS followed by module.channel. Module
                // and channel come from tempAdd after its three-character prefix, so %QWS2.1 and
                // %QW2.1 both give Module 2 and Channel 1. The first is marked remote because
                // tempAdd was rewritten; the second is local.
                var regexaIO = new Regex(AnalogIORegularExpression);
                if (regexaIO.IsMatch(_variableMonitored))
                {
                    var array = tempAdd.Substring(3).Split('.');
                    if (tempAdd == _variableMonitored)
                    {
                        csp.SetDataObject(new IOVariableViewModel
                        {
                            IO = _variableMonitored.StartsWith("%I")
                                ? IOType.LocalAnalogInput
                                : IOType.LocalAnalogOutput,
                            Module = Int32.Parse(array[0]),
                            Channel = Int32.Parse(array[1])
                        });
                    }
                    else
                    {
                        csp.SetDataObject(new IOVariableViewModel
                        {
                            IO = _variableMonitored.StartsWith("%I")
                                ? IOType.RemoteAnalogInput
                                : IOType.RemoteAnalogOutput,
                            Module = Int32.Parse(array[0]),
                            Channel = Int32.Parse(array[1])
                        });
                    }

                    return true;
                }

                // Text that matches no known object and neither I/O shape is stored as an error
                // data object holding the raw text and the caller's errorKey; the method then
                // falls through to return false.
                csp.SetDataObject(new ErrorParameterViewModel { Value = _variableMonitored, ErrorKey = errorKey });
            }
            else
            {
                // For a known object, its PLC type picks the data object rather than the text.
                // Discrete channels parse module and channel from the text after the two-character
                // prefix, so the text must read like %In.m or %Qn.m, or Int32.Parse throws.
                if (obj is DiscretInput)
                {
                    var array = _variableMonitored.Substring(2).Split('.');
                    csp.SetDataObject(new IOBitVariableViewModel
                    {
                        IO = IOType.BitInput,
                        Module = Int32.Parse(array[0]),
                        Channel = Int32.Parse(array[1])
                    });
                    return true;
                }
                if (obj is DiscretOutput)
                {
                    var array = _variableMonitored.Substring(2).Split('.');
                    csp.SetDataObject(new IOBitVariableViewModel
                    {
                        IO = IOType.BitOutput,
                        Module = Int32.Parse(array[0]),
                        Channel = Int32.Parse(array[1])
                    });
                    return true;
                }

                // For analog objects, input or output comes from the object's IsInput flag, while
                // local or remote again depends on whether tempAdd was rewritten.
                if (obj is AnalogIO)
                {
                    var array = tempAdd.Substring(3).Split('.');
                    if (tempAdd == _variableMonitored)
                    {
                        csp.SetDataObject(new IOVariableViewModel
                        {
                            IO = (obj as AnalogIO).IsInput
                                ? IOType.LocalAnalogInput
                                : IOType.LocalAnalogOutput,
                            Module = Int32.Parse(array[0]),
                            Channel = Int32.Parse(array[1])
                        });
                    }
                    else
                    {
                        csp.SetDataObject(new IOVariableViewModel
                        {
                            IO = (obj as AnalogIO).IsInput
                                ? IOType.RemoteAnalogInput
                                : IOType.RemoteAnalogOutput,
                            Module = Int32.Parse(array[0]),
                            Channel = Int32.Parse(array[1])
                        });
                    }

                    return true;
                }

                // System bits and memory bits share MemoryBit. The object's own address prefix
                // picks System or MemoryBit, and the index is the text after two characters, so
                // %S12 gives System with Address 12.
                if (obj is MemoryBit)
                {
                    csp.SetDataObject(new MemoryVariableViewModel
                    {
                        Memory = (obj as MemoryBit).Address.StartsWith("%S") ? MemoryType.System : MemoryType.MemoryBit,
                        Address = Int32.Parse(_variableMonitored.Substring(2))
                    });
                    return true;
                }

                if (obj is MemoryWord)
                {
                    // A :X suffix selects a single bit of a memory word, and the test is
                    // case-insensitive here. For %MW10:X3, the first replace strips %MW10:X and
                    // leaves 3 as the bit index. The second strips :X3 and leaves %MW10, whose
                    // text after three characters gives Address 10.
                    if (tempAdd.ToUpperInvariant().Contains(":X"))
                    {
                        var realBitIndex = Regex.Replace(tempAdd, @"^%MW[0-9]{1,4}\:X", "", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        var realAddress = Regex.Replace(tempAdd, @"\:X[0-9]{1,2}$", "", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        // If TryParse fails, parsedBit stays 0, so the bit index becomes 0.
                        UInt16 parsedBit = 0;
                        UInt16.TryParse(realBitIndex, out parsedBit);
                        csp.SetDataObject(new MemoryVariableViewModel
                        {
                            Memory = MemoryType.MemoryWord,
                            Address = Int32.Parse(realAddress.Substring(3)),
                            IsBit = true,
                            BitIndex = parsedBit
                        });
                        (csp.DataObject as MemoryVariableViewModel).BitIndex = parsedBit;
                        (csp.DataObject as MemoryVariableViewModel).IsBit = true;
                    }
                    else
                    {
                        // Without a bit suffix the address is the text after %MW, so %MW25 gives
                        // Address 25.
                        csp.SetDataObject(new MemoryVariableViewModel
                        {
                            Memory = MemoryType.MemoryWord,
                            Address = Int32.Parse(_variableMonitored.Substring(3))
                        });
                    }

                    return true;
                }

                if (obj is SystemWord)
                {
                    // Same split as for memory words but typed SystemWord, so %SW7:X1 gives
                    // Address 7 and BitIndex 1. Here Contains and both replacements are
                    // case-sensitive.
                    if (tempAdd.Contains(":X"))
                    {
                        var realBitIndex = Regex.Replace(tempAdd, @"^%SW[0-9]{1,4}\:X", "");
                        var realAddress = Regex.Replace(tempAdd, @"\:X[0-9]{1,2}$", "");
                        UInt16 parsedBit = 0;
                        UInt16.TryParse(realBitIndex, out parsedBit);
                        csp.SetDataObject(new MemoryVariableViewModel
                        {
                            Memory = MemoryType.SystemWord,
                            Address = Int32.Parse(realAddress.Substring(3)),
                            IsBit = true,
                            BitIndex = parsedBit
                        });
                        (csp.DataObject as MemoryVariableViewModel).BitIndex = parsedBit;
                        (csp.DataObject as MemoryVariableViewModel).IsBit = true;
                    }
                    else
                    {
                        csp.SetDataObject(new MemoryVariableViewModel
                        {
                            Memory = MemoryType.SystemWord,
                            Address = Int32.Parse(_variableMonitored.Substring(3))
                        });
                    }

                    return true;
                }

                // Double words and constant words take the address from the text after their
                // three-character prefix, so %MD4 gives Address 4 and %KW9 gives Address 9.
                if (obj is MemoryDoubleWord)
                {
                    csp.SetDataObject(new MemoryVariableViewModel
                    {
                        Memory = MemoryType.MemoryDoubleWord,
                        Address = Int32.Parse(_variableMonitored.Substring(3))
                    });
                    return true;
                }

                if (obj is ConstantWord)
                {
                    csp.SetDataObject(new MemoryVariableViewModel
                    {
                        Memory = MemoryType.ConstantWord,
                        Address = Int32.Parse(_variableMonitored.Substring(3))
                    });
                    return true;
                }
            }

            // Reached for a known object of a type not handled above, and after the error data
            // object has been set.
            return false;
        }
        /// <summary>
        /// The keypad font is created on first access and kept in _font, so all keypad measurements
        /// share one instance.
        /// </summary>
        public static Font Font
        {
            get
            {
                return _font ?? (_font = new Font(new FontFamily(KeypadFont), KeypadFontSize, KeypadFontStyle));
            }
        }

        /// <summary>
        /// MeasureTrailingSpaces makes trailing spaces count toward the width, so a text ending in
        /// spaces can be too wide even when its visible characters fit.
        /// </summary>
        public static StringFormat StringFormat
        {
            get
            {
                return _stringFormat ?? (_stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces));
            }
        }
        
        /// <summary>
        /// Trims keypad text after an edit so its measured width fits maxWidth, and returns the
        /// caret position to use. Only the first change in e is considered; with no change or an
        /// empty value, the text comes back unchanged and the caret is 0.
        /// </summary>
        public static String ShrinkToFitKeyPadControl(String value, int maxWidth, TextChangedEventArgs e, out int newCarretIndex)
        {
            newCarretIndex = 0; var countToSub = 0; var tc = e.Changes.FirstOrDefault();
            if (tc != null && !string.IsNullOrEmpty(value))
            {
                // The 1x1 bitmap only provides a Graphics object to measure with; nothing is drawn
                // on it.
                using (Bitmap bmp = new Bitmap(1, 1))
                {
                    using (Graphics graphics = Graphics.FromImage(bmp))
                    {
                        while (maxWidth < Size.Ceiling(graphics.MeasureString(value.Substring(0, value.Length - countToSub), Font, PointF, StringFormat)).Width) ++countToSub;
                    }
                }
                // The first pass drops characters from the end until the width is at most
                // maxWidth. If any were dropped, the truncated text is returned and the caret
                // moves back by the same count: with Offset 3, AddedLength 2 and two characters
                // cut, the caret lands at 3.
                if (countToSub != 0)
                {
                    newCarretIndex = tc.Offset + tc.AddedLength - countToSub;
                    return value.Substring(0, value.Length - countToSub);
                }
                else
                {
                    // If nothing was dropped, the text may still be exactly maxWidth wide, which
                    // the second pass rejects because it needs a width strictly below the limit.
                    // The text is split at the end of the inserted part; what follows is kept, and
                    // characters are dropped from the end of the inserted part.
                    newCarretIndex = tc.Offset + tc.AddedLength;
                    var addedLength = tc.AddedLength;
                    // For ABCDEF with Offset 2 and AddedLength 2, checkedValue is ABCD,
                    // notCheckedValue is EF and the caret starts at 4. A pure deletion
                    // (AddedLength 0) puts the whole text in checkedValue.
                    var notCheckedValue = addedLength != 0 ? value.Substring(tc.Offset + addedLength) : string.Empty;
                    // If the kept tail ends in whitespace, the first too-wide round trims that
                    // trailing whitespace instead of dropping an inserted character.
                    var endBySpace = !String.IsNullOrEmpty(notCheckedValue) && Char.IsWhiteSpace(notCheckedValue, notCheckedValue.Length - 1);
                    var checkedValue = addedLength != 0 ? value.Substring(0, tc.Offset + addedLength) : value;
                    using (Bitmap bmp = new Bitmap(1, 1))
                    {
                        using (Graphics graphics = Graphics.FromImage(bmp))
                        {
                            while (!string.IsNullOrEmpty(checkedValue))
                            {
                                var measuredSizeOfString = graphics.MeasureString(checkedValue + notCheckedValue, Font, PointF, StringFormat);
                                var sizeInt = Size.Ceiling(measuredSizeOfString);
                                // As soon as the combined text is narrower than maxWidth it is
                                // returned, with the caret capped at its length.
                                if (sizeInt.Width < maxWidth)
                                {
                                    var result = checkedValue + notCheckedValue;
                                    if (result.Length < newCarretIndex) newCarretIndex = result.Length;

                                    return result;
                                }
                                else if (endBySpace) {
                                    notCheckedValue = notCheckedValue.TrimEnd();
                                    endBySpace    = false;
                                }
                                else
                                {
                                    // Otherwise the last character of the checked part is removed
                                    // and the caret moves back one, so ABCD plus EF becomes ABC
                                    // plus EF with the caret at 3.
                                    checkedValue = checkedValue.Substring(0, checkedValue.Length - 1);
                                    newCarretIndex--;
                                }
                            }
                        }
                    }
                    // Reached only when the checked part has been emptied; the result is then just
                    // the kept tail, returned without a further width check.
                    value = checkedValue + notCheckedValue;
                }
            }
            return value;
        }

        /// <summary>
        /// Measures with the same font and format as ShrinkToFitKeyPadControl. A width equal to
        /// maxWidth counts as not fitting, and a null value throws ArgumentNullException.
        /// </summary>
        public static bool IsFittingKeyPad(string value, int maxWidth)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            using (Bitmap bmp = new Bitmap(1, 1))
            {
                using (Graphics graphics = Graphics.FromImage(bmp))
                {
                    //maxwidth is related to the control name box, normaly we have to measure it 
                    //for this we can use this constant DisplayValidationHelper.MaxWidthForR3R4
                    SizeF measuredSizeOfString = graphics.MeasureString(value, Font, PointF, StringFormat);
                    Size sizeInt = Size.Ceiling(measuredSizeOfString);
                    if (sizeInt.Width < maxWidth)
                        return true;
                    else
                        return false;
                }
            }
        }

        #region Variables

        /// <summary>
        /// Filled on first use by the Font property and then shared by every call.
        /// </summary>
        private static Font _font;

        /// <summary>
        /// Filled on first use by the StringFormat property in the same way.
        /// </summary>
        private static StringFormat _stringFormat;

        #endregion Variables

        #endregion Methods
    }
}
