using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Text; 
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources; 

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IntelliSense.Models 
{ 
    /// <summary>
    /// Encapsulates information for a Function in the Intellisense Functions
    /// List
    /// </summary>
    public class FunctionIntelliSenseDescriptor
    {
        /// <summary>
        /// Set once by the constructors; also used to build the usage resource keys, so renaming it
        /// changes which localized usage strings are found.
        /// </summary>
        private readonly string _functionIdentifier;
        private readonly string _descriptionResourceKey;
        private readonly bool _useParenthesis;
        /// <summary>
        /// Never assigned in the shown code, so LocalizedDescription only returns it if something
        /// else sets it; otherwise the resource lookup runs on every read.
        /// </summary>
        private string _localizedDescription;
        private readonly FunctionIntelliSenseType _functionType;
        private readonly List<string> _functionUsageDescriptionResourceKeys; 
        /// <summary>
        /// Lazily filled by LocalizedUsageDescriptions on first read and reused afterwards, so
        /// later resource or culture changes are not picked up.
        /// </summary>
        private List<string> _functionUsageLocalizedDescriptions; 
        private readonly string _helpSectionId; 

        /// <summary>
        /// Initializes various properties for IntelliSense Function
        /// </summary>
        /// <param name="identifier">Identifier name of the Builtin Function</param>
        /// <param name="type">Identifies the type of function and method of obtaining the description</param> 
        /// <param name="functionUsageDescriptionResourceKeys">Represents the name of the Resource that provides Localized description for function Usage</param> 
        internal FunctionIntelliSenseDescriptor(string identifier, FunctionIntelliSenseType type, 
                                                List<string> functionUsageDescriptionResourceKeys)
            : this(identifier, type, functionUsageDescriptionResourceKeys, true)
        {
        }

        /// <summary>
        /// Initializes various properties for IntelliSense Function
        /// </summary>
        /// <param name="identifier">Identifier name of the Builtin Function</param>
        /// <param name="type">Identifies the type of function and method of obtaining the description</param> 
        /// <param name="functionUsageDescriptionResourceKeys">Represents the name of the Resource that provides Localized description for function Usage</param> 
        /// <param name="useParenthesis">Whether parenthesis should be inserted</param>
        internal FunctionIntelliSenseDescriptor(string identifier, FunctionIntelliSenseType type, 
                                                List<string> functionUsageDescriptionResourceKeys, bool useParenthesis)
            : this(identifier, "IntelliSense" + identifier + "Description", type, functionUsageDescriptionResourceKeys, useParenthesis, identifier)
        {
        }

        /// <summary>
        /// Initializes various properties for IntelliSense Function
        /// </summary>
        /// <param name="identifier">Identifier name of the Builtin Function</param>
        /// <param name="descriptionResourceKey">Represents the name of the Resource that provides Localized description for function</param>
        /// <param name="type">Identifies the type of function and method of obtaining the description</param>
        /// <param name="functionUsageDescriptionResourceKeys">Represents the name of the Resource that provides Localized description for function Usage</param> 
        /// <param name="useParenthesis">Whether parenthesis should be inserted</param>
        /// <param name="helpSectionId">Identifier name of the corresponding Help</param> 
        internal FunctionIntelliSenseDescriptor(string identifier, string descriptionResourceKey, FunctionIntelliSenseType type, 
            List<string> functionUsageDescriptionResourceKeys, bool useParenthesis, string helpSectionId)
        {
            // The descriptor keeps the caller's key list rather than a copy; for user functions
            // that same list is later returned as the usage descriptions.
            _functionIdentifier = identifier;
            _descriptionResourceKey = descriptionResourceKey;
            _functionType = type;
            _functionUsageDescriptionResourceKeys = functionUsageDescriptionResourceKeys; 
            _useParenthesis = useParenthesis;
            _helpSectionId = helpSectionId; 
        }

        /// <summary>
        /// Initializes various properties for IntelliSense Function
        /// </summary>
        /// <param name="identifier">Identifier name of the Builtin Function</param>
        /// <param name="descriptionResourceKey">Represents the name of the Resource that provides Localized description for function</param> 
        /// <param name="type">Identifies the type of function and method of obtaining the description</param>
        /// <param name="functionUsageDescriptionResourceKeys">Represents the name of the Resource that provides Localized description for function Usage</param> 
        internal FunctionIntelliSenseDescriptor(string identifier, string descriptionResourceKey, FunctionIntelliSenseType type, 
            List<string> functionUsageDescriptionResourceKeys)
            : this(identifier, descriptionResourceKey, type, functionUsageDescriptionResourceKeys, true, identifier)
        {
        }

        /// <summary>
        /// Initializes various properties for IntelliSense User Function
        /// </summary>
        /// <param name="identifier">Identifier name of the Builtin Function</param>
        /// <param name="descriptionResourceKey">Represents the name of the Resource that provides Localized description</param>
        /// <param name="functionUsageDescriptionResourceKeys">Represents the name of the Resource that provides Localized description</param> 
        /// <param name="useParenthesis">Decides whether parenthesis need to be used</param>
        internal FunctionIntelliSenseDescriptor(string identifier, string descriptionResourceKey, 
                                                List<string> functionUsageDescriptionResourceKeys, bool useParenthesis)
            : this(identifier, descriptionResourceKey, FunctionIntelliSenseType.FunctionTypeUserFunction, 
                                functionUsageDescriptionResourceKeys, useParenthesis, identifier)
        {
        }

        /// <summary>
        /// Initializes various properties for IntelliSense Function
        /// </summary>
        /// <param name="identifier">Identifier name of the Builtin Function</param>
        /// <param name="descriptionResourceKey">Represents the name of the Resource that provides Localized description for function</param>
        /// <param name="type">Identifies the type of function and method of obtaining the description</param>
        /// <param name="functionUsageDescriptionResourceKeys">Represents the name of the Resource that provides Localized description for function Usage</param> 
        /// <param name="helpSectionId">Represents help Section Id</param> 
        internal FunctionIntelliSenseDescriptor(string identifier, string descriptionResourceKey, FunctionIntelliSenseType type, 
                                                List<string> functionUsageDescriptionResourceKeys, string helpSectionId)
            : this(identifier, descriptionResourceKey, type, functionUsageDescriptionResourceKeys, true, helpSectionId)
        {
        }

        /// <summary>
        /// Provides the identifier of the builtin IntelliSense Function
        /// </summary>
        public string FunctionIdentifier
        {
            get
            {
                return _functionIdentifier;
            }
        }

        /// <summary>
        /// Provides Help Section Id for the Function
        /// </summary>
        public string HelpSectionId
        {
            get 
            {
                return _helpSectionId;
            }
        }

        /// <summary>
        /// Provides the Localized Function description of the builtin IntelliSense Function
        /// </summary>
        public string LocalizedDescription
        {
            get
            {
                if (Type == FunctionIntelliSenseType.FunctionTypeUserFunction)
                {
                    // For user functions the description key field holds the description text
                    // itself, not a resource name, so it is returned as is.
                    if (string.IsNullOrEmpty(_descriptionResourceKey))
                    {
                        return LocalizationResources.NoUserFunctionDescription;
                    }

                    return _descriptionResourceKey;                    
                }

                if (_localizedDescription != null)
                {
                    return _localizedDescription;
                }

                // ResourceManager.GetString returns null when no resource has this key, so a
                // builtin without a description entry yields null here, not an empty string.
                if (_descriptionResourceKey != null)
                {
                    return LocalizationResources.ResourceManager.GetString(_descriptionResourceKey);
                }
                
                // Reached only when no key was given, for example through a constructor that
                // passes a null descriptionResourceKey.
                return String.Empty;
            }
        }

        /// <summary>
        /// Identifies the type of function
        /// </summary>
        public FunctionIntelliSenseType Type
        { 
            get 
            { 
                return _functionType; 
            } 
        }

        /// <summary>
        /// Provides the Localized Function Usage descriptions of the builtin Intellisense Function
        /// </summary>
        public List<string> LocalizedUsageDescriptions 
        { 
            get 
            {
                if (_functionUsageLocalizedDescriptions == null) 
                {
                    // For builtin functions each usage key is expanded to "IntelliSense" +
                    // identifier + "Usage" + key; identifier "ABS" with key "1" looks up
                    // "IntelliSenseABSUsage1". A null key list throws here for builtins, and for
                    // user functions null is stored and returned, so the lookup repeats on each
                    // read.
                    return _functionUsageLocalizedDescriptions 
                        = Type == FunctionIntelliSenseType.FunctionTypeUserFunction ? 
                            _functionUsageDescriptionResourceKeys :
                             _functionUsageDescriptionResourceKeys
                            .Select(key => LocalizationResources.ResourceManager.GetString("IntelliSense" + _functionIdentifier + "Usage" + key)).ToList(); 
                } 

                return _functionUsageLocalizedDescriptions; 
            } 
        } 

        /// <summary>
        /// Decides whether Parenthesis should be added in case of Function Call
        /// </summary>
        public bool UseParenthesis
        {
            get 
            {
                return _useParenthesis;
            }
        }
    }
}
