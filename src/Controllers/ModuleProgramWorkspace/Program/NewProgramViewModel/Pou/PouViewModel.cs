/*
 * An abstract view model that mirrors a POU's name, index, comment, section number and subroutine
 * number, kept in step both ways. Each setter raises PropertyChanged; the class handles its own
 * notifications and writes the changed value into the model. The model's PropertyChanged flows
 * back through the same setters and marks the view model clean. Renaming subscribers can cancel a
 * name change, while comment and number changes are only announced. DisplayedName, Prefix and
 * Suffix are computed from the model on each read. UnsubscribeEvent detaches both handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou
{
    public abstract class PouViewModel : DirtyViewModelBase, IReleaseEvent
    {
        private readonly ProgramOrganizationUnits _pou;
        private readonly PouType _pouType;
        private string _name;
        private int _pouIndex;
        private string _comment;
        private int _sectionNumber;
        /// <summary>
        /// This flag and IsPouCommentChanging are only stored and notified here; no logic in this
        /// class reads them.
        /// </summary>
        private bool _isPouNameChanging;
        private bool _isPouCommentChanging;
        private int _number;

        /// <summary>
        /// A subscriber cancels a rename by setting Cancel on the arguments, which carry the
        /// proposed name.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses", Justification = "In a delegate, the event must be able to cancel the renaming (by throwing an exception for example).")]
        public event EventHandler<PropertyChangingCancelEventArgs> Renaming;
        public event EventHandler<PropertyChangingCancelEventArgs> RenamingComment;
        public event EventHandler<PropertyChangingCancelEventArgs> SubroutineNumberChanging;
        public event EventHandler<EventArgs> SubroutineNumberChanged;

        public ProgramOrganizationUnits Pou
        {
            get
            {
                return _pou;
            }
        }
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
                    bool cancel = false;

                    if (Renaming != null)
                    {
                        PropertyChangingCancelEventArgs renameEventArg = new PropertyChangingCancelEventArgs(value);
                        Renaming(this, renameEventArg);
                        cancel = renameEventArg.Cancel;
                    }

                    // A cancelled rename leaves _name unchanged but still raises the
                    // notifications. Bindings then show the kept name, and the self-handler writes
                    // that unchanged name back to the model. Example: "Main" renamed to "X" and
                    // cancelled stays "Main".
                    if (!cancel)
                    {
                        _name = value;
                    }
                    OnPropertyChanged("Name");
                    OnPropertyChanged("DisplayedName");
                    OnPropertyChanged("Prefix");
                }
            }
        }

        public int PouIndex
        {
            get
            {
                return _pouIndex;
            }
            set
            {
                if (_pouIndex != value)
                {
                    _pouIndex = value;
                    // Prefix and DisplayedName are computed from the model, which gets the new
                    // index when the PouIndex notification reaches OnPropertyChanged; PouIndex
                    // is therefore raised first.
                    OnPropertyChanged("PouIndex");
                    OnPropertyChanged("Prefix");
                    OnPropertyChanged("DisplayedName");
                }
            }
        }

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
                    // Cancel is not read here, so the new comment is always stored.
                    if (RenamingComment != null)
                    {
                        PropertyChangingCancelEventArgs renameEventArg = new PropertyChangingCancelEventArgs(value);
                        RenamingComment(this, renameEventArg);
                    }

                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }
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
                        // The proposed number is passed as an invariant-culture string, for
                        // example 12 becomes "12", and the change cannot be cancelled.
                        PropertyChangingCancelEventArgs renameEventArg = new PropertyChangingCancelEventArgs(value.ToString(CultureInfo.InvariantCulture));
                        SubroutineNumberChanging(this, renameEventArg);
                    }

                    _number = value;
                    OnPropertyChanged("Number");
                    OnPropertyChanged("Suffix");
                    OnPropertyChanged("DisplayedName");

                    // Raised after the notifications. By then the self-handler has already written
                    // the new number to the model.
                    if (SubroutineNumberChanged != null)
                    {
                        SubroutineNumberChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public int SectionNumber
        {
            get
            {
                return _sectionNumber;
            }
            set
            {
                if (_sectionNumber != value)
                {
                    _sectionNumber = value;
                    OnPropertyChanged("SectionNumber");
                }
            }
        }

        public bool IsPouNameChanging
        {
            get
            {
                return _isPouNameChanging;
            }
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
        /// Recomputed from the model and POU type on each read. It reflects a new name or index
        /// only after the self-handler has written it to the model.
        /// </summary>
        public string DisplayedName
        {
            get
            {
                return PouRungNameHelper.PouDisplayedName(_pou, _pouType);
            }
        }

        public string Prefix
        {
            get
            {
                return PouRungNameHelper.PouPrefix(_pou, _pouType);
            }
        }

        public string Suffix
        {
            get
            {
                return PouRungNameHelper.PouSuffix(_pou);
            }
        }

        public bool IsPouCommentChanging
        {
            get
            {
                return _isPouCommentChanging;
            }
            set
            {
                if (_isPouCommentChanging != value)
                {
                    _isPouCommentChanging = value;
                    OnPropertyChanged("IsPouCommentChanging");
                }
            }
        }

        public bool ShowPouName
        {
            // Name and comment are hidden only for Grafcet macros.
            get { return _pouType != PouType.GrafcetMacro; }
        }

        public bool ShowPouComment
        {
            get { return _pouType != PouType.GrafcetMacro; }
        }

        public bool CanGoBackInGrafcetView
        {
            get { return (_pouType == PouType.Grafcet || _pouType == PouType.GrafcetMacro); }
        }

        protected PouViewModel(ProgramOrganizationUnits pou, PouType pouType)
        {
            _pou = pou;
            // The model handler is attached before the fields are copied.
            _pou.PropertyChanged += OnPouPropertyChanged;
            _pouType = pouType;

            // The self-handler is attached before the fields are set. The four fields below are
            // assigned directly, so they raise nothing and trigger no write-back.
            PropertyChanged += OnPropertyChanged;
            _name = _pou.Name;
            _pouIndex = pou.PouIndex;
            _comment = _pou.Comment;
            _sectionNumber = _pou.SectionNumber;
            // Goes through the setter, so the number is notified and written back to the
            // subroutine. No change events have subscribers yet. If the number is 0, the field
            // default, the setter does nothing.
            if (pou is Subroutine)
            {
                Number = (pou as Subroutine).Number;
            }
        }

        /// <summary>
        /// Senders that are not POUs are ignored. A change to any synced property marks the view
        /// model clean, even when the copied value was already equal.
        /// </summary>
        private void OnPouPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProgramOrganizationUnits model = sender as ProgramOrganizationUnits;
            if (model != null)
            {
                if (e.PropertyName.Equals("Name"))
                {
                    Name = model.Name;
                }
                else if (e.PropertyName.Equals("PouIndex"))
                {
                    // Index and section number are assigned through the setters, so their
                    // notifications are raised.
                    PouIndex = model.PouIndex;
                }
                else if (e.PropertyName.Equals("Comment"))
                {
                    Comment = model.Comment;
                }
                else if (e.PropertyName.Equals("SectionNumber"))
                {
                    SectionNumber = model.SectionNumber;
                }
                else if (e.PropertyName.Equals("Number"))
                {
                    Number = (model as Subroutine).Number;
                }
                else
                {
                    return;
                }

                SetClean();
            }
        }

        /// <summary>
        /// Writes each changed property into the model. When the model echoes a change back, the
        /// setters' equality checks stop the loop.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewmodel = sender as PouViewModel;

            if (viewmodel == null)
            {
                return;
            }


            if (e.PropertyName.Equals("Name"))
            {
                _pou.Name = viewmodel.Name;
            }
            else if (e.PropertyName.Equals("PouIndex"))
            {
                Pou.PouIndex = viewmodel.PouIndex;
            }
            else if (e.PropertyName.Equals("Comment"))
            {
                _pou.Comment = viewmodel.Comment;
            }
            else if (e.PropertyName.Equals("SectionNumber"))
            {
                _pou.SectionNumber = viewmodel.SectionNumber;
            }
            else if (e.PropertyName.Equals("Number"))
            {
                (_pou as Subroutine).Number = viewmodel.Number;
            }
        }

        /// <summary>
        /// This is not virtual. Derived classes hide it with new and call it through base.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "false positive")]
        public void UnsubscribeEvent()
        {
            if (_pou != null)
            {
                _pou.PropertyChanged -= OnPouPropertyChanged;
            }

            PropertyChanged -= OnPropertyChanged;
        }
    }
}
