/*
 * Builds a setup-application page that shows a date on one row and a time on another. The user
 * steps each field up or down, and the edited values are written back when the page is left. The
 * constructor fills the header and footer, then InitObjects creates the on-screen boxes and binds
 * each one to a temporary variable, var0 to var6. InitObjects also registers three kinds of
 * events: page-load events that fill those variables from read functions, key events that add to
 * or subtract from a variable, and page-unload events that pass them to SetDate. Organization runs
 * last inside InitObjects. It orders the date fields for the project's date format and switches
 * the hour range, the AM/PM box and SetDate's last argument between 12-hour and 24-hour modes.
 * SaveElementsToModel later rewrites the page and screen model from these view models, ignoring
 * any save while the constructor is still running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
   /// <summary>
   /// Class which manage a date and time page
   /// </summary>
   public class DateTimePage : EmptyTemplate
   {
       /// <summary>
       /// Fixed page name that the constructor assigns to every instance; being static, it can be
       /// read without building a page.
       /// </summary>
       public static string SetupAppPageName
       {
           get { return "D#DTSU"; }
       }

       /// <summary>
       /// Three horizontal slots for the date fields; Organization assigns day, month and year to
       /// them per date format. Each field is 40 wide, so a field at 70 ends at 110 where the first
       /// slash sits, a field at 120 ends at 160 where the second slash sits, and the third field
       /// spans 170 to 210.
       /// </summary>
       private const int firstPos = 70;
       private const int secondPos = 120;
       private const int thirdPos = 170;

        /// <summary>
        /// Fixed separator labels: slash1 and slash2 sit between the date slots, and slash3 and
        /// slash4 (colons) sit between hour, minute and second. They are not selectable and
        /// Organization never moves them.
        /// </summary>
        private TextBoxViewModel tb_slash1;
        private TextBoxViewModel tb_slash2;
        private TextBoxViewModel tb_slash3;
        private TextBoxViewModel tb_slash4;

        /// <summary>
        /// Editable fields, each bound to one temporary variable: day var0, month var1, year var2,
        /// hour var4, minute var5, second var6. Only the date row's Left positions are changed
        /// later, by Organization.
        /// </summary>
        private ContentBoxViewModel tb_day;
        private ContentBoxViewModel tb_month;
        private ContentBoxViewModel tb_year;
        private ContentBoxViewModel tb_hour;
        private ContentBoxViewModel tb_min;
        private ContentBoxViewModel tb_sec;
        /// <summary>
        /// AM/PM toggle bound to var3; Organization shows it only for a 12-hour time format.
        /// </summary>
        private BitBoxViewModel AmPm;

        /// <summary>
        /// Held as fields, unlike most events built in InitObjects, because Organization edits
        /// their parameters in place after they are registered. It changes _setDateFunction's last
        /// argument, the hour range of the increment and decrement functions, and the argument of
        /// _getHours.
        /// </summary>
        private FunctionViewModel _setDateFunction;
        private FunctionViewModel _incrementHours;
        private FunctionViewModel _decrementHours;
        private FunctionViewModel _getHours;

        /// <summary>
        /// Page-load event that fills var3 for the AM/PM box; Organization adds it to or removes it
        /// from _events, so it is kept here to find it again.
        /// </summary>
        private EventSelectorProperty _espPgeLd3;

      /// <summary>
      /// Builds the page on the Empty template base, then applies the setup-page defaults and
      /// creates the content.
      /// </summary>
      public DateTimePage()
         : base(TemplateType.Empty)
      {
         // Raised until InitObjects finishes so that SaveElementsToModel ignores any save
         // requested while elements and events are still being added; it is lowered at the end of
         // the constructor.
         _pageLoading = true;

         //set specific setup pages
         ApplicationOwner = ApplicationOwnerType.SetupApplication;

         //by default read only
         IsReadOnly = true;
         PageName = SetupAppPageName;

         // The header shows a fixed title label, and the footer's R1 and R4 labels carry the apply
         // and cancel texts.
         _header.IsLabel = true;
         _header.Title = Library.DateTimeTitle;
         _footer.LabelR1 = Library.Apply;
         _footer.LabelR4 = Library.Cancel;

         // InitObjects must run inside the _pageLoading window opened above; calling it after the
         // flag is cleared would let partial saves through.
         InitObjects();

         _pageLoading = false;
      }

      /// <summary>
      /// Creates everything in a set order: elements, then page-load reads, unload writes and
      /// navigation, then per-field key events, and finally Organization. Organization needs every
      /// function field (_setDateFunction, _incrementHours, _decrementHours, _getHours, _espPgeLd3)
      /// to be assigned already, so it must stay last.
      /// </summary>
      private void InitObjects()
      {
         // Date row at Top 50, laid out as day, slash, month, slash, year. These Left values match
         // the DMY layout and are overwritten by Organization.
         tb_day = new ContentBoxViewModel()
         {
            Top = 50,
            Left = firstPos,
            Width = 40,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            DataObject = new TemporaryVariableViewModel("var0"),
         };
         // Separator placed exactly between the day slot ending at 110 and the month slot starting
         // at 120.
         tb_slash1 = new TextBoxViewModel()
         {
            Top = 50,
            Left = 110,
            Width = 10,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            Text = "/",
            IsSelectable = false,
            IsSelectableInEditor = false,
         };
         tb_month = new ContentBoxViewModel()
         {
            Top = 50,
            Left = secondPos,
            Width = 40,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            DataObject = new TemporaryVariableViewModel("var1"),
         };
         tb_slash2 = new TextBoxViewModel()
         {
            Top = 50,
            Left = 160,
            Width = 10,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            Text = "/",
            IsSelectable = false,
            IsSelectableInEditor = false,
         };
         // Year uses the same 40 width as day and month and starts at the third slot until
         // Organization moves it.
         tb_year = new ContentBoxViewModel()
         {
            Top = 50,
            Left = thirdPos,
            Width = 40,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            DataObject = new TemporaryVariableViewModel("var2"),
         };
         // Sits left of the time row (Left 5, width 80) and is taller than the fields; TextOFF and
         // TextON hold the AM and PM labels, so the bit in var3 chooses which label shows.
         AmPm = new BitBoxViewModel()
         {
            Top = 95,
            Left = 5,
            Width = 80,
            Height = 30,
            FontSize = FontSize.Small,
             IsLabel=true,
            TextOFF=Library.Am,
            TextON=Library.Pm,
            Variable = new TemporaryVariableViewModel("var3"),
         };
         // Time row at Top 100 with narrower fields of 30: hour 100–130, colon 130–140, minute
         // 140–170, colon 170–180, second 180–210, so both rows end at 210.
         tb_hour = new ContentBoxViewModel()
         {
            Top = 100,
            Left = 100,
            Width = 30,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            DataObject = new TemporaryVariableViewModel("var4"),
         };
         tb_slash3 = new TextBoxViewModel()
         {
            Top = 100,
            Left = 130,
            Width = 10,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            Text = ":",
            IsSelectable=false,
            IsSelectableInEditor=false,
         };
         tb_min = new ContentBoxViewModel()
         {
            Top = 100,
            Left = 140,
            Width = 30,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            DataObject = new TemporaryVariableViewModel("var5"),
         };
         tb_slash4 = new TextBoxViewModel()
         {
            Top = 100,
            Left = 170,
            Width = 10,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            Text = ":",
            IsSelectable = false,
            IsSelectableInEditor = false,
         };
         tb_sec = new ContentBoxViewModel()
         {
            Top = 100,
            Left = 180,
            Width = 30,
            Height = 20,
            Alignment = AlignmentType.Center,
            FontSize = FontSize.Small,
            DataObject = new TemporaryVariableViewModel("var6"),
         };

         // Elements are added in the left-to-right order of the DMY layout; Organization only
         // changes Left values afterwards, not this order.
         AddElement(tb_day);
         AddElement(tb_slash1);
         AddElement(tb_month);
         AddElement(tb_slash2);
         AddElement(tb_year);
         AddElement(AmPm);
         AddElement(tb_hour);
         AddElement(tb_slash3);
         AddElement(tb_min);
         AddElement(tb_slash4);
         AddElement(tb_sec);

         // Each event built this way starts from an empty KP_Action and is filled through its
         // property tree. SubProperties[0] is the action selector, Action[0] is the function
         // choice, and Action[1], Action[2] and so on are its parameters, each given a content
         // kind and then a value. This one, on PgeLd3, writes the result of
         // ReadSystemReadDateFormat into var0.
         EventSelectorProperty eventBouton0 = new EventSelectorProperty(new KP_Action(), true);
         eventBouton0.Event = EventType.PgeLd3;
         ((eventBouton0.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((eventBouton0.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.WriteTemporaryVar16WithParameters;
         ((((eventBouton0.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((eventBouton0.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var0";
         ((((eventBouton0.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.Function;
         ((((((eventBouton0.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.ReadSystemReadDateFormat;

         _events.Add(eventBouton0);

         // Same pattern on PgeLd3: var1 receives the result of ReadSystemReadTimeFormat.
         EventSelectorProperty eventBouton1 = new EventSelectorProperty(new KP_Action(), true);
         eventBouton1.Event = EventType.PgeLd3;
         ((eventBouton1.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((eventBouton1.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.WriteTemporaryVar16WithParameters;
         ((((eventBouton1.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((eventBouton1.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var1";
         ((((eventBouton1.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.Function;
         ((((((eventBouton1.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.ReadSystemReadTimeFormat;

         _events.Add(eventBouton1);

         // Same pattern on PgeLd3: var2 receives the result of ReadSystemReadSplitSeparator.
         EventSelectorProperty eventBouton2 = new EventSelectorProperty(new KP_Action(), true);
         eventBouton2.Event = EventType.PgeLd3;
         ((eventBouton2.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((eventBouton2.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.WriteTemporaryVar16WithParameters;
         ((((eventBouton2.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((eventBouton2.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var2";
         ((((eventBouton2.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.Function;
         ((((((eventBouton2.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.ReadSystemReadSplitSeparator;

         _events.Add(eventBouton2);

         // PgeLd3 read into var3 from ReadSystemReadTimeFormatAmPm. It is built but not added to
         // _events here; Organization adds it only for an AM/PM time format, so with a null time
         // format it stays unregistered.
         _espPgeLd3 = new EventSelectorProperty(new KP_Action(), true);
         _espPgeLd3.Event = EventType.PgeLd3;
         ((_espPgeLd3.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((_espPgeLd3.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.WriteTemporaryVar16WithParameters;
         ((((_espPgeLd3.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((_espPgeLd3.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var3";
         ((((_espPgeLd3.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.Function;
         ((((((_espPgeLd3.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.ReadSystemReadTimeFormatAmPm;

         // ReadDate with one word argument, used as the source for var4 (hour). Organization sets
         // this argument to 1 for 12-hour formats and 0 for 24-hour formats; the 1 here matches
         // the 12-hour default.
         _getHours = new FunctionViewModel(FunctionType.ReadDate,
            new WordValueViewModel(1)
            );

         // Uses the direct Action form instead of the property tree so the event holds the same
         // _getHours instance; later SetParameter calls on that instance change what this event
         // runs.
         _events.Add(new EventSelectorProperty(new List<EventType> { EventType.PgeLd3 })
         {
             Event = EventType.PgeLd3,
             Action = new FunctionViewModel(FunctionType.WriteTemporaryVar16WithParameters,
            new TemporaryVariableViewModel("var4"),
            _getHours
            )
         });


         // Same property-tree pattern on PgeLd3: var5 receives the result of ReadMinutes.
         EventSelectorProperty event2 = new EventSelectorProperty(new KP_Action(), true);
         event2.Event = EventType.PgeLd3;
         ((event2.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event2.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.WriteTemporaryVar16WithParameters;
         ((((event2.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event2.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var5";
         ((((event2.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.Function;
         ((((((event2.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.ReadMinutes;

         _events.Add(event2);

         // Same property-tree pattern on PgeLd3: var6 receives the result of ReadSeconds.
         EventSelectorProperty event4 = new EventSelectorProperty(new KP_Action(), true);
         event4.Event = EventType.PgeLd3;
         ((event4.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event4.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.WriteTemporaryVar16WithParameters;
         ((((event4.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event4.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var6";
         ((((event4.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.Function;
         ((((((event4.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.ReadSeconds;

         _events.Add(event4);

         // Appended after the reads for var0–var2 and var4–var6 and runs WaitReceptionMessage. The
         // var3 read, when Organization adds it, lands at the end of _events, after this one and
         // after the unload events.
         _events.Add(new EventSelectorProperty(new List<EventType> { EventType.PgeLd3 })
         {
             Event = EventType.PgeLd3,
            Action = new FunctionViewModel(FunctionType.WaitReceptionMessage)
         });

         // SetDate takes the variables of the year, month, day, hour, minute, second and AM/PM
         // boxes in that order (var2, var1, var0, var4, var5, var6, var3), which differs from the
         // var numbering. Index 6, var3, is the argument Organization swaps for a constant 0 in
         // 24-hour mode.
         _setDateFunction = new FunctionViewModel(FunctionType.SetDate,
            new TemporaryVariableViewModel("var2"),
            new TemporaryVariableViewModel("var1"),
            new TemporaryVariableViewModel("var0"),
            new TemporaryVariableViewModel("var4"),
            new TemporaryVariableViewModel("var5"),
            new TemporaryVariableViewModel("var6"),
            new TemporaryVariableViewModel("var3")
            );

         // On PgeUnld3 the edited values are written with SetDate, and a second PgeUnld3 event
         // then navigates to the top of the history. The shared _setDateFunction instance means
         // Organization's changes apply to both unload paths.
         _events.Add(new EventSelectorProperty(new List<EventType> { EventType.PgeUnld3 })
         {
            Event = EventType.PgeUnld3,
            Action = _setDateFunction
         });
         _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.PgeUnld3, DoAction = new KP_Navigation { History = NavigationHistoryType.Top } }, true));

         // PgeUnld2 repeats the same write-then-navigate pair with the same _setDateFunction
         // instance.
         _events.Add(new EventSelectorProperty(new List<EventType> { EventType.PgeUnld2 })
         {
            Event = EventType.PgeUnld2,
            Action = _setDateFunction
         });
         _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.PgeUnld2, DoAction = new KP_Navigation { History = NavigationHistoryType.Top } }, true));
         // ResetDwnLd6 only navigates to the top and registers no SetDate call, so edited values
         // are not written on this path.
         _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.ResetDwnLd6, DoAction = new KP_Navigation { History = NavigationHistoryType.Top } }, true));


         // Key events on each field: DwnLd4 runs AddVarValue and DwnLd3 runs SubVarValue on that
         // field's variable. Three direct words follow the variable, here 1, 1 and 31 for the day.
         // Every field uses 1 for the first word and its own pair for the other two, matching the
         // hour functions, where Organization switches that same pair between 1–12 and 0–23.
         EventSelectorProperty event7 = new EventSelectorProperty(new KP_Action(), true);
         event7.Event = EventType.DwnLd4;
         ((event7.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event7.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.AddVarValue;
         ((((event7.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event7.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var0";
         ((((event7.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event7.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event7.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event7.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event7.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event7.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 31;
         tb_day.AddOrInsertEvent(event7);

         // DwnLd3 counterpart for the day, with the same three words so both directions share one
         // range.
         EventSelectorProperty event8 = new EventSelectorProperty(new KP_Action(), true);
         event8.Event = EventType.DwnLd3;
         ((event8.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event8.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.SubVarValue;
         ((((event8.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event8.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var0";
         ((((event8.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event8.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event8.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event8.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event8.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event8.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 31;
         tb_day.AddOrInsertEvent(event8);


         // Month increment on var1 with words 1, 1 and 12.
         EventSelectorProperty event9 = new EventSelectorProperty(new KP_Action(), true);
         event9.Event = EventType.DwnLd4;
         ((event9.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event9.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.AddVarValue;
         ((((event9.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event9.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var1";
         ((((event9.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event9.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event9.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event9.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event9.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event9.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 12;
         tb_month.AddOrInsertEvent(event9);

         // Month decrement with the same words as the increment above.
         EventSelectorProperty event10 = new EventSelectorProperty(new KP_Action(), true);
         event10.Event = EventType.DwnLd3;
         ((event10.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event10.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.SubVarValue;
         ((((event10.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event10.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var1";
         ((((event10.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event10.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event10.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event10.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event10.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event10.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 12;
         tb_month.AddOrInsertEvent(event10);


         // Year increment on var2 with words 1, 1970 and 3000.
         EventSelectorProperty event11 = new EventSelectorProperty(new KP_Action(), true);
         event11.Event = EventType.DwnLd4;
         ((event11.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event11.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.AddVarValue;
         ((((event11.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event11.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var2";
         ((((event11.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event11.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event11.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event11.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1970;
         ((((event11.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event11.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 3000;
         tb_year.AddOrInsertEvent(event11);

         // Year decrement with the same words as the increment above.
         EventSelectorProperty event12 = new EventSelectorProperty(new KP_Action(), true);
         event12.Event = EventType.DwnLd3;
         ((event12.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event12.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.SubVarValue;
         ((((event12.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event12.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var2";
         ((((event12.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event12.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event12.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event12.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1970;
         ((((event12.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event12.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 3000;
         tb_year.AddOrInsertEvent(event12);
         
         // Hour increment on var4, kept as a field so Organization can edit it. Arguments at
         // indices 2 and 3 start at 1 and 12 and are rewritten to 0 and 23 for 24-hour formats;
         // index 1 stays 1.
         _incrementHours = new FunctionViewModel(FunctionType.AddVarValue,
            new TemporaryVariableViewModel("var4"),
            new WordValueViewModel(1),
            new WordValueViewModel(1),
            new WordValueViewModel(12)
            );

         // Registered through the direct Action form so the event refers to the same
         // _incrementHours instance that Organization edits.
         tb_hour.AddOrInsertEvent(new EventSelectorProperty(new List<EventType> { EventType.DwnLd4 })
         {
            Event = EventType.DwnLd4,
            Action = _incrementHours
         });

         // Decrement twin of _incrementHours; Organization writes the same indices with the same
         // values, so both directions keep one hour range.
         _decrementHours = new FunctionViewModel(FunctionType.SubVarValue,
             new TemporaryVariableViewModel("var4"),
             new WordValueViewModel(1),
             new WordValueViewModel(1),
             new WordValueViewModel(12)
             );

         tb_hour.AddOrInsertEvent(new EventSelectorProperty(new List<EventType> { EventType.DwnLd3 })
         {
            Event = EventType.DwnLd3,
            Action = _decrementHours
         });



         // Minute increment on var5 with words 1, 0 and 59; unlike day and month, the pair starts
         // at 0.
         EventSelectorProperty event13 = new EventSelectorProperty(new KP_Action(), true);
         event13.Event = EventType.DwnLd4;
         ((event13.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event13.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.AddVarValue;
         ((((event13.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event13.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var5";
         ((((event13.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event13.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event13.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event13.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 0;
         ((((event13.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event13.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 59;
         tb_min.AddOrInsertEvent(event13);

         // Minute decrement with the same words as the increment above.
         EventSelectorProperty event14 = new EventSelectorProperty(new KP_Action(), true);
         event14.Event = EventType.DwnLd3;
         ((event14.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event14.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.SubVarValue;
         ((((event14.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event14.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var5";
         ((((event14.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event14.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event14.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event14.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 0;
         ((((event14.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event14.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 59;
         tb_min.AddOrInsertEvent(event14);

         // Second increment on var6 with the same words as the minute increment.
         EventSelectorProperty event15 = new EventSelectorProperty(new KP_Action(), true);
         event15.Event = EventType.DwnLd4;
         ((event15.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event15.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.AddVarValue;
         ((((event15.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event15.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var6";
         ((((event15.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event15.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event15.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event15.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 0;
         ((((event15.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event15.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 59;
         tb_sec.AddOrInsertEvent(event15);

         // Second decrement with the same words, closing the set of key events.
         EventSelectorProperty event16 = new EventSelectorProperty(new KP_Action(), true);
         event16.Event = EventType.DwnLd3;
         ((event16.SubProperties[0] as ActionSelectorProperty)).TypeAction = ActionType.Change;
         ((((event16.SubProperties[0] as ActionSelectorProperty)).Action[0] as ComboBoxProperty)).Value = FunctionType.SubVarValue;
         ((((event16.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).Parameter = ContentType.TemporaryVar;
         ((((((event16.SubProperties[0] as ActionSelectorProperty)).Action[1] as FunctionParameterSelectorProperty)).SubProperties[0] as TextProperty)).Value = "var6";
         ((((event16.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event16.SubProperties[0] as ActionSelectorProperty)).Action[2] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 1;
         ((((event16.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event16.SubProperties[0] as ActionSelectorProperty)).Action[3] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 0;
         ((((event16.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).Parameter = ContentType.WordDirect;
         ((((((event16.SubProperties[0] as ActionSelectorProperty)).Action[4] as FunctionParameterSelectorProperty)).SubProperties[0] as IntProperty)).Value = 59;
         tb_sec.AddOrInsertEvent(event16);

         // Applies the current project's date and time formats. Both are nullable, and
         // Organization skips whichever one is null.
         Organization(SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration.DateFormat , SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration.TimeFormat);
      }

      /// <summary>
      /// Lays out the date row and sets 12-hour or 24-hour mode. It is public and can run again on
      /// a built page; each branch writes absolute values and guards the _events change with
      /// Contains, so repeated calls do not add duplicate events. A null argument leaves that part
      /// of the page as it was, so with a null time format the constructed 12-hour parameters stay.
      /// </summary>
      public void Organization(DateFormat? dateFormat, TimeFormat? timeFormat)
      {
         if (dateFormat != null)
         {
            // Example: MDY puts month at 70, day at 120 and year at 170. YMD and any value not
            // listed fall into the default branch, giving year 70, month 120 and day 170. The
            // slashes stay at 110 and 160 in every case.
            switch (dateFormat)
            {
               case DateFormat.DMY:
                  tb_day.Left = firstPos;
                  tb_month.Left = secondPos;
                  tb_year.Left = thirdPos;
                  break;

               case DateFormat.MDY:
                  tb_day.Left = secondPos;
                  tb_month.Left = firstPos;
                  tb_year.Left = thirdPos;
                  break;

               case DateFormat.YMD:
               default:
                  tb_day.Left = thirdPos;
                  tb_month.Left = secondPos;
                  tb_year.Left = firstPos;
                  break;
            }
         }
         
         if (timeFormat != null)
         {
            // hhmmssAMPM and hhmmAMPM select 12-hour mode; every other non-null value selects
            // 24-hour mode.
            if (timeFormat == TimeFormat.hhmmssAMPM || timeFormat == TimeFormat.hhmmAMPM)
            {
               // The Contains check keeps the var3 read from being appended twice when
               // Organization runs more than once with a 12-hour format.
               if(!_events.Contains(_espPgeLd3))
                  _events.Add(_espPgeLd3);
               AmPm.IsVisible = true;
               // Restores SetDate's last argument to the AM/PM variable and the hour range to 1–12
               // with ReadDate argument 1. This undoes an earlier 24-hour call on the same page.
               _setDateFunction.SetParameter(6, new TemporaryVariableViewModel("var3"));
               _incrementHours.SetParameter(2, new WordValueViewModel(1));
               _incrementHours.SetParameter(3, new WordValueViewModel(12));
               _decrementHours.SetParameter(2, new WordValueViewModel(1));
               _decrementHours.SetParameter(3, new WordValueViewModel(12));
               _getHours.SetParameter(0, new WordValueViewModel(1));
            }
            else
            {
               // Removing the var3 read and hiding the box means the AM/PM bit is neither filled
               // on load nor shown.
               if (_events.Contains(_espPgeLd3))
                  _events.Remove(_espPgeLd3);
               AmPm.IsVisible = false;
               // With no AM/PM box, SetDate receives a constant 0 in place of var3. The hour
               // functions get 0 and 23 at indices 2 and 3, and ReadDate gets 0.
               _setDateFunction.SetParameter(6, new WordValueViewModel(0));
               _incrementHours.SetParameter(2, new WordValueViewModel(0));
               _incrementHours.SetParameter(3, new WordValueViewModel(23));
               _decrementHours.SetParameter(2, new WordValueViewModel(0));
               _decrementHours.SetParameter(3, new WordValueViewModel(23));
               _getHours.SetParameter(0, new WordValueViewModel(0));
            }
         }
      }

      /// <summary>
      /// Rebuilds the page and screen model from the view models each time it runs.
      /// </summary>
      protected override void SaveElementsToModel()
      {
         // Skips saves requested while the constructor is still running, before the events and
         // Organization's layout are in place.
         if (_pageLoading)
         {
            return;
         }
         // Without a bound page or screen there is nothing to write to, so the call does nothing.
         if (_kpPage == null || _screen == null)
         {
            return;
         }
         //init 
         _kpPage.Zones.Clear();

         // Each collection filled below is emptied first, so repeated saves replace the model
         // instead of appending duplicate zones, widgets or lines.
         _screen.Screen.BackgroundObjects.Clear();
         _screen.Screen.ScrollBars.Clear();
         _screen.Screen.Widgets.Clear();
         _screen.Screen.Zones.Clear();

         _screen.Screen.Configuration.BackgroundLines.Clear();
         _screen.Screen.Configuration.ForegroundZones.Clear();

         //save elements to model
         _header.SaveToModel(_kpPage, _screen);
         _footer.SaveToModel(_kpPage, _screen);

         // The date fields and their slashes are saved as one group with ScrollType.ReadWrite1;
         // the slash labels are cast to fit the ContentBoxViewModel list.
         ContentBoxViewModel.SaveToModel(_kpPage, _screen, new List<ContentBoxViewModel>()
            {
               tb_day,
               tb_month,
               tb_year,
               (ContentBoxViewModel)tb_slash1,
               (ContentBoxViewModel)tb_slash2
            }, ScrollType.ReadWrite1
            );

         // The AM/PM box is saved on its own between the two groups, whether or not Organization
         // has made it visible.
         AmPm.SaveToModel(_kpPage, _screen);

         // The time fields and colons are saved as a second group with ScrollType.ReadWrite3,
         // separate from the date group.
         ContentBoxViewModel.SaveToModel(_kpPage, _screen, new List<ContentBoxViewModel>()
            {
               tb_hour,
               tb_min,
               tb_sec,
               (ContentBoxViewModel)tb_slash3,
               (ContentBoxViewModel)tb_slash4
            }, ScrollType.ReadWrite3
            );

            // Called only after the header, footer, both groups and the AM/PM box have been saved
            // into _kpPage.
            _kpPage.UpdateTemporaryVariableId();
      }

      /// <summary>
      /// The page is itself a DisplayPage, so conversion returns this same instance.
      /// </summary>
      public override DisplayPage ConvertToPage()
      {
         return this;
      }
      /// <summary>
      /// The page argument is not read. The result is a fresh page built from constructor defaults
      /// and the current project's formats, so no state from the given page carries over.
      /// </summary>
      public static DateTimePage LoadFromPage(DisplayPage page)
      {
         return new DateTimePage();
   }
}
}
