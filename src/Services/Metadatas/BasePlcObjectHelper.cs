/*
 * Builds metadata lists from a project's controller objects and applies metadata back onto them.
 * The add methods pick a filter predicate from the project version: exactly the Level10 version
 * uses the Level1 predicate, and Level17 or later (in the allocation variant) splits objects by
 * the forced count of the memory allocation. When symbols and comments are not downloaded, they
 * are blanked on the copies and the predicate is checked again. The restore methods match metadata
 * items to project objects by Index. Depending on version and on whether the item has a default
 * configuration, a match receives either a full restore or only its symbol and comment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
    /// <summary>
    /// Copies controller objects into metadata lists and restores them. The copies, not the
    /// project's objects, get SetDefaultConfiguration and the clearing of symbols and comments.
    /// </summary>
    internal static class BasePlcObjectHelper<T> where T : BasePlcObject
    {
        /// <summary>
        /// A copy of the object in its default configuration, for the metadata.
        /// </summary>
        private static T DefaultCopy(T obj)
        {
            // Requires Clone to return an instance of T; any other type makes the cast throw
            // InvalidCastException.
            var copy = (T)obj.Clone();
            copy.SetDefaultConfiguration();
            return copy;
        }


        /// <summary>
        /// Appends to dest without clearing it, so callers build one list from several sources.
        /// </summary>
        internal static void AddBasePlcObject(List<T> dest, IEnumerable<T> source, IManagementLevelService managementLevelService, System.Version projectVersion, bool downloadSymbolsComments = true)
        {
            // Only an exact match with the Level10 version uses the Level1 predicate; every other
            // version uses SetObjectInMetadata.
            if (projectVersion == managementLevelService.GetProjectVersion(ManagementLevel.Level10))
            {
                // The predicate is tested on the project's originals before cloning; ToList
                // creates the copies once so that the blanking below changes the same instances
                // that are added.
                var list = source.Where(obj => obj.SetObjectLevel1InMetadata()).Select(DefaultCopy).ToList();
                if (!downloadSymbolsComments)
                {
                    list.ForEach(obj =>
                                     {
                                         obj.Symbol = string.Empty;
                                         obj.Comment = string.Empty;
                                     });
                    // The predicate is evaluated again on the blanked copies, so an object that
                    // qualified only because of its symbol or comment is left out.
                    dest.AddRange(list.Where(obj => obj.SetObjectLevel1InMetadata()));
                    return;
                }
                dest.AddRange(list);
            }
            else
            {
                // Same steps as the Level10 branch, using the general metadata predicate.
                var list = source.Where(obj => obj.SetObjectInMetadata()).Select(DefaultCopy).ToList();
                if (!downloadSymbolsComments)
                {
                    list.ForEach(obj =>
                                     {
                                         obj.Symbol = string.Empty;
                                         obj.Comment = string.Empty;
                                     });
                    dest.AddRange(list.Where(obj => obj.SetObjectInMetadata()));
                    return;
                }
                dest.AddRange(list);
            }
        }


        /// <summary>
        /// In this function download symbols and comments only on standard task %MW, and on EIO for extended task.
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="source"></param>
        /// <param name="managementLevelService"></param>
        /// <param name="projectVersion"></param>
        /// <param name="memoryAllocationEntity"></param>
        /// <param name="downloadSymbolsComments"></param>
        internal static void AddBasePlcObjectFollowingAllocation(List<T> dest, IEnumerable<T> source, MemoryAllocationEntity memoryAllocationEntity, IManagementLevelService managementLevelService, System.Version projectVersion, bool downloadSymbolsComments = true)
        {
            if (projectVersion == managementLevelService.GetProjectVersion(ManagementLevel.Level10))
            {
                var list = source.Where(obj => obj.SetObjectLevel1InMetadata()).Select(DefaultCopy).ToList();
                if (!downloadSymbolsComments)
                {
                    list.ForEach(obj =>
                                     {
                                         obj.Symbol = string.Empty;
                                         obj.Comment = string.Empty;
                                     });
                    dest.AddRange(list.Where(obj => obj.SetObjectLevel1InMetadata()));
                    return;
                }
                dest.AddRange(list);
            }
            else
            {
                // Example with ForcedCount 10: indexes 0 to 9 are kept by
                // SetSymbolAndCommentInMetadata, and indexes 10 and up by SetObjectInMetadata.
                if (projectVersion >= managementLevelService.GetProjectVersion(ManagementLevel.Level17))
                {
                    // In this branch the predicate is tested on the default-configured copy, not
                    // on the original.
                    foreach (var obj in source.Where(obj => obj.Index < memoryAllocationEntity.ForcedCount).Select(DefaultCopy))
                    {
                        if (obj.SetSymbolAndCommentInMetadata())
                        {
                            if (!downloadSymbolsComments)
                            {
                                obj.Symbol = string.Empty;
                                obj.Comment = string.Empty;
                                // Checked again after blanking so that copies with nothing left to
                                // store are dropped.
                                if (obj.SetSymbolAndCommentInMetadata())
                                    dest.Add(obj);
                            }
                            else
                            {
                                dest.Add(obj);
                            }
                        }
                    }

                    foreach (var obj in source.Where(obj => obj.Index >= memoryAllocationEntity.ForcedCount).Select(DefaultCopy))
                    {
                        if (obj.SetObjectInMetadata())
                        {
                            if (!downloadSymbolsComments)
                            {
                                obj.Symbol = string.Empty;
                                obj.Comment = string.Empty;
                                if (obj.SetObjectInMetadata())
                                    dest.Add(obj);
                            }
                            else
                            {
                                dest.Add(obj);
                            }
                        }
                    }
                }
                else
                {
                    // Below Level17 this matches the general branch of AddBasePlcObject.
                    var list = source.Where(obj => obj.SetObjectInMetadata()).Select(DefaultCopy).ToList();
                    if (!downloadSymbolsComments)
                    {
                        list.ForEach(obj =>
                        {
                            obj.Symbol = string.Empty;
                            obj.Comment = string.Empty;
                        });
                        dest.AddRange(list.Where(obj => obj.SetObjectInMetadata()));
                        return;
                    }
                    dest.AddRange(list);
                }
            }
        }

        internal static void AddBasePlcObject(ObservableCollection<T> dest, List<T> source)
        {
            dest.AddRange(source);
        }

        /// <summary>
        /// In this fonction we use item.Index to find the good item.
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="item"></param>
        /// <param name="managementLevelService"></param>
        /// <param name="projectVersion"></param>
        private static void RestaureBasePlcObject(ObservableCollection<T> dest, T item, IManagementLevelService managementLevelService, System.Version projectVersion)
        {
            //item shall not be direct use, use item.Index to find the good item in list.
            if (dest.Count() > item.Index && dest.ElementAt(item.Index) != null)
            {
                var current = dest.ElementAt(item.Index);
                // If the object at that position has another Index, the linear search below is
                // used instead.
                if (current.Index == item.Index)
                {
                    // To insure compatibility with SM3 V14.1    
                    if (projectVersion < managementLevelService.GetProjectVersion(ManagementLevel.Level17))
                    {
                        var currentEntity = dest[item.Index] as BasePlcObject;
                        currentEntity.RestoreFromMetadatas(item);
                    }
                    else
                    {
                        // From Level17 on, a default-configured item brings only its symbol and
                        // comment.
                        if (!item.IsConfigurationByDefault())
                        {
                            var currentEntity = dest[item.Index] as BasePlcObject;
                            currentEntity.RestoreFromMetadatas(item);
                        }
                        else
                        {
                            dest[item.Index].LoadSymbolAndComment(item);
                        }
                    }
                    // Returning here skips the linear search once the positional match has been
                    // restored.
                    return;
                }
            }

            // Fallback: the first element with the same Index; when none exists, the item is
            // ignored.
            var sameIndexObject = dest.FirstOrDefault(elem => elem.Index == item.Index);
            if (sameIndexObject != null)
            {
                // To insure compatibility with SM3 V14.1    
                if (projectVersion < managementLevelService.GetProjectVersion(ManagementLevel.Level17))
                {
                    sameIndexObject.RestoreFromMetadatas(item);
                }
                else
                {
                    if (!item.IsConfigurationByDefault())
                    {
                        sameIndexObject.RestoreFromMetadatas(item);
                    }
                    else
                    {
                        // In this path, symbol and comment are loaded only when they differ from
                        // their defaults.
                        if (!item.AreSymbolAndCommentByDefault())
                        {
                            sameIndexObject.LoadSymbolAndComment(item);
                        }
                    }
                }
            }
        }

        internal static void RestaureBasePlcObjects(ObservableCollection<T> dest, IEnumerable<T> source, IManagementLevelService managementLevelService, System.Version projectVersion)
        {
            foreach (BasePlcObject item in source)
            {
                RestaureBasePlcObject(dest, item as T, managementLevelService, projectVersion);
            }
        }



        internal static void RestoreGenericFunctionBlocks(FunctionBlockCollection dest, IEnumerable<T> source)
        {
            // Does nothing unless T is exactly FunctionBlockBase; a subclass of it also returns
            // here.
            if (!typeof(T).Equals(typeof(FunctionBlockBase))) return;
            foreach (BasePlcObject plcObject in source)
            {
                FunctionBlockBase plcObjectFb = plcObject as FunctionBlockBase;
                if (plcObjectFb == null) continue;
                // Looks only in the sub-collection for the block's element type; SingleOrDefault
                // throws when two blocks there share the Index.
                T fb = dest[plcObjectFb.ProgramElementType].Cast<IFunctionBlock>().Where(block => ((T)block).Index == plcObject.Index).Cast<T>().SingleOrDefault();

                // Metadata entries with no matching block are skipped.
                if (fb == null) continue;

                // Unlike RestaureBasePlcObject, this restores fully with no version or
                // default-configuration check.
                fb.RestoreFromMetadatas(plcObject);
            }
        }

        internal static void RestoreDatalogFunctionBlocks(FunctionBlockCollection dest, IEnumerable<DataLoggingBlock> source)
        {
            foreach (var dlg in source)
            {
                // Data logging blocks are added as new entries rather than matched to existing
                // ones, and nothing already in dest is removed.
                dest.Add(dlg);
            }
        }


    }
}
