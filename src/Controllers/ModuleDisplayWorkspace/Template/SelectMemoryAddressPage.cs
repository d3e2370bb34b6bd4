/*
 * Builds a fixed, read-only setup page for picking a memory address, and writes that page back
 * into the display model. The constructor lays out the header and footer labels, three content
 * boxes in two zones, a decimal/hexadecimal bit switch, and a set of zone, box and keypad events.
 * The _pageLoading flag is raised for the whole constructor, so SaveElementsToModel returns at
 * once until every element exists. SaveElementsToModel empties the page and screen model, then
 * lets the header, footer, both content lists and the switch write themselves back. LoadFromPage
 * ignores its argument, so a loaded page is always rebuilt from the constructor's defaults.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Template whose layout and events are set entirely in code. EditPageBase supplies the header,
    /// footer, content lists, event list and the _kpPage and _screen model objects used below.
    /// </summary>
    public class SelectMemoryAddressPage : EditPageBase
    {
        /// <summary>
        /// Name under which this page is stored in the stuff. Pages reach each other by such names,
        /// as this one does with EditWordDecPage.SetupAppPageName.
        /// </summary>
        public static string SetupAppPageName
        {
            get { return "D#SctM"; }
        }
        /// <summary>
        /// Kept as a field, unlike the content boxes, because SaveElementsToModel must write it on
        /// its own. It is added with AddElement and not into a zone list.
        /// </summary>
        private BitBoxViewModel _switchBit;
        
        /// <summary> Constructeur de la classe. </summary>
        public SelectMemoryAddressPage()
            : base(TemplateType.SelectMemoryAddressPage)
        {
            // Raised before any element is added, so SaveElementsToModel does nothing until the
            // flag is lowered at the end of the constructor.
            _pageLoading = true;

            // Définition du nom de l'écran dans le stuff
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            // Taken from the static name, so the stored page and any navigation to it use the same
            // identifier.
            PageName = SetupAppPageName;

            // Mise en place des textes par défaut
            _header.IsLabel = true;
            _header.Title = Resources.Display.Label.Library.SelectMemory;
            // Right-side footer labels: R1 Add, R3 Edit and R4 Cancel. R2 is left unset.
            _footer.LabelR1 = Resources.Display.Label.Library.Add;
            _footer.LabelR4 = Resources.Display.Label.Library.Cancel;
            _footer.LabelR3 = Resources.Display.Label.Library.Edit;

            // Mise en place des variables par défaut
            ContentBoxViewModel content0 = new ContentBoxViewModel
                                               {
                                                   Top = 30,
                                                   Left = 30,
                                                   Width = 180,
                                                   Height = 30,
                                                   Alignment = AlignmentType.CenterMiddle,
                                                   FontSize = FontSize.Mid,
                                                   DataObject = new PageParameterViewModel(2),
                                                   IsSelectable = false,
                                                   IsSelectableInEditor = false
                                               };
            // Static "Address" label, right-aligned and placed left of content2. It spans x 20 to
            // 100 (20 + 80), which leaves a 10-unit gap before content2 starts at 110.
            ContentBoxViewModel content1 = new ContentBoxViewModel
                                               {
                                                   Top = 65,
                                                   Left = 20,
                                                   Width = 80,
                                                   Height = 25,
                                                   Alignment = AlignmentType.RightMiddle,
                                                   FontSize = FontSize.Mid,
                                                   DataObject = new LabelTextViewModel(Resources.Display.Label.Library.Address),
                                                   IsSelectable = false,
                                                   IsSelectableInEditor = false
                                               };
            // Shows the temporary variable "Address". It is the only content box not marked
            // unselectable, and it is the box that carries the touch, enter and return events
            // below. It spans x 110 to 220.
            ContentBoxViewModel content2 = new ContentBoxViewModel
                                               {
                                                   Top = 65,
                                                   Left = 110,
                                                   Width = 110,
                                                   Height = 25,
                                                   Alignment = AlignmentType.LeftMiddle,
                                                   FontSize = FontSize.Mid,
                                                   DataObject = new TemporaryVariableViewModel("Address")
                                               };
            // Bound to the temporary variable "IsHex". Its off text is Decimal and its on text is
            // Hexadecimal, so that variable's state picks the label shown.
            _switchBit = new BitBoxViewModel
                             {
                                 Top = 115,
                                 Left = 40,
                                 Width = 160,
                                 Height = 25,
                                 FontSize = FontSize.Small,
                                 IsLabel = true,
                                 TextOFF = Resources.Display.Label.Library.Decimal,
                                 TextON = Resources.Display.Label.Library.Hexadecimal,
                                 Variable = new TemporaryVariableViewModel("IsHex")
                             };
            
            // The switch goes in as a free element. content0 goes in Zone1, and the address label
            // and value go together in Zone2.
            AddElement((_switchBit));
            AddContentInZone(content0, ZoneNumber.Zone1);
            AddContentInZone(content1, ZoneNumber.Zone2);
            AddContentInZone(content2, ZoneNumber.Zone2);
            
            // Mise en place des événements par défaut
            AddOrInsertEvent(
                new EventSelectorProperty(new List<EventType> { EventType.ZoneOnView })
                    {
                        // Each time the zone is viewed, the temporary "Dummy1" is reset with word
                        // 0. The next event does the same for "Dummy2". Both use the same -1
                        // position argument as every AddOrInsertEvent call here.
                        Event = EventType.ZoneOnView,
                        Action = new FunctionViewModel(
                            FunctionType.Reset, new DisplayDataObjectViewModel[]
                                                        {
                                                            new TemporaryVariableViewModel("Dummy1"),
                                                            new WordValueViewModel(0),
                                                        })
                    }, -1);

            // Same reset as above, applied to "Dummy2".
            AddOrInsertEvent(
                new EventSelectorProperty(new List<EventType> { EventType.ZoneOnView })
                    {
                        Event = EventType.ZoneOnView,
                        Action = new FunctionViewModel(
                            FunctionType.Reset, new DisplayDataObjectViewModel[]
                                                        {
                                                            new TemporaryVariableViewModel("Dummy2"),
                                                            new WordValueViewModel(0),
                                                        })
                    }, -1);

            content2.AddOrInsertEvent(
                new EventSelectorProperty(new List<EventType> { EventType.BoxOnTouch })
                    {
                        // Touching the address box opens EditWordDecPage with BlockHistory. It
                        // passes, in this order, the "Address" variable, the Address label, word 0
                        // and page parameter 3.
                        Event = EventType.BoxOnTouch,
                        Action = new NavigationViewModel(
                            EditWordDecPage.SetupAppPageName, NavigationHistoryType.BlockHistory,
                            new DisplayDataObjectViewModel[]
                                {
                                    new TemporaryVariableViewModel("Address"),
                                    new LabelTextViewModel(Resources.Display.Label.Library.Address),
                                    new WordValueViewModel(0),
                                    new PageParameterViewModel(3),
                                })
                    }, -1);
            
            content2.AddOrInsertEvent(
                new EventSelectorProperty(new List<EventType> { EventType.ZoneOnEnter })
                    {
                        // On entering the zone, the 3-argument function block is called with
                        // "Address", word 1, word 0 and page parameter 3.
                        Event = EventType.ZoneOnEnter,
                        Action = new FunctionViewModel(
                            FunctionType.FunctionBlock_3_Arguments_1_Result, new DisplayDataObjectViewModel[]
                                                                                 {
                                                                                     new TemporaryVariableViewModel("Address"),
                                                                                     new WordValueViewModel(1),
                                                                                     new WordValueViewModel(0),
                                                                                     new PageParameterViewModel(3),
                                                                                 })
                    }, -1);

            content2.AddOrInsertEvent(
                new EventSelectorProperty(new List<EventType> { EventType.ZoneOnReturn })
                    {
                        // On returning to the zone, the instance form of the function block is
                        // called with the same four values as the ZoneOnEnter event.
                        Event = EventType.ZoneOnReturn,
                        Action = new FunctionViewModel(
                            FunctionType.FunctionBlock_Instance_3_Arguments_1_Result, new DisplayDataObjectViewModel[]
                                                                                          {
                                                                                              new TemporaryVariableViewModel("Address"),
                                                                                              new WordValueViewModel(1),
                                                                                              new WordValueViewModel(0),
                                                                                              new PageParameterViewModel(3),
                                                                                          })
                    }, -1);

            // Mise en place des évènements automatiques
            EventSelectorProperty f4Event = new EventSelectorProperty(new KP_Action(), true);
            // The keypad event is filled through its property tree by index. SubProperties[0] is
            // the action selector, Action[0] chooses the function (Add), and Action[1] to
            // Action[4] are its parameters: unsigned 1, temporary "Address", integer 0 and
            // temporary "IsHex". Each "as" cast yields null, and so a NullReferenceException, if
            // that subproperty is not of the expected kind.
            f4Event.Event = EventType.KeypadImageOnF4;
            (f4Event.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.SetVariable;
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value) = FunctionType.Add;
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter) = ContentType.UintegerValue;
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter) = ContentType.TemporaryVariable;
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "Address";
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter) = ContentType.IntegerValue;
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter) = ContentType.TemporaryVariable;
            (((f4Event.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "IsHex";
            // F4 gets two events, added in this order: the Add set-variable action first, then a
            // navigation back.
            _events.Add(f4Event);
            // After the Add, F4 leaves the page by going back in history.
            _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.KeypadImageOnF4, DoAction = new KP_Navigation { History = NavigationHistoryType.Back } }, true));
            // F2 is built identically to F4, so both keys run the same Add and then go back.
            EventSelectorProperty f2Event = new EventSelectorProperty(new KP_Action(), true);
            f2Event.Event = EventType.KeypadImageOnF2;
            (f2Event.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.SetVariable;
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value) = FunctionType.Add;
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter) = ContentType.UintegerValue;
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter) = ContentType.TemporaryVariable;
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "Address";
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter) = ContentType.IntegerValue;
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter) = ContentType.TemporaryVariable;
            (((f2Event.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "IsHex";
            _events.Add(f2Event);
            _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.KeypadImageOnF2, DoAction = new KP_Navigation { History = NavigationHistoryType.Back } }, true));
            // Cancel only goes back, without running the Add.
            _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.KeypadImageOnCancel, DoAction = new KP_Navigation { History = NavigationHistoryType.Back } }, true));

            // Mise en place des fonctions pour le démarrage de la page
            _events.Add(
                new EventSelectorProperty(new List<EventType> { EventType.ZoneOnView })
                    {
                        // On view, SwitchBit_Toggle runs with an empty argument array. It is
                        // appended with _events.Add, so it follows every event added before it.
                        Event = EventType.ZoneOnView,
                        Action = new FunctionViewModel(
                            FunctionType.SwitchBit_Toggle, new DisplayDataObjectViewModel[0])
                    });

            // Fin du chargement et initialisation de la prévisualisation
            _pageLoading = false;
        }

        /// <summary> Sauvegarde les éléments visuels vers le modèle. </summary>
        protected override void SaveElementsToModel()
        {
            // Skips saving while the constructor is still adding elements.
            if (_pageLoading)
            {
                return;
            }
            // Both model objects are needed, and both are dereferenced by the Clear calls below,
            // so nothing is touched unless both exist.
            if (_kpPage == null || _screen == null)
            {
                return;
            }

            // Nettoyage du model
            _kpPage.Zones.Clear();
            // Every screen collection is emptied, so after the save the model holds only what the
            // following SaveToModel calls write.
            _screen.Screen.BackgroundObjects.Clear();
            _screen.Screen.ScrollBars.Clear();
            _screen.Screen.Widgets.Clear();
            _screen.Screen.Zones.Clear();
            _screen.Screen.Configuration.BackgroundLines.Clear();
            _screen.Screen.Configuration.ForegroundZones.Clear();

            // Copie des variables vers le model     
            _header.SaveToModel(_kpPage, _screen);
            // Header and footer are written first, then the two content lists, then the switch.
            _footer.SaveToModel(_kpPage, _screen);
            // _contents0 is written with ScrollLeft and _contents1 with ScrollRight.
            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents0, ScrollType.ScrollLeft);
            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents1, ScrollType.ScrollRight);
            // The switch is in neither content list, so it must be written here or it would be
            // lost from the screen.
            _switchBit.SaveToModel(_kpPage, _screen);
        }

        /// <summary> Convertit une page en page. </summary>
        /// <returns> Le résultat de l'opération. </returns>
        public override DisplayPage ConvertToPage()
        {
            // The template is itself a DisplayPage, so the same instance is returned.
            return this;
        }

        /// <summary> Charge l'écran à partir d'une page. </summary>
        /// <param name="page"> La page. </param>
        /// <returns> Le template. </returns>
        public static SelectMemoryAddressPage LoadFromPage(DisplayPage page)
        {
            // page is not read. The result carries the constructor's defaults, not any content of
            // the given page.
            return new SelectMemoryAddressPage();
        }
    }
}
