using System;
using System.ComponentModel;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System.Diagnostics.CodeAnalysis;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou
{
    /// <summary>
    /// Base view model for one program unit. Name, comment, index and number are mirrored both ways
    /// between this view model and the stored unit, and editing rights follow the application
    /// context.
    /// </summary>
    public abstract class PouViewModel : DirtyViewModelBase, IReleaseEvent
    {
        private readonly ProgramOrganizationUnits _pou;
        private readonly PouType _pouType;
        private string _name;
        private int _pouIndex;
        private string _comment;
        private bool _isPouNameChanging;
        private bool _isPouCommentChanging;
        private int _number;

        #region Events

        public event EventHandler<PropertyChangingCancelEventArgs> Renaming;
        public event EventHandler<PropertyChangingCancelEventArgs> RenamingComment;
        public event EventHandler<PropertyChangingCancelEventArgs> SubroutineNumberChanging;
        public event EventHandler<EventArgs> SubroutineNumberChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Pou.
        /// </summary>
        /// <value>The Pou.</value>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods",
            Justification = "Used in PropertyChanged EventHandler.")]
        public ProgramOrganizationUnits Pou
        {
            get
            {
                return _pou;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    // The unit is detached while renaming so that the push back into the unit (via
                    // OnPropertyChanged) does not echo a change event into this setter again.
                    _pou.PropertyChanged -= this.OnPouPropertyChanged;
                    string oldName = _name;

                    // A listener can veto the rename by setting Cancel; the old name is then kept.
                    bool cancel = false;
                    if (Renaming != null)
                    {
                        PropertyChangingCancelEventArgs e = new PropertyChangingCancelEventArgs(value, oldName);
                        Renaming(this, e);
                        cancel = e.Cancel;
                    }

                    if (!cancel)
                    {
                        _name = value;
                    }
                    // Raised even when vetoed, so a bound editor reverts to the kept name. When
                    // cancelled, the raised "Name" still pushes the old name back into the unit.
                    OnPropertyChanged("Name");
                    OnPropertyChanged("DisplayedName");
                    OnPropertyChanged("Prefix");
                    // Reattached only after the unit has received the new name, so its own change
                    // event does not come back here.
                    _pou.PropertyChanged += this.OnPouPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the diagram id within Pou
        /// </summary>
        /// <value>The pou index diagram id within Pou.</value>
        public int PouIndex
        {
            get
            {
                return this._pouIndex;
            }

            set
            {
                if (_pouIndex != value)
                {
                    this._pouIndex = value;
                    OnPropertyChanged("PouIndex");
                    OnPropertyChanged("Prefix");
                    OnPropertyChanged("DisplayedName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>The comment.</value>
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (_comment != value)
                {
                    // Unlike Name, Cancel is not read here, so listeners can only observe a
                    // comment change, never block it.
                    if (RenamingComment != null)
                    {
                        PropertyChangingCancelEventArgs e = new PropertyChangingCancelEventArgs(value, _comment);
                        RenamingComment(this, e);
                    }
                    // A null comment is stored as it is; the inequality check above compares by
                    // string value.
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// The number of the Subroutine
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                if (_number != value)
                {
                    if (SubroutineNumberChanging != null)
                    {
                        // Old and new numbers travel as invariant-culture strings (e.g. 12 becomes
                        // "12"), so listeners compare them independently of the user's locale.
                        // Cancel is not honoured.
                        PropertyChangingCancelEventArgs e = new PropertyChangingCancelEventArgs(value.ToString(CultureInfo.InvariantCulture), _number.ToString(CultureInfo.InvariantCulture));
                        SubroutineNumberChanging(this, e);
                    }
                    _number = value;
                    OnPropertyChanged("Number");
                    OnPropertyChanged("Suffix");
                    OnPropertyChanged("DisplayedName");

                    // Raised last, after the number and every dependent property have been
                    // updated, so handlers see the final state.
                    if (SubroutineNumberChanged != null)
                    {
                        SubroutineNumberChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PouViewModel"/> is Editing.
        /// </summary>
        public bool IsPouNameChanging
        {
            get { return _isPouNameChanging; }
            set
            {
                if (_isPouNameChanging != value)
                {
                    _isPouNameChanging = value;
                    OnPropertyChanged("IsPouNameChanging");
                }
            }
        }

        /// <summary>
        /// Gets the pou DisplayedName.
        /// </summary>
        public string DisplayedName
        {
            get
            {
                // Computed from the stored unit, not from the fields here, so it is correct only
                // after the unit has received the change.
                return Helpers.PouRungNameHelper.PouDisplayedName(_pou, _pouType);
            }
        }

        /// <summary>
        /// Gets the prefix.
        /// </summary>
        public string Prefix
        {
            get
            {
                return Helpers.PouRungNameHelper.PouPrefix(_pou, _pouType);
            }
        }

        /// <summary>
        /// Gets the suffix.
        /// </summary>
        public string Suffix
        {
            get
            {
                return Helpers.PouRungNameHelper.PouSuffix(_pou);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PouViewModel"/> is Editing.
        /// </summary>
        public bool IsPouCommentChanging
        {
            get { return _isPouCommentChanging; }
            set
            {
                if (_isPouCommentChanging != value)
                {
                    _isPouCommentChanging = value;
                    OnPropertyChanged("IsPouCommentChanging");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Pou name should be shown or not.
        /// This is true only for the pou other then MainProgram.
        /// </summary>
        public bool ShowPouName
        {
            get
            {
                return _pouType != PouType.MainProgram;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Pou comment should be shown or not.
        /// This is true only for the pou other then MainProgram.
        /// </summary>
        public bool ShowPouComment
        {
            get
            {
                return _pouType != PouType.MainProgram;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this view model can go back in grafcet view
        /// </summary>
        public bool CanGoBackInGrafcetView
        {
            get
            {
                return _pouType == PouType.Subroutine || _pouType == PouType.MainProgram;
            }
        }

        public virtual bool CanEditPouName
        {
            get
            {
                // Resolved on every read; ApplicationContext_PropertyChanged raises a change for
                // this property whenever the rights change.
                return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.CanEditMetadataObject;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PouViewModel"/> class.
        /// </summary>
        /// <param name="pou">The pou.</param>
        protected PouViewModel(ProgramOrganizationUnits pou, PouType pouType)
        {
            _pou = pou;
            // Subscribed before the fields are copied, so the view model follows later changes to
            // the unit.
            _pou.PropertyChanged += OnPouPropertyChanged;

            _pouType = pouType;

            // Changes raised by this view model are written into the unit by OnPropertyChanged
            // below.
            PropertyChanged += OnPropertyChanged;
            _name = _pou.Name;
            _pouIndex = pou.PouIndex;
            _comment = _pou.Comment;

            if (pou is Subroutine)
            {
                // Assigned through the property, so the subscription from the line above already
                // pushes the same number back into the unit; no listeners are attached yet.
                Number = (pou as Subroutine).Number;
            }

            // This subscription keeps the view model reachable from the shared context until
            // UnsubscribeEvent runs.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.PropertyChanged += ApplicationContext_PropertyChanged;
        }

        #region Events Handling

        /// <summary>
        /// Handles property changes of the pou to keep this view model in sync.
        /// </summary>
        private void OnPouPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProgramOrganizationUnits pou = sender as ProgramOrganizationUnits;
            if (pou != null)
            {
                if (e.PropertyName.Equals("Name"))
                {
                    // Assigned through the setter, so a model-side rename also goes through the
                    // Renaming veto.
                    Name = pou.Name;
                }
                else if (e.PropertyName.Equals("PouIndex"))
                {
                    // Set on the field directly, so no change is raised and nothing is written
                    // back to the unit.
                    _pouIndex = pou.PouIndex;
                }
                else if (e.PropertyName.Equals("Comment"))
                {
                    Comment = pou.Comment;
                }
                else if(e.PropertyName.Equals("Number"))
                {
                    // Assumes only a Subroutine raises "Number"; any other unit type would throw
                    // here.
                    Number = (pou as Subroutine).Number; 
                }
                else
                {
                    // Unrelated properties return early so they do not mark the view model clean.
                    return;
                }
                // Values taken from the unit are already stored, so the view model is clean.
                this.SetClean();
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the pouViewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PouViewModel pouViewModel = sender as PouViewModel;
            if (pouViewModel != null)
            {
                if (e.PropertyName.Equals("Name"))
                {
                    _pou.Name = pouViewModel.Name;
                }
                else if (e.PropertyName.Equals("PouIndex"))
                {
                    _pou.PouIndex = pouViewModel.PouIndex;
                }
                else if (e.PropertyName.Equals("Comment"))
                {
                    _pou.Comment = pouViewModel.Comment;
                }
                else if (e.PropertyName.Equals("Number"))
                {
                    (_pou as Subroutine).Number = pouViewModel.Number;
                }
            }
        }

        private void ApplicationContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both flags are forwarded because subclasses base CanEditPouName on either of them.
            if (e.PropertyName == "CanEditMetadataObject" || e.PropertyName == "CanEditConfiguration")
            {
                OnPropertyChanged("CanEditPouName");
            }
        }

        /// <summary>
        /// Use to remove event link with outside classes
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Must be called when the view model is dropped, because the shared context and the
            // unit otherwise keep it alive.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.PropertyChanged -= ApplicationContext_PropertyChanged;
            if (_pou != null)
            {
                _pou.PropertyChanged -= OnPouPropertyChanged;
            }
            PropertyChanged -= this.OnPropertyChanged;
        }
        #endregion
    }
}
