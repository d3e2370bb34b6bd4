/*
 * Builds the ordered list of parameter selector properties that a display function takes, chosen
 * by its FunctionType. Each property pairs a parameter name with the ContentTypes it may hold.
 * Some properties also narrow the allowed IO types and memory types, hide themselves, or start
 * with a NULL selection. Private static templates build the recurring shapes, and CreateSelector
 * combines them with one-off properties in a single switch. Each call builds fresh objects and no
 * state is shared between calls.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    public class FunctionParameterSelectorPropertyFactory
    {        
        /// <summary>
        /// Starts from an empty allowed-type list and registers six items through AddAvailableItem,
        /// each pairing a label with a ContentType. Byte, DWord, String and Word take their label
        /// from the enum name. BitValue and WordValue use literal strings equal to those member
        /// names. Value is then set to ContentType.NULL, so the selection starts outside the
        /// offered items.
        /// </summary>
        static FunctionParameterSelectorProperty WriteTernaryTemplate(string name)
        {
            FunctionParameterSelectorProperty destinationProperty = new FunctionParameterSelectorProperty(name, new List<ContentType>());
            destinationProperty.AddAvailableItem(ContentType.Byte.ToString(), ContentType.Byte);
            destinationProperty.AddAvailableItem(ContentType.DWord.ToString(), ContentType.DWord);
            destinationProperty.AddAvailableItem("BitValue", ContentType.BitValue);
            destinationProperty.AddAvailableItem("WordValue", ContentType.WordValue);
            destinationProperty.AddAvailableItem(ContentType.String.ToString(), ContentType.String);
            destinationProperty.AddAvailableItem(ContentType.Word.ToString(), ContentType.Word);
            destinationProperty.Value = ContentType.NULL;

            return destinationProperty;
        }

        /// <summary>
        /// The common writable shape offers only Byte and DWord and starts at NULL. Copy's
        /// Destination, Ternary's TrueValue and FalseValue, the String parameters, and all four
        /// ReadMemory parameters come from here, so a change here reaches every one of them.
        /// </summary>
        static FunctionParameterSelectorProperty WriteTemplate(string name)
        {
            FunctionParameterSelectorProperty destinationProperty = new FunctionParameterSelectorProperty(name, new List<ContentType>());
            destinationProperty.AddAvailableItem(ContentType.Byte.ToString(), ContentType.Byte);
            destinationProperty.AddAvailableItem(ContentType.DWord.ToString(), ContentType.DWord);

            destinationProperty.Value = ContentType.NULL;
            return destinationProperty;
        }

        /// <summary>
        /// Offers DWord as its only item and starts the selection at NULL, following the same
        /// pattern as WriteTemplate.
        /// </summary>
        static FunctionParameterSelectorProperty IOTemplate(string name)
        {
            FunctionParameterSelectorProperty destinationProperty = new FunctionParameterSelectorProperty(name, new List<ContentType>());
            destinationProperty.AddAvailableItem(ContentType.DWord.ToString(), ContentType.DWord);

            destinationProperty.Value = ContentType.NULL;
            return destinationProperty;
        }

        /// <summary>
        /// Unlike the templates above, it passes a one-item list holding ContentType.None straight
        /// to the constructor and never assigns Value. Its initial Value is therefore whatever the
        /// constructor sets.
        /// </summary>
        static FunctionParameterSelectorProperty TempTemplate(string name)
        {
            return new FunctionParameterSelectorProperty(name, new List<ContentType>() { ContentType.None});
        }

        /// <summary>
        /// Same pattern as TempTemplate, with WordValue as the sole allowed type.
        /// </summary>
        static FunctionParameterSelectorProperty WordTemplate(string name)
        {
            return new FunctionParameterSelectorProperty(name, new List<ContentType>() { ContentType.WordValue});
        }

        /// <summary>
        /// Same pattern, with Tmp_VarPage as the sole allowed type. It is used for InterfaceId in
        /// SetInterfaceParameter and ApplyInterface, and for IterfaceParameterId in SetIPAddress.
        /// </summary>
        static FunctionParameterSelectorProperty PageParameterTemplate(string name)
        {
            return new FunctionParameterSelectorProperty(name, new List<ContentType>() { ContentType.Tmp_VarPage });
        }

        /// <summary>
        /// The order of each returned list is fixed by the code below and gives the order of the
        /// function's parameters. Every branch returns a newly built list of newly built
        /// properties, so a caller may modify the result without affecting later calls. Any id
        /// without a case gets an empty list, never null.
        /// </summary>
        public static List<FunctionParameterSelectorProperty> CreateSelector(FunctionType functionId)
        {
            switch (functionId)
            {
                case FunctionType.Copy:
                    // Value uses the single-argument constructor, so its allowed types are
                    // whatever that constructor sets, not anything chosen here.
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("Destination"), new FunctionParameterSelectorProperty("Value") };
                case FunctionType.SetReset:
                    // The single Bit parameter accepts VM_Bit or VM_RecipeBit and is restricted to
                    // the Customer IO type and the Retain memory type.
                    FunctionParameterSelectorProperty IO_Bit = new FunctionParameterSelectorProperty("Bit", new List<ContentType>() {ContentType.VM_Bit,ContentType.VM_RecipeBit});
                    IO_Bit.Value = ContentType.NULL;

                    IO_Bit.AvailableIOType = new List<IOType>() { IOType.Customer };
                    IO_Bit.AvailableMemoryType = new List<MemoryType>() { MemoryType.Retain };

                    return new List<FunctionParameterSelectorProperty>() { IO_Bit };
                case FunctionType.Ternary:
                    // Condition uses the single-argument constructor, while both result branches
                    // come from WriteTemplate and so offer only Byte or DWord.
                    return new List<FunctionParameterSelectorProperty>() { new FunctionParameterSelectorProperty("Condition"), WriteTemplate("TrueValue"), WriteTemplate("FalseValue") };
                case FunctionType.SetGetBit:
                    // IO_Bit accepts only DWord, starts at NULL, and allows the Customer and
                    // Machine IO types. Its memory types are left as constructed. The second
                    // parameter, Value, is fixed to BitValue.
                    FunctionParameterSelectorProperty ioBitForSetGetBit = new FunctionParameterSelectorProperty("IO_Bit", new List<ContentType>() {ContentType.DWord});
                    ioBitForSetGetBit.Value = ContentType.NULL;

                    ioBitForSetGetBit.AvailableIOType = new List<IOType>() { IOType.Customer, IOType.Machine };

                    return new List<FunctionParameterSelectorProperty>() { ioBitForSetGetBit , new FunctionParameterSelectorProperty("Value",new List<ContentType>{ContentType.BitValue})};
                case FunctionType.SetGetRetainAndRecipeBits:
                    // Builds the same IO_Bit as SetGetBit, but adds the parameters to the list one
                    // by one.
                    FunctionParameterSelectorProperty ioBitForSetGetReteinAndRecipeBits = new FunctionParameterSelectorProperty("IO_Bit", new List<ContentType>() {ContentType.DWord});
                    ioBitForSetGetReteinAndRecipeBits.Value = ContentType.NULL;
                    ioBitForSetGetReteinAndRecipeBits.AvailableIOType = new List<IOType>() { IOType.Customer, IOType.Machine };
                    List<FunctionParameterSelectorProperty> ioBitListGetSetReteinAndRecipeBits = new List<FunctionParameterSelectorProperty>();
                    ioBitListGetSetReteinAndRecipeBits.Add(ioBitForSetGetReteinAndRecipeBits);
                    FunctionParameterSelectorProperty functionParamValue = new FunctionParameterSelectorProperty("Value", new List<ContentType> { ContentType.BitValue });
                    // The hidden Value property is still added to the list. The result therefore
                    // keeps two entries with Value second, just as in SetGetBit.
                    functionParamValue.IsVisible = false;
                    ioBitListGetSetReteinAndRecipeBits.Add(functionParamValue);
                    return ioBitListGetSetReteinAndRecipeBits;
                case FunctionType.Frontpanel:
                    // A bare DWord IO_Bit with no NULL selection and no IO type restriction,
                    // unlike the IO_Bit in SetGetBit.
                    return new List<FunctionParameterSelectorProperty>() { new FunctionParameterSelectorProperty("IO_Bit", new List<ContentType>() {ContentType.DWord}) };
                case FunctionType.Increment:
                    // Starts from the Byte/DWord write shape, then narrows it to the Internal IO
                    // type and to Recipe or System memory.
                    FunctionParameterSelectorProperty incrementDestination = WriteTemplate("Destination");
                    incrementDestination.AvailableIOType = new List<IOType>() { IOType.Internal };
                    incrementDestination.AvailableMemoryType = new List<MemoryType>() { MemoryType.Recipe, MemoryType.System };

                    // The step parameter is named "Increment" and accepts Byte, DWord or
                    // WordValue, starting at NULL.
                    FunctionParameterSelectorProperty incrementStep = new FunctionParameterSelectorProperty("Increment", new List<ContentType> { ContentType.Byte, ContentType.DWord, ContentType.WordValue });
                    incrementStep.Value = ContentType.NULL;

                    // ValMin and ValMax accept only WordValue and start at NULL. The returned
                    // order is destination, step, minimum, maximum.
                    FunctionParameterSelectorProperty incrementMin = new FunctionParameterSelectorProperty("ValMin", new List<ContentType> { ContentType.WordValue });
                    incrementMin.Value = ContentType.NULL;

                    FunctionParameterSelectorProperty incrementMax = new FunctionParameterSelectorProperty("ValMax", new List<ContentType> { ContentType.WordValue });
                    incrementMax.Value = ContentType.NULL;

                    return new List<FunctionParameterSelectorProperty>() { incrementDestination, incrementStep, incrementMin, incrementMax };
                case FunctionType.Decrement:
                    // The destination is built exactly as in the Increment case.
                    FunctionParameterSelectorProperty decrementDestination = WriteTemplate("Destination");
                    decrementDestination.AvailableIOType = new List<IOType>() { IOType.Internal };
                    decrementDestination.AvailableMemoryType = new List<MemoryType>() { MemoryType.Recipe, MemoryType.System };

                    // The step keeps the name "Increment" and the same three types. It is
                    // restricted to the Machine, Customer, Workspace and Internal IO types and to
                    // Retain or Recipe memory. Value is not assigned here, and ValMin and ValMax
                    // below are built inline with no Value assignment either.
                    FunctionParameterSelectorProperty decrementStep = new FunctionParameterSelectorProperty("Increment", new List<ContentType> { ContentType.Byte, ContentType.DWord, ContentType.WordValue });
                    decrementStep.AvailableIOType = new List<IOType>() { IOType.Machine, IOType.Customer, IOType.Workspace, IOType.Internal };
                    decrementStep.AvailableMemoryType = new List<MemoryType>() { MemoryType.Retain, MemoryType.Recipe };

                    return new List<FunctionParameterSelectorProperty>() { decrementDestination, decrementStep,
                        new FunctionParameterSelectorProperty("ValMin", new List<ContentType> { ContentType.WordValue }),
                        new FunctionParameterSelectorProperty("ValMax", new List<ContentType> { ContentType.WordValue })
                    };
                case FunctionType.DescribeValue:
                    // Both parameters use the single-argument constructor, so this code chooses no
                    // allowed types for them.
                    return new List<FunctionParameterSelectorProperty>() { new FunctionParameterSelectorProperty("Value"), new FunctionParameterSelectorProperty("Description") };
                case FunctionType.EditDateTime:
                    // Seven TempTemplate parameters in fixed order from Year to AmPmMarker, each
                    // allowing only None.
                    return new List<FunctionParameterSelectorProperty>() { TempTemplate("Year"), TempTemplate("Month"), TempTemplate("Day"), TempTemplate("Hour"), TempTemplate("Minute"), TempTemplate("Second"), TempTemplate("AmPmMarker") };
                case FunctionType.TimeFormat:
                    // A single WordValue parameter.
                    return new List<FunctionParameterSelectorProperty>() { WordTemplate("IsAmPm") };
                case FunctionType.Password:
                    // A single parameter allowing only None.
                    return new List<FunctionParameterSelectorProperty>() { TempTemplate("Password") };
                case FunctionType.ChangeSign:
                    // LongDecimal allows None and Sign allows WordValue. ValMin and ValMax each
                    // accept Date or WordValue.
                    return new List<FunctionParameterSelectorProperty>() { TempTemplate("LongDecimal"), WordTemplate("Sign"),
                        new FunctionParameterSelectorProperty("ValMin", new List<ContentType> { ContentType.Date, ContentType.WordValue }),
                        new FunctionParameterSelectorProperty("ValMax", new List<ContentType> { ContentType.Date, ContentType.WordValue })
                    };
                case FunctionType.EditLongDigit:
                    // Pairs a None-typed value with a WordValue DigitId. EditSignedLongDigit below
                    // builds the same pair, and EditWordDigit differs only in naming its first
                    // parameter WordDecimal.
                    return new List<FunctionParameterSelectorProperty>() { TempTemplate("LongDecimal"), WordTemplate("DigitId") };
                case FunctionType.EditWordDigit:
                    return new List<FunctionParameterSelectorProperty>() { TempTemplate("WordDecimal"), WordTemplate("DigitId") };
                case FunctionType.EditSignedLongDigit:
                    return new List<FunctionParameterSelectorProperty>() { TempTemplate("LongDecimal"), WordTemplate("DigitId") };
                case FunctionType.SelectInterface:
                    return new List<FunctionParameterSelectorProperty>() { WordTemplate("InterfaceId") };
                case FunctionType.NextInterface:
                    // InterfaceId here accepts Tmp_VarPage or WordValue, which is wider than the
                    // Tmp_VarPage-only shape from PageParameterTemplate.
                    return new List<FunctionParameterSelectorProperty>() { new FunctionParameterSelectorProperty("InterfaceId", new List<ContentType> { ContentType.Tmp_VarPage, ContentType.WordValue }) };
                case FunctionType.SelectInterfaceParameter:
                    // Both identifiers accept Tmp_VarPage or WordValue.
                    return new List<FunctionParameterSelectorProperty>() {
                        new FunctionParameterSelectorProperty("InterfaceId", new List<ContentType> { ContentType.Tmp_VarPage, ContentType.WordValue }),
                        new FunctionParameterSelectorProperty("IterfaceParameterId", new List<ContentType> { ContentType.Tmp_VarPage, ContentType.WordValue })
                    };
                case FunctionType.EditIPDigit:
                    // IPValue offers Byte or DWord, and DigitId offers WordValue.
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("IPValue"), WordTemplate("DigitId") };
                case FunctionType.SetInterfaceParameter:
                    // The parameters are a Tmp_VarPage InterfaceId, a WordValue
                    // IterfaceParameterId, and a Byte/DWord Parametre, in that order.
                    return new List<FunctionParameterSelectorProperty>() { PageParameterTemplate("InterfaceId"), WordTemplate("IterfaceParameterId"), WriteTemplate("Parametre") };
                case FunctionType.SetIPAddress:
                    // A Tmp_VarPage IterfaceParameterId followed by four None-typed parameters,
                    // IP1 to IP4.
                    return new List<FunctionParameterSelectorProperty>() { PageParameterTemplate("IterfaceParameterId"), TempTemplate("IP1"), TempTemplate("IP2"), TempTemplate("IP3"), TempTemplate("IP4") };
                case FunctionType.ApplyInterface:
                    return new List<FunctionParameterSelectorProperty>() { PageParameterTemplate("InterfaceId") };
                case FunctionType.InsertCharacter:
                    // InsertCharacter and DeleteCharacter build identical shapes: a Byte/DWord
                    // String and a None-typed Position.
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("String"), TempTemplate("Position") };
                case FunctionType.DeleteCharacter:
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("String"), TempTemplate("Position") };
                case FunctionType.SubString:
                    // Start accepts None or WordValue, and End additionally accepts String.
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("String"),
                        new FunctionParameterSelectorProperty("Start", new List<ContentType> { ContentType.None, ContentType.WordValue }),
                        new FunctionParameterSelectorProperty("End", new List<ContentType> { ContentType.None, ContentType.WordValue, ContentType.String })
                    };
                case FunctionType.ControllerData:
                    // A single WordValue parameter.
                    return new List<FunctionParameterSelectorProperty>() { WordTemplate("ControllerData") };
                case FunctionType.ReadMemory:
                    // All four parameters, including "Dec/Hex", come from WriteTemplate, so each
                    // offers Byte or DWord and starts at NULL.
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("Type"), WriteTemplate("Address1"), WriteTemplate("Address2"), WriteTemplate("Dec/Hex") };
                case FunctionType.SetValue:
                    // SetValue, Contrast and StandBy each take a single Byte/DWord parameter.
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("Value") };
                case FunctionType.Contrast:
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("Contrast") };
                case FunctionType.StandBy:
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("StandBy") };
                case FunctionType.Help:
                    // PageTitle accepts only Title and HelpText accepts only Text.
                    return new List<FunctionParameterSelectorProperty>() {
                        new FunctionParameterSelectorProperty("PageTitle", new List<ContentType> { ContentType.Title }),
                        new FunctionParameterSelectorProperty("HelpText", new List<ContentType> { ContentType.Text })
                    };
                case FunctionType.FunctionPage:
                    // PageTitle accepts only Title, and FunctionID accepts only WordValue.
                    return new List<FunctionParameterSelectorProperty>() {
                        new FunctionParameterSelectorProperty("PageTitle", new List<ContentType> { ContentType.Title }),
                        new FunctionParameterSelectorProperty("FunctionID", new List<ContentType> { ContentType.WordValue })
                    };
                // These six function types fall through to one shared branch and all receive the
                // same four-parameter shape.
                case FunctionType.IncrementValue:
                case FunctionType.DecrementValue:
                case FunctionType.IncrementLimited:
                case FunctionType.DecrementLimited:
                case FunctionType.SetGetToMachine:
                case FunctionType.SetGetToMachineAndBackup:
                    // The destination is narrowed to the Internal IO type and to Recipe or System
                    // memory, as in the Increment case.
                    FunctionParameterSelectorProperty IO_BitForSetGetToMachineAndBackup = WriteTemplate("Destination");
                    IO_BitForSetGetToMachineAndBackup.AvailableIOType = new List<IOType>() { IOType.Internal };
                    IO_BitForSetGetToMachineAndBackup.AvailableMemoryType = new List<MemoryType>() { MemoryType.Recipe, MemoryType.System};

                    // The step carries the same IO and memory restrictions as in the Decrement
                    // case. Unlike Increment and Decrement, ValMin and ValMax here also accept
                    // Date as well as WordValue.
                    FunctionParameterSelectorProperty increment = new FunctionParameterSelectorProperty("Increment", new List<ContentType> { ContentType.Byte, ContentType.DWord, ContentType.WordValue });
                    increment.AvailableIOType = new List<IOType>() { IOType.Machine, IOType.Customer, IOType.Workspace, IOType.Internal };
                    increment.AvailableMemoryType = new List<MemoryType>(){ MemoryType.Retain, MemoryType.Recipe};

                    return new List<FunctionParameterSelectorProperty>() { IO_BitForSetGetToMachineAndBackup , increment,
                        new FunctionParameterSelectorProperty("ValMin", new List<ContentType> { ContentType.Date, ContentType.WordValue}),
                        new FunctionParameterSelectorProperty("ValMax", new List<ContentType> { ContentType.Date, ContentType.WordValue})
                    };
                case FunctionType.FormatString:
                    // Five parameters: a Byte/DWord String, then four None-typed ones. Three of
                    // these are distinct objects that share the name "Digit".
                    return new List<FunctionParameterSelectorProperty>() { WriteTemplate("String"), TempTemplate("Tmp_Var0"), TempTemplate("Digit"), TempTemplate("Digit"), TempTemplate("Digit") };
                    
                default:
                    // Unlisted function types get an empty list with no parameters.
                    return new List<FunctionParameterSelectorProperty>();

            }
        }
    }
}
