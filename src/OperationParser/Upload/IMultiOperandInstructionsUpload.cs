namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// When uploading multi op inside udfb, udf, free, mast or fast, temp address have to be computed
    /// </summary>
    public interface IMultiOperandInstructionsUpload
    {
        /// <summary>
        /// Allows to register the temp address for the fb instances
        /// </summary>
        /// <param name="uploadedInstructions">Uploaded instructions list</param>
        void RegisterTempAddressForUdfbPou(IEnumerable<string> uploadedInstructions);

        /// <summary>
        /// Allows to register the temp address for the Udf pou
        /// </summary>
        /// <param name="uploadedInstructions">Uploaded instructions list</param>
        void RegisterTempAddressForUdfPou(IEnumerable<string> uploadedInstructions);

        /// <summary>
        /// Allows to register the temp address for the free, mast pou
        /// </summary>
        /// <param name="uploadedInstructions">Uploaded instructions list</param>
        void RegisterTempAddressForMastAndFreePou(IEnumerable<string> uploadedInstructions);

        /// <summary>
        /// Allows to register the temp address for the fast 
        /// </summary>
        /// <param name="uploadedInstructions">Uploaded instructions list</param>
        void RegisterTempAddressForFastPou(IEnumerable<string> uploadedInstructions);

        /// <summary>
        /// When uploading a rung, all the function blocks are registered via this method.
        /// </summary>
        /// <param name="rungId">Rung Id</param>
        void RegisterRungWithMultiFunctionBlocks(Guid rungId);

        /// <summary>
        /// Unregisters all the rungs registered with multiple function blocks.
        /// </summary>
        void UnregisterAllRungWithMultiFbs();
    }
}
