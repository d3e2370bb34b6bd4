namespace JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces
{
    /// <summary>
    /// Languages in which the user labels of the display can be translated (ISO 639-2 codes).
    /// </summary>
    public enum UserLabelLanguageCode
    {
        Unknown = 0,
        eng = 1,
        fra = 2,
        deu = 3,
        esp = 4,
        ita = 5,
        prt = 6,
        rus = 7,
        chn = 8
    }
}
