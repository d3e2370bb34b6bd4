using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet
{
    /// <summary>
    /// Helper class for grafcet management.
    /// </summary>
    public static class GrafcetHelper
    {
        #region Methods

        /// <summary>
        /// Gets the index of the grafcet row from a physical position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public static int GetGrafcetRow(this Point position)
        {
            // The first 220 units are an offset, so row 0 starts at Y = 220; each row is 220 high.
            // Truncate on the positive side and Floor on the negative side both round toward minus
            // infinity, e.g. Y = 550 gives 1 and Y = 100 gives -1.
            var deltaY = position.Y - 220d;
            // At exactly Y = 220 deltaY is zero and Floor gives row 0, the same as just above it.
            return deltaY > 0 ? (int)Math.Truncate(deltaY / GrafcetConstants.CellHeight) : (int)Math.Floor(deltaY / GrafcetConstants.CellHeight);
        }

        /// <summary>
        /// Gets the index of the grafcet column from a physical position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public static int GetGrafcetColumn(this Point position)
        {
            // Same rule as rows on X: column 0 starts at X = 220 and each column is 220 wide, e.g.
            // X = 700 gives 2 and X = 0 gives -1.
            var deltaX = position.X - 220d;
            return deltaX > 0 ? (int)Math.Truncate(deltaX / GrafcetConstants.CellWidth) : (int)Math.Floor(deltaX / GrafcetConstants.CellWidth);
        }

        /// <summary>
        /// Gets the first available step.
        /// </summary>
        /// <param name="stepsAlreadyDefined"></param>
        /// <returns></returns>
        public static int? GetFirstAvailableStep(IEnumerable<int> stepsAlreadyDefined = null)
        {
            // Step numbers are one-based while Index is zero-based, so a step with Index 4 is step
            // 5. The caller's list holds step numbers already taken that are not yet marked
            // Defined, and they are skipped too.
            var step = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.GrafcetSteps.Where(e => e.Defined == false).FirstOrDefault(e => stepsAlreadyDefined == null || stepsAlreadyDefined.Contains(e.Index + 1) == false);
            // Null means every step is either defined or already claimed by the caller.
            return step != null ? step.Index + 1 : (int?)null;
        }

        /// <summary>
        /// Gets a grafcet step from its number.
        /// </summary>
        /// <param name="stepNumber"></param>
        /// <returns></returns>
        public static GrafcetStep GetStep(int? stepNumber)
        {
            GrafcetStep step = null;
            if (stepNumber.HasValue)
            {
                // Converts the one-based step number back to a zero-based Index; a number with no
                // matching step gives null.
                step = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.GrafcetSteps.FirstOrDefault(s => s.Index == stepNumber.Value - 1);
            }
            return step;
        }

        /// <summary>
        /// Returns the list of operators which are linked TO the given element
        /// </summary>
        /// <param name="element"></param>
        /// <returns>The list</returns>
        /// <exception cref="NotSupportedException">Step type of the element is not supported.</exception>
        public static List<IGrafcetElement> GetOperatorsLinkedTo(IGrafcetElement element)
        {
            List<IGrafcetElement> elements = new List<IGrafcetElement>();

            // find the first next linked operator
            IGrafcetElement currentElement = element;
            GrafcetElementType nextLinkedType;
            // The walk stops on reaching the type this switch picks, so only the chain between the
            // element and the next element of that type is collected.
            switch (element.ElementType)
            {
                case GrafcetElementType.Action:
                case GrafcetElementType.Jump:
                case GrafcetElementType.End:
                    nextLinkedType = GrafcetElementType.Transition;
                    break;
                case GrafcetElementType.Step:
                case GrafcetElementType.InitialStep:
                case GrafcetElementType.Transition:
                    nextLinkedType = GrafcetElementType.Action;
                    break;
                default:
                    throw new NotSupportedException(string.Format("This kind of grafcet element type is not supported : {0}", element.ElementType));
            }


            // find the next operator
            do
            {
                // The starting element itself is never part of the result.
                if (currentElement != element)
                {
                    elements.Add(currentElement);
                }

                // If To is neither a single element nor a collection, currentElement stays the
                // same; the loop then leaves only because its To is not null on the next test, so
                // such links need care.
                if (currentElement.To is IGrafcetElement)
                {
                    currentElement = (IGrafcetElement)currentElement.To;
                }
                else if (currentElement.To is ICollection<IGrafcetElement>)
                {
                    ICollection<IGrafcetElement> nextElements = (ICollection<IGrafcetElement>)currentElement.To;
                    // Only the first branch of a multi-output link is followed.
                    currentElement = nextElements.FirstOrDefault();
                }

            } while (currentElement != null && currentElement.ElementType != nextLinkedType && currentElement.To != null);

            return elements;
        }

        /// <summary>
        /// Returns the list of operators which are linked FROM the given element
        /// </summary>
        /// <param name="element"></param>
        /// <returns>The list</returns>
        /// <exception cref="NotSupportedException">Step type of the element is not supported.</exception>
        public static IList<IGrafcetElement> GetOperatorsLinkedFrom(IGrafcetElement element)
        {
            List<IGrafcetElement> elements = new List<IGrafcetElement>();

            // find the first next linked operator
            IGrafcetElement currentElement = element;
            GrafcetElementType nextLinkedType;
            // Mirror of the forward walk, but along From, so Action joins the steps and Jump and
            // End join Transition.
            switch (element.ElementType)
            {
                case GrafcetElementType.Action:
                case GrafcetElementType.InitialStep:
                case GrafcetElementType.Step:
                    nextLinkedType = GrafcetElementType.Transition;
                    break;
                case GrafcetElementType.Jump:
                case GrafcetElementType.End:
                case GrafcetElementType.Transition:
                    nextLinkedType = GrafcetElementType.Action;
                    break;
                default:
                    throw new NotSupportedException(string.Format("This kind of grafcet element type is not supported : {0}", element.ElementType));
            }


            // find the next operator
            do
            {
                if (currentElement != element)
                {
                    elements.Add(currentElement);
                }

                if (currentElement.From is IGrafcetElement)
                {
                    currentElement = (IGrafcetElement)currentElement.From;
                }
                else if (currentElement.From is ICollection<IGrafcetElement>)
                {
                    var nextElements = (ICollection<IGrafcetElement>)currentElement.From;
                    // Only the first input of a multi-input link is followed.
                    currentElement = nextElements.FirstOrDefault();
                }

            } while (currentElement != null && currentElement.ElementType != nextLinkedType && currentElement.From != null);

            return elements;
        }

        /// <summary>
        /// Finds the elements from starting from the given element and looking in 'from' graph by the specified type to find.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="typeToFind">The type to find.</param>
        /// <param name="firstIteration">first iteration.</param>
        /// <returns>List of element found.</returns>
        public static IList<IGrafcetElement> FindElementsFrom(IGrafcetElement element, GrafcetElementType typeToFind, bool firstIteration = true)
        {
            var result = new List<IGrafcetElement>();

            // if the element is the one we searching, we stop
            if (element.ElementType == typeToFind)
            {
                result.Add(element);
                return result;
            }

            // if the element has no link in from, stop the iteration
            if (element.From == null)
            {
                return result;
            }

            // call the method recursively and merge the result
            if (element is IGrafcetSingleInputElement)
            {
                result.AddRange(FindElementsFrom(((IGrafcetSingleInputElement)element).From, typeToFind, false));
            }
            else if (element is IGrafcetMultipleInputsElement)
            {
                // Null inputs are skipped; each branch adds its own matches, so an element reached
                // through two branches appears twice.
                foreach (var currentElement in ((IGrafcetMultipleInputsElement)element).From.Where(e => e != null))
                {
                    result.AddRange(FindElementsFrom(currentElement, typeToFind, false));
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the elements to starting from the given element and looking in 'to' graph by the specified type to find.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="typeToFind">The type to find.</param>
        /// <param name="firstIteration">first iteration.</param>
        /// <returns>List of element found.</returns>
        public static IList<IGrafcetElement> FindElementsTo(IGrafcetElement element, GrafcetElementType typeToFind, bool firstIteration = true)
        {
            var result = new List<IGrafcetElement>();

            // if the element is the one we searching, we stop
            if (element.ElementType == typeToFind)
            {
                result.Add(element);
                return result;
            }

            // if the element has no link in to, stop the iteration
            if (element.To == null)
            {
                return result;
            }

            // call the method recursively and merge the result
            if (element is IGrafcetSingleOutputElement)
            {
                result.AddRange(FindElementsTo(((IGrafcetSingleOutputElement)element).To, typeToFind, false));
            }
            else if (element is IGrafcetMultipleOutputsElement)
            {
                // Null outputs are skipped; duplicates are possible as in the From search.
                foreach (var currentElement in ((IGrafcetMultipleOutputsElement)element).To.Where(e => e != null))
                {
                    result.AddRange(FindElementsTo(currentElement, typeToFind, false));
                }
            }

            return result;
        }

        /// <summary>
        /// Finds all the linked elements starting from the given one.
        /// </summary>
        /// <param name="element">The elements.</param>
        /// <param name="typeToFind">The elements to find type.</param>
        /// <param name="linkedElements">The list of linked elements found </param>
        public static void FindAllLinkedElements(IGrafcetElement element, GrafcetElementType typeToFind, List<IGrafcetElement> linkedElements)
        {
            // execute only if the element has next links
            if (element.To != null)
            {
                var nextLinkedElement = new List<IGrafcetElement>();

                // find all next linked types
                if (element is IGrafcetSingleOutputElement)
                {
                    nextLinkedElement.AddRange(FindElementsTo(((IGrafcetSingleOutputElement)element).To, typeToFind));
                }
                else if (element is IGrafcetMultipleOutputsElement)
                {
                    // As in the recursive searches, null entries are skipped.
                    foreach (var next in ((IGrafcetMultipleOutputsElement)element).To.Where(e => e != null))
                    {
                        nextLinkedElement.AddRange(FindElementsTo(next, typeToFind));
                    }
                }

                // find all next linked types
                foreach (var currentNextLinkedElement in nextLinkedElement)
                {
                    // The shared list doubles as the visited set, which keeps the graph walk from
                    // looping forever on cycles.
                    if (linkedElements.Contains(currentNextLinkedElement) == false)
                    {
                        linkedElements.Add(currentNextLinkedElement);
                        GrafcetHelper.FindAllLinkedElements(currentNextLinkedElement, typeToFind, linkedElements);
                    }
                }
            }

            // execute only if the element has previous links
            if (element.From != null)
            {
                var previousLinkedElement = new List<IGrafcetElement>();

                // find all previous linked types
                if (element is IGrafcetSingleInputElement)
                {
                    previousLinkedElement.AddRange(FindElementsFrom(((IGrafcetSingleInputElement)element).From, typeToFind));
                }
                else if (element is IGrafcetMultipleInputsElement)
                {
                    foreach (var next in ((IGrafcetMultipleInputsElement)element).From.Where(e => e != null))
                    {
                        previousLinkedElement.AddRange(FindElementsFrom(next, typeToFind));
                    }
                }

                // find all previous linked types
                foreach (var currentPreviousLinkedElement in previousLinkedElement)
                {
                    if (linkedElements.Contains(currentPreviousLinkedElement) == false)
                    {
                        linkedElements.Add(currentPreviousLinkedElement);
                        GrafcetHelper.FindAllLinkedElements(currentPreviousLinkedElement, typeToFind, linkedElements);
                    }
                }
            }
        }

        /// <summary>
        /// Find all the linked elements bellow the given one.
        /// </summary>
        /// <param name="element">The elements.</param>
        /// <param name="maxRow">The maximum row. Used to stop the algo.</param>
        /// <param name="elementsTreated"></param>
        /// <returns>List of element found</returns>
        public static IList<IGrafcetElement> FindAllLinkedElementsBellow(IGrafcetElement element, int maxRow, List<Guid> elementsTreated = null)
        {
            // One list is shared by all recursive calls so each action or transition is returned
            // once.
            if (elementsTreated == null)
            {
                elementsTreated = new List<Guid>();
            }

            var linkedElement = new List<IGrafcetElement>();

            // if is a transition or action, add it once
            if (element.ElementType == GrafcetElementType.Action || element.ElementType == GrafcetElementType.Transition)
            {
                if (elementsTreated.Contains(element.Id))
                {
                    return linkedElement;
                }

                linkedElement.Add(element);
                elementsTreated.Add(element.Id);
            }

            // stop iteration if no more to
            if (element.To == null)
            {
                return linkedElement;
            }

            // find all next linked types
            if (element is IGrafcetSingleOutputElement)
            {
                var nextStaticElement = ((IGrafcetSingleOutputElement)element).To as IGrafcetStaticElement;

                if (nextStaticElement != null)
                {
                    // A link back to a row above the current limit, such as a loop upward, ends
                    // this branch. Below that, the next element's row becomes the new limit.
                    if (nextStaticElement.Row < maxRow)
                    {
                        return linkedElement;
                    }

                    linkedElement.AddRange(FindAllLinkedElementsBellow(((IGrafcetSingleOutputElement)element).To, nextStaticElement.Row, elementsTreated));
                }
                else
                {
                    linkedElement.AddRange(FindAllLinkedElementsBellow(((IGrafcetSingleOutputElement)element).To, maxRow, elementsTreated));
                }
            }
            else if (element is IGrafcetMultipleOutputsElement)
            {
                foreach (var next in ((IGrafcetMultipleOutputsElement)element).To.Where(e => e != null))
                {
                    var nextStaticElement = next as IGrafcetStaticElement;

                    if (nextStaticElement != null)
                    {
                        if (nextStaticElement.Row < maxRow)
                        {
                            // Ends this output only; the remaining outputs are still visited.
                            continue;
                        }
                        linkedElement.AddRange(FindAllLinkedElementsBellow(next, nextStaticElement.Row, elementsTreated));
                    }
                    else
                    {
                        linkedElement.AddRange(FindAllLinkedElementsBellow(next, maxRow, elementsTreated));
                    }
                }
            }

            return linkedElement;
        }

        /// <summary>
        /// Gets the element type of the next stop element.
        /// </summary>
        /// <param name="grafcetElement">The grafcet element.</param>
        /// <returns>The next stop element typeier.</returns>
        /// <exception cref="NotSupportedException">The type of the grafcetElement is not supported.</exception>
        public static GrafcetElementType GetStopElementTypeFrom(IGrafcetElement grafcetElement)
        {
            GrafcetElementType stopElementType;

            // Gives the same type as the From walk in GetOperatorsLinkedFrom.
            switch (grafcetElement.ElementType)
            {
                case GrafcetElementType.Action:
                case GrafcetElementType.InitialStep:
                case GrafcetElementType.Step:
                    stopElementType = GrafcetElementType.Transition;
                    break;

                case GrafcetElementType.Jump:
                case GrafcetElementType.End:
                case GrafcetElementType.Transition:
                    stopElementType = GrafcetElementType.Action;
                    break;

                default:
                    throw new NotSupportedException(string.Format("This kind of grafcet element type is not supported : {0}", grafcetElement.ElementType));
            }

            return stopElementType;
        }

        /// <summary>
        /// Gets the element type of the next stop element.
        /// </summary>
        /// <param name="grafcetElement">The grafcet element.</param>
        /// <returns>The element typeier.</returns>
        /// <exception cref="NotSupportedException">The type of the grafcetElement is not supported.</exception>
        public static GrafcetElementType GetStopElementTypeTo(IGrafcetElement grafcetElement)
        {
            GrafcetElementType stopElementType;

            // Gives the same type as the To walk in GetOperatorsLinkedTo.
            switch (grafcetElement.ElementType)
            {
                case GrafcetElementType.Action:
                case GrafcetElementType.Jump:
                case GrafcetElementType.End:
                    stopElementType = GrafcetElementType.Transition;
                    break;

                case GrafcetElementType.Transition:
                case GrafcetElementType.Step:
                case GrafcetElementType.InitialStep:
                    stopElementType = GrafcetElementType.Action;
                    break;

                default:
                    throw new NotSupportedException(string.Format("This kind of grafcet element type is not supported : {0}", grafcetElement.ElementType));
            }

            return stopElementType;
        }
        #endregion
    }
}
