namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug
{
    using Entities.Program;
    using Entities.Program.Pou.Grafcet;
    using Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using Mapping;

    /// <summary>
    /// Debug Message ViewModelBase which will contain class properties for LdMnemonic and StMnemonic Frame Builder
    /// class
    /// </summary>
    public class DebugMessageViewModelBase : DirtyViewModelBase
    {
        /// <summary>
        /// Backing field of LadderElement.
        /// </summary>
        private LadderElementViewModel _ladderElement;

        /// <summary>
        /// Gets or sets LadderElement
        /// </summary>
        public LadderElementViewModel LadderElement
        {
            get
            {
                return _ladderElement;
            }

            set
            {
                // Reference comparison, so assigning the same element again raises no
                // notification.
                if (_ladderElement != value)
                {
                    _ladderElement = value;
                    OnPropertyChanged("LadderElement");
                }
            }
        }

        /// <summary>
        /// Gets value which detrmines whether the information displayed by the engine is removed automatically or
        /// should be removed by the user.
        /// </summary>
        public bool AutomaticDeletion { get; private set; }

        /// <summary>
        /// Gets the Source of this message.
        /// </summary>
        public MessageSource Source { get; private set; }

        /// <summary>
        /// Gets the debug message which will be set from the constructor of this class.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets checks whether the debug message is Info Message or Error Message.
        /// </summary>
        public MessageLevel Level { get; private set; }

        /// <summary>
        /// Backing field of InstructionLine.
        /// </summary>
        private int _instructionLine = -1;

        /// <summary>
        /// Gets the line number of the ST instruction.
        /// </summary>
        public int InstructionLine
        {
            get
            {
                return _instructionLine;
            }

            set
            {
                // Unlike the other setters, this one always notifies, even when the line number is
                // unchanged.
                _instructionLine = value;
                OnPropertyChanged("InstructionLine");
            }
        }

        /// <summary>
        /// Gets a value indicating whether PreventConversion is set or not.
        /// </summary>
        public bool PreventConversion { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the message has the HasRecursion.
        /// </summary>
        public bool HasRecursion { get; private set; }

        /// <summary>
        /// Gets the grafcet element attached to this message if it exists
        /// </summary>
        public IGrafcetElement GrafcetElement { get; private set; }

        /// <summary>
        /// Gets the message category to add a semantic to the message.
        /// </summary>
        public string MessageCategory { get; private set; }

        /// <summary>
        /// Gets the address of the error.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the type of the target program tree item.
        /// </summary>
        public ProgramTreeItemType ProgramTreeItemType { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageViewModelBase"/> class when there is a line
        /// in error linked to the message.
        /// </summary>
        /// <param name="message">The message text.</param>
        /// <param name="element">The concerned ladder element.</param>
        /// <param name="level">The message level.</param>
        /// <param name="source">The message source.</param>
        /// <param name="preventConversion">if set to <c>true</c> [prevent conversion].</param>
        /// <param name="automaticDeletion">if set to <c>true</c> [automatic deletion].</param>
        /// <param name="hasRecursion">if set to <c>true</c> [has recursion].</param>
        public DebugMessageViewModelBase(string message, LadderElementViewModel element, MessageLevel level, MessageSource source, bool preventConversion = true, bool automaticDeletion = true, bool hasRecursion = false)
            : this(message, level, source, preventConversion, automaticDeletion, hasRecursion)
        {
            // The backing field is set directly because the object is still being built and no
            // listener exists yet.
            _ladderElement = element;
        }

            /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageViewModelBase"/> class when there is a line
        /// in error linked to the message.
        /// </summary>
        /// <param name="message">The message text.</param>
        /// <param name="instructionLine">The line number of the concerned ST instruction.</param>
        /// <param name="level">The message level.</param>
        /// <param name="source">The message source.</param>
        /// <param name="preventConversion">if set to <c>true</c> [prevent conversion].</param>
        /// <param name="automaticDeletion">if set to <c>true</c> [automatic deletion].</param>
        /// <param name="hasRecursion">if set to <c>true</c> [has recursion].</param>
        public DebugMessageViewModelBase(string message, int instructionLine, MessageLevel level, MessageSource source, bool preventConversion, bool automaticDeletion, bool hasRecursion = false)
            : this(message, level, source, preventConversion, automaticDeletion, hasRecursion)
        {
            // Messages not built from an ST line keep the default of -1 set on the field.
            _instructionLine = instructionLine;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageViewModelBase"/> class when there is a line
        /// in error linked to the message.
        /// </summary>
        /// <param name="message">The message text.</param>
        /// <param name="grafcetElement">The concerned grafcet element.</param>
        /// <param name="level">The message level.</param>
        /// <param name="source">The message source.</param>
        public DebugMessageViewModelBase(string message, IGrafcetElement grafcetElement, MessageLevel level, MessageSource source)
            : this(message, level, source, false, true, false)
        {
            // Grafcet messages always get automatic deletion on, with no conversion prevention and
            // no recursion.
            GrafcetElement = grafcetElement;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageViewModelBase"/> class when there is no line
        /// linked to the message.
        /// </summary>
        /// <param name="message">The message text.</param>
        /// <param name="messageCategory">The category of the message.</param>
        /// <param name="level">The message level.</param>
        /// <param name="source">The message source.</param>
        /// <param name="automaticDeletion">if set to <c>true</c> [automatic deletion].</param>
        public DebugMessageViewModelBase(string message, string messageCategory, MessageLevel level, MessageSource source, bool automaticDeletion)
            : this(message, level, source, false, automaticDeletion, false)
        {
            // Only this overload sets MessageCategory; every other overload leaves it null.
            MessageCategory = messageCategory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageViewModelBase"/> class when there is no line
        /// linked to the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="level">The message level.</param>
        /// <param name="source">The message source.</param>
        /// <param name="address">The address of the error.</param>
        /// <param name="programTreeItemType">Type of the program tree item.</param>
        public DebugMessageViewModelBase(string message, MessageLevel level, MessageSource source, string address, ProgramTreeItemType programTreeItemType)
            : this(message, level, source, false, true, false)
        {
            // The address-based overload also forces automatic deletion on.
            Address = address;
            ProgramTreeItemType = programTreeItemType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMessageViewModelBase"/> class.
        /// </summary>
        /// <param name="message">The message text.</param>
        /// <param name="level">The message level.</param>
        /// <param name="source">The message source.</param>
        /// <param name="preventConversion">if set to <c>true</c> [prevent conversion].</param>
        /// <param name="automaticDeletion">if set to <c>true</c> [automatic deletion].</param>
        /// <param name="hasRecursion">if set to <c>true</c> [has recursion].</param>
        private DebugMessageViewModelBase(string message, MessageLevel level, MessageSource source, bool preventConversion, bool automaticDeletion, bool hasRecursion)
        {
            // Every public overload chains to this constructor, so these six properties are always
            // assigned before any overload-specific member.
            Level = level;
            Message = message;
            Source = source;
            PreventConversion = preventConversion;
            AutomaticDeletion = automaticDeletion;
            HasRecursion = hasRecursion;
        }
    }
}
