using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
	public partial class IlLadderController : PouController
	{
		#region Fields

		readonly ObservableCollectionExtended<RungController> _rungControllers;

		readonly IProjectDirtyService _dirtyService;
		protected readonly IProgramValidationService _programValidationService;
		protected readonly IDebugMessageService _debugMessageService;
		readonly IUndoManager _undoManager;
		readonly IProgramWorkspaceController _programController;

		bool _showShortcutKeys;
		bool _displaySymbols;
		bool _displayComments;
		bool _bigFont;

		/// <summary>
		/// Insertion order matters. SelectedRung is always the last element of this collection.
		/// </summary>
		readonly ObservableCollection<RungController> _selectedRungs;
		RelayCommand _addNewRungCommand;
		RelayCommand _deleteSelectedRungCommand;
		RelayCommand _insertRungCommand;

		readonly IlLadderCodeGenerator _ilLadderCodeGenerator;

		bool _rungControllerselectionCancelled;
		bool _rungLanguageSelectionCancelled;


		/// <summary>
		///     Current tool selected in the program's toolbar
		/// </summary>
		ILadderProgramElement _selectedTool;
		bool _isBranchMode;
		bool _isMultiSelectionActivated;
		bool _isExtendedSelectionActivated;
		LadderElementViewModel _firstSelectedCell;
		LadderElementViewModel _lastSelectedCell;
		int _columnCount;
		#endregion

		/// <summary>
		/// In the code shown, this is raised only from the SelectedTool setter, after the selection
		/// and the editor context have been updated.
		/// </summary>
		public event EventHandler SelectedToolChanged;

		/// <summary>
		/// This is a public delegate field, not an event. Any holder can invoke it, and assigning
		/// with "=" replaces every handler already attached.
		/// </summary>
		public EventHandler<ProgramLadderToolbarEventArgs> OpenLadderMenuRequested;

		#region Properties

		/// <summary>
		///     PouType property of the controller
		/// </summary>
		public PouType PouType
		{
			get { return _pouType; }
		}

		/// <summary>
		/// Returns if rising / falling is available
		/// </summary>
		public bool IsRisingFallingAvailable
		{
			get { return CurrentProject.ManagementLevel.SupportsRisingFalling(); }
		}

		/// <summary>
		/// Returns if loop/condition is available and the selected rung, if any, is not a transition rung
		/// </summary>
		public bool IsLoopCondAvailable
		{
			// With no selected rung, only the management level decides availability. A selected
			// transition rung always disables loops and conditions.
			get { return CurrentProject.ManagementLevel.SupportsLoopsConditions() && (SelectedRung == null || !SelectedRung.IsTransitionRung); }
		}

		/// <summary>
		///     Function block Pou of the controller
		/// </summary>
		public IlLadderPou Pou
		{
			// The cast throws if the base pou is not an IlLadderPou. The protected constructors
			// cast their argument the same way.
			get { return (IlLadderPou)_pou; }
		}

		/// <summary>
		/// Gets the Pou definition defined by the export parameters.
		/// </summary>
		/// <value>The pou definition.</value>
		public virtual string Definition
		{
			// Always null here. Derived controllers that export a definition override it.
			get { return null; }
		}

		// Commands
		public ICommand AddNewRungCommand
		{
			// The command is created on first access and the same instance is returned afterwards,
			// so bindings keep one CanExecute source.
			get { return _addNewRungCommand ?? (_addNewRungCommand = new RelayCommand(AddNewRungCommandExecute, AddNewRungCommandCanExecute)); }
		}

		public ICommand DeleteSelectedRungCommand
		{
			get { return _deleteSelectedRungCommand ?? (_deleteSelectedRungCommand = new RelayCommand(DeleteSelectedRungCommandExecute, DeleteSelectedRungCommandCanExecute)); }
		}

		public ICommand InsertRungCommand
		{
			get { return _insertRungCommand ?? (_insertRungCommand = new RelayCommand(InsertRungCommandExecute, InsertRungCommandCanExecute)); }
		}

		/// <summary>
		///     Collection of RungController
		/// </summary>
		public ObservableCollectionExtended<RungController> Rungs
		{
			get { return _rungControllers; }
		}


		/// <summary>
		///     Current RungController selected
		/// </summary>
		public RungController SelectedRung
		{
			// The last entry of _selectedRungs is treated as the active rung, so several rungs can
			// be selected while one stays active. With no selection this returns null.
			get
			{
				// here we take the last selected rung in the collection since in some cases we need to define
				// several "active" rung (namely in the copy-paste).
				return _selectedRungs.LastOrDefault();
			}
			set
			{
				// This guard compares against the last selected rung only. Assigning a rung
				// already last in the list is ignored, even when other rungs are also selected.
				if (SelectedRung != value)
				{
					SelectRung(value, false, false);
				}
			}
		}

		public ObservableCollection<RungController> SelectedRungs
		{
			get { return _selectedRungs; }
		}

		/// <summary>
		/// Returns the minimum column width needed to contain all elements
		/// </summary>
		public int MinColumnNeeded
		{
			get
			{
				if (_rungControllers.Any())
				{
					// Adds one column to the widest rung's need. For example, if the rungs need at
					// most 5 columns, this returns 6. With no rungs it returns 0 rather than 1.
					return _rungControllers.Max(r => r.RungViewModel.MinColumnNeeded()) + 1;
				}
				return 0;
			}
		}

		public int ColumnCount
		{
			get { return _columnCount; }
			set
			{
				// Notifies only when the column count actually changes.
				if (_columnCount != value)
				{
					_columnCount = value;
					RaisePropertyChanged("ColumnCount");
				}
			}
		}

		/// <summary>
		/// Indicates if the ladder view is showing elements' shortcut keys
		/// </summary>
		public bool ShowShortcutKeys
		{
			get { return _showShortcutKeys; }
			// Raises PropertyChanged on every assignment, even when the value is unchanged, unlike
			// ColumnCount and the display options.
			set
			{
				_showShortcutKeys = value;
				RaisePropertyChanged("ShowShortcutKeys");
			}
		}

		public ShortcutSet ShortcutSet
		{
			get { return LadderSettings.ShortcutSet; }
		}
		/// <summary>
		/// Propagate the property to all existing RungController
		/// </summary>
		public override bool DisplaySymbols
		{
			get { return _displaySymbols; }
			set
			{
				if (_displaySymbols != value)
				{
					_displaySymbols = value;
					RaisePropertyChanged("DisplaySymbols");
				}
				// Propagation runs on every set, even when the value is unchanged, so re-assigning
				// the current value re-syncs all rungs. Notification is raised only on a real
				// change.
				foreach (var r in _rungControllers)
				{
					r.DisplaySymbols = value;
				}
			}
		}
		/// <summary>
		/// Propagate the property to all existing RungController, but only the IL rung to avoid "invisible" comments in ladder.
		/// </summary>
		public override bool DisplayComments
		{
			get { return _displayComments; }
			set
			{
				if (_displayComments != value)
				{
					_displayComments = value;
					RaisePropertyChanged("DisplayComments");
				}
                // Only rungs currently shown in IL receive the value. A rung switched to IL later
                // keeps its own setting until this property is set again.
                foreach (var r in _rungControllers.Where(r => r.SelectedLanguage == LocalizationResources.ILLanguage))
				{
					r.DisplayComments = value;
				}
			}
		}

		/// <summary>
		/// Propagate the property to all existing RungController, but only the Ladder rung to avoid "big" text in IL.
		/// </summary>
		public bool BigFont
		{
			get { return _bigFont; }
			set
			{
				if (_bigFont != value)
				{
					_bigFont = value;
					RaisePropertyChanged("BigFont");
				}
                // Only rungs currently shown in ladder receive the value. Rungs in IL, or switched
                // to ladder later, are not updated by this loop.
                foreach (var r in _rungControllers.Where(r => r.SelectedLanguage == LocalizationResources.LadderLanguage))
				{
					r.BigFont = value;
				}
			}
		}

		public bool IsOneRungInLadder
		{
			// True as soon as any single rung is shown in ladder. Both this and IsOneRungInIl can
			// be true at once.
			get { return _rungControllers.Any(r => r.SelectedLanguage == LocalizationResources.LadderLanguage); }
		}

		public bool IsOneRungInIl
		{
			get { return _rungControllers.Any(r => r.SelectedLanguage == LocalizationResources.ILLanguage); }
		}
		public bool IsHexadecimal
		{
			// Read straight from the application context, so no change notification comes from
			// this controller.
			get { return ApplicationContext.AreMonitoredValuesInHexadecimal; }
		}

		public string UpdateTooltipRequired
		{
			get { return string.Empty; }
		}

		/// <summary>
		///     Gets or sets the currently selected tool.
		/// </summary>
		/// <value>
		///     The selected tool.
		/// </value>
		public ILadderProgramElement SelectedTool
		{
			get { return _selectedTool; }
			set
			{
				// Re-assigning the same tool does nothing: no notification, no selection change,
				// no event.
				if (_selectedTool != value)
				{
					_selectedTool = value;
					RaisePropertyChanged("SelectedTool");
					// The new tool must not be null. The field is already assigned and
					// "SelectedTool" already raised before ElementType is read here, so a null
					// value fails only after listeners have seen the change. Element types not
					// listed below match no case and leave the current selection untouched.
					switch (_selectedTool.ElementType)
					{
					case ProgramElementTypes.EdgeRising:
					case ProgramElementTypes.EdgeFalling:
					case ProgramElementTypes.NOContact:
					case ProgramElementTypes.NCContact:
					case ProgramElementTypes.Coil:
					case ProgramElementTypes.CoilReverse:
					case ProgramElementTypes.Set:
					case ProgramElementTypes.Reset:
					case ProgramElementTypes.PositiveTransition:
					case ProgramElementTypes.NegativeTransition:
					case ProgramElementTypes.NegatedContact:
					case ProgramElementTypes.NegatedCoil:
					case ProgramElementTypes.NExpression:
					case ProgramElementTypes.SaveExpression:
					case ProgramElementTypes.SaveNExpression:
					case ProgramElementTypes.SimpleCoil:
					case ProgramElementTypes.RSFlipFlop:
					case ProgramElementTypes.SRFlipFlop:
					case ProgramElementTypes.TransitionRisingEdge:
					case ProgramElementTypes.TransitionFallingEdge:
					case ProgramElementTypes.BranchOR:
					case ProgramElementTypes.BranchOpen:
					case ProgramElementTypes.BranchClose:
					case ProgramElementTypes.HorizontalConnector:
					case ProgramElementTypes.HorizontalConnectorClosed:
					case ProgramElementTypes.HorizontalSelector:
					case ProgramElementTypes.VerticalConnector:
					case ProgramElementTypes.VerticalConnectorClosed:
					case ProgramElementTypes.VerticalSelector:
					case ProgramElementTypes.BranchMode:
					case ProgramElementTypes.Add:
					case ProgramElementTypes.Sub:
					case ProgramElementTypes.Mul:
					case ProgramElementTypes.Div:
					case ProgramElementTypes.Mod:
					case ProgramElementTypes.TestInequality:
					case ProgramElementTypes.TestEquality:
					case ProgramElementTypes.TestInferiority:
					case ProgramElementTypes.TestInferiorityOrEq:
					case ProgramElementTypes.TestSuperiority:
					case ProgramElementTypes.TestSuperiorityOrEq:
					case ProgramElementTypes.LimitTest:
					case ProgramElementTypes.MaskEq:
					case ProgramElementTypes.MaskNotEq:
					case ProgramElementTypes.Abs:
					case ProgramElementTypes.Sqrt:
					case ProgramElementTypes.Ln:
					case ProgramElementTypes.Log:
					case ProgramElementTypes.Exp:
					case ProgramElementTypes.Sin:
					case ProgramElementTypes.Cos:
					case ProgramElementTypes.Tan:
					case ProgramElementTypes.CounterDown:
					case ProgramElementTypes.CounterUpDown:
					case ProgramElementTypes.Stor:
					case ProgramElementTypes.Concat:
					case ProgramElementTypes.SubString:
					case ProgramElementTypes.BlockPou:
						// Drawing and block tools act on a fresh target, so every ladder item
						// selected with the previous tool is dropped.
						UnselectAllLadderItems();
						break;
					case ProgramElementTypes.Jump:
					case ProgramElementTypes.Label:
						// Jump and Label keep one selected item instead of clearing them all.
						UnselectAllButOneLadderItems();
						break;
					// NONE keeps the current selection exactly as it was.
					case ProgramElementTypes.NONE:
						break;
					}
					// The shared editor context is updated after the selection is adjusted and
					// before the event is raised. Handlers of SelectedToolChanged therefore see
					// the cleared selection and the new context tool together.
					ProgramEditorContext.SelectedTool = _selectedTool;
					if (SelectedToolChanged != null)
					{
						SelectedToolChanged(this, EventArgs.Empty);
					}
				}
			}
		}
		/// <summary>
		/// Read-only here. The backing flag is changed only inside this class.
		/// </summary>
		public bool IsExtendedSelectionActivated
		{
			get { return _isExtendedSelectionActivated; }
		}
		public bool IsMultiSelectionActivated
		{
			get { return _isMultiSelectionActivated; }
		}

		public bool IsBranchMode
		{
			get { return _isBranchMode; }
			set
			{
				if (_isBranchMode != value)
				{
					_isBranchMode = value;
					RaisePropertyChanged("IsBranchMode");
				}
			}
		}
		#endregion

		#region CTOR

		/// <summary>
		/// Initializes a new instance of the <see cref="IlLadderController" /> class.
		/// </summary>
		/// <param name="pou">The pou.</param>
		/// <param name="isStaticController">if set to <c>true</c> [is static controller].</param>
		public IlLadderController(IlLadderPou pou, bool isStaticController = false)
			: this(pou, PouType.None, isStaticController)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IlLadderController" /> class.
		/// </summary>
		/// <param name="pou">The pou.</param>
		/// <param name="pouType">Type of the pou.</param>
		/// <param name="isStaticController">if set to <c>true</c> [is static controller].</param>
		protected IlLadderController(UserFunctionPou pou, PouType pouType, bool isStaticController = false)
			: this((IlLadderPou)pou, pouType, isStaticController)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IlLadderController" /> class.
		/// </summary>
		/// <param name="pou">The pou.</param>
		/// <param name="pouType">Type of the pou.</param>
		/// <param name="isStaticController">if set to <c>true</c> [is static controller].</param>
		protected IlLadderController(GrafcetStepPou pou, PouType pouType, bool isStaticController = false)
			: this((IlLadderPou)pou, pouType, isStaticController)
		{
		}
		#endregion


	}
}
