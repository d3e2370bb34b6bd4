using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// A text property, optionally limited in length (a longer text is cut).
    /// </summary>
    public class TextProperty : AbstractProperty
    {
        private int _maxLength;

        /// <summary>
        /// Creates an empty text without limit.
        /// </summary>
        public TextProperty(string name)
            : this(name, string.Empty, 0)
        {
        }

        /// <summary>
        /// Creates a text limited to <paramref name="maxLength"/> characters (0 for no limit).
        /// </summary>
        public TextProperty(string name, string value, int maxLength)
            : base(name)
        {
            _maxLength = maxLength;
            Value = value;
        }

        /// <summary>
        /// Creates a copy.
        /// </summary>
        public TextProperty(TextProperty property)
            : base(property)
        {
            _maxLength = property._maxLength;
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public new string Value
        {
            get { return (string)base.Value; }
            set
            {
                if (value != null && _maxLength > 0 && value.Length > _maxLength)
                {
                    value = value.Substring(0, _maxLength);
                }
                base.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum length (0 for no limit).
        /// </summary>
        public int MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; }
        }

        /// <summary>
        /// Ties the text to a page under the given part of the application, then validates it.
        /// </summary>
        public void SetPropertyValidatorOwner(DisplayPage page, ApplicationOwnerType ownerType)
        {
            OwnerType = ownerType;
            SetValidatorOwner(page, page);
        }

        /// <summary>
        /// Creates a copy.
        /// </summary>
        public override AbstractProperty GetCopy()
        {
            return new TextProperty(this);
        }
    }
}
