/*
 * Builds the built-in keyboard shortcut sets for the ladder editor and hands each one out as a
 * lazily created, cached ShortcutSet. Each of the five public properties checks its own static
 * field; on the first read it lists the set's own LadderShortcut entries, appends the eight shared
 * entries from CommonShortcuts, and wraps the list in a ShortcutSet with a key constant and a
 * localized display name. Later reads return the same cached object, so every caller shares one
 * instance per set. No property depends on another having been read first, except that each one
 * reads CommonShortcuts, which builds the shared list on first use.
 */
using System.Collections.Generic;
using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder
{
    /// <summary>
    /// Contains definitions of default shortcut sets. Do not modify Ladder shortcuts at runtime, because they are defined as a static objects!.
    /// </summary>
    public static class DefaultShortcutSets
    {
        /// <summary>
        /// Each key constant is passed as the first argument of one ShortcutSet constructor. The
        /// pairing does not follow the property names: MelsoftShortcutSet uses GppaShortcutSetKey,
        /// and BasicLiteShortcutSet uses BasicLiteShortcutSetKey, whose value does not match its
        /// name. Changing a value changes the key the matching set carries, not which entries it
        /// holds.
        /// </summary>
        private const string GppaShortcutSetKey = "GPPA";
        private const string SysmacShortcutSetKey = "SYSMAC";
        private const string SoMachineShortcutSetKey = "SoMachine";
        private const string BasicLiteShortcutSetKey = "STEP7";
        private const string RockwellShortcutSetKey = "CCW";

        // Common shortcuts
        private static IList<LadderShortcut> _commonShortcuts;

        /// <summary>
        /// Cache fields, one per public property. Each is null until its property is first read.
        /// Nothing in this class clears them, so once a set is built it lasts for the rest of the
        /// process.
        /// </summary>
        private static ShortcutSet _melsoftShortcutSet;
        private static ShortcutSet _sysmacShortcutSet;
        private static ShortcutSet _soMachineShortcutSet;
        private static ShortcutSet _basicLiteShortcutSet;
        private static ShortcutSet _rockwellShortcutSet;

        /// <summary>
        /// Eight rung, row and column editing shortcuts that are appended to the end of every
        /// public set. Keeping them here means a change to one entry reaches all five sets the next
        /// time a set is built. Sets already cached keep the entries they were built with.
        /// </summary>
        private static IList<LadderShortcut> CommonShortcuts
        {
            get
            {
                // The shared list is built only on the first read. Every later read returns the
                // list stored in the field.
                if (_commonShortcuts == null)
                {
                    // Row and column commands pair up on one letter, told apart only by their
                    // modifiers. L inserts a ladder line with Shift and deletes it with Control
                    // plus Shift. C does the same for columns. Delete and Escape use no modifier.
                    // A set-specific entry on a bare letter therefore differs from these only when
                    // its modifiers differ; for example, the Sysmac AddContact on a bare C does
                    // not clash with Shift plus C here.
                    _commonShortcuts = new List<LadderShortcut>
                    {
                        new LadderShortcut(LadderAction.InsertRung, LocalizationResources.LadderSettingsInsertRungShortcut, Key.I, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.DeleteRung, LocalizationResources.LadderSettingsDeleteRungShortcut, Key.Delete, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddRung, LocalizationResources.LadderSettingsAddRungShortcut, Key.R, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.SelectionMode,LocalizationResources.LadderSettingsSelectionModeShortcut, Key.Escape, ModifierKeys.None),
                        new LadderShortcut(LadderAction.InsertLadderLine, LocalizationResources.RungControllerChangesAddRow, Key.L, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.DeleteLadderLine, LocalizationResources.RungControllerChangesRemoveRow, Key.L, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.InsertLadderColumn, LocalizationResources.RungControllerChangesInsertColumn, Key.C, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.DeleteLadderColumn, LocalizationResources.RungControllerChangesRemoveColumn, Key.C, ModifierKeys.Control | ModifierKeys.Shift)
                    };
                }
                // The stored list object itself is returned, not a copy. Each set's AddRange reads
                // its entries from this one list.
                return _commonShortcuts;
            }
        }

        /// <summary>
        /// Set stored under SoMachineShortcutSetKey. Its own entries come first, then the common
        /// ones.
        /// </summary>
        public static ShortcutSet SoMachineShortcutSet
        {
            get
            {
                // Built once on the first read and then reused.
                if (_soMachineShortcutSet == null)
                {
                    // Several entries use the six-argument constructor, which takes a second key
                    // and modifier pair after the first. DrawWire, for example, gets F3 with no
                    // modifier plus L with Alt. The modifiers separate actions that share a
                    // function key. On F9, Control adds a coil, Control plus Shift a negative
                    // coil, no modifier a set coil and Shift a reset coil.
                    var somachineShortcuts = new List<LadderShortcut>
                    {
                        new LadderShortcut(LadderAction.BranchingModeOff, LocalizationResources.LadderSettingsBranchingModeOffShortcut, Key.F2, ModifierKeys.None),
                        new LadderShortcut(LadderAction.BranchingModeOn, LocalizationResources.LadderSettingsBranchingModeOnShortcut, Key.F2, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.DrawWire, LocalizationResources.LadderSettingsDrawWireShortcut, Key.F3, ModifierKeys.None, Key.L, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.EraseWire, LocalizationResources.LadderSettingsEraseWireShortcut, Key.F3, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddContact, LocalizationResources.LadderSettingsAddContactShortcut, Key.F4, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddNegatedContact, LocalizationResources.LadderSettingsAddNegatedContactShortcut, Key.F4, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddRisingEdge, LocalizationResources.LadderSettingsAddRisingEdgeShortcut, Key.F4, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddFallingEdge, LocalizationResources.LadderSettingsAddFallingEdgeShortcut, Key.F5, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddComparisonBlock, LocalizationResources.LadderSettingsAddComparisonBlockShortcut,Key.O, ModifierKeys.Control | ModifierKeys.Shift, Key.P, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.OpenXorMenu, LocalizationResources.LadderSettingsOpenXorMenu, Key.X, ModifierKeys.None, Key.X, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.OpenFunctionBlocksMenu, LocalizationResources.LadderSettingsOpenFunctionBlocksMenu, Key.F8, ModifierKeys.None, Key.F, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.AddCoil, LocalizationResources.LadderSettingsAddCoilShortcut, Key.F9, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.AddNegativeCoil, LocalizationResources.LadderSettingsAddNegativeCoilShortcut, Key.F9, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddSetCoil, LocalizationResources.LadderSettingsAddSetCoilShortcut, Key.F9, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddResetCoil, LocalizationResources.LadderSettingsAddResetCoilShortcut, Key.F9, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddActivationCoil, LocalizationResources.LadderSettingsAddGrafcetActivationCoilShortcut, Key.A, ModifierKeys.None, Key.A, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.AddDeactivationCoil, LocalizationResources.LadderSettingsAddGrafcetDeactivationCoilShortcut, Key.D, ModifierKeys.None, Key.D, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.AddOperationBlock, LocalizationResources.LadderSettingsAddOperationBlockShortcut, Key.D6, ModifierKeys.Control | ModifierKeys.Shift, Key.D7, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.OpenOtherItemsMenu, LocalizationResources.LadderSettingsOpenOtherItemsMenu, Key.O, ModifierKeys.None, Key.O, ModifierKeys.Alt)
                    };

                    // The common entries go after the 19 set-specific ones, giving 27 entries.
                    // They keep the order they have in CommonShortcuts.
                    somachineShortcuts.AddRange(CommonShortcuts);

                    // The finished list goes into the cache field, so the null check above fails
                    // on every later read.
                    _soMachineShortcutSet = new ShortcutSet(SoMachineShortcutSetKey, LocalizationResources.LadderSettingsSoMachineShortcutSet, somachineShortcuts);
                }
                // Returns the cached instance. Every caller gets the same object.
                return _soMachineShortcutSet;
            }
        }

        /// <summary>
        /// Set stored under GppaShortcutSetKey, despite the property name. Unlike the SoMachine
        /// set, every entry here uses the four-argument constructor, so each action has exactly one
        /// key combination.
        /// </summary>
        public static ShortcutSet MelsoftShortcutSet
        {
            get
            {
                // Lazy build, as in the other properties. Until this first read,
                // _melsoftShortcutSet stays null.
                if (_melsoftShortcutSet == null)
                {
                    // Function keys F5 to F10 carry most actions, with the modifier choosing among
                    // them. On F7, no modifier adds a coil, Control a negative coil, Shift a
                    // rising edge and Alt a rising pulse open branch. F8 repeats the pattern for
                    // an operation block, a falling edge (Shift) and a falling pulse branch (Alt).
                    // On F9 and F10, no modifier draws horizontal and vertical lines and Control
                    // deletes them. Alt plus F10 draws a wire and Alt plus Control plus F10
                    // reverses operation results.
                    var melsoftShortcuts = new List<LadderShortcut>
                    {
                        new LadderShortcut(LadderAction.AddContact, LocalizationResources.LadderSettings_AsianSet1_AddOpenContactShortcut, Key.F5, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddOpenBranch, LocalizationResources.LadderSettings_AsianSet1_AddOpenBranchShortcut, Key.F6, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddNegatedContact, LocalizationResources.LadderSettings_AsianSet1_AddCloseContactShortcut, Key.F5, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddCloseBranch, LocalizationResources.LadderSettings_AsianSet1_AddCloseBranchShortcut, Key.F6, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddCoil, LocalizationResources.LadderSettingsAddCoilShortcut, Key.F7, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddNegativeCoil, LocalizationResources.LadderSettingsAddNegativeCoilShortcut, Key.F7, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.AddSetCoil, LocalizationResources.LadderSettingsAddSetCoilShortcut, Key.F5, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.AddResetCoil, LocalizationResources.LadderSettingsAddResetCoilShortcut, Key.F6, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.AddOperationBlock, LocalizationResources.LadderSettings_AsianSet1_AddApplicationInstructionShortcut, Key.F8, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddHorizontalLine, LocalizationResources.LadderSettings_AsianSet1_DrawHorizontalLineShortcut, Key.F9, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddVerticalLine, LocalizationResources.LadderSettings_AsianSet1_DrawVerticalLineShortcut, Key.F10, ModifierKeys.None),
                        new LadderShortcut(LadderAction.DeleteHorizontalLine, LocalizationResources.LadderSettings_AsianSet1_DeleteHorizontalLineShortcut, Key.F9, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.DeleteVerticalLine, LocalizationResources.LadderSettings_AsianSet1_DeleteVerticalLineShortcut, Key.F10, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.AddRisingEdge, LocalizationResources.LadderSettings_AsianSet1_AddRisingPulseOpenContactShortcut, Key.F7, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddFallingEdge, LocalizationResources.LadderSettings_AsianSet1_AddFallingPulseOpenContactShortcut, Key.F8, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddRisingPulseOpenBranch, LocalizationResources.LadderSettings_AsianSet1_AddRisingPulseOpenBranchShortcut, Key.F7, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.AddFallingPulseOpenBranch, LocalizationResources.LadderSettings_AsianSet1_AddFallingPulseOpenBranchShortcut, Key.F8, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.AddComparisonBlock, LocalizationResources.LadderSettingsAddComparisonBlockShortcut,Key.O, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.OpenXorMenu, LocalizationResources.LadderSettingsOpenXorMenu, Key.X, ModifierKeys.None),
                        new LadderShortcut(LadderAction.OpenFunctionBlocksMenu, LocalizationResources.LadderSettingsOpenFunctionBlocksMenu, Key.F, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddActivationCoil, LocalizationResources.LadderSettingsAddGrafcetActivationCoilShortcut, Key.A, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddDeactivationCoil, LocalizationResources.LadderSettingsAddGrafcetDeactivationCoilShortcut, Key.D, ModifierKeys.None),
                        new LadderShortcut(LadderAction.ReverseOperationResults, LocalizationResources.LadderSettings_AsianSet1_ReverseOperationResultsShortcut, Key.F10, ModifierKeys.Alt | ModifierKeys.Control),
                        new LadderShortcut(LadderAction.OpenOtherItemsMenu, LocalizationResources.LadderSettingsOpenOtherItemsMenu, Key.O, ModifierKeys.None),
                        new LadderShortcut(LadderAction.DrawWire, LocalizationResources.LadderSettings_AsianSet1_FreeDrawLineShortcut, Key.F10, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.EraseWire, LocalizationResources.LadderSettings_AsianSet1_DeleteFreeDrawLineShortcut, Key.F9, ModifierKeys.Alt),
                    };
                    
                    // 26 set-specific entries plus the 8 common ones give 34 entries.
                    melsoftShortcuts.AddRange(CommonShortcuts);

                    // The display name comes from LocalizationResources, so it follows the
                    // resource culture active when the set is first built. Later reads reuse that
                    // same cached set.
                    _melsoftShortcutSet = new ShortcutSet(GppaShortcutSetKey, LocalizationResources.LadderSettingsGppaShortcutSet, melsoftShortcuts);
                }
                // Returns the cached instance.
                return _melsoftShortcutSet;
            }
        }

        /// <summary>
        /// Set stored under SysmacShortcutSetKey, built and cached in the same way as the others.
        /// </summary>
        public static ShortcutSet SysmacShortcutSet
        {
            get
            {
                // The first read builds the set. Later reads skip to the return.
                if (_sysmacShortcutSet == null)
                {
                    var sysmacShortcuts = new List<LadderShortcut>
                    {
                        new LadderShortcut(LadderAction.AddContact, LocalizationResources.LadderSettings_AsianSet2_AddContactShortcut, Key.C, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddNegatedContact, LocalizationResources.LadderSettings_AsianSet2_AddCloseContactShortcut, "/"),
                        new LadderShortcut(LadderAction.AddOpenBranch, LocalizationResources.LadderSettings_AsianSet2_AddContactOrShortcut, Key.W, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddCloseBranch, LocalizationResources.LadderSettings_AsianSet2_AddCloseContactOrShortcut, Key.X, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddRisingEdge, LocalizationResources.LadderSettingsAddRisingEdgeShortcut, Key.F4, ModifierKeys.Control|ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddFallingEdge, LocalizationResources.LadderSettingsAddFallingEdgeShortcut, Key.F5, ModifierKeys.Control|ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddComparisonBlock, LocalizationResources.LadderSettingsAddComparisonBlockShortcut,Key.O, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.OpenXorMenu, LocalizationResources.LadderSettingsOpenXorMenu, Key.X, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.AddVerticalLine, LocalizationResources.LadderSettings_AsianSet2_DrawVerticalLineShortcut, Key.F10, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddHorizontalLine, LocalizationResources.LadderSettings_AsianSet2_DrawHorizontalLineShortcut, Key.L, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.AddCoil, LocalizationResources.LadderSettings_AsianSet2_AddCoilShortcut, Key.O, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddNegativeCoil, LocalizationResources.LadderSettings_AsianSet2_AddCloseCoilShortcut, Key.Q, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddSetCoil, LocalizationResources.LadderSettingsAddSetCoilShortcut, Key.F9, ModifierKeys.Control),
                        new LadderShortcut(LadderAction.AddResetCoil, LocalizationResources.LadderSettingsAddResetCoilShortcut, Key.F9, ModifierKeys.Control|ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddActivationCoil, LocalizationResources.LadderSettingsAddGrafcetActivationCoilShortcut, Key.A, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddDeactivationCoil, LocalizationResources.LadderSettingsAddGrafcetDeactivationCoilShortcut, Key.D, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddOperationBlock, LocalizationResources.LadderSettings_AsianSet2_AddInstructionShortcut, Key.I, ModifierKeys.None),
                        new LadderShortcut(LadderAction.OpenFunctionBlocksMenu, LocalizationResources.LadderSettings_AsianSet2_OpenFunctionBlocksMenu, Key.F, ModifierKeys.None),
                        new LadderShortcut(LadderAction.OpenOtherItemsMenu, LocalizationResources.LadderSettingsOpenOtherItemsMenu, Key.O, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.DrawWire, LocalizationResources.LadderSettingsDrawWireShortcut, Key.F3, ModifierKeys.None, Key.L, ModifierKeys.Alt),
                        new LadderShortcut(LadderAction.EraseWire, LocalizationResources.LadderSettingsEraseWireShortcut, Key.F3, ModifierKeys.Shift)
                    };

                    // 21 set-specific entries plus the 8 common ones give 29 entries.
                    sysmacShortcuts.AddRange(CommonShortcuts);

                    // Cached so that every later read returns this same object.
                    _sysmacShortcutSet = new ShortcutSet(SysmacShortcutSetKey, LocalizationResources.LadderSettingsSysmacShortcutSet, sysmacShortcuts);
                }
                // Returns the cached instance.
                return _sysmacShortcutSet;
            }
        }

        /// <summary>
        /// Set stored under BasicLiteShortcutSetKey.
        /// </summary>
        public static ShortcutSet BasicLiteShortcutSet
        {
            get
            {
                // Lazy build, as in the other properties.
                if (_basicLiteShortcutSet == null)
                {
                    // F3 and F4 are each split by Shift. Shift plus F3 adds a normally open
                    // contact and bare F3 draws a wire. Shift plus F4 adds a normally closed
                    // contact and bare F4 erases a wire. Shift plus F5 opens the function blocks
                    // menu, while Control plus Shift plus F5 adds a falling edge. Every entry uses
                    // the four-argument constructor. The function block label reuses a resource
                    // whose name refers to another set.
                    var basicShortcuts = new List<LadderShortcut>
                    {
                        new LadderShortcut(LadderAction.BranchingModeOff, LocalizationResources.LadderSettingsBranchingModeOffShortcut, Key.F2, ModifierKeys.None),
                        new LadderShortcut(LadderAction.BranchingModeOn, LocalizationResources.LadderSettingsBranchingModeOnShortcut, Key.F2, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddContact, LocalizationResources.LadderSettings_EuropeanSet_AddNormallyOpenContactShortcut, Key.F3, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddNegatedContact, LocalizationResources.LadderSettings_EuropeanSet_AddNormallyCloseContactShortcut, Key.F4, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddRisingEdge, LocalizationResources.LadderSettingsAddRisingEdgeShortcut, Key.F4, ModifierKeys.Control|ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddFallingEdge, LocalizationResources.LadderSettingsAddFallingEdgeShortcut, Key.F5, ModifierKeys.Control|ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddComparisonBlock, LocalizationResources.LadderSettingsAddComparisonBlockShortcut,Key.O, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.OpenXorMenu, LocalizationResources.LadderSettingsOpenXorMenu, Key.X, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddCoil, LocalizationResources.LadderSettings_EuropeanSet_AddAssignmentShortcut, Key.F7, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddNegativeCoil, LocalizationResources.LadderSettingsAddNegativeCoilShortcut, Key.F9, ModifierKeys.Control|ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddSetCoil, LocalizationResources.LadderSettingsAddSetCoilShortcut, Key.F9, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddResetCoil, LocalizationResources.LadderSettingsAddResetCoilShortcut, Key.F9, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddActivationCoil, LocalizationResources.LadderSettingsAddGrafcetActivationCoilShortcut, Key.A, ModifierKeys.None),
                        new LadderShortcut(LadderAction.AddDeactivationCoil, LocalizationResources.LadderSettingsAddGrafcetDeactivationCoilShortcut, Key.D, ModifierKeys.None),
                        new LadderShortcut(LadderAction.OpenFunctionBlocksMenu, LocalizationResources.LadderSettings_AsianSet2_OpenFunctionBlocksMenu, Key.F5, ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.AddOperationBlock, LocalizationResources.LadderSettingsAddOperationBlockShortcut, Key.D6, ModifierKeys.Control | ModifierKeys.Shift),
                        new LadderShortcut(LadderAction.DrawWire, LocalizationResources.LadderSettingsDrawWireShortcut, Key.F3, ModifierKeys.None),
                        new LadderShortcut(LadderAction.EraseWire, LocalizationResources.LadderSettingsEraseWireShortcut, Key.F4, ModifierKeys.None),
                        new LadderShortcut(LadderAction.OpenOtherItemsMenu, LocalizationResources.LadderSettingsOpenOtherItemsMenu, Key.O, ModifierKeys.None)
                    };
                    
                    // 19 set-specific entries plus the 8 common ones give 27 entries.
                    basicShortcuts.AddRange(CommonShortcuts);

                    // Stored in the cache field, which is never reset in this class.
                    _basicLiteShortcutSet = new ShortcutSet(BasicLiteShortcutSetKey, LocalizationResources.LadderSettingsBasicLiteShortcutSet, basicShortcuts);
                }
                // Returns the cached instance.
                return _basicLiteShortcutSet;
            }
        }
        
        /// <summary>
        /// Smallest set, stored under RockwellShortcutSetKey. Besides the common entries, it
        /// defines only the two branching-mode toggles on F2, without and with Shift.
        /// </summary>
        public static ShortcutSet RockwellShortcutSet
        {
            get
            {
                // Built once on the first read.
                if (_rockwellShortcutSet == null)
                {
                    // Like the SoMachine and BasicLite sets, this uses bare F2 to turn branching
                    // mode off and Shift plus F2 to turn it on.
                    var rockwellShortcuts = new List<LadderShortcut>
                    {
                        new LadderShortcut(LadderAction.BranchingModeOff, LocalizationResources.LadderSettingsBranchingModeOffShortcut, Key.F2, ModifierKeys.None),
                        new LadderShortcut(LadderAction.BranchingModeOn, LocalizationResources.LadderSettingsBranchingModeOnShortcut, Key.F2, ModifierKeys.Shift)
                    };
                    // 2 set-specific entries plus the 8 common ones give 10 entries.
                    rockwellShortcuts.AddRange(CommonShortcuts);

                    // The localized display name and key are fixed when this set is first built.
                    _rockwellShortcutSet = new ShortcutSet(RockwellShortcutSetKey, LocalizationResources.LadderSettingsRockwellShortcutSet, rockwellShortcuts);
                }
                // Returns the cached instance.
                return _rockwellShortcutSet;
            }
        }
    }
}
