/*
 * Wraps a page parameter number, edited as 1 to 5 and stored as a zero-based Index in the
 * PageParameter model, with copy and load support.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;



namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class PageParameterViewModel : DisplayDataObjectViewModel
    {
        #region properties
        private IntProperty _parameterNumber;
        #endregion

        #region ctor
        public PageParameterViewModel() : this(1) { }
        public PageParameterViewModel(int paramNumber)
        {
            // Out-of-range numbers are clamped rather than rejected: 0 becomes 1 and 9 becomes 5;
            // the default constructor passes 1.
            _parameterNumber = new IntProperty("ParameterNumber", (paramNumber < 1) ? 1 : ((paramNumber > 5) ? 5 : paramNumber));
            _parameterNumber.Min = 1;
            _parameterNumber.Max = 5;
            AddAbstractProperty(_parameterNumber);
        }

        public PageParameterViewModel(PageParameterViewModel obj)
        {
            _parameterNumber = new IntProperty(obj._parameterNumber);
            AddAbstractProperty(_parameterNumber);
        }
        #endregion

        #region utils
        public int ParameterNumber
        {
            set { _parameterNumber.Value = value; }
            get { return _parameterNumber.Value; }
        }

        #endregion

        #region AbstractViewModel
        public override string DisplayedText
        {
            get { return "Param " + ParameterNumber.ToString(); }
        }
        #endregion

        #region DataObjectViewModel
        public override ContentType TypeContent
        {
            get { return ContentType.PageParameter; }

        }

        public override IDataObject SaveToModel()
        {
            // Converts the 1-based number to the 0-based index, e.g. parameter 3 is saved as Index
            // 2; LoadFromModel adds the 1 back.
            return new PageParameter {Index = ParameterNumber - 1 };
        }

        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            // Any other view model type is ignored and no text change is raised.
            var pageParameter = value as PageParameterViewModel;
            if (pageParameter != null)
            {
                ParameterNumber = pageParameter.ParameterNumber;
                OnDisplayedTextChanged();
            }
        }

        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            var pageParam = kpDataObject as Entities.Display.NavigationStuffActionFile.PageParameter;
            // A model object of another type leaves the current number unchanged.
            if (pageParam == null) return;

            ParameterNumber = pageParam.Index + 1;
        }
        public override DisplayDataObjectViewModel GetCopy()
        {
            return new PageParameterViewModel(this);
        }
        #endregion
    }
}
