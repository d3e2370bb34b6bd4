/*
 * Numbers the kinds of data object that IDataObject.Type returns, 0 to 19, with one name per
 * value.
 */
namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Kind of data object of the navigation model.
    /// </summary>
    public enum DataObjectType
    {
        /// <summary>
        /// Zero, the default of an unset field of this type, is NullObject.
        /// </summary>
        NullObject = 0,
        BitDefinition = 1,
        BitValue = 2,
        CustomText = 3,
        DateSystem = 4,
        Direct = 5,
        ErrorParameter = 6,
        Function = 7,
        FunctionResult = 8,
        /// <summary>
        /// IoValue.Type returns this member, while Image.Type returns Image.
        /// </summary>
        IOVariable = 9,
        Image = 10,
        LabelText = 11,
        MemoryVariable = 12,
        NullValue = 13,
        PARAM = 14,
        PageParameter = 15,
        StringDefinitionWithAP = 16,
        TemporaryVariable = 17,
        Word = 18,
        WordValue = 19
    }
}
