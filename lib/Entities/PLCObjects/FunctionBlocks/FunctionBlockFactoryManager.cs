using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Knows every function block type described by its elements and creates instances by type
    /// or by address.
    /// </summary>
    public sealed class FunctionBlockFactoryManager
    {
        #region Fields

        private static readonly FunctionBlockFactoryManager _instance = new FunctionBlockFactoryManager();

        private readonly Dictionary<ProgramElementTypes, Func<FunctionBlockBase>> _factories = new Dictionary<ProgramElementTypes, Func<FunctionBlockBase>>();

        private readonly Dictionary<ProgramElementTypes, string> _baseAddresses = new Dictionary<ProgramElementTypes, string>();

        #endregion

        #region Constructors

        private FunctionBlockFactoryManager()
        {
            Register(() => new McPowerPto());
            Register(() => new McMoveVelocityPto());
            Register(() => new McMoveRelativePto());
            Register(() => new McMoveAbsolutePto());
            Register(() => new McHomePto());
            Register(() => new McSetPositionPto());
            Register(() => new McStopPto());
            Register(() => new McHaltPto());
            Register(() => new McReadActualVelocityPto());
            Register(() => new McReadActualPositionPto());
            Register(() => new McReadStsPto());
            Register(() => new McReadMotionStatePto());
            Register(() => new McReadAxisErrorPto());
            Register(() => new McResetPto());
            Register(() => new McTouchProbePto());
            Register(() => new McAbortTriggerPto());
            Register(() => new McReadParameterPto());
            Register(() => new McWriteParameterPto());
            Register(() => new McMotionTaskPto());
            Register(() => new McJogAtv());
            Register(() => new McMoveVelocityAtv());
            Register(() => new McPowerAtv());
            Register(() => new McStopAtv());
            Register(() => new McResetAtv());
            Register(() => new McReadStatusAtv());
            Register(() => new McReadMotionStateAtv());
            Register(() => new ReadVarBasic());
            Register(() => new WriteVarBasic());
            Register(() => new WriteReadVarBasic());
            Register(() => new SendRecvMsgBasic());
            Register(() => new SendRecvSMS());
            Register(() => new RtcFunctionBlock());
            Register(() => new DataLoggingBlock());

            // The steps of a motion task table name the block that plays them.
            _baseAddresses[ProgramElementTypes.MoveAbsoluteConf] = _baseAddresses[ProgramElementTypes.Fb_McMoveAbsolutePto];
            _baseAddresses[ProgramElementTypes.MoveRelativeConf] = _baseAddresses[ProgramElementTypes.Fb_McMoveRelativePto];
            _baseAddresses[ProgramElementTypes.MoveVelocityConf] = _baseAddresses[ProgramElementTypes.Fb_McMoveVelocityPto];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static FunctionBlockFactoryManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gets the known function block types.
        /// </summary>
        public IEnumerable<ProgramElementTypes> FunctionBlockTypes
        {
            get { return _factories.Keys.ToList(); }
        }

        /// <summary>
        /// Gets the address prefixes of the known function block types (e.g. "%MC_POWER_PTO").
        /// </summary>
        public IEnumerable<string> FunctionBlockBaseAddresses
        {
            get { return _baseAddresses.Values.Distinct().ToList(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets whether the type is a known function block type.
        /// </summary>
        public bool IsFunctionBlock(ProgramElementTypes type)
        {
            return _factories.ContainsKey(type);
        }

        /// <summary>
        /// Gets the address prefix of the type, or null when the type is not known.
        /// </summary>
        public string GetFunctionBaseAddress(ProgramElementTypes type)
        {
            string baseAddress;
            return _baseAddresses.TryGetValue(type, out baseAddress) ? baseAddress : null;
        }

        /// <summary>
        /// Creates a block of the type with index 0, or null when the type is not known.
        /// </summary>
        public IFunctionBlock CreateSingle(ProgramElementTypes type)
        {
            Func<FunctionBlockBase> factory;
            if (!_factories.TryGetValue(type, out factory))
            {
                return null;
            }

            var functionBlock = factory();
            functionBlock.Index = 0;
            return functionBlock;
        }

        /// <summary>
        /// Creates the block an address names (e.g. "%MC_POWER_PTO3" gives index 3), or null when
        /// no known type has that prefix.
        /// </summary>
        public IFunctionBlock CreateSingle(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            string name = address.StartsWith("%", StringComparison.Ordinal) ? address : "%" + address;
            int end = name.Length;
            while (end > 0 && char.IsDigit(name[end - 1]))
            {
                end--;
            }

            string prefix = name.Substring(0, end);
            foreach (var factory in _factories)
            {
                if (string.Equals(_baseAddresses[factory.Key], prefix, StringComparison.OrdinalIgnoreCase))
                {
                    var functionBlock = factory.Value();
                    int index;
                    functionBlock.Index = end < name.Length && int.TryParse(name.Substring(end), NumberStyles.None, CultureInfo.InvariantCulture, out index) ? index : 0;
                    return functionBlock;
                }
            }

            return null;
        }

        private void Register(Func<FunctionBlockBase> factory)
        {
            var sample = factory();
            _factories[sample.ProgramElementType] = factory;
            _baseAddresses[sample.ProgramElementType] = sample.BaseAddress;
        }

        #endregion
    }
}
