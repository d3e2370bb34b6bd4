/*
 * Holds the position, size and visibility shared by elements placed in the display editor, each as
 * a child property registered through AddAbstractProperty so that its changes reach
 * ViewModelChanged. ViewModelChanged keeps the element inside the display by tightening the
 * opposite bound whenever Top, Left, Width or Height changes. ResizeObjet turns a dragged corner
 * handle into new values for those four properties, and each subclass supplies SaveToModel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Display;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// Abstract class used by the graphic elements displayable in the display editor
    /// </summary>
    public abstract class DisplayGraphicsBaseViewModel : DisplayBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Top, Height in the display editor
        /// </summary>
        protected IntProperty _top;
        protected static readonly string _widthPropertyName = "Width";
        /// <summary>
        /// Left, Width in the display editor
        /// </summary>
        protected IntProperty _left;
        /// <summary>
        /// Width and Height start with Min 1 and a Max equal to the display size. ViewModelChanged
        /// lowers that Max as Left or Top grows.
        /// </summary>
        protected IntProperty _width;
        protected IntProperty _height;
        protected BoolProperty _isVisible;
        #endregion

        #region Constructor 

        /// <summary>
        /// C.c.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected DisplayGraphicsBaseViewModel()
        {
            IsSelectableInEditor = true;
            // Top and Left range from 0 to one less than the display size, so the element's
            // top-left corner lies within the display.
            _top = new IntProperty("Top", 0) { Min = 0, Max = DisplaySettings.DisplayHeight - 1 };
            AddAbstractProperty(_top);
            _left = new IntProperty("Left", 0) { Min = 0, Max = DisplaySettings.DisplayWidth - 1 };
            AddAbstractProperty(_left);
            _width = new IntProperty(_widthPropertyName, 0) { Min = 1, Max = DisplaySettings.DisplayWidth };
            AddAbstractProperty(_width);
            _height = new IntProperty("Height", 0) { Min = 1, Max = DisplaySettings.DisplayHeight };
            AddAbstractProperty(_height);
            _isVisible = new BoolProperty("IsVisible", true );
            // This clears the property's own IsVisible flag, not its Value. The Value, true by
            // default, is the element's visibility, read and written through the IsVisible
            // property below.
            _isVisible.IsVisible = false;
            AddAbstractProperty(_isVisible);     
        }

        /// <summary>
        /// C.c.
        /// </summary>
        /// <param name="displayGraphicsBaseViewModel"></param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected DisplayGraphicsBaseViewModel(DisplayGraphicsBaseViewModel displayGraphicsBaseViewModel)
            : base(displayGraphicsBaseViewModel)
        {
            IsSelectableInEditor = true;
            // Each property is copied from the source element and then registered, so this
            // instance's handlers attach to the new copies and not to the source's objects.
            _top = new IntProperty(displayGraphicsBaseViewModel._top);
            AddAbstractProperty(_top);
            _left = new IntProperty(displayGraphicsBaseViewModel._left);
            AddAbstractProperty(_left);
            _width = new IntProperty(displayGraphicsBaseViewModel._width);
            AddAbstractProperty(_width);
            _height = new IntProperty(displayGraphicsBaseViewModel._height);
            AddAbstractProperty(_height);
            _isVisible = new BoolProperty(displayGraphicsBaseViewModel._isVisible);
            // As in the default constructor, the copied property's own flag is cleared whatever
            // the source's flag was.
            _isVisible.IsVisible = false;
            AddAbstractProperty(_isVisible);
        }
        #endregion

        #region Properties

        public int Top
        {
            get { return _top.Value; }
            set { _top.Value = value; }
        }
        public int Left
        {
            get { return _left.Value; }
            set { _left.Value = value; }
        }
        public virtual int Width
        {
            get { return _width.Value; }
            set { _width.Value = value; }
        }
        public virtual int Height
        {
            get { return _height.Value; }
            set { _height.Value = value; }
        }
       
        public bool IsSelectableInEditor { get; set; }

        public bool IsVisible
        {
            get { return _isVisible.Value; }
            set { _isVisible.Value = value; }
        }
        #endregion

        #region Methods
        protected override void ViewModelChanged(Object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);
            // The base call raises the change first. Then only the side that changed tightens its
            // partner's Max. Example: with a display 100 wide, setting Left to 30 caps Width at
            // 70, and setting Width to 40 caps Left at 60.
            if (sender.Equals(_top) && e.PropertyName == _top.Name)
                _height.Max = DisplaySettings.DisplayHeight - _top.Value;
            else if (sender.Equals(_left) && e.PropertyName == _left.Name)
                _width.Max = DisplaySettings.DisplayWidth - _left.Value;
            else if (sender.Equals(_width) && e.PropertyName == _width.Name)
                _left.Max = DisplaySettings.DisplayWidth - _width.Value;
            else if (sender.Equals(_height) && e.PropertyName == _height.Name)
                _top.Max = DisplaySettings.DisplayHeight - _height.Value;
        }
        /// <summary>
        /// Change Left, Width, Top and Height of the element according to the position of the cursor and the size of the element
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="handleNumber"></param>
        public virtual void ResizeObjet(int x, int y, int handleNumber)
        {
            // handleNumber picks the dragged corner: 1 is top-left, 2 top-right, 3 bottom-right
            // and 4 bottom-left. The opposite corner stays fixed, and any other number throws
            // SystemException.
            switch (handleNumber)
            {
                case 1:
                    // x is clamped to the right edge so Width cannot go negative. Width is
                    // computed before Left moves because the formula needs the old Left to keep
                    // the right edge in place. Example: Left 10, Width 20 and x 15 give Width 15
                    // and Left 15, and the right edge stays at 30.
                    if (x > Left + Width) x = Left + Width;
                    Width = Width + Left - x;
                    Left = x;

                    if (y > Top + Height) y = Top + Height;
                    Height = Height + Top - y;
                    Top = y;
                    break;
                case 2:
                    // x may not pass the left edge, so Width is at least 0, and Left itself does
                    // not move.
                    if (x < Left) x = Left;
                    Width = x - Left;

                    if (y > Top + Height) y = Top + Height;
                    Height = Height + Top - y;
                    Top = y;
                    break;
                case 3:
                    if (x < Left) x = Left;
                    Width = x - Left;

                    if (y < Top) y = Top;
                    Height = y - Top;
                    break;
                case 4:
                    if (x > Left + Width) x = Left + Width;
                    Width = Width + Left - x;
                    Left = x;

                    if (y < Top) y = Top;
                    Height = y - Top;
                    break;
                default:
                    throw new System.SystemException();
            }
        }

        /// <summary>
        /// Each subclass supplies how the element is saved into the given KP_Page and
        /// ScreenSummary.
        /// </summary>
        public abstract void SaveToModel(KP_Page kpPage, ScreenSummary screen);
        #endregion
    }
}
