/*
 * Identifies the display workspace's property grids and label or message views; zero, Unknow, is
 * the default of an unset value.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    public enum DisplayViewType
    {
        Unknow = 0,
        GeneralPropertiesGridView = 1,
        PagePropertiesGridView = 2,
        ItemsPropertiesGridView = 3,
        EventsPropertiesGridView = 4,
        MessagesView = 5,
        MainUserLabelsConfigurationView = 6,
        SpecificLanguageUserLabelsConfigurationView = 7,
    }
}
