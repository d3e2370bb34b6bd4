using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Sets or reads the real-time clock of the controller.
    /// </summary>
    [Serializable]
    public class RtcFunctionBlock : FunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<int> _day;
        private FbParameterElementBase<int> _month;
        private FbParameterElementBase<int> _year;
        private FbParameterElementBase<int> _hours;
        private FbParameterElementBase<int> _minutes;
        private FbParameterElementBase<int> _seconds;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public RtcFunctionBlock()
        {
            AddInput("Enable");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Error");
            _day = AddParameter<int>("Day", "Day", TypeClass.Dword, AccessRight.ReadWrite, 1);
            _month = AddParameter<int>("Month", "Month", TypeClass.Dword, AccessRight.ReadWrite, 1);
            _year = AddParameter<int>("Year", "Year", TypeClass.Dword, AccessRight.ReadWrite, 2000);
            _hours = AddParameter<int>("Hours", "Hours", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _minutes = AddParameter<int>("Minutes", "Minutes", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _seconds = AddParameter<int>("Seconds", "Seconds", TypeClass.Dword, AccessRight.ReadWrite, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.RtcFunctionBlock; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "RtcFunctionBlock"; }
        }

        /// <summary>
        /// Gets or sets the day parameter.
        /// </summary>
        public FbParameterElementBase<int> Day
        {
            get { return _day; }
            set { SetParameter(_day, value); }
        }

        /// <summary>
        /// Gets or sets the month parameter.
        /// </summary>
        public FbParameterElementBase<int> Month
        {
            get { return _month; }
            set { SetParameter(_month, value); }
        }

        /// <summary>
        /// Gets or sets the year parameter.
        /// </summary>
        public FbParameterElementBase<int> Year
        {
            get { return _year; }
            set { SetParameter(_year, value); }
        }

        /// <summary>
        /// Gets or sets the hours parameter.
        /// </summary>
        public FbParameterElementBase<int> Hours
        {
            get { return _hours; }
            set { SetParameter(_hours, value); }
        }

        /// <summary>
        /// Gets or sets the minutes parameter.
        /// </summary>
        public FbParameterElementBase<int> Minutes
        {
            get { return _minutes; }
            set { SetParameter(_minutes, value); }
        }

        /// <summary>
        /// Gets or sets the seconds parameter.
        /// </summary>
        public FbParameterElementBase<int> Seconds
        {
            get { return _seconds; }
            set { SetParameter(_seconds, value); }
        }

        #endregion
    }
}
