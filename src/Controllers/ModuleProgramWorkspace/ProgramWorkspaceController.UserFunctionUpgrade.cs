/*
 * Provides the upgrade steps for user functions and user function blocks in a project, together
 * with small static helpers that flatten ladder rungs, classify ladder elements and tell whether a
 * function's parameters, variables or return value differ from their defaults. The main routine
 * visits each user function controller that has a POU. It renumbers every object of that POU to
 * its default address, clears its comment and copies the new address to matching objects in block
 * instances. It raises the collection events first and the per-object rename events last, so
 * listeners see the final state. A separate step empties the template lists of every user function
 * block POU.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Entities;
    using Entities.Program;
    using Entities.Program.Pou;
    using Entities.Program.Pou.IlLadder;
    using Entities.Program.Pou.UserFunction;
    using Entities.Program.Pou.UserFunctionBlock;
    using Entities.PLCObjects;
    using Entities.PLCObjects.SerialLine;

    using LanguageModel;

    using Microsoft.Practices.Prism.Events;

    using Program.Pou.IlLadder;
    using Program.Pou.UserFunction;
    using Program.Pou.UserFunctionBlock;
    
    
    using CodeGeneratorService;
    
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

    using PersistenceLayer;

    using ReportTool;
    


    
    
    
    using Monitoring;
    
    using Program;
    
    
    
    using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;
    using ToolTip = System.Windows.Controls.ToolTip;


    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

    using UserDefineFunctionBlock = JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock.UserDefineFunctionBlock;

    /// <summary>
    ///     Controller for the user workspace
    /// </summary>
    public partial class ProgramWorkspaceController
        : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        /// <summary>
        ///     Gets ladder's elements
        /// </summary>
        /// <param name="pou">
        /// The pou.
        /// </param>
        /// <returns>
        /// </returns>
        private static IEnumerable<LadderEntity> GetLadderElements(IlLadderPou pou)
        {
            // Rungs and their elements are flattened in rung order; the sequence is lazy, so it
            // reads the rung collections at the time it is enumerated.
            return
                pou.RungEntities.SelectMany((RungEntity rung) => rung.LadderElements);
        }

        /// <summary>
        /// The is source step element.
        /// </summary>
        /// <param name="ladder">
        /// The ladder.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsSourceStepElement(LadderEntity ladder)
        {
            return ladder.ElementType == ProgramElementTypes.SourceStep;
        }

        /// <summary>
        /// The is target step element.
        /// </summary>
        /// <param name="ladder">
        /// The ladder.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsTargetStepElement(LadderEntity ladder)
        {
            return ladder.ElementType == ProgramElementTypes.TargetStep;
        }

        /// <summary>
        /// The is input or output type.
        /// </summary>
        /// <param name="ladder">
        /// The ladder.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsInputOrOutputType(LadderEntity ladder)
        {
            // Covers six element types: three input kinds and three output kinds; step elements
            // and any other type return false.
            return ladder.ElementType == ProgramElementTypes.Input ||
                   ladder.ElementType == ProgramElementTypes.NegativeInput ||
                   ladder.ElementType == ProgramElementTypes.PositiveInput || 
                   ladder.ElementType == ProgramElementTypes.Output ||
                   ladder.ElementType == ProgramElementTypes.NegativeOutput ||
                   ladder.ElementType == ProgramElementTypes.SetOutPut;
        }

        /// <summary>
        /// Determines whether return type is set or not
        /// </summary>
        /// <param name="u">
        /// The user function.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsReturnTypeSet(UserFunctionPou u)
        {
            // A return value counts as set when its address differs from the default "%RET0" or it
            // has a non-empty comment; a null address also compares unequal and so returns true.
            return u.ReturnValue.DisplayedAddress != "%RET0" || !string.IsNullOrEmpty(u.ReturnValue.Comment);
        }

        /// <summary>
        /// The par aggregator.
        /// </summary>
        /// <param name="u">
        /// The user function.
        /// </param>
        /// <returns>
        /// </returns>
        private static IEnumerable<UserFunctionObject> UserFunctionParameterAggregator(UserFunctionPou u)
        {
            return u.Parameters;
        }

        /// <summary>
        /// The is parameter changed.
        /// </summary>
        /// <param name="p">
        /// The UserFunctionObject.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsUserFunctionParameterChanged(UserFunctionObject p)
        {
            // An object counts as changed when its address no longer has the default "%PARAM"
            // prefix or it carries a comment; StartsWith needs a non-null address.
            return !p.DisplayedAddress.StartsWith("%PARAM") || !string.IsNullOrEmpty(p.Comment);
        }

        /// <summary>
        /// The var aggregator.
        /// </summary>
        /// <param name="u">
        /// The UserFunctionPou.
        /// </param>
        /// <returns>
        /// </returns>
        private static IEnumerable<UserFunctionObject> UserFunctionVariableAggregator(UserFunctionPou u)
        {
            return u.Variables;
        }

        /// <summary>
        /// The is variable changed.
        /// </summary>
        /// <param name="v">
        /// The UserFunctionObject.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsUserFunctionVariableChanged(UserFunctionObject v)
        {
            // Same test as for parameters, but against the default "%VAR" prefix.
            return !v.DisplayedAddress.StartsWith("%VAR") || !string.IsNullOrEmpty(v.Comment);
        }

        /// <summary>
        /// The par aggregator.
        /// </summary>
        /// <param name="u">
        /// The UserFunctionBlockPou.
        /// </param>
        /// <returns>
        /// </returns>
        private static IEnumerable<UserFunctionObject> UserFunctionBlockParameterAggregator(UserFunctionBlockPou u)
        {
            return u.Parameters;
        }
        /// <summary>
        /// The is parameter changed.
        /// </summary>
        /// <param name="p">
        /// The UserFunctionObject.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsUserFunctionBlockParameterChanged(UserFunctionObject p)
        {
            // Identical rule to the user function parameter check, applied to block parameters.
            return !p.DisplayedAddress.StartsWith("%PARAM") || !string.IsNullOrEmpty(p.Comment);
        }
        /// <summary>
        /// The var aggregator.
        /// </summary>
        /// <param name="u">
        /// The UserFunctionBlockPou.
        /// </param>
        /// <returns>
        /// </returns>
        private static IEnumerable<UserFunctionObject> UserFunctionBlockVariableAggregator(UserFunctionBlockPou u)
        {
            return u.Variables;
        }

        /// <summary>
        /// The is variable changed.
        /// </summary>
        /// <param name="v">
        /// The UserFunctionObject.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsUserFunctionBlockVariableChanged(UserFunctionObject v)
        {
            // Identical rule to the user function variable check, applied to block variables.
            return !v.DisplayedAddress.StartsWith("%VAR") || !string.IsNullOrEmpty(v.Comment);
        }

        /// <summary>
        ///     The check and update user function object after upgrade.
        /// </summary>
        private void CheckAndUpdateUserFunctionObjectAfterUpgrade()
        {
            // Only controllers of the user function kind are upgraded; other IL/Ladder controllers
            // are skipped.
            var userFunctionPouControllers = this.IlLadderControllers.OfType<UserFunctionPouController>();
            foreach (UserFunctionPouController userFunctionPouController in userFunctionPouControllers)
            {
                // Collects each renamed object with its owning POU, old name and new name, so
                // rename events are raised only after every address has been rewritten; Add throws
                // if the same object is recorded twice.
                var needToUpdateObj = new Dictionary<UserFunctionObject, Tuple<ProgramOrganizationUnits, string, string>>();
                if (userFunctionPouController.Pou != null)
                {
                    // Non-null only when the POU is a function block, which adds the step that
                    // updates its instances.
                    var userFunctionBlockPou = userFunctionPouController.Pou as UserFunctionBlockPou;

                    // Update impact in Program.
                    foreach (UserFunctionObject obsoleteUserFunctionBlockPouObj in
                        userFunctionPouController.Pou.UserFunctionObjects)
                    {
                        // The index is counted among objects of the same Type only, so numbering
                        // restarts per type; for types [Param, Var, Param] the second Param gets
                        // index 1 and the Var gets 0.
                        int indexOfUfo = userFunctionPouController.Pou.UserFunctionObjects.Where(
                            udfObj => udfObj.Type == obsoleteUserFunctionBlockPouObj.Type).
                            ToList().IndexOf(obsoleteUserFunctionBlockPouObj);
                        // Names are the address minus its first character, so the address must be
                        // non-empty or Substring throws.
                        string oldName = obsoleteUserFunctionBlockPouObj.DisplayedAddress.Substring(1);
                        // Resets the address to the default one for its type and per-type index,
                        // discarding any custom name.
                        obsoleteUserFunctionBlockPouObj.DisplayedAddress =
                            UserFunctionObject.GetDisplayedAddress(
                                obsoleteUserFunctionBlockPouObj.Type, indexOfUfo);
                        // Clearing the comment completes the return to default, so the "changed"
                        // checks above would now report false for this object.
                        obsoleteUserFunctionBlockPouObj.Comment = null;
                        // The new name is read after the address is reset, so the tuple pairs the
                        // old custom name with the default name.
                        needToUpdateObj.Add(
                            obsoleteUserFunctionBlockPouObj,
                            new Tuple<ProgramOrganizationUnits, string, string>(
                                userFunctionPouController.Pou,
                                oldName,
                                obsoleteUserFunctionBlockPouObj.DisplayedAddress.Substring(1)));

                        if (userFunctionBlockPou != null)
                        {
                            // Instances are matched to this POU by its Id; the query is
                            // re-evaluated for each object of the POU.
                            IEnumerable<UserDefineFunctionBlock> blockInstances =
                                this.CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(
                                    blockInstance =>
                                    blockInstance.UserDefineFunctionPouId == userFunctionBlockPou.Id);
                            foreach (UserDefineFunctionBlock userDefineFunctionBlock in blockInstances)
                            {
                                // An instance object matches on CompiledType, Type and Index
                                // together; SingleOrDefault throws if an instance holds more than
                                // one such object.
                                UserFunctionObject ufo =
                                    userDefineFunctionBlock.UserFunctionObjects.SingleOrDefault(
                                        blockObj =>
                                        blockObj.CompiledType ==
                                        obsoleteUserFunctionBlockPouObj.CompiledType
                                        && blockObj.Type == obsoleteUserFunctionBlockPouObj.Type
                                        && blockObj.Index == obsoleteUserFunctionBlockPouObj.Index);
                                // Instance objects with no counterpart are left as they are and
                                // get no rename event.
                                if (ufo != null)
                                {
                                    // The instance's own old name is used, as it can differ from
                                    // the POU object's old name.
                                    oldName = ufo.DisplayedAddress.Substring(1);
                                    // The instance takes the POU object's new address, but its
                                    // comment is not cleared.
                                    ufo.DisplayedAddress = obsoleteUserFunctionBlockPouObj.DisplayedAddress;
                                    needToUpdateObj.Add(
                                        ufo,
                                        new Tuple<ProgramOrganizationUnits, string, string>(
                                            userFunctionPouController.Pou,
                                            oldName,
                                            ufo.DisplayedAddress.Substring(1)));
                                }
                            }
                        }
                    }

                    // Collection-changed events are raised once per POU, after all its objects are
                    // renamed.
                    if (userFunctionBlockPou != null)
                    {
                        userFunctionBlockPou.RaiseUserFunctionBlockObjectsChanged();
                        // The same Id filter as above selects every instance, and each gets its
                        // own collection-changed event.
                        foreach (
                            UserDefineFunctionBlock userDefineFunctionBlock in
                                this.CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(
                                    blockInstance =>
                                    blockInstance.UserDefineFunctionPouId == userFunctionBlockPou.Id))
                        {
                            userDefineFunctionBlock.RaiseUserFunctionBlockObjectsChanged();
                        }
                    }
                    else
                    {
                        // Plain user functions have no instances, so only the POU raises its
                        // event.
                        userFunctionPouController.Pou.RaiseUserFunctionObjectsChanged();    
                    }

                    // Rename events follow the collection events so handlers updating references
                    // see the final addresses; the dictionary's enumeration order is not
                    // specified.
                    foreach (KeyValuePair<UserFunctionObject, Tuple<ProgramOrganizationUnits, string, string>> valuePair in needToUpdateObj)
                    {
                        // Each event passes the owning POU, the old name and the new name, both
                        // without their first character.
                        valuePair.Key.RaiseNameChanged(valuePair.Value.Item1, valuePair.Value.Item2, valuePair.Value.Item3);
                    }
                }
            }
        }
        
        #region Template Function Block
        /// <summary>
        /// Determines whether user function block has templates
        /// </summary>
        /// <param name="pou">The pou.</param>
        private static bool HasTemplates(UserFunctionBlockPou pou)
        {
            // True as soon as one template exists; after RemoveOutOfDateTemplates this is false
            // for every block POU.
            return pou.TemplateFunctionBlocks.Any();
        }

        /// <summary>
        ///     The remove out of date templates
        /// </summary>
        private void RemoveOutOfDateTemplates()
        {
            // Every user function block POU in the software configuration is visited, whatever its
            // templates contain.
            foreach (UserFunctionBlockPou userFunctionBlockPou in this.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
            {
                // All templates are dropped, not only stale ones; an empty list stays empty.
                userFunctionBlockPou.TemplateFunctionBlocks.Clear();
            }
        }
        #endregion
    }
}
