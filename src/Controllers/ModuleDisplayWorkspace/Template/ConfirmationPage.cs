/*
 * Builds a fixed, read-only confirmation page for the setup application. Three centered text rows
 * sit at tops 30, 55 and 80, and the middle one shows page parameter 0 between two library texts.
 * A Yes and a No box share a row below them. Pressing a key on Yes closes the page application and
 * then navigates back, while No and Escape only navigate back. At page level, the left key moves
 * the selection to the next element.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class ConfirmationPage : EmptyTemplate
    {
        /// <summary>
        /// Empty help text, assigned to HelpText in the constructor.
        /// </summary>
        private static readonly string DefaultHelp = "";

        public ConfirmationPage()
            : base(TemplateType.ConfirmationPage)
        {
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            PageName = SetupAppPageName;
            HelpText = DefaultHelp;
            _header.IsLabel = true;
            _header.Title = Library.ConfirmationPageTitle;
            _footer.LabelR1 = Library.Valid;
            _footer.LabelR4 = Library.Cancel;

            // Each text row spans the whole 240-wide page and is excluded from selection both at
            // run time and in the editor. The Yes and No boxes below do not set IsSelectable to
            // false.
            AddElement(
                new ContentBoxViewModel
                    {
                        Top = 30,
                        Left = 0,
                        Width = 240,
                        Height = 25,
                        Alignment = AlignmentType.Center,
                        FontSize = FontSize.Small,
                        IsSelectable = false,
                        IsSelectableInEditor = false,
                        DataObject = new LabelTextViewModel(Library.ConfirmationTextL1)
                    });

            // Unlike the two rows around it, this row shows page parameter 0 instead of fixed
            // library text.
            AddElement(
                new ContentBoxViewModel
                    {
                        Top = 55,
                        Left = 0,
                        Width = 240,
                        Height = 25,
                        Alignment = AlignmentType.Center,
                        FontSize = FontSize.Small,
                        IsSelectable = false,
                        IsSelectableInEditor = false,
                        DataObject = new PageParameterViewModel(0)
                    });

            AddElement(
                new ContentBoxViewModel
                {
                    Top = 80,
                    Left = 0,
                    Width = 240,
                    Height = 25,
                    Alignment = AlignmentType.Center,
                    FontSize = FontSize.Small,
                    IsSelectable = false,
                    IsSelectableInEditor = false,
                    DataObject = new LabelTextViewModel(Library.ConfirmationTextL2)
                });
            
            // Yes and No split the row at top 110 in half, with Yes covering x 0–120 and No
            // covering x 120–240.
            var contentBoxYes = new ContentBoxViewModel
                                    {
                                        Top = 110,
                                        Left = 0,
                                        Width = 120,
                                        Height = 25,
                                        Alignment = AlignmentType.Center,
                                        FontSize = FontSize.Small,
                                        IsSelectableInEditor = false,
                                        DataObject = new LabelTextViewModel(Library.Yes)
                                    };
            // Yes gets two key-pressed handlers, both passed -1 as position, added with the
            // page-closing function first and the back navigation second. No gets only the back
            // navigation.
            contentBoxYes.AddOrInsertEvent(new EventSelectorProperty(new List<EventType> { EventType.EvtKeyPressed }) { Event = EventType.EvtKeyPressed, Action = new FunctionViewModel(FunctionType.ClosePageApp) }, -1);
            contentBoxYes.AddOrInsertEvent(new EventSelectorProperty(new List<EventType> { EventType.EvtKeyPressed }) {Event = EventType.EvtKeyPressed, Action = new NavigationViewModel("", NavigationHistoryType.GoPrevious)}, -1);
            AddElement(contentBoxYes); 

            var contentBoxNo = new ContentBoxViewModel
            {
                Top = 110,
                Left = 120,
                Width = 120,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Small,
                IsSelectableInEditor = false,
                DataObject = new LabelTextViewModel(Library.No) 
            };
            contentBoxNo.AddOrInsertEvent(new EventSelectorProperty(new List<EventType> { EventType.EvtKeyPressed }) { Event = EventType.EvtKeyPressed, Action = new NavigationViewModel("", NavigationHistoryType.GoPrevious) }, -1);
            AddElement(contentBoxNo);

            //Generic events
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.EvtKeyLeftPressed }) { Event = EventType.EvtKeyLeftPressed, Action = new FunctionViewModel(FunctionType.MoveSelectedObjectToNextElement)});

            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.EvtKeyEscPressed}) { Event = EventType.EvtKeyEscPressed, Action = new NavigationViewModel("", NavigationHistoryType.GoPrevious) }); 
        }

        /// <summary>
        /// Fixed name, assigned to PageName in the constructor.
        /// </summary>
        public static string SetupAppPageName
        {
            get { return "D#Cfirm"; }
        }
    }
}
