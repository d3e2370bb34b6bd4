using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    /// <summary>
    /// Defines the properties of the debug message ordering event.
    /// </summary>
    public class DebugMessageOrderingEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Tells handlers whether debug message ordering is being switched on or off.
        /// </summary>
        private readonly bool _isActivated;
        /// <summary>
        /// A shared lock object handed to handlers so they can synchronise on the same instance as
        /// the raiser; it is passed through as given and may be null.
        /// </summary>
        private readonly object _locker;
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the debug is activated.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                return _isActivated;
            }
        }

        /// <summary>
        /// Gets the locker.
        /// </summary>
        public object Locker
        {
            get
            {
                return _locker;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageOrderingEventArgs" /> class.
        /// </summary>
        /// <param name="isActivated">Indicate if the debug is activated.</param>
        /// <param name="locker">The locker.</param>
        public DebugMessageOrderingEventArgs(bool isActivated, object locker)
        {
            _isActivated = isActivated;
            _locker = locker;
        }

        #endregion
    }

    /// <summary>
    /// Defines the properties of the debug message reordering event.
    /// </summary>
    public class DebugMessageReorderingEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageReorderingEventArgs" /> class.
        /// </summary>
        public DebugMessageReorderingEventArgs()
        {
        }

        #endregion
    }

    /// <summary>
    /// Defines the behavior of the debug message activation event.
    /// </summary>
    public class DebugMessageActivationEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Identifies which kind of debug message is being activated.
        /// </summary>
        private readonly DebugMessageType _debugMessageType;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of the debug message.
        /// </summary>
        public DebugMessageType DebugMessageType
        {
            get
            {
                return _debugMessageType;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageActivationEventArgs" /> class.
        /// </summary>
        /// <param name="debugMessageType">Type of the debug message.</param>
        public DebugMessageActivationEventArgs(DebugMessageType debugMessageType)
        {
            _debugMessageType = debugMessageType;
        }

        #endregion
    }

    /// <summary>
    /// Defines the behavior of the debug message selection event.
    /// </summary>
    public class DebugMessageSelectionEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Only one of the two fields is set, depending on which constructor is used; the other
        /// stays null, so handlers must check both.
        /// </summary>
        private readonly DebugMessageViewModel _debugMessageViewModel;
        private readonly IRungController _rungController;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating debug message view model.
        /// </summary>
        public DebugMessageViewModel DebugMessageViewModel
        {
            get
            {
                return _debugMessageViewModel;
            }
        }

        /// <summary>
        /// Gets a value indicating RungController.
        /// </summary>
        public IRungController RungController
        {
            get
            {
                return _rungController;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageSelectionEventArgs" /> class.
        /// </summary>
        /// <param name="debugMessageViewModel">The debug message.</param>
        public DebugMessageSelectionEventArgs(DebugMessageViewModel debugMessageViewModel)
        {
            // Selection by message; RungController stays null.
            _debugMessageViewModel = debugMessageViewModel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageSelectionEventArgs" /> class.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        public DebugMessageSelectionEventArgs(IRungController rungController)
        {
            // Selection by rung; DebugMessageViewModel stays null.
            _rungController = rungController;
        }
        #endregion
    }

    /// <summary>
    /// Defines the behavior of the debug message received event for Global debug Log Request.
    /// </summary>
    public class GlobalDebugMessageEventArgs : EventArgs
    {
        #region Fields
        private readonly DebugMessageViewModel _debugMessage;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of debugMessage.
        /// </summary>
        public DebugMessageViewModel DebugMessage
        {
            get
            {
                return _debugMessage;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="message">The message </param>
        /// <param name="messageCategory">The MessageCategory</param>
        /// <param name="messageSource">The MessageSource</param>
        /// <Remarks>
        /// The MessageLevel is information.
        /// </Remarks>
        public GlobalDebugMessageEventArgs(string message,
                                           string messageCategory,
                                           MessageSource messageSource)
        {
            // Messages built here always get the Information level and pass true as the last
            // argument of the base view model, so callers cannot choose another level through this
            // constructor.
            _debugMessage = new DebugMessageViewModel(new DebugMessageViewModelBase(message, 
                                                                                    messageCategory,
                                                                                    MessageLevel.Information,
                                                                                    messageSource,
                                                                                    true));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="debugMessage">Message object that is GlobalDebugMessage type</param>
        public GlobalDebugMessageEventArgs(DebugMessageViewModel debugMessage)
        {
            // The given view model is stored as is, not copied, so later changes to it are visible
            // to handlers.
            _debugMessage = debugMessage;
        }
        #endregion
    }

    /// <summary>
    /// Carries a debug message tied to an instruction list or ladder POU; which optional fields are
    /// set depends on the constructor.
    /// </summary>
    public class PouDebugMessageEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// Every constructor chains to the two-argument one, so the POU and action are always
        /// assigned.
        /// </summary>
        private readonly IlLadderPou _ilLadderPou;
        /// <summary>
        /// Set only by the message constructor; null otherwise.
        /// </summary>
        private readonly DebugMessageViewModel _message;
        private readonly MessageAction _messageAction;
        /// <summary>
        /// Set only by the source constructor; otherwise it keeps the enum default value.
        /// </summary>
        private readonly MessageSource _source;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the IlLadderPou.
        /// </summary>
        /// <value>The IlLadderPou.</value>
        public IlLadderPou IlLadderPou
        {
            get { return _ilLadderPou; }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public DebugMessageViewModel Message
        {
            get
            {
                return _message;
            }
        }

        /// <summary>
        /// Gets the message action.
        /// </summary>
        /// <value>The message action.</value>
        public MessageAction MessageAction
        {
            get
            {
                return _messageAction;
            }
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <value>The source.</value>
        public MessageSource Source
        {
            get
            {
                return _source;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PouDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ilLadderPou">The il ladder pou.</param>
        /// <param name="messageAction">The message action.</param>
        public PouDebugMessageEventArgs(DebugMessageViewModel message, IlLadderPou ilLadderPou, MessageAction messageAction)
            : this(ilLadderPou, messageAction)
        {
            // Runs after the chained constructor, so _source is left at its default here.
            _message = message;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PouDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="ilLadderPou">The il ladder pou.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="source">The source.</param>
        public PouDebugMessageEventArgs(IlLadderPou ilLadderPou, MessageAction messageAction, MessageSource source)
            : this(ilLadderPou, messageAction)
        {
            _source = source;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PouDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="ilLadderPou">The il ladder pou.</param>
        /// <param name="messageAction">The message action.</param>
        public PouDebugMessageEventArgs(IlLadderPou ilLadderPou, MessageAction messageAction)
        {
            _ilLadderPou = ilLadderPou;
            _messageAction = messageAction;
        }
        #endregion

    }

    /// <summary>
    /// Carries debug messages for a rung in either of two forms, full view models or base models,
    /// filled in by separate constructors.
    /// </summary>
    public class RungDebugMessageEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// Each constructor fills only part of the data; the rest stays null or at its default
        /// value.
        /// </summary>
        private readonly IRungController _rungController;
        private readonly MessageAction _messageAction;
        /// <summary>
        /// List of DebugMessageViewModel.
        /// </summary>
        private readonly List<DebugMessageViewModel> _messages;
        /// <summary>
        /// List of DebugMessageViewModelBase.
        /// </summary>
        private readonly List<DebugMessageViewModelBase> _messagesBase;
        /// <summary>
        /// Assigned only by the source constructor; the message constructors leave it at the enum
        /// default.
        /// </summary>
        private readonly MessageSource _messageSource;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the rung controller.
        /// </summary>
        /// <value>The rung controller.</value>
        public IRungController RungController
        {
            get
            {
                return _rungController;
            }
        }

        /// <summary>
        /// Gets the message action.
        /// </summary>
        /// <value>The message action.</value>
        public MessageAction MessageAction
        {
            get
            {
                return _messageAction;
            }
        }

        /// <summary>
        /// Gets the Message view models.
        /// </summary>
        /// <value>The Message view models.</value>
        public List<DebugMessageViewModel> Messages
        {
            get
            {
                return _messages;
            }
        }

        /// <summary>
        /// Gets the Message view models Base.
        /// </summary>
        /// <value>The Message view models.</value>
        public List<DebugMessageViewModelBase> MessagesBase
        {
            get
            {
                return _messagesBase;
            }
        }

        /// <summary>
        /// Gets the message source.
        /// </summary>
        /// <value>The message source.</value>
        public MessageSource MessageSource
        {
            get
            {
                return _messageSource;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RungDebugMessageEventArgs"/> class.
        /// </summary>
        /// <param name="rung">The rung.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="messages">The messages.</param>
        public RungDebugMessageEventArgs(IRungController rung, MessageAction messageAction, IEnumerable<DebugMessageViewModel> messages)
            : this(rung, messageAction)
        {
            // The chain reaches the parameterless constructor first, so the list already exists
            // here; a null sequence makes AddRange throw ArgumentNullException.
            _messages.AddRange(messages);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RungDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rung">The rung.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="message">The message.</param>
        public RungDebugMessageEventArgs(IRungController rung, MessageAction messageAction, DebugMessageViewModelBase message)
            : this(rung, messageAction)
        {
            // A null message is still added, giving a list with one null entry.
            _messagesBase.Add(message);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RungDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rung">The rung.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="messages">The messages.</param>
        public RungDebugMessageEventArgs(IRungController rung, MessageAction messageAction, IEnumerable<DebugMessageViewModelBase> messages)
            : this(rung, messageAction)
        {
            // Only MessagesBase is filled; Messages stays empty for this overload.
            _messagesBase.AddRange(messages);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RungDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rung">The rung.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="messageSource">The message source.</param>
        public RungDebugMessageEventArgs(IRungController rung, MessageAction messageAction, MessageSource messageSource)
            : this(rung, messageAction)
        {
            _messageSource = messageSource;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RungDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rung">The rung.</param>
        /// <param name="messageAction">The message action.</param>
        public RungDebugMessageEventArgs(IRungController rung, MessageAction messageAction)
            : this()
        {
            // Chains to the parameterless constructor, which creates both lists before any caller
            // adds to them.
            _rungController = rung;
            _messageAction = messageAction;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RungDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rung">The rung.</param>
        public RungDebugMessageEventArgs(IRungController rung)
            : this()
        {
            // MessageAction stays at its enum default when only the rung is given.
            _rungController = rung;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RungDebugMessageEventArgs" /> class.
        /// </summary>
        public RungDebugMessageEventArgs()
        {
            // Both lists are created here so that every overload can add items without null
            // checks.
            _messages = new List<DebugMessageViewModel>();
            _messagesBase = new List<DebugMessageViewModelBase>();
        }
    }

    /// <summary>
    /// This class contains the rung debug event args for LD language.
    /// </summary>
    public class LadderDebugMessageEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Carries either a ladder element or a base message, never both; the constructor that is
        /// used decides which one is null.
        /// </summary>
        private readonly IRungController _rungController;
        private readonly MessageAction _messageAction;
        private readonly LadderElementViewModel _ladderElement;
        private readonly DebugMessageViewModelBase _debugMessageViewModelBase;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the rung controller.
        /// </summary>
        /// <value>The rung controller.</value>
        public IRungController RungController
        {
            get
            {
                return _rungController;
            }
        }

        /// <summary>
        /// Gets the message action.
        /// </summary>
        /// <value>The message action.</value>
        public MessageAction MessageAction
        {
            get
            {
                return _messageAction;
            }
        }

        /// <summary>
        /// Gets the ladder element.
        /// </summary>
        public LadderElementViewModel LadderElement
        {
            get { return _ladderElement; }
        }

        /// <summary>
        /// Gets the debug message view model base.
        /// </summary>
        public DebugMessageViewModelBase DebugMessageViewModelBase
        {
            get { return _debugMessageViewModelBase; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="debugMessageViewModelBase">The message.</param>
        public LadderDebugMessageEventArgs(IRungController rungController, MessageAction messageAction, DebugMessageViewModelBase debugMessageViewModelBase)
        {
            _rungController = rungController;
            _messageAction = messageAction;
            // Explicitly null so handlers can tell a message-based event from an element-based
            // one.
            _ladderElement = null;
            _debugMessageViewModelBase = debugMessageViewModelBase;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="ladderElement">The ladder element.</param>
        public LadderDebugMessageEventArgs(IRungController rungController, MessageAction messageAction, LadderElementViewModel ladderElement)
        {
            _rungController = rungController;
            _messageAction = messageAction;
            _ladderElement = ladderElement;
            // Explicitly null in the element-based form.
            _debugMessageViewModelBase = null;
        }

        #endregion
    }

    /// <summary>
    /// This class contains the il debug event args for Rung view
    /// </summary>
    public class IlDebugMessageEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Which of the messages and instruction line fields are set depends on the constructor;
        /// the others stay null.
        /// </summary>
        private readonly IRungController _rungController;
        private readonly MessageAction _messageAction;
        private readonly IList<DebugMessageViewModelBase> _messages;
        /// <summary>
        /// Not readonly, unlike the other fields, but it is only assigned in constructors.
        /// </summary>
        private InstructionLineViewModel _instructionLineViewModel;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the rung controller.
        /// </summary>
        /// <value>The rung controller.</value>
        public IRungController RungController
        {
            get
            {
                return _rungController;
            }
        }

        /// <summary>
        /// Gets the message action.
        /// </summary>
        /// <value>The message action.</value>
        public MessageAction MessageAction
        {
            get
            {
                return _messageAction;
            }
        }

        /// <summary>
        /// Gets the Message.
        /// </summary>
        /// <value>The messages</value>
        public IList<DebugMessageViewModelBase> Messages
        {
            get
            {
                return _messages;
            }
        }

        /// <summary>
        /// Gets the INstruction line view model.
        /// </summary>
        /// <value>Instruction line viewmodel</value>
        public InstructionLineViewModel InstructionLineViewModel
        {
            get
            {
                return _instructionLineViewModel;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IlDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="messages">The messages.</param>
        public IlDebugMessageEventArgs(IRungController rungController, MessageAction messageAction, IList<DebugMessageViewModelBase> messages)
        {
            _rungController = rungController;
            _messageAction = messageAction;
            // The list reference is stored, not copied, so the caller and handlers share it;
            // InstructionLineViewModel stays null.
            _messages = messages;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="IlDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="instructionLineViewModel">The instruction line viewmodel.</param>
        public IlDebugMessageEventArgs(IRungController rungController, MessageAction messageAction, InstructionLineViewModel instructionLineViewModel)
        {
            _rungController = rungController;
            _messageAction = messageAction;
            // Messages stays null in this overload, so handlers must check it for null before use.
            _instructionLineViewModel = instructionLineViewModel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IlDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="instructionLineViewModel">The instructionline viewmodel.</param>
        /// <param name="messages">The messages.</param>
        public IlDebugMessageEventArgs(IRungController rungController, MessageAction messageAction, InstructionLineViewModel instructionLineViewModel, IList<DebugMessageViewModelBase> messages)
        {
            _rungController = rungController;
            _messageAction = messageAction;
            _instructionLineViewModel = instructionLineViewModel;
            _messages = messages;
        }
        #endregion
    }

    /// <summary>
    /// This class contains the Grafcet debug event args for Rung view
    /// </summary>
    public class GrafcetDebugMessageEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Constructors set either a POU or an element, never both, so one of the two is always
        /// null.
        /// </summary>
        private readonly GrafcetPou _grafcetPou;
        private readonly MessageAction _messageAction;
        /// <summary>
        /// Set only by the first constructor; otherwise it keeps the enum default value.
        /// </summary>
        private readonly MessageSource _messageSource;
        private readonly IGrafcetElement _grafcetElement;
        private readonly DebugMessageViewModelBase _message;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Grafcet Pou.
        /// </summary>
        /// <value>The Grafcet Pou.</value>
        public GrafcetPou GrafcetPou
        {
            get { return _grafcetPou; }
        }

        /// <summary>
        /// Gets the message action.
        /// </summary>
        /// <value>The message action.</value>
        public MessageAction MessageAction
        {
            get
            {
                return _messageAction;
            }
        }

        /// <summary>
        /// Gets the message source.
        /// </summary>
        /// <value>The message source.</value>
        public MessageSource MessageSource
        {
            get { return _messageSource; }
        }

        /// <summary>
        /// Gets the grafcet element.
        /// </summary>
        /// <value>The grafcet element.</value>
        public IGrafcetElement GrafcetElement
        {
            get
            {
                return _grafcetElement;
            }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public DebugMessageViewModelBase Message
        {
            get
            {
                return _message;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GrafcetDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="grafcetPou">The grafcet Pou.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="messageSource">The message source.</param>
        public GrafcetDebugMessageEventArgs(GrafcetPou grafcetPou, MessageAction messageAction, MessageSource messageSource)
        {
            _grafcetPou = grafcetPou;
            _messageAction = messageAction;
            _messageSource = messageSource;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrafcetDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="grafcetPou">The grafcet Pou.</param>
        /// <param name="messageAction">The message action.</param>
        /// <param name="message">The message.</param>
        public GrafcetDebugMessageEventArgs(GrafcetPou grafcetPou,  MessageAction messageAction, DebugMessageViewModelBase message)
        {
            _grafcetPou = grafcetPou;
            _messageAction = messageAction;
            _message = message;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrafcetDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="grafcetElement">The grafcet element.</param>
        /// <param name="messageAction">The message action.</param>
        public GrafcetDebugMessageEventArgs(IGrafcetElement grafcetElement, MessageAction messageAction)
        {
            // No POU in this form; GrafcetPou, MessageSource and Message stay at their defaults.
            _grafcetElement = grafcetElement;
            _messageAction = messageAction;
        }

        #endregion
    }

    /// <summary>
    /// Defines the behavior of the debug message cleared event.
    /// </summary>
    public class ClearDebugMessageEventArgs : EventArgs
    {
        #region fields

        /// <summary>
        /// Set only by the tree item constructor; the source constructor leaves it at the enum
        /// default.
        /// </summary>
        private readonly ProgramTreeItemType _programTreeItemType;
        private readonly MessageSource _messageSource;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of the program tree item.
        /// </summary>
        /// <value>The type of the program tree item.</value>
        public ProgramTreeItemType ProgramTreeItemType
        {
            get { return _programTreeItemType; }
        }

        /// <summary>
        /// Gets the message source.
        /// </summary>
        public MessageSource MessageSource
        {
            get
            {
                return _messageSource;
            }
        }
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="messageSource">The message source.</param>
        public ClearDebugMessageEventArgs(MessageSource messageSource)
        {
            // ProgramTreeItemType stays at its enum default here.
            _messageSource = messageSource;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClearDebugMessageEventArgs" /> class.
        /// </summary>
        /// <param name="programTreeItemType">Type of the program tree item.</param>
        public ClearDebugMessageEventArgs(ProgramTreeItemType programTreeItemType)
        {
            _programTreeItemType = programTreeItemType;
            // A clear request by tree item type always targets the MappingGridConfiguration
            // source.
            _messageSource = MessageSource.MappingGridConfiguration;
        }
    }
}
