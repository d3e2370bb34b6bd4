/*
 * A ladder view model for contacts and coils. It sorts its ElementType into coil, contact, XOR and
 * Grafcet-transition groups, and decides whether symbol and comment editing is allowed when the
 * element sits inside a user function block POU. It also clones itself as a detached copy and
 * renders itself either as an IL instruction line or as an ASCII ladder picture. The constructor
 * gives unconnected elements a right-hand connection. It also listens to its own BaseObject
 * changes so that the two enablement properties are re-queried. ToIL and AsString pick the operand
 * text the same way, and AsString falls back to ToIL for types it does not draw.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
    
    using Microsoft.Practices.ServiceLocation;


    /// <summary>
    /// Element types missing from every switch below are neither coil nor contact, and ToIL renders
    /// them as the bare operand text.
    /// </summary>
    public class LadderContactOrCoilViewModel : DeviceBasedLadderElementViewModel
    {
        #region ctor
        public LadderContactOrCoilViewModel(LadderEntity entity, IRungController parentRung, bool register)
            : base(entity, parentRung, register)
        {
            // An existing connection is kept as is; only an element with no connections is set to
            // Right, and StoreInitialConnection records that value as its starting connection.
            if (this.Connections == JaldeMex.Automation.SoMachineBasic.Entities.Program.Connections.None)
            {
                this.Connections = JaldeMex.Automation.SoMachineBasic.Entities.Program.Connections.Right;
                this.StoreInitialConnection();
            }

            // IsCommentEnabled reads BaseObject and IsSymbolEnabled reads Descriptor, so the
            // handler below must re-raise them when the base object is swapped.
            this.PropertyChanged += this.OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("BaseObject"))
            {
                // Raising change notifications for both derived properties makes bound views
                // re-evaluate them against the new object's address.
                this.OnPropertyChanged("IsCommentEnabled");
                this.OnPropertyChanged("IsSymbolEnabled");
            }
        }

        #endregion

        #region LadderElementViewModel overrides

        /// <summary>
        /// return true if this element is a kind of coil
        /// </summary>
        public override bool IsCoil
        {
            get
            {
                // The two Grafcet transition coils count as coils here, so IsFinal is also true
                // for them.
                switch (ElementType)
                {
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.StraightCoil:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.NegatedCoil:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.SetCoil:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ResetCoil:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.GrafcetTransitionCoil:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.GrafcetDiagnosisTransitionCoil:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// return true if this element is a kind of Grafcet Transition
        /// </summary>
        public override bool IsGrafcet
        {
            get
            {
                // Every type accepted here is also accepted by IsCoil.
                switch (ElementType)
                {
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.GrafcetTransitionCoil:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.GrafcetDiagnosisTransitionCoil:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// return true if this element is a kind of contact
        /// </summary>
        public override bool IsContact
        {
            get
            {
                // The four exclusive-or variants are listed here as well, so any element for which
                // IsXor is true is also a contact.
                switch (ElementType)
                {
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.NormallyOpenedContact:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.AscendingEdgeDetectionContact:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.DescendingEdgeDetectionContact:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.NegatedContact:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ExclusifOr:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ExclusifOrEdgeDetectionRising:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ExclusifOrEdgeDetectionFalling:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ExclusifOrEdgeDetectionBoth:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ContactNC:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ContactNO:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.FallingEdgeContact:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.RisingEdgeContact:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public override bool IsXor
        {
            get
            {
                switch (ElementType)
                {
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ExclusifOr:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ExclusifOrEdgeDetectionRising:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ExclusifOrEdgeDetectionFalling:
                    case JaldeMex.Automation.SoMachineBasic.Entities.Program.ProgramElementTypes.ExclusifOrEdgeDetectionBoth:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public override bool IsFinal
        {
            get
            {
                // Coils end a rung path, so an element is final exactly when it is a coil.
                return this.IsCoil;
            }
        }

        public override bool IsSymbolEnabled
        {
            get
            {
                // Symbol editing is restricted only for a non-empty descriptor other than "%"
                // inside a user function block POU. It returns true when there is no rung,
                // controller or POU, and for every other POU kind.
                if (!string.IsNullOrEmpty(this.Descriptor) && 
                    !this.Descriptor.Equals("%") &&
                    this.ParentRung != null && this.ParentRung.PouController != null && 
                    this.ParentRung.PouController.Pou != null)
                {
                    var ufbPou = this.ParentRung.PouController.Pou as UserFunctionBlockPou;
                    if (ufbPou != null)
                    {
                        // Extract the UFB pou relations
                        var userFunctionPouRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(this.ParentRung.PouController.Pou.Id, false);

                        // Convert to internal format
                        var descriptor = InstructionValidator.UserToInternalUdfFormat(this.Descriptor, userFunctionPouRelations, true);
                        // The symbolization check runs on the internal-format descriptor, not on
                        // the text the user typed.
                        return DescriptorValidationHelper.CanDescriptorBeSymbolized(descriptor);
                    }
                }
                return true;
            }
        }

        public override bool IsCommentEnabled
        {
            get
            {
                // Returns true when there is no BaseObject, rung, controller or POU, or when the
                // POU is not a user function block.
                if (this.BaseObject != null && this.ParentRung != null && 
                    this.ParentRung.PouController != null && 
                    this.ParentRung.PouController.Pou != null)
                {
                    var ufbPou = this.ParentRung.PouController.Pou as UserFunctionBlockPou;
                    if (ufbPou != null)
                    {
                        // Comments are blocked for any object whose address matches a block input
                        // or output. For example, if BaseObject.Address equals an input's address,
                        // this All is false and the result is false. If it matches no input, the
                        // result depends on the outputs alone.
                        if (ufbPou.InputObjects.All(inputObject => !inputObject.Address.Equals(this.BaseObject.Address)))
                        {
                            return ufbPou.OutputObjects.All(outputObject => !outputObject.Address.Equals(this.BaseObject.Address));
                        }
                        return false;
                    }
                }
                return true;
            }
        }

        public override LadderElementViewModel Clone()
        {
            // The copy wraps whatever Entity.Clone returns, whereas CloneStrictly explicitly keeps
            // Entity.Id.
            return this.Clone(this.Entity.Clone());
        }

        /// <summary>
        /// Clone the view model, preserving the Entity Id
        /// </summary>
        /// <returns></returns>
        public override LadderElementViewModel CloneStrictly()
        {
            // Passing the original Id lets the copy keep the same identity as the source element.
            var ladderEntity = new LadderEntity(Entity.Clone(), Entity.Id);
            return this.Clone(ladderEntity);
        }

        #endregion

        #region protected methods for LadderElementViewModel

        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // The copy has no parent rung and is created with register false. Because the
            // initializer runs after the constructor, the source's Connections overwrite the
            // constructor's default of Right.
            return new LadderContactOrCoilViewModel(ladderEntity, null, false)
            {
                IsSelected = this.IsSelected,
                IsMultiSelected = this.IsMultiSelected,
                IsFloating = this.IsFloating,
                Connections = this.Connections,
                ValidationState = this.ValidationState,
                ReportFootnote = this.ReportFootnote                             
            };
        }
        #endregion

        #region LadderElementViewModel interface implementation
        /// <summary>
        /// Converts the element to IL code
        /// </summary>
        /// <param name="useSymbols"></param>
        /// <returns></returns>
        public override string ToIL(bool useSymbols)
        {
            // The operand text is chosen as follows. With symbols requested, Symbol is used unless
            // it is empty, in which case Descriptor is used even when it is "%". Without symbols,
            // Descriptor is used unless it is empty or "%", in which case Symbol is used. Example:
            // useSymbols false, Descriptor "%" and Symbol "Start" gives "Start".
            string symbol = useSymbols ? this.Symbol : this.Descriptor;
            if (useSymbols && string.IsNullOrEmpty(this.Symbol))
            {
                symbol = this.Descriptor;
            }
            else if (string.IsNullOrEmpty(symbol) || string.Equals(symbol, "%"))
            {
                symbol = this.Symbol;
            }

            switch (this.ElementType)
            {
                case ProgramElementTypes.NormallyOpenedContact:
                case ProgramElementTypes.ContactNO:                    
                    // A normally open contact has no mnemonic, only a leading space; for example,
                    // operand "%I0.1" gives " %I0.1".
                    return string.Format(CultureInfo.InvariantCulture, " {0}", symbol);
                case ProgramElementTypes.NegatedContact:
                case ProgramElementTypes.ContactNC:                    
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "N", symbol);
                case ProgramElementTypes.AscendingEdgeDetectionContact:
                case ProgramElementTypes.RisingEdgeContact:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "R", symbol);
                case ProgramElementTypes.DescendingEdgeDetectionContact:
                case ProgramElementTypes.FallingEdgeContact:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "F", symbol);
                case ProgramElementTypes.ExclusifOr:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "XOR", symbol);
                case ProgramElementTypes.ExclusifOrEdgeDetectionRising:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "XORR", symbol);
                case ProgramElementTypes.ExclusifOrEdgeDetectionFalling:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "XORF", symbol);
                case ProgramElementTypes.ExclusifOrEdgeDetectionBoth:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "XORN", symbol);
                case ProgramElementTypes.StraightCoil:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "ST", symbol);
                case ProgramElementTypes.NegatedCoil:                    
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "STN", symbol);                
                case ProgramElementTypes.SetCoil:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "S", symbol);
                case ProgramElementTypes.ResetCoil:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "R", symbol);
                case ProgramElementTypes.GrafcetTransitionCoil:
                    // With no operand the result is a lone "#". Otherwise every "%X" is stripped,
                    // so "%X3" becomes "# 3".
                    if (string.IsNullOrEmpty(symbol))
                    {
                        return "#";
                    }
                    else
                    {
                        return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "#", symbol.Replace("%X", string.Empty));
                    }

                case ProgramElementTypes.GrafcetDiagnosisTransitionCoil:
                    // An empty operand also yields plain "#" here, without the D; a non-empty
                    // "%X3" yields "#D 3".
                    if (string.IsNullOrEmpty(symbol))                    
                    {
                        return "#";        
                    }
                    else
                    {
                        return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "#D", symbol.Replace("%X", string.Empty));
                    }

                default:
                    // Types matched by no case emit only the operand text.
                    return symbol;
            }
        }

        /// <summary>
        /// As String method of LadderContactCoilViewModel
        /// </summary>
        /// <param name="useSymbols"></param>
        /// <returns>Returns IL code with '--|   |' for Contacts and '( )' for coils</returns>
        public override string AsString(bool useSymbols)
        {
            // This uses the same operand choice as ToIL, so both outputs name the same object.
            string symbol = useSymbols ? this.Symbol : this.Descriptor;
            if (useSymbols && string.IsNullOrEmpty(this.Symbol))
            {
                symbol = this.Descriptor;
            }
            else if (string.IsNullOrEmpty(symbol) || string.Equals(symbol, "%"))
            {
                symbol = this.Symbol;
            }

            switch (this.ElementType)
            {
                case ProgramElementTypes.NormallyOpenedContact:
                case ProgramElementTypes.ContactNO:
                    // For example, operand "%I0.1" is drawn as "--|   |-- %I0.1".
                    return string.Format(CultureInfo.InvariantCulture, "--|   |-- {0}", symbol);
                case ProgramElementTypes.NegatedContact:
                case ProgramElementTypes.ContactNC:
                    return string.Format(CultureInfo.InvariantCulture, "--| / |-- {0}", symbol);
                case ProgramElementTypes.AscendingEdgeDetectionContact:
                case ProgramElementTypes.RisingEdgeContact:
                    return string.Format(CultureInfo.InvariantCulture, "--| P |-- {0}", symbol);
                case ProgramElementTypes.DescendingEdgeDetectionContact:
                case ProgramElementTypes.FallingEdgeContact:
                    return string.Format(CultureInfo.InvariantCulture, "--| N |-- {0}", symbol);
                case ProgramElementTypes.ExclusifOr:
                    return string.Format(CultureInfo.InvariantCulture, "--|Xor|-- {0}", symbol);
                case ProgramElementTypes.ExclusifOrEdgeDetectionRising:
                    return string.Format(CultureInfo.InvariantCulture, "--|XorR|-- {0}", symbol);
                case ProgramElementTypes.ExclusifOrEdgeDetectionFalling:
                    return string.Format(CultureInfo.InvariantCulture, "--|XorF|-- {0}", symbol);
                case ProgramElementTypes.ExclusifOrEdgeDetectionBoth:
                    return string.Format(CultureInfo.InvariantCulture, "--|XorN|-- {0}", symbol);
                case ProgramElementTypes.StraightCoil:
                    return string.Format(CultureInfo.InvariantCulture, "--(   )   {0}", symbol);
                case ProgramElementTypes.NegatedCoil:
                    return string.Format(CultureInfo.InvariantCulture, "--( / )   {0}", symbol);
                case ProgramElementTypes.SetCoil:
                    return string.Format(CultureInfo.InvariantCulture, "--( S )   {0}", symbol);
                case ProgramElementTypes.ResetCoil:
                    return string.Format(CultureInfo.InvariantCulture, "--( R )   {0}", symbol);
                case ProgramElementTypes.GrafcetTransitionCoil:
                    // Unlike ToIL, the Grafcet coils keep their operand unchanged here, with no
                    // "%X" removal.
                    return string.Format(CultureInfo.InvariantCulture, "--( # )   {0}", symbol);
                case ProgramElementTypes.GrafcetDiagnosisTransitionCoil:
                    return string.Format(CultureInfo.InvariantCulture, "--( #D)  {0}", symbol);
                default:
                    // Unlisted types delegate to ToIL, which for those types returns only the
                    // operand text.
                    return this.ToIL(useSymbols);
            }
        }

        #endregion  //#region LadderElementViewModel interface implementation

    }
}
