/*
 * Holds the name of a bitmap shown on a display, stored in one TextProperty created with size 12.
 * The name is written to and read from an Image data object, and shown in the editor with an
 * "Img_" prefix. SwitchLeft and SwitchRight are ready-made static instances; GetCopy gives an
 * independent instance through the copy constructor.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Bitmap;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class ImageViewModel : DisplayDataObjectViewModel
    {
        private TextProperty _image;

        #region Ctor

        #region Common Images

        /// <summary>
        /// These static instances are shared by every caller, so changing the name on one changes
        /// it everywhere. Use GetCopy to get a separate object.
        /// </summary>
        public static readonly ImageViewModel SwitchLeft = new ImageViewModel(Library.Switch_Left);
        public static readonly ImageViewModel SwitchRight = new ImageViewModel(Library.Switch_Right);

        #endregion Common Images

        public ImageViewModel()
            : this("")
        { }

        public ImageViewModel(string imageName)
        {
            _image = new TextProperty("ImageName", imageName, 12);
            AddAbstractProperty(_image);
        }

        public ImageViewModel(ImageViewModel obj)
        {
            // Copies the source's TextProperty, so the new instance does not share the image name
            // with obj.
            _image = new TextProperty(obj._image);
            AddAbstractProperty(_image);
        }

        #endregion Ctor

        public string ImageName
        {
            get { return _image.Value; }
            set
            {
                _image.Value = value;

            }
        }

        public override string DisplayedText
        {
            // For example, an image named "Arrow" is shown as "Img_Arrow".
            get { return "Img_" + ImageName; }
        }

        /// <summary>
        /// Override from base class
        /// </summary>
        public override ContentType TypeContent
        {
            get { return ContentType.Image; }
        }

        /// <summary>
        /// Only another ImageViewModel is copied, and its displayed-text change is raised
        /// afterwards. Other types are ignored.
        /// </summary>
        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            ImageViewModel pValue = value as ImageViewModel;
            if (pValue != null)
            {
                this.ImageName = pValue.ImageName;
                this.OnDisplayedTextChanged();
            }
        }

        public override IDataObject SaveToModel()
        {
            return new Image()
            {
                Name = this.ImageName,
            };
        }

        /// <summary>
        /// Input that is not an Image leaves the current name unchanged.
        /// </summary>
        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            Image kpImage = kpDataObject as Image;
            if (kpImage == null)
                return;

            ImageName = kpImage.Name;
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new ImageViewModel(this);
        }
    }
}
