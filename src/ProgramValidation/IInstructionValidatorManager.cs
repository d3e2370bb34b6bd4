namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    /// <summary>
    /// Instruction validation manager
    /// </summary>
    public interface IInstructionValidatorManager : IDisposable
    {
        /// <summary>
        /// Method to implement to initialize the service
        /// </summary>
        void InitializeService();

        /// <summary>
        /// Method to implement to clean the service
        /// </summary>
        void CleanService();

        /// <summary>
        /// Method to implement to suspend and resume the service
        /// </summary>
        void SuspendService();

        /// <summary>
        /// Method to implement to suspend and resume the service
        /// </summary>
        void ResumeService();

        /// <summary>
        /// Character used by string delimiter in program
        /// </summary>
        char StringEndChar { get; }

        /// <summary>
        /// Gets all the instructions registered in the manager
        /// </summary>
        IList<IInstructionsBaseFactory> AllRegisteredInstructions { get; }

        /// <summary>
        /// Gets all the function block instructions registered in the manager
        /// </summary>
        IList<IFunctionBlockInstructionsBaseFactory> AllRegisteredFunctionBlockInstructions { get; }

        /// <summary>
        /// Gets all the operators entities
        /// </summary>
        IList<IBaseOperatorEntity> AllOperatorEntities { get; }

        /// <summary>
        /// Gets the keywords strings list, same words are case sensitive and might appear with different upperCase and lowerCase
        /// </summary>
        IList<string> Keywords { get; }

        /// <summary>
        /// Ladder program elements that LadderProgramElementFactory creates.
        /// </summary>
        IList<ILadderProgramElement> LadderProgramElements { get; }

        /// <summary>
        /// Gets the single operators list
        /// </summary>
        IList<string> SingleOperators { get; }

        /// <summary>
        /// Gets the single operator and function only of 2 operators
        /// </summary>
        IList<string> OtherOperators { get; }

        /// <summary>
        /// Gets the single operator and function only of 2 operators
        /// </summary>
        IList<string> FunctionOperators { get; }

        /// <summary>
        /// Gets the binary expression operator lists
        /// </summary>
        Dictionary<BinaryExpressionOperatorEntity, string> BinaryExpressions { get; }

        /// <summary>
        /// Gets the binary instruction operator lists
        /// </summary>
        Dictionary<BinaryInstructionOperatorEntity, string> BinaryInstructions { get; }

        /// <summary>
        /// Unary expression operators mapped to their text, like BinaryExpressions.
        /// </summary>
        Dictionary<UnaryExpressionOperatorEntity, string> UnaryExpressions { get; }

        /// <summary>
        /// Unary instruction operators mapped to their text.
        /// </summary>
        Dictionary<UnaryInstructionOperatorEntity, string> UnaryInstructions { get; }

        /// <summary>
        /// Every register should be paired with an unregister when the block is removed, or stale
        /// instances stay known to the validation.
        /// </summary>
        void RegisterUserFunctionBlockInstance(LadderFunctionBlockViewModel ladderFunctionBlockViewModel);

        /// <summary>
        /// Undoes RegisterUserFunctionBlockInstance for the same view model.
        /// </summary>
        void UnregisterUserFunctionBlockInstance(LadderFunctionBlockViewModel ladderFunctionBlockViewModel);

        // Use to reference the new name in order to compare if the name was change between 2 reference 
        void UpdateUserDefineFunctionPouName(string oldName, string newName);

        /// <summary>
        /// Refreshes the ladder function blocks after the user function blocks change.
        /// </summary>
        void UpdateLadderFunctionBlock(); // NPI TMU-4553

        /// <summary>
        /// Gets the optimization engine
        /// </summary>
        IOptimizationEngine OptimizationEngine { get; }

        /// <summary>
        /// Gets the rules engine
        /// </summary>
        IRulesEngine RulesEngine { get; }

        /// <summary>
        /// Creates a ladder program element of the given type with the given name.
        /// </summary>
        ILadderProgramElement LadderProgramElementFactory(ProgramElementTypes programElementType, string elementName);

        // TMU-2105
        /// <summary>
        /// Gets all the inputs of a udfb pou (for validation engine)
        /// </summary>
        /// <param name="userFunctionBlockPou">udfb pou</param>
        /// <returns>list of inputs symbols</returns>
        IEnumerable<string> GetFunctionBlockInput(UserFunctionBlockPou userFunctionBlockPou);

        // TMU-2105
        /// <summary>
        /// Gets all the outputs of a udfb pou (for validation engine)
        /// </summary>
        /// <param name="userFunctionBlockPou">udfb pou</param>
        /// <returns>list of outputs symbols</returns>
        IEnumerable<string> GetFunctionBlockOutput(UserFunctionBlockPou userFunctionBlockPou);

        //TMU-2105
        /// <summary>
        /// Returns all fbInput (using to build operant list)
        /// </summary>
        /// <returns>list of inputs</returns>
        IEnumerable<string> GetAllFunctionBlockInputs();

        //TMU-2105
        /// <summary>
        /// Returns all fbOutput (using to build operant list)
        /// </summary>
        /// <returns>list of outputs</returns>
        IEnumerable<string> GetAllFunctionBlockOutputs();

        /// <summary>
        /// Deprecated System parameter IsSoMachineBasic
        /// </summary>
        void DeactivateRebuildAll();

        
        /// <summary>
        /// Deprecated System parameter IsSoMachineBasic
        /// </summary>
        void ActivateRebuildAll();

        /// <summary>
        /// Update from all controller from SoMachine
        /// Deprecated System parameter IsSoMachineBasic
        /// </summary>
        void CheckIfRebuildIsNeeded(IEnumerable<string> udfNames);

        /// <summary>
        /// Adds a future user defined function block.
        /// </summary>
        /// <param name="futureUdfbPous">Function blocks to add.</param>
        void AddFutureUserFunctionBlocks(List<UserFunctionBlockPou> futureUdfbPous); // NPI TMU-4553

        /// <summary>
        /// Removes everything that AddFutureUserFunctionBlocks added.
        /// </summary>
        void ClearFutureUserFunctionBlocks(); // NPI TMU-4553

        // TMU-2105
        /// <summary>
        /// Check if expression is correct using a string
        /// </summary>
        /// <param name="expression">expression to be tested</param>
        /// <param name="binaryUnaryOperator">type of operator used (comparaison operator, addition operator ...)</param>
        /// <returns>true if the expression has a correct format</returns>
        bool HasACorrectFormat(string expression, string binaryUnaryOperator, bool strict = true);

        //TMU-2105
        /// <summary>
        /// Returns the string format to use in the operand editor in order to display only the right part.
        /// </summary>
        /// <param name="binaryInstructionOperator">instruction operator id</param>
        /// <returns>string format</returns>
        string StringFormat(BinaryInstructionOperator binaryInstructionOperator);

        //TMU-2105
        /// <summary>
        /// Returns the string format to use in the operand editor in order to display only the right part.
        /// </summary>
        /// <param name="binaryExpressionOperator">expression operator id</param>
        /// <returns>string format</returns>
        string StringFormat(BinaryExpressionOperator binaryExpressionOperator);

        //TMU-2105
        /// <summary>
        /// Returns the string format to use in the operand editor in order to display only the right part.
        /// </summary>
        /// <param name="unaryExpressionOperator">unary operator</param>
        /// <returns>string format</returns>
        string StringFormat(UnaryExpressionOperator unaryExpressionOperator);

        //TMU-2105
        /// <summary>
        /// Returns the string format to use in the operand editor in order to display only the right part.
        /// </summary>
        /// <param name="expression">fb</param>
        /// <returns>string format</returns>
        string StringFormat(string expression);

        //TMU-2105
        /// <summary>
        /// Returns the operands contained in the expression using " xxx yyy" for xxx . yyy
        /// </summary>
        /// <param name="expression">one full expression</param>
        /// <param name="binaryUnaryOperator">the operator id</param>
        /// <returns>the resulting extracted parameters list</returns>
        string[] ExtractsParameters(string expression, string binaryUnaryOperator);
                
        //TMU-2105
        /// <summary>
        /// Tests if a wrong bloc has been build
        /// </summary>
        /// <param name="expression">fetched expression</param>
        /// <param name="binaryOperator">operator id</param>
        /// <returns>true if no binary operator to the left (or a single unary is replacing the binary operator)</returns>
        bool IsLeftOperandMissing(string expression, string binaryOperator);

        //TMU-2105
        /// <summary>
        /// Tests if a wrong bloc has been build
        /// </summary>
        /// <param name="expression">fetched expression</param>
        /// <param name="binaryOperator">operator id</param>
        /// <returns>bool</returns>
        bool IsRightOperandMissing(string expression, string binaryOperator);

        //TMU-2105
        /// <summary>
        /// Tests if a wrong bloc has been build
        /// </summary>
        /// <param name="expression">fetched expression</param>
        /// <param name="unaryOperator">operator id</param>
        /// <returns>TRUE if expression is empty</returns>
        bool IsOperandMissing(string expression, string unaryOperator);

        //TMU-2105
        // for basic validation, ie use the string only.
        /// <summary>
        /// Tests if the symbol is a valid id for the Validation engine.
        /// </summary>
        /// <param name="symbol">symbol string</param>
        /// <returns>bool </returns>
        bool IsValidSymbol(string symbol);

        //TMU-2105
        // ie not case sensitive depending the use where it is called.
        /// <summary>
        /// Tests the graphic symbol element string is a keyword
        /// </summary>
        /// <param name="symbol">symbol string</param>
        /// <returns>bool</returns>
        bool IsKeyWord(string symbol);

        //TMU-2105
        /// <summary>
        /// Return if the parameter is a valid FunctionBlock Name base on the DecompositionName property
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool IsFunctionBlockName(string name);
    }
}
