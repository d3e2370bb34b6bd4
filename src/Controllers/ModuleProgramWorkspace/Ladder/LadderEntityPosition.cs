/*
 * Wraps a ladder entity for identity comparison. The constructor stores a new LadderEntity built
 * from the given entity and its Id. Two positions are equal when those Ids match and the entities
 * also pass LadderEntity.Equals with its second argument set to true.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder
{
    using System;

    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;

    /// <summary>
    /// This class combine a ladder object with its position in a rung
    /// </summary>
    public class LadderEntityPosition
    {
        #region Properties

        public LadderEntity LadderEntity { get; private set; }
        #endregion

        #region Constructor

        public LadderEntityPosition(LadderEntity ladderEntity)
        {
            // Reading ladderEntity.Id means a null argument throws a NullReferenceException before
            // any object is built.
            LadderEntity = new LadderEntity(ladderEntity, ladderEntity.Id);
        }
        #endregion

        #region Methods
        /// <summary>
        /// This is an overload, not an override of object.Equals. Collections and code that call
        /// Equals(object) do not use it.
        /// </summary>
        public bool Equals(LadderEntityPosition ladderEntityPosition)
        {
            if (ladderEntityPosition == null)
            {
                // A null argument is never equal, so this path does not throw.
                return false;
            }

            return LadderEntity.Id == ladderEntityPosition.LadderEntity.Id &&
                LadderEntity.Equals(ladderEntityPosition.LadderEntity, true);
        }
        #endregion
    }
}
