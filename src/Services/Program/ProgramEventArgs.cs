/*
 * Defines the argument objects that program services pass to their event subscribers. They carry
 * POU, rung and watchlist identifiers, tree actions, entities and status values. Each type stores
 * its constructor arguments in readonly fields behind get-only properties, so a handler can read
 * but not change what the raiser passed. The undoable group holds the affected entity object
 * itself rather than only its id, while the undo/redo group carries nullable ids or a dictionary.
 * Several types have overloaded constructors that fill only some fields, leaving the others at
 * their defaults.
 */
#region Using Directives

using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Pou = JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
	#region Program Tree Event Args

	/// <summary>
	/// Carries one non-nullable Guid, so an absent identifier can only appear as Guid.Empty, not
	/// null, unlike the nullable ids used by most types here.
	/// </summary>
	public class EntityIdEventArgs : EventArgs
	{
		private readonly Guid _entityId;

		public Guid EntityId
		{
			get { return _entityId; }
		}

		public EntityIdEventArgs(Guid entityId)
		{
			_entityId = entityId;
		}
	}

	public class PouEntityIdEventArgs : EventArgs
	{
		private readonly Guid? _pouId;
		private readonly TreeAction _action;
		private readonly string _eventAddress;

		public Guid? PouId
		{
			get { return _pouId; }
		}

		public TreeAction Action
		{
			get { return _action; }
		}

		public string EventAddress
		{
			get { return _eventAddress; }
		}

		/// <summary>
		/// Leaves _eventAddress null, so handlers reading EventAddress must allow for null when
		/// this overload was used.
		/// </summary>
		public PouEntityIdEventArgs(Guid? pouId, TreeAction action)
		{
			_pouId = pouId;
			_action = action;
		}

		/// <summary>
		/// Chains to the two-argument constructor first, then adds the address.
		/// </summary>
		public PouEntityIdEventArgs(Guid? pouId, TreeAction action, string eventAddress)
			: this(pouId, action)
		{
			_eventAddress = eventAddress;
		}
	}

	public class RungEntityIdEventArgs : EventArgs
	{
		private readonly Guid? _pouId;
		private readonly Guid? _rungId;
		private readonly TreeAction _action;

		public Guid? PouId
		{
			get { return _pouId; }
		}

		public Guid? RungId
		{
			get { return _rungId; }
		}

		public TreeAction Action
		{
			get { return _action; }
		}

		/// <summary>
		/// Both ids are nullable and stored as given, so a rung event may arrive without a POU id,
		/// a rung id, or either.
		/// </summary>
		public RungEntityIdEventArgs(Guid? pouId, Guid? rungId, TreeAction action)
		{
			_pouId = pouId;
			_rungId = rungId;
			_action = action;
		}
	}

	/// <summary>
	/// Pairs a nullable POU id with a value of the Pou namespace's LanguageType, which the alias
	/// qualifies.
	/// </summary>
	public class PouConversionEventArgs : EventArgs
	{
		private readonly Guid? _pouId;
		private readonly Pou.LanguageType _languageType;

		public Guid? PouId
		{
			get { return _pouId; }
		}

		public Pou.LanguageType LanguageType
		{
			get { return _languageType; }
		}

		public PouConversionEventArgs(Guid? pouId, Pou.LanguageType languageType)
		{
			_pouId = pouId;
			_languageType = languageType;
		}
	}

	public class WatchlistEntityIdEventArgs : EventArgs
	{
		private readonly Guid? _watchlistId;
		private readonly TreeAction _action;

		public Guid? WatchlistId
		{
			get { return _watchlistId; }
		}

		public TreeAction Action
		{
			get { return _action; }
		}

		public WatchlistEntityIdEventArgs(Guid? watchlistId, TreeAction action)
		{
			_watchlistId = watchlistId;
			_action = action;
		}
	}

	/// <summary>
	/// Each constructor sets only its own subset of fields and the others keep their defaults.
	/// Unset ids read null, and ProgramTreeItemType reads its enum's zero value unless the third
	/// overload set it. Handlers must tell the cases apart by which fields hold values.
	/// </summary>
	public class SelectionEventArgs : EventArgs
	{
		private readonly Guid? _pouId;
		private readonly Guid? _rungId;
		private readonly Guid? _watchlistId;
		private readonly ProgramTreeItemType _programTreeItemType;
		private readonly TreeAction _action;

		public Guid? PouId
		{
			get { return _pouId; }
		}

		public Guid? RungId
		{
			get { return _rungId; }
		}

		public Guid? WatchlistId
		{
			get { return _watchlistId; }
		}

		public ProgramTreeItemType ProgramTreeItemType
		{
			get { return _programTreeItemType; }
		}

		public TreeAction Action
		{
			get { return _action; }
		}

		/// <summary>
		/// Used for POU or rung selection; WatchlistId stays null.
		/// </summary>
		public SelectionEventArgs(Guid? pouId, Guid? rungId, TreeAction action)
		{
			_pouId = pouId;
			_rungId = rungId;
			_action = action;
		}

		/// <summary>
		/// Used for watchlist selection; PouId and RungId stay null.
		/// </summary>
		public SelectionEventArgs(Guid? watchlistId, TreeAction action)
		{
			_watchlistId = watchlistId;
			_action = action;
		}

		/// <summary>
		/// Used for selecting a tree item by type; all three ids stay null.
		/// </summary>
		public SelectionEventArgs(ProgramTreeItemType programTreeItemType, TreeAction action)
		{
			_programTreeItemType = programTreeItemType;
			_action = action;
		}
	}

	/// <summary>
	/// Pairs a non-nullable id with a MessageLevel from the Entities.Program namespace.
	/// </summary>
	public class EntityIdStatusEventArgs : EventArgs
	{
		private readonly Guid _entityId;
		private readonly SoMachineBasic.Entities.Program.MessageLevel _messageLevel;

		public Guid EntityId
		{
			get { return _entityId; }
		}

		public SoMachineBasic.Entities.Program.MessageLevel MessageLevel
		{
			get { return _messageLevel; }
		}

		public EntityIdStatusEventArgs(Guid entityId, SoMachineBasic.Entities.Program.MessageLevel messageLevel)
		{
			_entityId = entityId;
			_messageLevel = messageLevel;
		}
	}

	#endregion

	#region Undoable Services Event Args

	/// <summary>
	/// T is unconstrained, so Entity may be null whenever T is a reference type.
	/// </summary>
	public class UndoableEntityEventArgs<T> : EventArgs
	{
		private readonly T _entity;

		public T Entity
		{
			get { return _entity; }
		}

		public UndoableEntityEventArgs(T entity)
		{
			_entity = entity;
		}
	}

	/// <summary>
	/// EventAddress stays null when the two-argument constructor is used.
	/// </summary>
	public class UndoablePouEventArgs<T> : UndoableEntityEventArgs<T>
	{
		private readonly TreeAction _action;
		private readonly string _eventAddress;

		public TreeAction Action
		{
			get { return _action; }
		}

		public string EventAddress
		{
			get { return _eventAddress; }
		}

		public UndoablePouEventArgs(T entity, TreeAction action)
			: base(entity)
		{
			_action = action;
		}

		public UndoablePouEventArgs(T entity, TreeAction action, string eventAddress)
			: this(entity, action)
		{
			_eventAddress = eventAddress;
		}
	}

	public class UndoableRungEventArgs : UndoableEntityEventArgs<RungEntity>
	{
		private readonly TreeAction _action;
		private readonly Guid _pouId;
		/// <summary>
		/// The initializer runs before any constructor body, so an event built with the
		/// three-argument constructor reports Index -1. For example, new
		/// UndoableRungEventArgs(rung, action, pouId).Index is -1, and only the four-argument
		/// overload replaces it.
		/// </summary>
		private readonly int _index = -1;

		public TreeAction Action
		{
			get { return _action; }
		}

		public Guid PouId
		{
			get { return _pouId; }
		}

		public int Index
		{
			get { return _index; }
		}

		public UndoableRungEventArgs(RungEntity entity, TreeAction action, Guid pouId)
			: base(entity)
		{
			_action = action;
			_pouId = pouId;
		}

		public UndoableRungEventArgs(RungEntity entity, TreeAction action, Guid pouId, int index)
			: this(entity, action, pouId)
		{
			_index = index;
		}
	}

	#endregion

	#region Undo Redo

	public class UndoRedoPouEntityEventArgs : EventArgs
	{
		private readonly Guid? _pouId;

		public Guid? PouId
		{
			get { return _pouId; }
		}

		public UndoRedoPouEntityEventArgs(Guid? pouId)
		{
			_pouId = pouId;
		}
	}

	public class UndoRedoRungEntityEventArgs : EventArgs
	{
		private readonly Guid? _pouId;
		private readonly Guid? _rungId;

		public Guid? PouId
		{
			get { return _pouId; }
		}

		public Guid? RungId
		{
			get { return _rungId; }
		}

		public UndoRedoRungEntityEventArgs(Guid? pouId, Guid? rungId)
		{
			_pouId = pouId;
			_rungId = rungId;
		}
	}

	public class UndoRedoPouEntitiesEventArgs : EventArgs
	{
		/// <summary>
		/// The constructor stores the caller's dictionary reference directly, so changes made to it
		/// afterwards by either side are visible to the other. Each key maps to a pair of ints.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<ProgramOrganizationUnits, System.Tuple<int, int>> _pousDictionary;

		public System.Collections.Generic.Dictionary<ProgramOrganizationUnits, System.Tuple<int, int>> PousDictionary
		{
			get { return _pousDictionary; }
		}

		public UndoRedoPouEntitiesEventArgs(System.Collections.Generic.Dictionary<ProgramOrganizationUnits, System.Tuple<int, int>> pousDictionary)
		{
			_pousDictionary = pousDictionary;
		}
	}

	#endregion

	#region Misc Event Args

	public class ProgramValidationEventArgs : EventArgs
	{
		private readonly ValidationTypes _validationTypes;

		public ValidationTypes ValidationTypes
		{
			get { return _validationTypes; }
		}

		public ProgramValidationEventArgs(ValidationTypes validationTypes)
		{
			_validationTypes = validationTypes;
		}

	}

	/// <summary>
	/// Carries no data; the event type alone is the signal.
	/// </summary>
	public class UpdateProgramValidationEventArgs : EventArgs
	{
	}
	
	/// <summary>
	/// Carries no data; only the event itself is signalled.
	/// </summary>
	public class PostReloadEventArgs : EventArgs
	{
	}

	#endregion

	#region Extensions Services

	/// <summary>
	/// Passes one activation flag through unchanged.
	/// </summary>
	public class SymbolActivationEventArgs : EventArgs
	{
		private readonly bool _isActivated;

		public bool IsActivated
		{
			get { return _isActivated; }
		}

		public SymbolActivationEventArgs(bool isActivated)
		{
			_isActivated = isActivated;
		}
	}

	#endregion
}
