using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL
{
    /// <summary>
    /// Allow to describe a IL* textual specific.
    /// </summary>
    public class ILText
    {
        #region Fields

        /// <summary>
        /// Pieces keep insertion order, and a key may be added more than once.
        /// </summary>
        private List<KeyValuePair<string, string>> _text = new List<KeyValuePair<string, string>>();
        private string _instructionText = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ILText" /> class.
        /// </summary>
        public ILText()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ILText" /> class.
        /// </summary>
        /// <param name="instruction">The instruction.</param>
        public ILText(string instruction)
        {
            _instructionText = instruction;
        }

        #endregion

        #region  Properties

        /// <summary>
        /// Gets or sets the instruction text.
        /// </summary>
        /// <value>The instruction text.</value>
        public string InstructionText
        {
            get { return _instructionText; }
            set { _instructionText = value; }
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public List<KeyValuePair<string, string>> Text
        {
            // Returns the live list, so changes made by callers change this instance.
            get { return _text;}
        }

        /// <summary>
        /// Gets the length text.
        /// </summary>
        /// <value>The lenth.</value>
        public int Length
        {
            get { return _text.Count; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Add a text to the current text
        /// </summary>
        /// <param name="key">The key to identify the text.</param>
        /// <param name="value">The text.</param>
        public void AddText(string key, string value)
        {
            _text.Add(new KeyValuePair<string, string>(key, value));
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void SetText(int index, string value)
        {
            // Keeps the key and swaps only the value; an index outside 0..Length-1 throws.
            _text[index] = new KeyValuePair<string, string>(_text[index].Key, value);
        }

        /// <summary>
        /// Gets the text corresponding to the key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The text.</returns>
        public string GetText(string key)
        {
            // Throws if the key is missing or appears more than once.
            return _text.Single(t => t.Key == key).Value;
        }

        /// <summary>
        /// Inserts the text at the specific position.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void InsertText(int index, string key, string value)
        {
            _text.Insert(index, new KeyValuePair<string, string>(key, value));
        }

        /// <summary>
        /// Copies the specified IL text to the current instance.
        /// </summary>
        /// <param name="data">The IL text data to copy.</param>
        public void Copy(ILText data)
        {
            // Appends to any existing pieces rather than replacing them; InstructionText is not
            // copied.
            foreach (var text in data.Text)
            {
                AddText(text.Key, text.Value);
            }
        }

        /// <summary>
        /// Clears this instance of all content.
        /// </summary>
        public void Clear()
        {
            // Only the pieces are cleared; InstructionText is kept.
            _text.Clear();
        }

        #endregion
    }
}
