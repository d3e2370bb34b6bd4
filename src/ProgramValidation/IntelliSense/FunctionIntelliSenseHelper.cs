/*
 * Keeps a static, in-memory catalogue of function descriptors for completion suggestions: built-in
 * functions with their family flags and signature variants, followed by the user functions of the
 * current project. The static constructor calls Init, which clears and refills both the descriptor
 * list and the list of function families. Init reads
 * SoMachineBasicContext.Instance.CurrentProject, so a current project must exist when the class is
 * first used. GetMatchingFunctions filters the shared list by a case-insensitive prefix and sorts
 * by identifier, while the Add, Remove and Edit methods keep user-function entries in step with
 * the project as functions are created, deleted, renamed or changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IntelliSense.Models;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IntelliSense
{
    /// <summary>
    /// Class which manages intelliSense for functions
    /// </summary>
    public static class FunctionIntelliSenseHelper
    {
        /// <summary>
        /// Built-in descriptors come first, then user functions. Insertion order does not matter to
        /// callers because GetMatchingFunctions always sorts by identifier. The field is readonly
        /// but its contents are rebuilt by Init and changed by the user-function methods.
        /// </summary>
        private static readonly List<FunctionIntelliSenseDescriptor> _allDescriptors = new List<FunctionIntelliSenseDescriptor>();

        /// <summary>
        /// Not readonly because Init replaces it with a sorted copy. A reference obtained from
        /// GetAllTypes before a later Init is cleared and refilled in enum declaration order rather
        /// than in the sorted order.
        /// </summary>
        private static List<FunctionIntelliSenseType> _allTypes = new List<FunctionIntelliSenseType>();

        static FunctionIntelliSenseHelper()
        {
            // Runs on first access to any member. If Init throws here, for example with no current
            // project, the runtime reports a TypeInitializationException and the class cannot be
            // used for the rest of the application domain.
            Init();
        }

        /// <summary>
        /// Builds the function descriptors and the sorted list of function types
        /// </summary>
        public static void Init()
        {
            // Clearing both lists first lets Init be called again, for example after the current
            // project changes, without leaving stale or duplicate entries.
            _allDescriptors.Clear();
            _allTypes.Clear();

            InitializeHelper();

            // Every named value of the enum is added, whether or not any descriptor uses it.
            foreach (FunctionIntelliSenseType type in Enum.GetValues(typeof(FunctionIntelliSenseType)))
            {
                _allTypes.Add(type);
            }

            // Sorted by the localized display text, so the order depends on the UI culture in
            // effect when Init runs and is not refreshed if the language changes later.
            _allTypes = _allTypes.OrderBy(EnumLocalizationHelper.GetEnumMemberLocalization).ToList();
        }

        /// <summary>
        /// Registers the fixed built-in set and then the project's user functions. User functions
        /// go through AddUserFunction, so one whose name equals a built-in identifier, ignoring
        /// case, is not added.
        /// </summary>
        private static void InitializeHelper()
        {
            // identifier, function family
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("SQRT", FunctionIntelliSenseType.FunctionTypeNumericalProcessing | FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Word", "Double", "Float" }));
            // The optional fourth argument is false here, as it is for DEC, PID, EXCH and REM. For
            // user functions the same position receives whether the function has any parameters.
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("INC", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }, false));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("DEC", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }, false));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ABS", FunctionIntelliSenseType.FunctionTypeNumericalProcessing | FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("NOT", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("SHL", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("SHR", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ROL", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ROR", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("BTI", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ITB", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("LW", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("HW", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("CONCATW", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "WordImmediate", "WordWord", "ImmediateImmediate", "ImmediateWord" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("DWORD", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word" }));

            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("LOG", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("LN", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("TRUNC", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("EXP", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("EXPT", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Immediate", "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("SIN", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("COS", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("TAN", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ASIN", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ACOS", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ATAN", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("DEG_TO_RAD", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("RAD_TO_DEG", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("INT_TO_REAL", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("DINT_TO_REAL", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("REAL_TO_INT", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("REAL_TO_DINT", FunctionIntelliSenseType.FunctionTypeFloatingPoint, new List<string> { "Double" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ROUND", FunctionIntelliSenseType.FunctionTypeAscii, new List<string> { "Word" }));

            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ASCII_TO_INT", FunctionIntelliSenseType.FunctionTypeAscii, new List<string> { "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("INT_TO_ASCII", FunctionIntelliSenseType.FunctionTypeAscii, new List<string> { "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ASCII_TO_FLOAT", FunctionIntelliSenseType.FunctionTypeAscii, new List<string> { "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("FLOAT_TO_ASCII", FunctionIntelliSenseType.FunctionTypeAscii, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ASCII_TO_DINT", FunctionIntelliSenseType.FunctionTypeAscii, new List<string> { "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("DINT_TO_ASCII", FunctionIntelliSenseType.FunctionTypeAscii, new List<string> { "Double" }));

            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("SUM_ARR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("EQUAL_ARR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("EQUAL_STR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("FIND_EQR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("FIND_GTR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("FIND_LTR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("MAX_ARR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("MIN_ARR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("OCCUR_ARR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Double", "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ROL_ARR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "ImmediateDouble", "WordDouble", "ImmediateFloat", "WordFloat" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("ROR_ARR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "ImmediateDouble", "WordDouble", "ImmediateFloat", "WordFloat" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("SORT_ARR", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "ImmediateDouble", "WordDouble", "ImmediateFloat", "WordFloat" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("LKUP", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Word", "Immediate" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("MEAN", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Float" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("CONCAT", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "WordWord" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("LENGTH", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Word" }));

            // Each string in the list is one signature variant shown for the identifier. Functions
            // with several variants get one string per variant.
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("READ_IMM_IN", FunctionIntelliSenseType.FunctionTypeIoObject, new List<string> { "Immediate", "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("WRITE_IMM_OUT", FunctionIntelliSenseType.FunctionTypeIoObject, new List<string> { "Immediate", "Word" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("READ_IMM", FunctionIntelliSenseType.FunctionTypeIoObject, new List<string> { "HSC_P", "HSC_V" }));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("WRITE_IMM", FunctionIntelliSenseType.FunctionTypeIoObject, new List<string> { "HSC_P", "HSC_V" }));

            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("PID", FunctionIntelliSenseType.FunctionTypePid, new List<string> { "Integer" }, false));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("EXCH", FunctionIntelliSenseType.FunctionTypeCommunication, new List<string> { "Word1", "Word2", "Word3" }, false));

            // REM and SWAP are registered after the family groups. Their position has no effect
            // because results are sorted.
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("REM", FunctionIntelliSenseType.FunctionTypeNumericalProcessing, new List<string> { "Word", "Double" }, false));
            _allDescriptors.Add(new FunctionIntelliSenseDescriptor("SWAP", FunctionIntelliSenseType.FunctionTypeTable, new List<string> { "Word" }));

            // add user functions
            SoMachineBasicContext soMachineBasicContext = SoMachineBasicContext.Instance;
            // A null CurrentProject or SoftwareConfiguration causes a NullReferenceException on
            // the following member access.
            ProjectDescriptor project = soMachineBasicContext.CurrentProject;
            SoftwareConfiguration softwareConfiguration = project.SoftwareConfiguration;

            foreach (UserFunctionPou userFunctionPou in softwareConfiguration.UserFunctionPous)
            {
                // Each project user function is added with the same duplicate check as a function
                // created later.
                AddUserFunction(userFunctionPou);
            }
        }

        /// <summary>
        /// returns function identifiers in a list of string conform to beginning of function name given
        /// </summary>
        /// <param name="functionNameBeginning"> beginning of a function name entered by the user</param>
        /// <returns>list of function identifier of function starting the same way</returns>
        public static List<FunctionIntelliSenseDescriptor> GetMatchingFunctions(string functionNameBeginning)
        {
            // A null or empty prefix returns every descriptor, built-in and user, in identifier
            // order.
            if (string.IsNullOrEmpty(functionNameBeginning))
            {
                // A new list is returned, so callers can change it without affecting the
                // catalogue.
                return _allDescriptors.OrderBy(desc => desc.FunctionIdentifier).ToList();
            }

            // The first characters of each identifier are compared with the typed text, ignoring
            // case. For example, "si" keeps SIN because "SI" equals "si". An identifier no longer
            // than the typed text is compared whole, so it matches only on equal length: "SINX"
            // does not match SIN. The text is not trimmed, so a leading space matches nothing.
            return _allDescriptors.Where(
                desc => string.Equals(
                    functionNameBeginning,
                    desc.FunctionIdentifier.Length <= functionNameBeginning.Length ? desc.FunctionIdentifier : desc.FunctionIdentifier.Substring(0, functionNameBeginning.Length),
                    StringComparison.InvariantCultureIgnoreCase)).OrderBy(desc => desc.FunctionIdentifier).ToList();
        }

        /// <summary>
        /// returns available filters
        /// </summary>
        /// <returns>list of available filters</returns>
        public static List<FunctionIntelliSenseType> GetAllTypes()
        {
            // Returns the shared list itself, not a copy, so any change a caller makes is seen by
            // every later caller.
            return _allTypes;
        }

        /// <summary>
        /// Add a user function to intellisense
        /// </summary>
        /// <param name="userFunctionPou"> user function to add => add name and description</param>
        public static void AddUserFunction(UserFunctionPou userFunctionPou)
        {
            // The duplicate check runs against built-ins and user functions alike, ignoring case.
            // A name that is already present is silently ignored.
            bool functionAlreadyExist = _allDescriptors.Any(desc => desc.FunctionIdentifier.Equals(userFunctionPou.Name, StringComparison.InvariantCultureIgnoreCase));

            if (!functionAlreadyExist)
            {
                // This constructor overload takes the user function's description instead of a
                // family flag. The single signature string is built from the current parameters
                // and return value.
                _allDescriptors.Add(new FunctionIntelliSenseDescriptor(userFunctionPou.Name, userFunctionPou.Description, new List<string> { BuildUdfDefinition(userFunctionPou.Name, userFunctionPou) }, userFunctionPou.Parameters.Any()));
            }
        }

        /// <summary>
        /// Remove a user function from intellisense
        /// </summary>
        /// <param name="name"> identifier to remove</param>
        public static void RemoveUserFunction(string name)
        {
            // Removes every descriptor whose identifier equals the name, ignoring case, including
            // a built-in with that name. An unknown name removes nothing.
            _allDescriptors.RemoveAll(desc => desc.FunctionIdentifier.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Edit name of a user function in intelliSense
        /// </summary>
        /// <param name="newName">the name we wish to put in intelliSense list</param>
        /// <param name="userFunctionPou"> user function which is renamed</param>
        public static void EditUserFunctionName(string newName, UserFunctionPou userFunctionPou)
        {
            // The lookup uses the name the function has before the rename, so this must be called
            // before userFunctionPou.Name is changed to newName. SingleOrDefault throws if more
            // than one descriptor matches.
            FunctionIntelliSenseDescriptor functionIntelliSenseDescriptor = _allDescriptors.SingleOrDefault(desc => desc.FunctionIdentifier.Equals(userFunctionPou.Name, StringComparison.InvariantCultureIgnoreCase));

            // If no descriptor has the old name, nothing is added. A function that was never
            // registered stays absent.
            if (functionIntelliSenseDescriptor != null)
            {
                // The old entry is replaced rather than changed in place. The new one takes
                // newName together with the function's current description, signature and
                // parameter flag, and it is appended at the end, which sorting hides.
                _allDescriptors.Remove(functionIntelliSenseDescriptor);
                _allDescriptors.Add(new FunctionIntelliSenseDescriptor(newName, userFunctionPou.Description, new List<string> { BuildUdfDefinition(newName, userFunctionPou) }, userFunctionPou.Parameters.Any()));
            } 
        }

        /// <summary>
        /// Refresh a user function in intelliSense
        /// </summary>
        /// <param name="userFunctionPou"> user function which is edited</param>
        public static void EditUserFunction(UserFunctionPou userFunctionPou)
        {
            // Passing the current name makes the lookup and the rebuild use the same identifier.
            // This refreshes the description, signature and parameter flag without renaming.
            EditUserFunctionName(userFunctionPou.Name, userFunctionPou);
        }

        /// <summary>
        /// Uses the name argument rather than userFunctionPou.Name so that a rename can build the
        /// signature with the new name. For example, a Float return, the name Scale and parameters
        /// Word and Double give "&lt;Float&gt; := Scale (&lt;Word&gt;, &lt;Double&gt;)". Without a
        /// return value this becomes "Scale (&lt;Word&gt;, &lt;Double&gt;)".
        /// </summary>
        private static string BuildUdfDefinition(string name, UserFunctionPou userFunctionPou)
        {
            // The projection is lazy, so LocalizableType runs, and may throw, only when
            // string.Join enumerates the parameters below. With no parameters the parentheses are
            // left empty.
            IEnumerable<string> parameters = userFunctionPou.Parameters.Select(p => string.Format("{0}", LocalizableType(p.CompiledType)));

            if (userFunctionPou.ReturnValue != null)
            {
                // The return type is written first, followed by the assignment operator, in the
                // form of a call whose result is assigned.
                return string.Format("{0} := {1} ({2})", LocalizableType(userFunctionPou.ReturnValue.CompiledType), name, string.Join(", ", parameters));
            }

            return string.Format("{0} ({1})", name, string.Join(", ", parameters));
        }

        /// <summary>
        /// Maps only Word, Double and Float to localized text. Any other value throws
        /// ArgumentOutOfRangeException, which propagates out of AddUserFunction and the edit
        /// methods, and out of Init when it happens during project loading.
        /// </summary>
        private static string LocalizableType(UserFunctionObjectCompiledType type)
        {
            switch (type)
            {
                case UserFunctionObjectCompiledType.Word:
                    // The text comes from resources, so a signature is in the UI language in
                    // effect when it was built. It changes only when the descriptor is rebuilt.
                    return Common.CommonResources.LocalizationResources.enumWord;
                case UserFunctionObjectCompiledType.Double:
                    return Common.CommonResources.LocalizationResources.enumDouble;
                case UserFunctionObjectCompiledType.Float:
                    return Common.CommonResources.LocalizationResources.enumFloat;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
    }
}
