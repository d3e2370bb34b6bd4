using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Base of the classic function blocks (%TM, %C, %R, %DR, %FC, %HSC, %MSG …): their pins are
    /// named by the block's address followed by the pin name (e.g. "%TM0.Q").
    /// </summary>
    [Serializable]
    public abstract class OtherFunctionBlockBase : BasePlcObject, IOtherFunctionBlock, ICopyableFunctionBlock
    {
        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public abstract ProgramElementTypes FunctionBlockType { get; }

        /// <summary>
        /// Gets the names of the input pins of the block type.
        /// </summary>
        [XmlIgnore]
        protected abstract IList<string> InputNames { get; }

        /// <summary>
        /// Gets the names of the output pins of the block type.
        /// </summary>
        [XmlIgnore]
        protected abstract IList<string> OutputNames { get; }

        /// <summary>
        /// Gets the names of the word and double word extensions of the block type.
        /// </summary>
        [XmlIgnore]
        protected abstract IList<string> ExtensionNames { get; }

        /// <summary>
        /// Gets the addresses of the input pins of this instance.
        /// </summary>
        [XmlIgnore]
        public IList<string> GetFunctionBlockInputs
        {
            get { return Qualify(InputNames); }
        }

        /// <summary>
        /// Gets the addresses of the output pins of this instance.
        /// </summary>
        [XmlIgnore]
        public IList<string> GetFunctionBlockOutputs
        {
            get { return Qualify(OutputNames); }
        }

        /// <summary>
        /// Gets the addresses a program may read from this instance: outputs and extensions.
        /// </summary>
        [XmlIgnore]
        public IList<string> GetFunctionBlockReadableOutputs
        {
            get { return Qualify(OutputNames.Concat(ExtensionNames)); }
        }

        /// <summary>
        /// Gets the addresses of the extensions of this instance.
        /// </summary>
        [XmlIgnore]
        public IList<string> GetFunctionBlockExtensions
        {
            get { return Qualify(ExtensionNames); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the configuration of another block of the same type (address, index, symbol and
        /// comment stay).
        /// </summary>
        public void LoadConfiguration(object source)
        {
            FunctionBlockConfiguration.Copy(this, source);
        }

        /// <summary>
        /// Gets whether the configuration is that of a new block of the same type.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return FunctionBlockConfiguration.IsDefault(this);
        }

        /// <summary>
        /// Builds a read-only list of pin names.
        /// </summary>
        protected static IList<string> Names(params string[] names)
        {
            return Array.AsReadOnly(names);
        }

        private IList<string> Qualify(IEnumerable<string> names)
        {
            return names.Select(n => string.Format("{0}.{1}", Address, n)).ToList();
        }

        #endregion
    }
}
