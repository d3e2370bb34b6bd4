/*
 * Wraps the name of a temporary variable, converts it to and from the TemporaryVariable model and
 * shows the name with a "Temp_" prefix.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class TemporaryVariableViewModel : DisplayDataObjectViewModel
    {
        #region properties

        private TextProperty _variableName;

        #endregion

        #region ctor

        /// <summary>
        /// The default constructor starts with an empty name.
        /// </summary>
        public TemporaryVariableViewModel() : this("") { }
        public TemporaryVariableViewModel(string varName)
        {
            _variableName = new TextProperty("TempVariableName", varName, 7);
            AddAbstractProperty(_variableName);
        }

        public TemporaryVariableViewModel(TemporaryVariableViewModel obj)
        {
            _variableName = new TextProperty(obj._variableName);
            AddAbstractProperty(_variableName);
        }
        #endregion

        #region utils

        public string Name
        {
            set { _variableName.Value = value; }
            get { return _variableName.Value; }
        }
        #endregion

        #region AbstractViewModel

        public override string DisplayedText
        {
            // The prefix is display-only: Name "X" shows as "Temp_X" but SaveToModel writes just
            // "X", and an empty name shows as "Temp_".
            get { return "Temp_" + Name; }
        }
        #endregion

        #region DataObjectViewModel

        public override ContentType TypeContent
        {
            get { return ContentType.TempVariable; }
        }
        #endregion
        public override IDataObject SaveToModel()
        {
            return new TemporaryVariable {Name = Name};
        }

        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            // Model objects that are not TemporaryVariable leave the current name unchanged.
            var temporaryVariable = kpDataObject as TemporaryVariable;
            if (temporaryVariable == null) return;
            Name = temporaryVariable.Name;
        }

        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            // Copies only from the same view model type, then raises the displayed-text change
            // because the text is derived from Name.
            var variable = value as TemporaryVariableViewModel;
            if (variable != null)
            {
                Name = variable.Name;
                OnDisplayedTextChanged();
            }
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new TemporaryVariableViewModel(this);
        }
    }
}
