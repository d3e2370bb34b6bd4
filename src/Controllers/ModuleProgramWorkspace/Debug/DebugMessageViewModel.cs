/*
 * Wraps one debug message with the two group names and the section rank it is listed under, taken
 * from its context: a Grafcet POU, an IL/ladder POU, a rung, or only the message source. Each
 * constructor resolves the POU or rung, subscribes to their PropertyChanged events, stores the
 * message, takes the next value of a shared static counter as its position, and then computes the
 * names. When a watched object reports a Name change, the names are recomputed, so the headers
 * follow renames. UnsubscribeEvent detaches those handlers, and Clear restarts the counter.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System.ComponentModel;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug
{
    public class DebugMessageViewModel : IReleaseEvent
    {
        #region Properties

        /// <summary>
        /// Shared by all instances, and each constructor pre-increments it. The first message
        /// created after Clear therefore gets position 1, the next gets 2, and so on, so positions
        /// record creation order.
        /// </summary>
        private static long _currentPosition;

        private readonly IRungController _rung;
        private readonly GrafcetPou _grafcetPou;
        private readonly IlLadderPou _ilLadderPou;
        private readonly DebugMessageViewModelBase _messageBase;
        private readonly long _position;
        private string _firstGroupName;
        private string _secondGroupName;
        /// <summary>
        /// Sort key for the first-level group: 0 compiler, 1 mapping grid or symbol configuration,
        /// 2 global programming or Grafcet consistency, 3 IL/ladder POU, 4 Grafcet step or
        /// transition.
        /// </summary>
        private int _sectionRank;

        public IRungController Rung { get { return _rung; } }

        public string SecondGroupName { get { return _secondGroupName; } }

        public GrafcetPou GrafcetPou { get { return _grafcetPou; } }

        public IlLadderPou IlLadderPou { get { return _ilLadderPou; } }

        public string FirstGroupName { get { return _firstGroupName; } }

        public DebugMessageViewModelBase MessageBase { get { return _messageBase; } }

        public long Position { get { return _position; } }

        public long SectionRank { get { return _sectionRank; } }
        #endregion

        #region Ctor

        /// <summary>
        /// A null rung leaves both the rung and its POU null, so naming falls back to the message
        /// source. Otherwise both the rung's POU and the rung entity are watched for renames.
        /// </summary>
        public DebugMessageViewModel(DebugMessageViewModelBase messageBase, IRungController rung)
        {
            _grafcetPou = null;
            _ilLadderPou = rung != null ? rung.PouController.Pou : null;
            _rung = rung;
            Register();

            // Must be assigned before UpdatePouAndRungName, which reads the message's Source and
            // GrafcetElement. Register does not use it, which is why Register can run earlier.
            _messageBase = messageBase;
            _position = ++_currentPosition;
            //set _firstGroupName and _secondGroupName according to messageBase
            UpdatePouAndRungName();
        }

        public DebugMessageViewModel(DebugMessageViewModelBase messageBase,
                                     IlLadderController ilLadderController)
        {
            _grafcetPou = null;
            _ilLadderPou = ilLadderController != null ? ilLadderController.Pou : null;
            _rung = null;
            Register();

            _messageBase = messageBase;
            _position = ++_currentPosition;
            //set _firstGroupName and _secondGroupName according to messageBase
            UpdatePouAndRungName();
        }

        /// <summary>
        /// The IL/ladder POU watched for renames is the step's action POU or the transition's
        /// condition POU; any other element leaves it null. Naming reads the element from the
        /// message itself, not from this parameter.
        /// </summary>
        public DebugMessageViewModel(DebugMessageViewModelBase messageBase, GrafcetPou grafcetpou, IGrafcetElement grafcetElement)
        {
            _grafcetPou = grafcetpou;
            if (grafcetElement is GrafcetNodeStep)
            {
                _ilLadderPou = ((GrafcetNodeStep)grafcetElement).StepIlLadderPou;
            }
            else if (grafcetElement is GrafcetTransition)
            {
                _ilLadderPou = ((GrafcetTransition)grafcetElement).TransitionPou;

            }
            else
            {
                _ilLadderPou = null;
            }
            _rung = null;
            Register();

            _messageBase = messageBase;
            _position = ++_currentPosition;

            //set _firstGroupName and _secondGroupName according to messageBase
            UpdatePouAndRungName();
        }
        public DebugMessageViewModel(DebugMessageViewModelBase messageBase)
            : this(messageBase,(IRungController) null)
        {
        }


        #endregion

        #region Methods

        /// <summary>
        /// Chooses the first group name and the rank from the most specific context available:
        /// Grafcet POU first, then IL/ladder POU, then the message source. For example, an Events
        /// message with no POU or rung gets GlobalProgrammingMessageHeader, rank 2, and its
        /// MessageCategory as the second name.
        /// </summary>
        private void UpdatePouAndRungName()
        {
            if (_grafcetPou != null)
            {
                if (_messageBase.Source == MessageSource.GrafcetConsistency)
                {
                    _firstGroupName = LocalizationResources.GlobalConfigurationMessageHeader;
                    _secondGroupName = PouRungNameHelper.PouDisplayedName(_grafcetPou, PouType.Grafcet);
                    _sectionRank = 2;
                }
                else
                {
                    _firstGroupName = PouRungNameHelper.PouDisplayedName(_grafcetPou, PouType.Grafcet);
                    // For a transition, the second name is the name of its condition's first rung,
                    // set only when that POU has rungs. For a step, it is the step action POU
                    // name. For any other element, the second name keeps its previous value.
                    var transition = _messageBase.GrafcetElement as GrafcetTransition;
                    if (transition != null && transition.TransitionPou.RungEntities.Any())
                    {
                        _secondGroupName =
                            PouRungNameHelper.RungDisplayedName(transition.TransitionPou.RungEntities.First(),
                                                                PouType.TransitionCondition);
                    }
                    var step = _messageBase.GrafcetElement as GrafcetNodeStep;
                    if (step != null)
                    {
                        _secondGroupName = PouRungNameHelper.PouDisplayedName(step.StepIlLadderPou, PouType.StepAction);
                    }
                    _sectionRank = 4;
                }
            }
            else if (_ilLadderPou != null)
            {
                _firstGroupName = PouRungNameHelper.PouDisplayedName(_ilLadderPou, PouType.IlLadder);
                _sectionRank = 3;
            }
            else if (_messageBase.Source == MessageSource.Events || _messageBase.Source == MessageSource.MissingPou || _messageBase.Source == MessageSource.MissingRungs)
            {
                _firstGroupName = LocalizationResources.GlobalProgrammingMessageHeader;
                _sectionRank = 2;
            }
            else if (_messageBase.Source == MessageSource.MappingGridConfiguration || _messageBase.Source == MessageSource.SymbolErrors)
            {
                _firstGroupName = LocalizationResources.GlobalConfigurationMessageHeader;
                _sectionRank = 1;
            }
            else
            {
                _firstGroupName = LocalizationResources.CompilerMessageHeader;
                _sectionRank = 0;
            }

            // Grafcet messages have already set their second name above, and returning here stops
            // the rules below from overwriting it.
            if (_grafcetPou != null)
            {
                return;
            }

            // Second-name precedence is the rung first, then a Grafcet element, then the message
            // source. Without a POU, OnlineCompilation and UdfPouConsistency messages get their
            // own second names but sit under the compiler header.
            if (_rung != null)
            {
                _secondGroupName = PouRungNameHelper.RungDisplayedName(_rung.Entity,
                                                                       _rung.ParentPouType);
            }
            else if (_messageBase.GrafcetElement != null)
            {
                _secondGroupName = LocalizationResources.GrafcetMessageHeader;
            }
            else if (_messageBase.Source == MessageSource.Events || _messageBase.Source == MessageSource.MissingPou || _messageBase.Source == MessageSource.MissingRungs)
            {
                _secondGroupName = _messageBase.MessageCategory;
            }
            else if (_messageBase.Source == MessageSource.OnlineCompilation)
            {
                _secondGroupName = LocalizationResources.OnlineCompilationMessageSubHeader;
            }
            else if (_messageBase.Source == MessageSource.MappingGridConfiguration || _messageBase.Source == MessageSource.SymbolErrors || _messageBase.Source == MessageSource.UdfPouConsistency)
            {
                _secondGroupName = LocalizationResources.ConfigurationIssues;
            }
            else
            {
                _secondGroupName = LocalizationResources.CompilerMessageSubHeader;
            }
        }

        /// <summary>
        /// Only future messages are affected: their positions start again at 1, while existing
        /// instances keep theirs.
        /// </summary>
        public static void Clear()
        {
            _currentPosition = 0;
        }

        private void Register()
        {
            if (_grafcetPou != null)
            {
                _grafcetPou.PropertyChanged += PouOnPropertyChanged;
            }

            if (_ilLadderPou != null)
            {
                _ilLadderPou.PropertyChanged += PouOnPropertyChanged;
            }

            if (_rung != null)
            {
                _rung.Entity.PropertyChanged += PouOnPropertyChanged;
            }
        }

        private void Unregister()
        {
            if (_grafcetPou != null)
            {
                _grafcetPou.PropertyChanged -= PouOnPropertyChanged;
            }

            if (_ilLadderPou != null)
            {
                _ilLadderPou.PropertyChanged -= PouOnPropertyChanged;
            }

            if (_rung != null)
            {
                _rung.Entity.PropertyChanged -= PouOnPropertyChanged;
            }
        }

        /// <summary>
        /// One handler serves the Grafcet POU, the IL/ladder POU and the rung entity. Only a Name
        /// change triggers recomputing both names and the rank.
        /// </summary>
        private void PouOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Name"))
            {
                UpdatePouAndRungName();
            }
        }

        /// <summary>
        /// The watched objects' event lists hold references to this instance, which keeps it
        /// reachable and keeps its names being recomputed until this is called.
        /// </summary>
        public void UnsubscribeEvent()
        {
            Unregister();
        }

        #endregion
    }
}
