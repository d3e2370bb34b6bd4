/*
 * Turns the project's Grafcet, IL/Ladder, user function and user function block POUs, plus user
 * function block instances, into metadata objects for download. How much naming and commenting is
 * kept depends on the DownloadSettings flags. Each plural method maps its collection through the
 * matching single-item extractor and returns a List, so the work runs at once. Grafcet extraction
 * reuses ExtractIlLadderPouMetadata for step bodies and ExtractTransitionPouMetadata for
 * transitions. Version-dependent behaviour is decided by asking managementLevelService to compare
 * or translate projectVersion. All methods are static and share no state.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
    /// <summary>
    /// MetadatasHelper
    /// </summary>
    public partial class MetadatasHelper
    {
        /// <summary>
        /// Extracts the pou metadata.
        /// </summary>
        /// <param name="grafcetPous">The it sfc pous.</param>
        /// <param name="projectVersion">The project version.</param>
        /// <param name="downloadSettings">The download settings.</param>
        /// <returns>
        /// The PouMetadata
        /// </returns>
        private static IEnumerable<GrafcetPouMetadata> ExtractGrafcetPouMetatadas(IManagementLevelService managementLevelService, List<GrafcetPou> grafcetPous, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Filled in the same order as grafcetPous; an empty input list gives an empty result.
            var grafcetPouMetadatas = new List<GrafcetPouMetadata>();

            // Uses a position-based loop because the position gives the 1-based GrafcetNumber, so
            // the first Grafcet POU is number 1.
            for(var j = 0; j < grafcetPous.Count(); j++) 
            {
                var grafcetPou = grafcetPous[j];

                // When DownloadPouNamesComments is off, the real name is replaced by the localized
                // default and the comment becomes an empty string.
                var grafcetPouMetadata = new GrafcetPouMetadata
                {
                    GrafcetNumber = j + 1,
                    Name = downloadSettings.DownloadPouNamesComments ? grafcetPou.Name : LocalizationResources.DefaultGrafcetName,
                    Comment = downloadSettings.DownloadPouNamesComments ? grafcetPou.Comment : string.Empty
                };

                // Steps are sorted by Row, then Column, so numbering follows reading order. For
                // example, steps at (row 2, col 1) and (row 1, col 3) sort with (1,3) first, and
                // it becomes step 1. Transitions use the same sort and are appended after all
                // steps. Each transition POU needs at least one rung, because its Index is read
                // through First(), which throws on an empty sequence.
                var grafcetNodeSteps = new List<GrafcetNodeStep>(grafcetPou.GetElementsOfType<GrafcetNodeStep>().OrderBy(s => s.Row).ThenBy(s => s.Column));
                var grafcetTransitions = new List<GrafcetTransition>(grafcetPou.GetElementsOfType<GrafcetTransition>().OrderBy(s => s.Row).ThenBy(s => s.Column));

                //Add Steps
                for (var i = 0; i < grafcetNodeSteps.Count(); i++)
                {
                    // The position i in the sorted list is what gives the default step name:
                    // position 0 is formatted as step 1.
                    var grafcetNodeStep = grafcetNodeSteps.ElementAt(i);
                    
                    // The step's embedded IL/Ladder POU is extracted with the same version and
                    // settings as top-level POUs. The node is marked as a step and keeps its grid
                    // position.
                    grafcetPouMetadata.GrafcetNodePouMetadatas.Add(new GrafcetNodePouMetadata(ExtractIlLadderPouMetadata(managementLevelService, grafcetNodeStep.StepIlLadderPou, projectVersion, downloadSettings))
                    {
                        Name = downloadSettings.DownloadPouNamesComments ? grafcetNodeStep.StepIlLadderPou.Name : string.Format(CultureInfo.CurrentCulture, LocalizationResources.DefaultGrafcetStepName, i + 1),
                        IsTransition = false,
                        Column = grafcetNodeStep.Column,
                        Row = grafcetNodeStep.Row
                    });
                }

                //Add Transitions
                grafcetPouMetadata.GrafcetNodePouMetadatas.AddRange(grafcetTransitions.Select(grafcetTransition => new GrafcetNodePouMetadata(ExtractTransitionPouMetadata(managementLevelService, grafcetTransition.TransitionPou, projectVersion, downloadSettings))
                {
                    Index = grafcetTransition.TransitionPou.RungEntities.First().RungIndex,
                    IsTransition = true,
                    Column = grafcetTransition.Column,
                    Row = grafcetTransition.Row
                }));

                // Added only after all of its steps and transitions have been attached.
                grafcetPouMetadatas.Add(grafcetPouMetadata);
                
            }

            // Built eagerly, so callers get a finished list rather than a deferred query.
            return grafcetPouMetadatas;
        }

        /// <summary>
        /// Extracts the user function pou metadatas.
        /// </summary>
        /// <param name="userFunctionPous">The user function pous.</param>
        /// <param name="projectVersion">The project version.</param>
        /// <param name="downloadSettings">The download settings.</param>
        /// <returns></returns>
        private static IEnumerable<UserFunctionPouMetadata> ExtractUserFunctionPouMetadatas(IManagementLevelService managementLevelService, IEnumerable<UserFunctionPou> userFunctionPous, Version projectVersion, DownloadSettings downloadSettings)
        {
            // ToList runs every extraction immediately, so later enumeration does not repeat the
            // work.
            return userFunctionPous.Select(pou => ExtractUserFunctionPouMetadata(managementLevelService, pou, projectVersion, downloadSettings)).ToList();
        }

        /// <summary>
        /// Extracts the user function pou metadata.
        /// </summary>
        /// <param name="managementLevelService">The management level service.</param>
        /// <param name="userFunctionPou">The user function pou.</param>
        /// <param name="projectVersion">The project version.</param>
        /// <param name="downloadSettings">The download settings.</param>
        /// <returns></returns>
        private static UserFunctionPouMetadata ExtractUserFunctionPouMetadata(IManagementLevelService managementLevelService, UserFunctionPou userFunctionPou, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Comment handling differs by case. With the flag on, an empty comment becomes null;
            // with the flag off, it becomes an empty string. Password, SectionNumber, PouIndex and
            // Depth are always kept.
            var userFunctionPouMetadata = new UserFunctionPouMetadata
            {
                Name = downloadSettings.DownloadPouNamesComments ? userFunctionPou.Name : string.Empty,
                Comment = downloadSettings.DownloadPouNamesComments ? (string.IsNullOrEmpty(userFunctionPou.Comment) ? null : userFunctionPou.Comment) : string.Empty,
                SectionNumber = userFunctionPou.SectionNumber,
                PouIndex = userFunctionPou.PouIndex,
                Description = downloadSettings.DownloadPouNamesComments ? userFunctionPou.Description : string.Empty,
                Password = userFunctionPou.Password,
                Depth = userFunctionPou.Depth
            };

            // The POU's user function objects are added item by item into the metadata's own
            // collection.
            foreach (var uFObject in userFunctionPou.UserFunctionObjects)
            {
                userFunctionPouMetadata.UserFunctionObjects.Add(uFObject);
            }

            // Builds one RungMetadata per rung; the version check below may drop it before it is
            // added.
            foreach (var rung in userFunctionPou.RungEntities)
            {
                // Rung name and main comment follow DownloadRungNamesComments; RungIndex is always
                // kept so the rung can be matched back.
                var rungMetadata = new RungMetadata
                {
                    Name = downloadSettings.DownloadRungNamesComments ? rung.Name : string.Empty,
                    MainComment = downloadSettings.DownloadRungNamesComments ? rung.MainComment : string.Empty,
                    RungIndex = rung.RungIndex
                };

                // Per-line comments are collected only when DownloadIlComments is set; otherwise
                // Comments stays as constructed.
                if (downloadSettings.DownloadIlComments)
                {
                    var index = 0;
                    // Lines with an empty InstructionLine are skipped and not counted. For lines
                    // "LD a" (comment "start"), "" and "ST b" (no comment), then "AND c" (comment
                    // "x"), comments get indices 0 and 2.
                    foreach(var instructionLine in rung.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
                    {
                        if (!string.IsNullOrEmpty(instructionLine.Comment))
                        {
                            rungMetadata.Comments.Add(new ObjectMetadata { Coment = instructionLine.Comment, Index = index });
                        }
                        // Incremented whether or not the line had a comment, so Index is the
                        // position among non-empty lines, not among commented ones.
                        index++;
                    }
                }

                // For projects at or above the ManagementLevel1710 version, a rung that IsDefault
                // reports as default is left out. Projects below that version add every rung.
                if (projectVersion >= managementLevelService.GetProjectVersion(ManagementLevel.ManagementLevel1710) && rungMetadata.IsDefault())
                {
                    //prior versions to 17.1.0.0 downloaded the comments regardless the state of download settings
                    continue;
                }

                // Rungs are added in the order RungEntities yields them.
                userFunctionPouMetadata.Rungs.Add(rungMetadata);
            }

            // Returned even when no rungs were kept.
            return userFunctionPouMetadata;
        }

        /// <summary>
        /// Extracts the user function block pou metadatas.
        /// </summary>
        /// <param name="userFunctionBlockPous">The user function block pous.</param>
        /// <param name="projectVersion">The project version.</param>
        /// <param name="downloadSettings">The download settings.</param>
        /// <returns></returns>
        private static IEnumerable<UserFunctionBlockPouMetadata> ExtractUserFunctionBlockPouMetadatas(IManagementLevelService managementLevelService, IEnumerable<UserFunctionBlockPou> userFunctionBlockPous, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Same eager mapping as for user functions, one metadata object per block POU.
            return userFunctionBlockPous.Select(pou => ExtractUserFunctionBlockPouMetadata(managementLevelService, pou, projectVersion, downloadSettings)).ToList();
        }

        /// <summary>
        /// Extracts the user function block pou metadata.
        /// </summary>
        /// <param name="managementLevelService">The management level service.</param>
        /// <param name="userFunctionBlockPou">The user function block pou.</param>
        /// <param name="projectVersion">The project version.</param>
        /// <param name="downloadSettings">The download settings.</param>
        /// <returns></returns>
        private static UserFunctionBlockPouMetadata ExtractUserFunctionBlockPouMetadata(IManagementLevelService managementLevelService, UserFunctionBlockPou userFunctionBlockPou, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Name is always kept, unlike user function POUs, whose name is blanked when
            // DownloadPouNamesComments is off. Comment and Description still follow that flag, and
            // an empty comment becomes null when the flag is on. Interface members are assigned
            // directly from the POU.
            var userFunctionBlockMetadata = new UserFunctionBlockPouMetadata
            {
                Name = userFunctionBlockPou.Name,
                Comment = downloadSettings.DownloadPouNamesComments ? (string.IsNullOrEmpty(userFunctionBlockPou.Comment) ? null : userFunctionBlockPou.Comment) : string.Empty,
                SectionNumber = userFunctionBlockPou.SectionNumber,
                Description = downloadSettings.DownloadPouNamesComments ? userFunctionBlockPou.Description : string.Empty,
                Password = userFunctionBlockPou.Password,
                Inputs = userFunctionBlockPou.Inputs,
                Outputs = userFunctionBlockPou.Outputs,
                InputObjects = userFunctionBlockPou.InputObjects,
                OutputObjects = userFunctionBlockPou.OutputObjects,
                UdfbPouIndex = userFunctionBlockPou.UdfbPouIndex,
                Depth = userFunctionBlockPou.Depth
            };

            // User function objects are added one by one into the metadata's collection.
            foreach (var uFObject in userFunctionBlockPou.UserFunctionObjects)
            {
                userFunctionBlockMetadata.UserFunctionObjects.Add(uFObject);
            }

            // Template function blocks are added the same way.
            foreach (var templateFunctionBlock in userFunctionBlockPou.TemplateFunctionBlocks)
            {
                userFunctionBlockMetadata.TemplateFunctionBlocks.Add(templateFunctionBlock);
            }

            // Rung extraction matches ExtractUserFunctionPouMetadata, so a change to one should be
            // made in both.
            foreach (var rung in userFunctionBlockPou.RungEntities)
            {
                var rungMetadata = new RungMetadata()
                {
                    Name = downloadSettings.DownloadRungNamesComments ? rung.Name : string.Empty,
                    MainComment = downloadSettings.DownloadRungNamesComments ? rung.MainComment : string.Empty,
                    RungIndex = rung.RungIndex
                };

                // Same rule as for user functions: only non-empty instruction lines are counted,
                // and only commented ones are recorded.
                if (downloadSettings.DownloadIlComments)
                {
                    var index = 0;
                    foreach (var instructionLine in rung.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
                    {
                        if (!string.IsNullOrEmpty(instructionLine.Comment))
                        {
                            rungMetadata.Comments.Add(new ObjectMetadata { Coment = instructionLine.Comment, Index = index });
                        }
                        index++;
                    }
                }

                // Applies the same version gate as for user functions: default rungs are dropped
                // only from the ManagementLevel1710 version onward.
                if (projectVersion >= managementLevelService.GetProjectVersion(ManagementLevel.ManagementLevel1710) && rungMetadata.IsDefault())
                {
                    //prior versions to 17.1.0.0 downloaded the comments
                    // regardless the state of download settings
                    continue;
                }

                // Kept rungs keep their original order.
                userFunctionBlockMetadata.Rungs.Add(rungMetadata);
            }
            // Returned with possibly zero rungs.
            return userFunctionBlockMetadata;
        }

        /// <summary>
        /// Extracts the user function block metadatas.
        /// </summary>
        /// <param name="userFunctionBlocks">The user function blocks.</param>
        /// <param name="projectVersion">The project version.</param>
        /// <param name="downloadSettings">The download settings.</param>
        /// <returns></returns>
        private static IEnumerable<UserFunctionBlockMetadata> ExtractUserFunctionBlockMetadatas(IManagementLevelService managementLevelService, IEnumerable<UserDefineFunctionBlock> userFunctionBlocks, Version projectVersion, DownloadSettings downloadSettings)
        {
            // By default every instance is extracted; the filter below applies only to indexed
            // function block support.
            var allocatedUserFunctionBlocks = userFunctionBlocks;

            // The project version is first translated to a management level through the catalog,
            // and that level decides whether indexed blocks apply.
            if (Supports.SupportsIndexedFunctionBlocks(managementLevelService.GetManagementLevelFollowingCatalogVersion(projectVersion)))
            {
                // The result is used as a map from UserDefineFunctionPouId to the highest
                // allocated Index for that POU.
                var udfbsLastIdx = UserDefinedFunctionBlockHelper.LastAllocatedIndexes(userFunctionBlocks);
                // An instance is kept only if its POU id has an entry and its Index is at most
                // that entry. For example, if the last index for id 5 is 3, instances 0 to 3 are
                // kept, 4 is dropped, and instances whose id has no entry are dropped. The Where
                // runs lazily, at the ToList below.
                allocatedUserFunctionBlocks = userFunctionBlocks.Where(u => udfbsLastIdx.ContainsKey(u.UserDefineFunctionPouId) && !(u.Index > udfbsLastIdx[u.UserDefineFunctionPouId]));
            }

            // ToList makes the filter and the extraction happen here, once.
            return allocatedUserFunctionBlocks.Select(pou => ExtractUserFunctionBlockMetadata(managementLevelService, pou, projectVersion, downloadSettings)).ToList();
        }

        /// <summary>
        /// Extracts the user function block metadata.
        /// </summary>
        /// <param name="managementLevelService">The management level service.</param>
        /// <param name="userFunctionBlock">The user function block.</param>
        /// <param name="projectVersion">The project version.</param>
        /// <param name="downloadSettings">The download settings.</param>
        /// <returns></returns>
        private static UserFunctionBlockMetadata ExtractUserFunctionBlockMetadata(IManagementLevelService managementLevelService, UserDefineFunctionBlock userFunctionBlock, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Comment is not part of this initializer; it is set only when the management level
            // supports renaming.
            var userFunctionBlockMetadata = new UserFunctionBlockMetadata
            {
                UserDefineFunctionPouName = userFunctionBlock.UserDefineFunctionPouName,
                Inputs = userFunctionBlock.Inputs,
                Outputs = userFunctionBlock.Outputs,
                InputObjects = userFunctionBlock.InputObjects,
                OutputObjects = userFunctionBlock.OutputObjects,
                UdfbIndex = userFunctionBlock.UdfbIndex,
                Index = userFunctionBlock.Index,
                Address = userFunctionBlock.Address,
                Symbol = userFunctionBlock.Symbol
            };

            // Below the renaming-capable level, Comment keeps whatever value
            // UserFunctionBlockMetadata starts with.
            if (Supports.SupportsUdfObjectsRenaming(managementLevelService.GetManagementLevelFollowingCatalogVersion(projectVersion)))
            {
                userFunctionBlockMetadata.Comment = userFunctionBlock.Comment;
            }

            // Instance-level user function objects are added item by item.
            foreach (var uFObject in userFunctionBlock.UserFunctionObjects)
            {
                userFunctionBlockMetadata.UserFunctionObjects.Add(uFObject);
            }

            // The management level is looked up again from projectVersion; only levels that
            // support indexed blocks get LocalFBInternalObjects.
            if (Supports.SupportsIndexedFunctionBlocks(managementLevelService.GetManagementLevelFollowingCatalogVersion(projectVersion)))
            {
                userFunctionBlockMetadata.LocalFBInternalObjects = userFunctionBlock.InstanceFunctionBlocks;
            }

            // Returned whether or not the optional Comment and LocalFBInternalObjects were set.
            return userFunctionBlockMetadata;
        }

        /// <summary>
        /// Extracts the il ladder pou metatadas.
        /// </summary>
        /// <param name="ilLadderPous">The il ladder pous.</param>
        /// <param name="projectVersion">The project version.</param>
        /// <param name="downloadSettings">The download settings.</param>
        /// <returns></returns>
        private static IEnumerable<PouMetadata> ExtractIlLadderPouMetatadas(IManagementLevelService managementLevelService, IEnumerable<IlLadderPou> ilLadderPous, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Uses the same single-POU extractor that Grafcet steps use for their bodies, so both
            // get identical IL/Ladder handling.
            return ilLadderPous.Select(pou => ExtractIlLadderPouMetadata(managementLevelService, pou, projectVersion, downloadSettings)).ToList();
        }
    }
}
