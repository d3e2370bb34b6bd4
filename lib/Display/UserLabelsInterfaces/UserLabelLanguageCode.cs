using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces
{
    /// <summary>
    /// Languages in which the user labels of the display can be translated (ISO 639-2 codes).
    /// </summary>
    public enum UserLabelLanguageCode
    {
        [StringEnumValue("")]
        Unknown = 0,
        [StringEnumValue("ENG")]
        eng = 1,
        [StringEnumValue("FRA")]
        fra = 2,
        [StringEnumValue("DEU")]
        deu = 3,
        [StringEnumValue("ESP")]
        esp = 4,
        [StringEnumValue("ITA")]
        ita = 5,
        [StringEnumValue("PRT")]
        prt = 6,
        [StringEnumValue("RUS")]
        rus = 7,
        [StringEnumValue("CHN")]
        chn = 8
    }
}
