namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    public class ButtonProperty : AbstractProperty
    {
        /// <summary>
        /// Text label of the button
        /// </summary>
        private string _text;
        /// <summary>
        /// Tooltip of the button
        /// </summary>
        private string _toolTip;
        /// <summary>
        /// gets text label of the button
        /// </summary>
        public string Text { get { return _text; } }
        /// <summary>
        /// gets tooltip of the button
        /// </summary>
        public string ToolTip { get { return _toolTip; } }
        /// <summary>
        /// gets or sets button state 
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Uses the label as tooltip too, so a button built this way always shows its own text on
        /// hover.
        /// </summary>
        public ButtonProperty(string name, string text)
            : this(name, text, text)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonProperty"/> class.
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <param name="text">Label of the button</param>
        /// <param name="toolTip">Tooltip of the button</param>

        public ButtonProperty(string name, string text, string toolTip)
            : base(name)
        {
            _text = text;
            _toolTip = toolTip;
            // New buttons start active; only the copy constructor carries over a false state.
            IsActive = true;
        }


        /// <summary>
        /// Copies label, tooltip and state from the source so the copy starts in the same state.
        /// </summary>
        public ButtonProperty(ButtonProperty property)
            : base(property)
        {
            _text = property._text;
            _toolTip = property._toolTip;
            IsActive = property.IsActive;

        }

     

        public override AbstractProperty GetCopy()
        {
            return new ButtonProperty(this);
        }

          /// <summary>
          /// Nothing to check for a plain button.
          /// </summary>
          public override void Valid()
        {
        }
    }
}
