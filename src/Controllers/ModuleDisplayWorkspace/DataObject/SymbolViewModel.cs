/*
 * Holds a symbol name in a single text property whose raw value is also the displayed text,
 * reports it as setup-application symbol content, and clones itself through the copy constructor.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using ContentType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ContentType;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public partial class SymbolViewModel : DisplayDataObjectViewModel
    {
        #region properties

        private TextProperty _symbol;

        #endregion

        #region ctor

        public SymbolViewModel()
        {
            _symbol = new TextProperty("SymbolName");
            AddAbstractProperty(_symbol);
        }

        public SymbolViewModel(SymbolViewModel obj)
        {
            _symbol = new TextProperty(obj._symbol);
            AddAbstractProperty(_symbol);
        }
        #endregion

        #region utils

        public string SymbolName
        {
            set { _symbol.Value = value; }
            get { return _symbol.Value; }
        }

        #endregion

        #region AbstractViewModel

        public override string DisplayedText
        {
            get { return SymbolName; }
        }

        #endregion

        public override ContentType TypeContent
        {
            get { return ContentType.SymbolSetupApp; }

        }

        /// <summary>
        /// Only another SymbolViewModel is copied from; the displayed-text change is raised because
        /// DisplayedText is the name itself.
        /// </summary>
        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            var variable = value as SymbolViewModel;
            if (variable != null)
            {
                SymbolName = variable.SymbolName;
                OnDisplayedTextChanged();
            }
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new SymbolViewModel(this);
        }
    }
}
