/*
 * Maps program elements to the variable expressions a runtime monitor must read, and maps each
 * expression to a property path under BaseObject that holds its live value. Ladder elements and
 * instruction lines are reduced to expression strings through their MonitoredObjects, and a bare
 * function block is expanded into members by GetFunctionBlockParameters. GetMonitoredObjects goes
 * the other way, turning the tokens of one instruction into MonitoredObjectViewModel entries
 * resolved against the context's PlcObjects and user-defined function block instances.
 * GetMonitoredPropertyName also acts as the first gate of IsFunctionBlockExpressionEditable and
 * IsDiscrete. The class keeps no state of its own; it reads the shared context and the service
 * locator.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Controllers.ModuleProgramWorkspace;
    using Controllers.ModuleProgramWorkspace.IL;
    using Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using Controllers.ModuleProgramWorkspace.Monitoring;
    using Entities;
    using Entities.PLCObjects;
    using Entities.PLCObjects.FunctionBlocks;
    using Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
    using Entities.PLCObjects.IOObjects;
    using Entities.PLCObjects.IOObjects.Enums;
    using Entities.PLCObjects.Monitoring;
    using Entities.Program.Pou.UserFunction;
    using Microsoft.Practices.ServiceLocation;
    using ProgramValidation;
    using ProgramValidation.Enums;
    using ProgramValidation.Models;
    using ProgramValidation.UserFunctionObjectsRelations;

    /// <summary>
    /// Monitoring helpers methods.
    /// </summary>
    public static class MonitoringHelper
    {
        /// <summary>
        /// From a set of ladder element (not instruction), the methods retrieves all monitored values.
        /// </summary>
        /// <param name="ladderElements">A list of ladder element.</param>
        /// <returns>A list of monitored variables.</returns>
        public static IEnumerable<string> GetMonitorableDescriptors(IEnumerable<LadderElementViewModel> ladderElements)
        {
            // Descriptors from every element are gathered into one list and deduplicated once at
            // the end. An expression used by several contacts or coils is therefore requested only
            // once, however many elements reference it.
            var monitorableDescriptors = new List<string>();
            // Only device-based elements are read in this pass. The Where keeps only that type, so
            // the Cast cannot fail. Ladder element types other than the two handled in this method
            // contribute nothing.
            foreach (var lem in ladderElements.Where(e => e is DeviceBasedLadderElementViewModel).Cast<DeviceBasedLadderElementViewModel>())
            {
                foreach (var monitorableDescriptor in GetMonitorableDescriptors(lem.MonitoredObjects))
                {
                    monitorableDescriptors.Add(monitorableDescriptor);
                }
            }

            // Binary instructions are handled in a second pass. Their descriptors therefore follow
            // all device-based ones in the list before Distinct removes repeats.
            foreach (var lbm in ladderElements.Where(e => e is LadderBinaryInstructionViewModel).Cast<LadderBinaryInstructionViewModel>())
            {
                foreach (var monitorableDescriptor in GetMonitorableDescriptors(lbm.MonitoredObjects))
                {
                    monitorableDescriptors.Add(monitorableDescriptor);
                }
            }

            // Distinct keeps the first occurrence of each string under ordinal, case-sensitive
            // equality, so two spellings that differ only in letter case both remain. It is lazy
            // and runs only when the caller enumerates the result.
            return monitorableDescriptors.Distinct();
        }

        /// <summary>
        /// From a set of instruction, the methods retrieves all monitored values.
        /// </summary>
        /// <param name="instructions">A list of instruction.</param>
        /// <returns>A list of monitored variables.</returns>
        public static IEnumerable<string> GetMonitorableDescriptors(IEnumerable<InstructionLineViewModel> instructions)
        {
            // This is the same gathering as the ladder overload, but every instruction line is
            // used and there is no type filter. An empty input gives an empty sequence rather than
            // null.
            var monitorableDescriptors = new List<string>();
            foreach (var instruction in instructions)
            {
                foreach (var monitorableDescriptor in GetMonitorableDescriptors(instruction.MonitoredObjects))
                {
                    monitorableDescriptors.Add(monitorableDescriptor);
                }
            }

            return monitorableDescriptors.Distinct();
        }

        /// <summary>
        /// From a set of monitored objects, the methods retrieves all monitored values.
        /// </summary>
        /// <param name="monitoredObjects">A list of monitored objects.</param>
        /// <returns>A list of monitored variables.</returns>
        private static IEnumerable<string> GetMonitorableDescriptors(IEnumerable<MonitoredObjectViewModel> monitoredObjects)
        {
            // This is an iterator, so nothing runs until the caller enumerates. Each monitored
            // object can yield zero, one or two or more strings. A bare function block yields
            // several members, and a base expression can be followed by the address of its index
            // variable.
            foreach (var monitoredObject in monitoredObjects)
            {
                // Constant operands have no runtime storage to read. They produce nothing, and
                // their index variable is skipped as well because that check sits inside this
                // block.
                if (!monitoredObject.IsConstant)
                {
                    // Without a resolved base object the expression itself is not requested, but
                    // the index variable check further down still runs.
                    if (monitoredObject.BaseObject != null)
                    {
                        // The operand type is taken from the expression text, not from the base
                        // object. It decides which branch below supplies the descriptor when the
                        // base object is not a user function object.
                        var expressionType = OperandTypeHelpers.ItsOperandType(monitoredObject.Expression);
                        // A user function object is checked before any operand type test, so its
                        // Address is yielded whatever form the expression takes.
                        var udfObj = monitoredObject.BaseObject as UserFunctionObject;
                        if (udfObj != null)
                        {
                            yield return udfObj.Address;
                        }
                        else if (OperandTypeHelpers.IsFunctionBlock(expressionType))
                        {
                            // An expression with a dot already names one member of the block, so
                            // it is requested exactly as written.
                            if (monitoredObject.Expression.Contains("."))
                            {
                                yield return monitoredObject.Expression;
                            }
                            else
                            {
                                // A bare block name is expanded into member expressions. Because
                                // fromProgramOnly is true, only the members that
                                // GetFunctionBlockParameters lists in that mode are requested. For
                                // example, a timer-type block yields its .V and .P members but not
                                // .Q.
                                foreach (var functionBlocProp in GetFunctionBlockParameters(monitoredObject.BaseObject.Address, true)) // since we have the complete FB variable, fromProgramOnly has to be at true
                                {
                                    yield return functionBlocProp;
                                }
                            }
                        }
                        else if (OperandTypeHelpers.IsBitExtraction(expressionType) || OperandTypeHelpers.IsIndex(expressionType) || OperandTypeHelpers.IsRange(expressionType))
                        {
                            // Bit extractions, indexed forms and ranges are requested through the
                            // whole underlying object, so its Address is yielded instead of the
                            // partial expression.
                            yield return monitoredObject.BaseObject.Address;
                        }
                        else
                        {
                            // Any other operand is requested by its full expression text.
                            yield return monitoredObject.Expression;
                        }
                    }

                    // The variable used as an index is requested as well, so both the indexed
                    // object and the index value get read. This check runs even when BaseObject
                    // was null.
                    if (monitoredObject.IndexVariablePlcObject != null)
                    {
                        yield return monitoredObject.IndexVariablePlcObject.Address;
                    }
                }
            }
        }

        /// <summary>
        /// From a given monitored variable expression, the methods retrieves the sub property to monitor the real runtime value (e.g.: Block.TON1.Q => Block.TON1.Q.Value).
        /// </summary>
        /// <param name="monitoringExpression">A monitored variable.</param>
        /// <returns>The sub property.</returns>
        public static string GetMonitoredPropertyName(string monitoringExpression)
        {
            // The expression is first passed through PlcObjects.ConvertInstructionFromBusCoupler
            // for the current project. Any exception there, including one from resolving the
            // context through the service locator, is swallowed, and the unconverted expression is
            // kept.
            try
            {
                monitoringExpression = PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, monitoringExpression);
            }
            catch (Exception)
            {
                // Ignore exception: we don't want to fail the processing.
            }

            // Null or empty input, or a conversion that returned null or empty, gives an empty
            // string. The two predicates below treat that result as neither editable nor discrete.
            if (string.IsNullOrEmpty(monitoringExpression))
            {
                return string.Empty;
            }

            // The operand type is computed on the converted text, so the bus coupler rewrite can
            // change which branch is taken.
            SimpleOperandType operandType = OperandTypeHelpers.ItsOperandType(monitoringExpression);
            // A bit taken from a user function parameter may really be a bit of a user-defined
            // function block member. The text before ":X" decides which.
            if (operandType == SimpleOperandType.UserFunctionParamWordBitExtraction)
            {
                // The split is on the literal ":X" and is case-sensitive. For text P:X3 it gives P
                // and 3. Only an exact two-part result whose first part classifies as a
                // user-defined block is reclassified. Text written with ":x" in lower case does
                // not split and keeps its original type.
                var operandSplitted = monitoringExpression.Split(new[] { ":X" }, StringSplitOptions.None);
                if (operandSplitted != null && operandSplitted.Count() == 2 && OperandTypeHelpers.ItsOperandType(operandSplitted[0]) == SimpleOperandType.UserDefineFunctionBlock)
                {
                    operandType = SimpleOperandType.UserDefineFunctionBlock;
                }
            }

            // Every operand that is not a function block maps to BaseObject.Value. Plain words,
            // bits and similar variables therefore share one property path.
            if (!OperandTypeHelpers.IsFunctionBlock(operandType))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.Value", "BaseObject");
            }

            // Members of user-defined function blocks are also read through BaseObject.Value. This
            // includes the bit extraction reclassified above.
            if (operandType == SimpleOperandType.UserDefineFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.Value", "BaseObject");
            }

            // For a generic block, the member is looked up by visible name among the block's
            // monitorable elements. If parsing fails or no element matches, control falls through
            // to the suffix checks below and usually ends at NonMonitorableValue.
            if (operandType == SimpleOperandType.GenericFunctionBlock)
            {
                IFunctionBlock fb;
                IFunctionBlockElement fbElement;
                if (TryParseFunctionBlock(monitoringExpression, out fb, out fbElement))
                {
                    // The direct cast throws InvalidCastException if the created block does not
                    // implement IFunctionBlockMonitorable. SingleOrDefault throws
                    // InvalidOperationException if two monitorable elements share the visible
                    // name.
                    var fbElementFound = ((IFunctionBlockMonitorable)fb).GetMonitorableElements().SingleOrDefault(item => item.VisibleName == fbElement.VisibleName);
                    if (fbElementFound != null)
                    {
                        // The path is built from the element Id. Outputs read the element's Value
                        // and other kinds read its RuntimeValue, giving BaseObject.<Id>.Value or
                        // BaseObject.<Id>.RuntimeValue.
                        return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", "BaseObject", fbElementFound.Id, fbElementFound.KindOf == KindOfFunctionBlockElement.Output ? "Value" : "RuntimeValue");
                    }
                }
            }

            // current steps and current stage suffix
            if (operandType == SimpleOperandType.StepCounterFunctionBlock || operandType == SimpleOperandType.ShiftBitRegisterFunctionBlock)
            {
                // A dotted expression addresses one indexed step or stage, so the path becomes an
                // indexer on BaseObject. If no trailing index can be extracted, the method falls
                // through to the suffix checks below.
                if (monitoringExpression.Contains("."))
                {
                    var index = 0;
                    if (AddressParser.ExtractLastIndexFromVariable(monitoringExpression, out index))
                    {
                        // The index reported by AddressParser.ExtractLastIndexFromVariable goes
                        // inside the brackets. For example, an extracted index of 3 yields
                        // BaseObject[3].
                        return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", "BaseObject", index);
                    }
                }
                else
                {
                    // A bare step counter reports its CurrentStep, while a bare shift bit register
                    // maps to BaseObject.Value.
                    if (operandType == SimpleOperandType.StepCounterFunctionBlock)
                    {
                        return string.Format(CultureInfo.InvariantCulture, "{0}.CurrentStep", "BaseObject");
                    }

                    return string.Format(CultureInfo.InvariantCulture, "{0}.Value", "BaseObject");
                }
            }

            // The FB.V is not supported for Message FB because this FB has a structure value on runtime => forward to FB.ErrorCode
            if (monitoringExpression.EndsWith(".V", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.MessageFunctionBlock)
            {
                // This test must stay ahead of the general .V test below. Otherwise a message
                // block's .V would map to BaseObject.Value instead of ErrorCode.
                return string.Format(CultureInfo.InvariantCulture, "{0}.ErrorCode", "BaseObject");
            }

            // From here the member is chosen by its suffix, compared case-insensitively and
            // including the dot. The .V, .VD, .P and .PD suffixes are accepted for any function
            // block type that reaches this point, without a further type test.
            if (monitoringExpression.EndsWith(".V", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.Value", "BaseObject");
            }

            if (monitoringExpression.EndsWith(".VD", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.ValueDouble", "BaseObject");
            }

            if (monitoringExpression.EndsWith(".P", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.RuntimePreset", "BaseObject");
            }

            if (monitoringExpression.EndsWith(".PD", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.RuntimePresetDouble", "BaseObject");
            }

            // .M is mapped only for the two high speed counter types. For any other type this test
            // falls through, and the later checks or the final fallback decide.
            if (monitoringExpression.EndsWith(".M", StringComparison.OrdinalIgnoreCase))
            {
                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock || operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.FrequencyMeterValidity", "BaseObject");
                }
            }

            // .D maps to Done only for the listed counter, pulse, fast counter and message types.
            // Any other type ending in .D reaches the NonMonitorableValue fallback, because no
            // later suffix test matches .D.
            if (monitoringExpression.EndsWith(".D", StringComparison.OrdinalIgnoreCase) && (operandType == SimpleOperandType.CounterFunctionBlock || operandType == SimpleOperandType.PulseFunctionBlock || operandType == SimpleOperandType.PulseFunctionBlockDoubleValue || operandType == SimpleOperandType.FastCounterFunctionBlock || operandType == SimpleOperandType.FastCounterFunctionBlockDoubleValue || operandType == SimpleOperandType.MessageFunctionBlock))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.Done", "BaseObject");
            }

            // The tests from here form one else-if chain. Only the first suffix that matches is
            // examined, and if its type test fails the method goes straight to the fallback. The
            // dot is part of each suffix, so .S does not match text ending in .S0 and .C does not
            // match .CD.
            if (monitoringExpression.EndsWith(".Q", StringComparison.OrdinalIgnoreCase))
            {
                // A timer's .Q output is read through Done, the same property that counters use
                // for .D.
                if (operandType == SimpleOperandType.TimerFunctionBlock)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Done", "BaseObject");
                }

                // case of out Q of the pulse fb:
                if (operandType == SimpleOperandType.PulseFunctionBlock)
                {
                    // A pulse .Q reads Current. The double-value pulse type does not match here,
                    // so for it .Q ends at NonMonitorableValue.
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Current", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".E", StringComparison.OrdinalIgnoreCase))
            {
                // .E means Error on a message block and Empty on counters and LIFO/FIFO registers.
                // Every other type gets the fallback.
                if (operandType == SimpleOperandType.MessageFunctionBlock)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Error", "BaseObject");
                }

                if (operandType == SimpleOperandType.CounterFunctionBlock || operandType == SimpleOperandType.LifoFifoRegisterFunctionBlock)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Empty", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".F", StringComparison.OrdinalIgnoreCase))
            {
                // .F is Overflow only on the single-word high speed counter. Counters, drum
                // controllers and LIFO/FIFO registers read Full instead.
                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Overflow", "BaseObject");
                }

                if (operandType == SimpleOperandType.CounterFunctionBlock || operandType == SimpleOperandType.DrumControllerFunctionBlock || operandType == SimpleOperandType.LifoFifoRegisterFunctionBlock)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Full", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".S", StringComparison.OrdinalIgnoreCase))
            {
                // .S is CurrentStep on a drum controller and Reflex1 on either high speed counter
                // width.
                if (operandType == SimpleOperandType.DrumControllerFunctionBlock)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.CurrentStep", "BaseObject");
                }

                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock ||
                    operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Reflex1", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".U", StringComparison.OrdinalIgnoreCase))
            {
                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock ||
                    operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
                {
                    // .U gives the count direction of either high speed counter width.
                    return string.Format(CultureInfo.InvariantCulture, "{0}.CountDirection", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".C", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlock)
            {
                // Capture, threshold S0 and threshold S1 each come in two forms. The plain suffix
                // is accepted only for the single-word high speed counter, and the D-suffixed one
                // only for the double-value type. A mismatched pair such as .C on the double-value
                // counter ends at the fallback.
                return string.Format(CultureInfo.InvariantCulture, "{0}.Capture", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".CD", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.CaptureDouble", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".S0", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.RuntimeThresholdS0", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".S0D", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.RuntimeThresholdS0Double", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".S1", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.RuntimeThresholdS1", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".S1D", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.RuntimeThresholdS1Double", "BaseObject");
            }

            // Timebase only for unit counter
            else if (monitoringExpression.EndsWith(".T", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlock)
            {
                // The operand type alone cannot tell a unit counter apart, so the instance is
                // fetched from the context's PlcObjects using the full expression and its Type is
                // checked. A null lookup, or a counter of another type, reaches the fallback.
                var fb = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(monitoringExpression, true, true) as HighSpeedCounter;
                if (fb != null && fb.Type == HscTypeEnum.UnitCounter)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.TimeBase", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".TH0", StringComparison.OrdinalIgnoreCase))
            {
                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock || operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
                {
                    // The TH0 and TH1 thresholds are mapped for both counter widths, unlike S0 and
                    // S1.
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Th0", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".TH1", StringComparison.OrdinalIgnoreCase))
            {
                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock || operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Th1", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".R", StringComparison.OrdinalIgnoreCase))
            {
                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock)
                {
                    // .R is Reflex0 on the single-word high speed counter and DutyCycle on a pulse
                    // width modulation block. The double-value counter gets no .R mapping, so it
                    // ends at the fallback.
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Reflex0", "BaseObject");
                }
                else if (operandType == SimpleOperandType.PulseWidthModulationFunctionBlock)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.DutyCycle", "BaseObject");
                }
            }
            else if (monitoringExpression.EndsWith(".N", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.PulseFunctionBlock)
            {
                // The pulse count uses .N on the single-word pulse block and .ND on the
                // double-value one.
                return string.Format(CultureInfo.InvariantCulture, "{0}.PulsesNumber", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".ND", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.PulseFunctionBlockDoubleValue)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.PulsesNumberDouble", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".I", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.LifoFifoRegisterFunctionBlock)
            {
                // A LIFO/FIFO register's .I and .O read the Input and Output properties.
                return string.Format(CultureInfo.InvariantCulture, "{0}.Input", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".O", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.LifoFifoRegisterFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.Output", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".FREQ", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.FrequencyGeneratorDoubleValue)
            {
                // .FREQ is accepted only for the FrequencyGeneratorDoubleValue type. .ERRORID,
                // .INFREQ, .BUSY and .ERROR are accepted only for the plain FrequencyGenerator
                // type.
                return string.Format(CultureInfo.InvariantCulture, "{0}.RuntimeFrequency", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".ERRORID", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.FrequencyGenerator)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.ErrorId", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".INFREQ", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.FrequencyGenerator)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.InFreq", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".BUSY", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.FrequencyGenerator)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.Busy", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".ERROR", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.FrequencyGenerator)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.Error", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".STARTDAY", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                // The schedule block members cover start and end day, month, hour and minute, plus
                // .DOW for the days of the week. Each maps to the property of the same name.
                return string.Format(CultureInfo.InvariantCulture, "{0}.StartDay", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".STARTMONTH", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.StartMonth", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".STARTHOUR", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.StartHour", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".STARTMIN", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.StartMin", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".ENDDAY", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.EndDay", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".ENDMONTH", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.EndMonth", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".ENDHOUR", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.EndHour", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".ENDMIN", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.EndMin", "BaseObject");
            }
            else if (monitoringExpression.EndsWith(".DOW", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.DaysOfWeek", "BaseObject");
            }

            // Every unmatched combination ends here. IsFunctionBlockExpressionEditable and
            // IsDiscrete recognise this result by the text NonMonitorableValue, so that text must
            // stay the same in all three methods.
            return string.Format(CultureInfo.InvariantCulture, "{0}.NonMonitorableValue", "BaseObject");
        }

        /// <summary>
        /// Determine if the expression points to an editable variant of a Function Block.
        /// </summary>
        /// <param name="monitoringExpression">The expression of the monitorable variable.</param>
        /// <returns>Returns <c>true</c> if a variable expression is editable, else <c>false</c>.</returns>
        public static bool IsFunctionBlockExpressionEditable(string monitoringExpression)
        {
            // Null or empty expressions are never editable.
            if (string.IsNullOrEmpty(monitoringExpression))
            {
                return false;
            }

            // Anything that GetMonitoredPropertyName maps to empty or to NonMonitorableValue is
            // rejected first, so the type tests below can be looser than the ones there. For
            // example, .T on a high speed counter that is not a unit counter is rejected here,
            // before the unconditional .T test further down.
            var name = GetMonitoredPropertyName(monitoringExpression);
            if (string.IsNullOrEmpty(name) || name.Contains("NonMonitorableValue"))
            {
                return false;
            }

            // The operand type is computed again from the raw expression, without the bus coupler
            // rewrite that GetMonitoredPropertyName applied to its own copy.
            var operandType = OperandTypeHelpers.ItsOperandType(monitoringExpression);
            if (operandType == SimpleOperandType.GenericFunctionBlock)
            {
                IFunctionBlock fb;
                IFunctionBlockElement fbElement;
                // When a single member parses, it is editable only if its visible name appears
                // among the elements returned by GetMonitorableElements(true). A generic block
                // that does not parse to a member is treated as editable.
                if (TryParseFunctionBlock(monitoringExpression, out fb, out fbElement))
                {
                    return ((IFunctionBlockMonitorable)fb).GetMonitorableElements(true).Any(item => item.VisibleName == fbElement.VisibleName);
                }

                return true;
            }
            else if (operandType == SimpleOperandType.StepCounterFunctionBlock || operandType == SimpleOperandType.ShiftBitRegisterFunctionBlock)
            {
                // current steps and current stage suffix
                if (monitoringExpression.Contains("."))
                {
                    var index = 0;
                    // A dotted step or stage is editable only when a trailing index can be
                    // extracted. A bare block is editable. A dotted expression without an index
                    // drops out of the chain and returns false at the end.
                    if (AddressParser.ExtractLastIndexFromVariable(monitoringExpression, out index))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else if (operandType == SimpleOperandType.ScheduleFunctionBlock)
            {
                // Only the listed start, end and day-of-week members of a schedule block are
                // editable. Any other schedule member falls to false.
                if (monitoringExpression.EndsWith(".DOW", StringComparison.OrdinalIgnoreCase)
                    || monitoringExpression.EndsWith(".ENDDAY", StringComparison.OrdinalIgnoreCase)
                    || monitoringExpression.EndsWith(".ENDHOUR", StringComparison.OrdinalIgnoreCase)
                    || monitoringExpression.EndsWith(".ENDMIN", StringComparison.OrdinalIgnoreCase)
                    || monitoringExpression.EndsWith(".ENDMONTH", StringComparison.OrdinalIgnoreCase)
                    || monitoringExpression.EndsWith(".STARTDAY", StringComparison.OrdinalIgnoreCase)
                    || monitoringExpression.EndsWith(".STARTHOUR", StringComparison.OrdinalIgnoreCase)
                    || monitoringExpression.EndsWith(".STARTMIN", StringComparison.OrdinalIgnoreCase)
                    || monitoringExpression.EndsWith(".STARTMONTH", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            else if (operandType == SimpleOperandType.UserDefineFunctionBlock)
            {
                // Members of user-defined blocks are always editable once they have passed the
                // gate.
                return true;
            }
            else if (monitoringExpression.EndsWith(".V", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.MessageFunctionBlock)
            {
                // The FB.V is not supported for Message FB because this FB has a structure value on runtime
                return false;
            }
            else if (monitoringExpression.EndsWith(".V", StringComparison.OrdinalIgnoreCase) || monitoringExpression.EndsWith(".VD", StringComparison.OrdinalIgnoreCase))
            {
                // Current values in word and double word form are editable for any block type that
                // reaches this test.
                return true;
            }
            else if (monitoringExpression.EndsWith(".P", StringComparison.OrdinalIgnoreCase) || monitoringExpression.EndsWith(".PD", StringComparison.OrdinalIgnoreCase))
            {
                // Presets in word and double word form are likewise editable without a type test.
                return true;
            }
            else if (monitoringExpression.EndsWith(".M", StringComparison.OrdinalIgnoreCase))
            {
                // .M is editable for both high speed counter widths. For any other type the method
                // returns false.
                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock || operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
                {
                    return true;
                }
            }
            else if (monitoringExpression.EndsWith(".S", StringComparison.OrdinalIgnoreCase))
            {
                // .S is editable on drum controllers and on both high speed counter widths.
                if (operandType == SimpleOperandType.DrumControllerFunctionBlock)
                {
                    return true;
                }

                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock ||
                    operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
                {
                    return true;
                }
            }
            else if (monitoringExpression.EndsWith(".S0", StringComparison.OrdinalIgnoreCase) || monitoringExpression.EndsWith(".S0D", StringComparison.OrdinalIgnoreCase))
            {
                // These threshold suffixes need no type test here. For function block operands,
                // the gate has already limited them to the matching counter width.
                return true;
            }
            else if (monitoringExpression.EndsWith(".S1", StringComparison.OrdinalIgnoreCase) || monitoringExpression.EndsWith(".S1D", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Timebase only for unit counter
            else if (monitoringExpression.EndsWith(".T", StringComparison.OrdinalIgnoreCase))
            {
                // This .T test is unconditional and relies on the gate. For function blocks, the
                // gate maps .T only for a high speed counter whose instance is a unit counter.
                return true;
            }
            else if (monitoringExpression.EndsWith(".R", StringComparison.OrdinalIgnoreCase))
            {
                // .R is accepted here for both counter widths and for pulse width modulation. On
                // the double-value counter, however, the gate already mapped .R to
                // NonMonitorableValue, so that pair never reaches this point.
                if (operandType == SimpleOperandType.HighSpeedCounterFunctionBlock || operandType == SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue)
                {
                    return true;
                }

                if (operandType == SimpleOperandType.PulseWidthModulationFunctionBlock)
                {
                    return true;
                }
            }
            else if (monitoringExpression.EndsWith(".N", StringComparison.OrdinalIgnoreCase) || monitoringExpression.EndsWith(".ND", StringComparison.OrdinalIgnoreCase))
            {
                // Pulse counts, LIFO/FIFO input and output, and .FREQ are editable without further
                // type tests.
                return true;
            }
            else if (monitoringExpression.EndsWith(".I", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (monitoringExpression.EndsWith(".O", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (monitoringExpression.EndsWith(".FREQ", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Suffixes not accepted above return false. These include .Q, .D, .E, .F, .U, .C, .CD,
            // .TH0, .TH1 and the frequency generator status members.
            return false;
        }

        /// <summary>
        /// Determine if the expression points to a discrete Function Block.
        /// </summary>
        /// <param name="monitoringExpression">The expression of the monitorable variable.</param>
        /// <returns>Returns <c>true</c> if a variable expression is editable, else <c>false</c>.</returns>
        public static bool IsDiscrete(string monitoringExpression)
        {
            // Null or empty input is never discrete.
            if (string.IsNullOrEmpty(monitoringExpression))
            {
                return false;
            }

            // This is the same gate as in IsFunctionBlockExpressionEditable: an expression with no
            // monitorable property cannot be discrete.
            var name = GetMonitoredPropertyName(monitoringExpression);
            if (string.IsNullOrEmpty(name) || name.Contains("NonMonitorableValue"))
            {
                return false;
            }

            // bit extraction
            if (monitoringExpression.ToUpperInvariant().Contains(":X"))
            {
                // Any expression that contains :X, in either letter case, counts as a single bit.
                // This is decided before the operand type is even computed.
                return true;
            }

            // The operand type again comes from the raw text, without the bus coupler rewrite.
            var operandType = OperandTypeHelpers.ItsOperandType(monitoringExpression);
            if (operandType == SimpleOperandType.DiscretInput ||
                operandType == SimpleOperandType.DiscretOutput ||
                operandType == SimpleOperandType.MemoryBit ||
                operandType == SimpleOperandType.SystemBit ||
                operandType == SimpleOperandType.DiscretInputRange ||
                operandType == SimpleOperandType.DiscretOutputRange ||
                operandType == SimpleOperandType.MemoryBitRange ||
                operandType == SimpleOperandType.SystemBitRange ||
                operandType == SimpleOperandType.DigitalInputIoScanner ||
                operandType == SimpleOperandType.DigitalInputIoScannerRange ||
                operandType == SimpleOperandType.DigitalOutputIoScanner ||
                operandType == SimpleOperandType.DigitalOutputIoScannerRange ||
                operandType == SimpleOperandType.GrafcetStep ||
                operandType == SimpleOperandType.GraphcetRange)
            {
                // Single bits and bit ranges of inputs, outputs, memory bits, system bits, IO
                // scanner digital points and grafcet steps are discrete.
                return true;
            }

            if (OperandTypeHelpers.IsFunctionBlock(operandType))
            {
                // For discrete generic FB: the element must be an output + discrete (one bit!!)
                if (operandType == SimpleOperandType.GenericFunctionBlock)
                {
                    IFunctionBlock fb;
                    IFunctionBlockElement fbElement;
                    if (TryParseFunctionBlock(monitoringExpression, out fb, out fbElement))
                    {
                        // Parsing succeeds only for exactly one dotted member, so a bare generic
                        // block name is never discrete. A matching visible name is not enough: the
                        // element must also be of kind Output. SingleOrDefault throws if two such
                        // output elements share the name.
                        var fbElementFound = ((IFunctionBlockMonitorable)fb).GetMonitorableElements(true).SingleOrDefault(item => item.VisibleName == fbElement.VisibleName && item.KindOf == KindOfFunctionBlockElement.Output);
                        if (fbElementFound != null)
                        {
                            return true;
                        }
                    }
                }
                else if (operandType == SimpleOperandType.StepCounterFunctionBlock || operandType == SimpleOperandType.ShiftBitRegisterFunctionBlock)
                {
                    // current steps and current stage suffix
                    var index = 0;
                    // Each indexed step or stage is one bit. A dotted expression with a trailing
                    // index is therefore discrete, and the bare block is not.
                    if (!string.IsNullOrEmpty(monitoringExpression) && monitoringExpression.Contains(".") && AddressParser.ExtractLastIndexFromVariable(monitoringExpression, out index))
                    {
                        return true;
                    }
                }
                else
                {
                    // Output bit
                    if (monitoringExpression.EndsWith(".D", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".Q", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".E", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".F", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".U", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".M", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".TH0", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".TH1", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".INFREQ", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".BUSY", StringComparison.OrdinalIgnoreCase) ||
                        monitoringExpression.EndsWith(".ERROR", StringComparison.OrdinalIgnoreCase))
                    {
                        // These members count as bits for every block type that reaches this test.
                        // The gate has already sent unsupported type and suffix pairs to
                        // NonMonitorableValue.
                        return true;
                    }

                    // .R and .S are bits only on the single-word high speed counter. On a pulse
                    // width modulation block .R is a duty cycle, and on a drum controller .S is a
                    // step number, so neither is discrete there.
                    if (monitoringExpression.EndsWith(".R", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlock)
                    {
                        return true;
                    }

                    if (monitoringExpression.EndsWith(".S", StringComparison.OrdinalIgnoreCase) && operandType == SimpleOperandType.HighSpeedCounterFunctionBlock)
                    {
                        return true;
                    }
                }
            }

            // Word members such as .V, .P and the thresholds reach this point and return false, as
            // do operand types not listed above.
            return false;
        }

        /// <summary>
        /// Gets the monitored objects.
        /// </summary>
        /// <param name="instructionParts">The instruction parts.</param>
        /// <param name="parentRung">The parent rung.</param>
        /// <param name="includeConstants">if set to <c>true</c> [include constants].</param>
        /// <param name="displayAllBits">if set to <c>true</c> [display all bits].</param>
        /// <param name="forWatchList">if set to <c>true</c> [for watch list].</param>
        /// <returns>IEnumerable of MonitoredObjectViewModel.</returns>
        public static IEnumerable<MonitoredObjectViewModel> GetMonitoredObjects(IList<string> instructionParts, IRungController parentRung, bool includeConstants = false, bool displayAllBits = true, bool forWatchList = false)
        {
            // The relation map defaults to empty when there is no rung or the rung has no POU
            // controller. Every token not resolved as a local symbol passes through
            // UserToInternalUdfFormat with this map.
            var udfRelations = new Dictionary<string, string>();
            if (parentRung != null && parentRung.PouController != null)
            {
                // The relations are requested for the POU that owns the rung, through the service
                // locator, with false passed as the second argument.
                udfRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(parentRung.PouController.Pou.Id, false);
            }

            // Entries are appended in token order, except range bits. Those are inserted at the
            // position the list had when their token was reached.
            var monitoredObjects = new List<MonitoredObjectViewModel>();

            // isWordValidPrefix records that the previous token started with #.
            // instructionPartIndex tracks where the current token sits in instructionParts, for
            // the PID lookahead. skipIndices counts tokens already consumed by that lookahead.
            var isWordValidPrefix = false;
            var instructionPartIndex = 0;
            var skipIndices = 0;
            foreach (var instructionPart in instructionParts)
            {
                // A skipped token bypasses the increment at the end of the loop. The PID lookahead
                // already advanced instructionPartIndex for each skipped token, which keeps the
                // index aligned with the current token.
                if (skipIndices > 0)
                {
                    skipIndices--;
                    continue;
                }

                // realInstructionPart starts as the raw token. It may be replaced by an address, a
                // PID label or the internal user function format before it is classified.
                var realInstructionPart = instructionPart;
                var isPID = false;
                var isLocalSymbol = false;
                if (!string.IsNullOrEmpty(instructionPart))
                {
                    int constant;
                    // The token after a # token is consumed as a number. If it parses as an
                    // invariant-culture integer n it becomes the bit address %X followed by n; for
                    // example, # then 5 gives %X5. Otherwise the token is used unchanged, and
                    // either way the flag is cleared.
                    if (isWordValidPrefix)
                    {
                        // ignore this token, reset the state
                        isWordValidPrefix = false;

                        if (int.TryParse(instructionPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out constant))
                        {
                            realInstructionPart = "%X" + constant;
                        }
                    }
                    else if (instructionPart.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                    {
                        // A token beginning with # only arms the flag. The token itself is not
                        // rewritten here and goes on to the user function conversion.
                        isWordValidPrefix = true;
                    }
                    else if (instructionPart.Trim().Equals("PID", StringComparison.OrdinalIgnoreCase))
                    {
                        // This looks ahead for the first token that parses as an integer. Each
                        // token examined is counted in skipIndices and advances
                        // instructionPartIndex. For PID followed by 2, the part becomes PID 2 and
                        // the 2 is skipped on the next iteration.
                        while (instructionPartIndex + 1 < instructionParts.Count)
                        {
                            instructionPartIndex++;
                            skipIndices++;
                            int dummy;

                            if (int.TryParse(instructionParts[instructionPartIndex], out dummy))
                            {
                                // we match the PID function line
                                isPID = true;
                                realInstructionPart = "PID " + instructionParts[instructionPartIndex];
                                break;
                            }
                        }

                        // If no integer follows PID, nothing is skipped and the token continues as
                        // plain text.
                        if (!isPID)
                        {
                            // not a PID
                            skipIndices = 0;
                        }
                    }
                    else if (!instructionPart.StartsWith("%") && SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(instructionPart))
                    {
                        // A token that is not an address but is a known symbol is replaced by the
                        // address it names. An address starting with PID marks a PID reference.
                        // isLocalSymbol keeps the result away from the user function conversion.
                        realInstructionPart = SoMachineBasicContext.Instance.PlcObjects.GetAddress(instructionPart);
                        isPID = realInstructionPart.StartsWith("PID", StringComparison.OrdinalIgnoreCase);
                        isLocalSymbol = true;
                    }
                }

                // Every other token, including an empty one, is converted to the internal user
                // function format using the relations collected above.
                if (!isLocalSymbol)
                {
                    realInstructionPart = InstructionValidator.UserToInternalUdfFormat(realInstructionPart, udfRelations, true);
                }

                // Only text starting with %, or a PID reference, is parsed as an operand. Anything
                // else is handled at the end of the loop as a constant or a separator.
                if (realInstructionPart.StartsWith("%") || isPID)
                {
                    // this is an address
                    var simpleOperand = new SimpleOperand(realInstructionPart);
                    // Variables split into ranges, indexed forms and plain addresses. Function
                    // blocks are handled by the else-if branch further down, and other operands
                    // add nothing.
                    if (simpleOperand.IsVariable)
                    {
                        var operandVariable = simpleOperand.Variable;
                        if (operandVariable.IsRange)
                        {
                            // For a range on a bit (forcing is an example where bit variables are displayed inside a grid)
                            bool hasDerivedFb;
                            // A range is expanded only when the context's PlcObjects already
                            // contains its full address. The derived-block flag it reports is not
                            // used.
                            if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(realInstructionPart, out hasDerivedFb))
                            {
                                // The text is split on colons. For text A:n it needs exactly two
                                // segments, where n parses as an integer and A yields an index.
                                // The first segment becomes rangeVariable.
                                var segment = realInstructionPart.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                                int bitIndex;
                                int dummy1;
                                if (segment.Length == 2 && int.TryParse(segment[1], out bitIndex) && AddressParser.ExtractIndexFromVariable(segment[0], out dummy1))
                                {
                                    var rangeVariable = segment[0];
                                    // index holds the list length before this token, so the bits
                                    // of this range land where the token appears.
                                    var index = monitoredObjects.Count;
                                    // With displayAllBits, one entry is made for each variable
                                    // from GetVariablesInRange that resolves to an object. This
                                    // happens only if the text is a valid bit string or range
                                    // variable.
                                    if (displayAllBits)
                                    {
                                        // Display all bits of a E variable
                                        if (OperandTypeHelpers.IsValidBitString(realInstructionPart) ||
                                            OperandTypeHelpers.IsValidRangeVariable(realInstructionPart))
                                        {
                                            if (forWatchList)
                                            {
                                                // For a watch list, the entries are collected first
                                                // and inserted as one block, keeping the order that
                                                // GetVariablesInRange returns.
                                                var variablesInRange = new List<MonitoredObjectViewModel>();
                                                foreach (var variableInRange in operandVariable.GetVariablesInRange())
                                                {
                                                    var objectInRange = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(variableInRange, false, true);
                                                    if (objectInRange != null)
                                                    {
                                                        variablesInRange.Add(new MonitoredObjectViewModel(parentRung, objectInRange, variableInRange, operandVariable, true));
                                                    }
                                                }

                                                monitoredObjects.InsertRange(index, variablesInRange);
                                            }
                                            else
                                            {
                                                foreach (var variableInRange in operandVariable.GetVariablesInRange())
                                                {
                                                    var objectInRange = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(variableInRange, false, true);
                                                    if (objectInRange != null)
                                                    {
                                                        // Each entry is inserted at the same position, so
                                                        // later variables end up before earlier ones.
                                                        // Variables v1, v2, v3 come out as v3, v2, v1.
                                                        monitoredObjects.Insert(index, new MonitoredObjectViewModel(parentRung, objectInRange, variableInRange, operandVariable, true));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without displayAllBits, a single entry stands for the
                                        // whole range. It is looked up by the text before the
                                        // colon.
                                        var objectInRange = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(rangeVariable, false, true);
                                        if (objectInRange != null)
                                        {
                                            // With constants included, the entry keeps the full
                                            // text with its colon part. Otherwise only the range
                                            // variable text is used.
                                            if (includeConstants)
                                            {
                                                monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, objectInRange, realInstructionPart, operandVariable, true));
                                            }
                                            else
                                            {
                                                monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, objectInRange, rangeVariable, operandVariable, true));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (operandVariable.IsIndex)
                        {
                            // An indexed form such as A[B] splits on both brackets into A and B.
                            // Empty pieces are dropped, so the trailing bracket adds no token.
                            var tokens = realInstructionPart.Split(new[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
                            if (tokens.Length > 0)
                            {
                                // index counts tokens from 1, so the second of exactly two tokens
                                // can be recognised as the index variable.
                                var index = 0;
                                foreach (var token in tokens)
                                {
                                    index++;
                                    bool hasDerivedFb;
                                    // Tokens that are not addresses known to the context's
                                    // PlcObjects produce no entry.
                                    if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(token, out hasDerivedFb))
                                    {
                                        var objectInRange = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(token, false, true);
                                        if (objectInRange != null)
                                        {
                                            // The index variable is framed by [ and ] entries when
                                            // constants are included, or preceded by a / separator
                                            // otherwise. It is created with true as the last
                                            // constructor argument, while the indexed object gets
                                            // false.
                                            if (index == 2 && tokens.Length == 2)
                                            {
                                                if (includeConstants)
                                                {
                                                    monitoredObjects.Add(new MonitoredObjectViewModel("["));
                                                    monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, objectInRange, token, operandVariable, true));
                                                    monitoredObjects.Add(new MonitoredObjectViewModel("]"));
                                                }
                                                else
                                                {
                                                    monitoredObjects.Add(new MonitoredObjectViewModel("/"));
                                                    monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, objectInRange, token, operandVariable, true));
                                                }
                                            }
                                            else
                                            {
                                                monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, objectInRange, token, operandVariable, false));
                                            }
                                        }
                                    }
                                }

                                // A memory bit indexed form also adds an entry for the whole
                                // expression, framed by parentheses, after its parts.
                                if (simpleOperand.OperandType == SimpleOperandType.MemoryBitIndex)
                                {
                                    monitoredObjects.Add(new MonitoredObjectViewModel("("));
                                    monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, realInstructionPart, operandVariable, true));
                                    monitoredObjects.Add(new MonitoredObjectViewModel(")"));
                                }
                            }
                        }
                        else
                        {
                            // get the object related to the associated address
                            var monitoredObject = GetMonitoredObject(realInstructionPart);
                            // An address that resolves to no object adds nothing.
                            if (monitoredObject != null)
                            {
                                // Objects implementing IMonitorableObject2 decide for themselves.
                                // If CanBeMonitored is true, a live entry is added. Otherwise a
                                // constant entry with the original token text is added, but only
                                // when constants are wanted and IsConsideredAsConstant is true.
                                var monitorableObject = monitoredObject as IMonitorableObject2;
                                if (monitorableObject != null)
                                {
                                    if (monitorableObject.CanBeMonitored)
                                    {
                                        monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, monitoredObject, realInstructionPart, operandVariable, true));
                                    }
                                    else if (includeConstants && monitorableObject.IsConsideredAsConstant)
                                    {
                                        monitoredObjects.Add(new MonitoredObjectViewModel(instructionPart));
                                    }
                                }
                                else
                                {
                                    // Other objects are added in every case except a PID reference
                                    // outside a watch list.
                                    if (!isPID || forWatchList)
                                    {
                                        monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, monitoredObject, realInstructionPart, operandVariable, true));
                                    }
                                }
                            }
                        }
                    }
                    else if (simpleOperand.IsFunctionBlock)
                    {
                        // Function blocks follow the same resolution, with the parsed
                        // FunctionBlock passed to the entry in place of the variable.
                        var operandFunctionBlock = simpleOperand.FunctionBlock;

                        // get the object related to the associated address
                        var monitoredObject = GetMonitoredObject(realInstructionPart);
                        if (monitoredObject != null)
                        {
                            var monitorableObject = monitoredObject as IMonitorableObject2;
                            if (monitorableObject != null)
                            {
                                if (monitorableObject.CanBeMonitored)
                                {
                                    monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, monitoredObject, realInstructionPart, operandFunctionBlock, true));
                                }
                                else if (includeConstants && monitorableObject.IsConsideredAsConstant)
                                {
                                    monitoredObjects.Add(new MonitoredObjectViewModel(instructionPart));
                                }
                            }
                            else
                            {
                                // A step counter is added only when it has a dotted member. As
                                // above, a PID reference is added only for a watch list.
                                if ((simpleOperand.OperandType != SimpleOperandType.StepCounterFunctionBlock || realInstructionPart.Contains(".")) && (!isPID || forWatchList))
                                {
                                    monitoredObjects.Add(new MonitoredObjectViewModel(parentRung, monitoredObject, realInstructionPart, operandFunctionBlock, true));
                                }
                            }
                        }
                    }
                }
                else if (includeConstants)
                {
                    // With constants included, any non-address token becomes a constant entry that
                    // shows the original token text, not the converted one.
                    monitoredObjects.Add(new MonitoredObjectViewModel(instructionPart));
                }
                else
                {
                    // forget the separator when accumulated value is constant
                    if (monitoredObjects.Any() && !monitoredObjects.Last().IsConstant)
                    {
                        // Otherwise a / separator marks the gap between operands. None is added at
                        // the start of the list or directly after an entry that reports
                        // IsConstant.
                        monitoredObjects.Add(new MonitoredObjectViewModel("/"));
                    }
                }

                // This increment happens only for processed tokens. Skipped tokens were already
                // counted during the PID lookahead.
                instructionPartIndex++;
            }

            // Remove the last element
            if (!includeConstants && monitoredObjects.Any() && monitoredObjects.Last().IsConstant)
            {
                monitoredObjects.RemoveAt(monitoredObjects.Count - 1);
            }

            // The list is returned as built. An empty instructionParts gives an empty list.
            return monitoredObjects;
        }

        /// <summary>
        /// Gets the monitored object from the IEC address.
        /// </summary>
        /// <param name="address">The monitored object address.</param>
        /// <param name="customSymbols">if set to <c>true</c> [custom symbols].</param>
        /// <returns>The monitored object from the IEC address.</returns>
        public static BasePlcObject GetMonitoredObject(string address, bool customSymbols = false)
        {
            // The first lookup goes to the context's PlcObjects, passing customSymbols and true.
            var monitoredObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(address, customSymbols, true);
            // A miss, or a hit on a user-defined block itself, starts a search through the members
            // of user-defined function block instances.
            if (monitoredObject == null || monitoredObject is UserDefineFunctionBlock)
            {
                // Search in all UDFB instances
                UserDefineFunctionBlock udfb = monitoredObject as UserDefineFunctionBlock;
                // If a block was found, the search is limited to that instance. On a miss, every
                // user-defined block of the current project is scanned, and the first instance in
                // list order with a matching member wins.
                var udfbInstances = udfb != null ? new List<UserDefineFunctionBlock> { udfb } : SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.ToList();
                foreach (var instance in udfbInstances)
                {
                    // Parameters
                    foreach (var udfbParameter in instance.Parameters)
                    {
                        // A parameter matches by compiled address. It also matches by instance
                        // address, a dot and its displayed address minus the first character, or
                        // by any text starting with that form followed by :X. For instance U and
                        // displayed address xIN, both U.IN and U.IN:X3 match.
                        var isMatchingAddress = !string.IsNullOrEmpty(udfbParameter.CompiledAddress) && address.Equals(udfbParameter.CompiledAddress);
                        // Substring(1) throws ArgumentOutOfRangeException for an empty
                        // DisplayedAddress, so every parameter needs a displayed address of at
                        // least one character.
                        var pName = udfbParameter.DisplayedAddress.Substring(1);
                        var parameterNameWithFBDependance = string.Format("{0}.{1}", instance.Address, pName);
                        var parameterNameEXWithFBDependance = string.Format("{0}:X", parameterNameWithFBDependance);
                        var doesMatchExplicitNotation = address.Equals(parameterNameWithFBDependance) || address.StartsWith(parameterNameEXWithFBDependance);
                        if (isMatchingAddress || doesMatchExplicitNotation)
                        {
                            return udfbParameter;
                        }
                    }

                    // Vars
                    foreach (var udfbVariable in instance.Variables)
                    {
                        // Variables use the same matching rules as parameters and are checked only
                        // after all parameters of the instance.
                        var isMatchingAddress = !string.IsNullOrEmpty(udfbVariable.CompiledAddress) && address.Equals(udfbVariable.CompiledAddress);
                        var pName = udfbVariable.DisplayedAddress.Substring(1);
                        var varNameWithFBDependance = string.Format("{0}.{1}", instance.Address, pName);
                        var varNameEXWithFBDependance = string.Format("{0}:X", varNameWithFBDependance);
                        var doesMatchExplicitNotation = address.Equals(varNameWithFBDependance) || address.StartsWith(varNameEXWithFBDependance);
                        if (isMatchingAddress || doesMatchExplicitNotation)
                        {
                            return udfbVariable;
                        }
                    }

                    // Word outputs
                    foreach (var output in instance.OutputObjects)
                    {
                        // Word outputs match only by compiled address, with no dotted form.
                        if (address.Equals(output.CompiledAddress))
                        {
                            return output;
                        }
                    }

                    // Outputs (discrete, array of X)
                    var bitIndex = 0;
                    // Discrete outputs match by instance address, a dot and the output name.
                    // bitIndex counts the outputs passed so far, so the third entry of Outputs
                    // resolves to index 2 of OutputObjects through GetOutputObjectFromIndex.
                    foreach (var output in instance.Outputs)
                    {
                        var doesMatchExplicitNotation = address.Equals(string.Format("{0}.{1}", instance.Address, output.Name));
                        if (doesMatchExplicitNotation)
                        {
                            monitoredObject = InputOutputObjectHelper.GetOutputObjectFromIndex(instance.OutputObjects, bitIndex);
                            return monitoredObject;
                        }

                        bitIndex++;
                    }
                }
            }

            // If the member search found nothing, or was not needed, the first lookup's result is
            // returned. That is a regular object, null, or the user-defined block itself.
            return monitoredObject;
        }

        /// <summary>
        /// Retrieves the parameters of a given function block.
        /// </summary>
        /// <param name="functionBlock">The ID of the function block.</param>
        /// <param name="fromProgramOnly">if set to <c>true</c> [from program only].</param>
        /// <returns>List of Function block parameters.</returns>
        public static List<string> GetFunctionBlockParameters(string functionBlock, bool fromProgramOnly = false)
        {
            // Each case appends member expressions made of the block text, a dot and an upper-case
            // suffix. A true fromProgramOnly drops the members guarded by its checks.
            var monitorableParameters = new List<string>();
            // The type comes from the text alone. A type that matches no case returns an empty
            // list, as does a generic or user-defined block whose instance is not found.
            var operandType = OperandTypeHelpers.ItsOperandType(functionBlock);
            switch (operandType)
            {
                // A timer lists .V and .P, plus .Q when fromProgramOnly is false, so a full
                // listing has three entries.
                case SimpleOperandType.TimerFunctionBlock:
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.V", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.P", functionBlock));
                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.Q", functionBlock));
                    }

                    break;
                // Schedule blocks list all nine members whatever the value of fromProgramOnly.
                case SimpleOperandType.ScheduleFunctionBlock:
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.STARTDAY", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.STARTMONTH", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.STARTHOUR", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.STARTMIN", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.ENDDAY", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.ENDMONTH", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.ENDHOUR", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.ENDMIN", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.DOW", functionBlock));
                    break;
                // LIFO/FIFO registers list nothing in program-only mode.
                case SimpleOperandType.LifoFifoRegisterFunctionBlock:
                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.I", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.O", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.E", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.F", functionBlock));
                    }

                    break;
                case SimpleOperandType.CounterFunctionBlock:
                    // The word or double word form is chosen from the instance's UseDoubleWord. A
                    // lookup that does not return an IDoubleWordFunctionBlock gives the word form.
                    var fbInstance = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(functionBlock, true, true) as IDoubleWordFunctionBlock;
                    if (fbInstance != null && fbInstance.UseDoubleWord)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.VD", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.PD", functionBlock));
                    }
                    else
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.V", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.P", functionBlock));
                    }

                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.D", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.E", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.F", functionBlock));
                    }

                    break;
                case SimpleOperandType.FastCounterFunctionBlock:
                    // fbInstance reuses the variable declared in the counter case. C# switch
                    // sections share one scope, and this case assigns it afresh before reading it.
                    fbInstance = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(functionBlock, true, true) as IDoubleWordFunctionBlock;
                    if (fbInstance != null && fbInstance.UseDoubleWord)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.VD", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.PD", functionBlock));
                    }
                    else
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.V", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.P", functionBlock));
                    }

                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.D", functionBlock));
                    }

                    break;
                case SimpleOperandType.HighSpeedCounterFunctionBlock:
                    // The high speed counter instance is looked up once and reused for the mode
                    // test and the reflex output checks.
                    var hscInstance = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(functionBlock, true, true) as HighSpeedCounter;
                    // In a full listing, a unit counter gets only its current value here. In every
                    // other case, including every program-only listing, the value, preset, both
                    // thresholds, TH0 and TH1 are listed.
                    if (!fromProgramOnly && hscInstance != null && hscInstance.Type == HscTypeEnum.UnitCounter)
                    {
                        monitorableParameters.Add(hscInstance.UseDoubleWord ? string.Format(CultureInfo.InvariantCulture, "{0}.VD", functionBlock) : string.Format(CultureInfo.InvariantCulture, "{0}.V", functionBlock));
                    }
                    else
                    {
                        if (hscInstance != null && hscInstance.UseDoubleWord)
                        {
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.VD", functionBlock));
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.PD", functionBlock));
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.S0D", functionBlock));
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.S1D", functionBlock));

                            // The capture member, .CD or .C, appears only in a full listing.
                            if (!fromProgramOnly)
                            {
                                monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.CD", functionBlock));
                            }
                        }
                        else
                        {
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.V", functionBlock));
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.P", functionBlock));
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.S0", functionBlock));
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.S1", functionBlock));

                            if (!fromProgramOnly)
                            {
                                monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.C", functionBlock));
                            }
                        }

                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.TH0", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.TH1", functionBlock));
                    }

                    // A full listing adds .U and .F, .T for a unit counter, .R when reflex output
                    // 0 is activated, and .S when reflex output 1 is activated. A single-word,
                    // non-unit counter with only reflex 0 activated lists V, P, S0, S1, C, TH0,
                    // TH1, U, F, R.
                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.U", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.F", functionBlock));
                        if (hscInstance != null)
                        {
                            if (hscInstance.Type == HscTypeEnum.UnitCounter)
                            {
                                monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.T", functionBlock));
                            }

                            if (hscInstance.ReflexOutputs.Any(ro => ro.Index == 0u && ro.Activated))
                            {
                                monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.R", functionBlock));
                            }

                            if (hscInstance.ReflexOutputs.Any(ro => ro.Index == 1u && ro.Activated))
                            {
                                monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.S", functionBlock));
                            }
                        }
                    }

                    break;
                case SimpleOperandType.ShiftBitRegisterFunctionBlock:
                    // Sixteen entries, .0 to .15, are listed in every mode.
                    for (var index = 0; index < 16; index++)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", functionBlock, index));
                    }

                    break;
                case SimpleOperandType.DrumControllerFunctionBlock:
                    // Drum controllers list the current step .S and, in a full listing, .F.
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.S", functionBlock));
                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.F", functionBlock));
                    }

                    break;
                case SimpleOperandType.MessageFunctionBlock:
                    // Message blocks list nothing in program-only mode.
                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.D", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.E", functionBlock));
                    }

                    break;
                case SimpleOperandType.PulseFunctionBlock:
                    // Pulse blocks always list .P. .N or .ND, chosen by UseDoubleWord, and .D and
                    // .Q appear only in a full listing.
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.P", functionBlock));
                    fbInstance = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(functionBlock, true, true) as IDoubleWordFunctionBlock;
                    if (fbInstance != null && fbInstance.UseDoubleWord)
                    {
                        if (!fromProgramOnly)
                        {
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.ND", functionBlock));
                        }
                    }
                    else
                    {
                        if (!fromProgramOnly)
                        {
                            monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.N", functionBlock));
                        }
                    }

                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.D", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.Q", functionBlock));
                    }

                    break;
                case SimpleOperandType.PulseWidthModulationFunctionBlock:
                    // Pulse width modulation lists .P and, in a full listing, .R.
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.P", functionBlock));
                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.R", functionBlock));
                    }

                    break;
                case SimpleOperandType.FrequencyGenerator:
                    // .FREQ and .ERRORID are always listed. The three status members appear only
                    // in a full listing.
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.FREQ", functionBlock));
                    monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.ERRORID", functionBlock));
                    if (!fromProgramOnly)
                    {
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.INFREQ", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.BUSY", functionBlock));
                        monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.ERROR", functionBlock));
                    }

                    break;
                case SimpleOperandType.GenericFunctionBlock:
                    {
                        // Generic blocks list every element from GetMonitorableElements in any
                        // mode. Visible names are upper-cased, the form that TryParseFunctionBlock
                        // compares against.
                        var fbElementInstance = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(functionBlock, true, true) as IFunctionBlockMonitorable;
                        if (fbElementInstance != null)
                        {
                            fbElementInstance.GetMonitorableElements().ToList().ForEach(item => monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", functionBlock, item.VisibleName.ToUpperInvariant())));
                        }

                        break;
                    }

                case SimpleOperandType.UserDefineFunctionBlock:
                    {
                        // The instance is found by exact address. SingleOrDefault throws if two
                        // instances share it.
                        var udfbInstance = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.SingleOrDefault(i => i.Address == functionBlock);
                        if (udfbInstance != null)
                        {
                            // Parameters come first, then outputs, then variables. These are the
                            // same dotted names that GetMonitoredObject matches, and parameters
                            // and variables drop the first character of their displayed address.
                            foreach (var param in udfbInstance.Parameters)
                            {
                                monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", functionBlock, param.DisplayedAddress.Substring(1)));
                            }

                            foreach (var output in udfbInstance.Outputs)
                            {
                                monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", functionBlock, output.Name));
                            }

                            foreach (var variable in udfbInstance.Variables)
                            {
                                monitorableParameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", functionBlock, variable.DisplayedAddress.Substring(1)));
                            }
                        }

                        break;
                    }
            }

            return monitorableParameters;
        }

        /// <summary>
        /// Try to parse a SoMachine Motion function block.
        /// </summary>
        /// <param name="monitoringExpression">The monitoring variable.</param>
        /// <param name="functionBlock">The corresponding SoMachine Motion function block.</param>
        /// <param name="functionBlockElement">The corresponding element of the function block.</param>
        /// <returns><c>true</c> if the name corresponds to a known SoMachine Motion function block.</returns>
        private static bool TryParseFunctionBlock(string monitoringExpression, out IFunctionBlock functionBlock, out IFunctionBlockElement functionBlockElement)
        {
            // Both out values are assigned on every path. functionBlock can be non-null even when
            // the method returns false.
            functionBlockElement = null;

            // split the FB instance in FB type and instance
            var tokens = monitoringExpression.Split('.');
            // Split never returns an empty array for a non-null string, so tokens[0] always
            // exists; it is the whole text when there is no dot.
            var variableName = tokens[0];

            // A member is taken only when there is exactly one dot. A.B.C yields no member, so the
            // method returns false.
            var stFbParameter = tokens.Length == 2 ? tokens[1] : string.Empty;
            // The factory creates the block from the text before the first dot.
            functionBlock = FunctionBlockFactoryManager.Instance.CreateSingle(variableName);

            if (functionBlock != null && !string.IsNullOrEmpty(stFbParameter))
            {
                var parameter = functionBlock.AllElements;
                // The member text is compared case-sensitively with each element's upper-cased
                // visible name. A.Q matches an element named q or Q, while A.q matches neither.
                // SingleOrDefault throws if two elements upper-case to the same name.
                functionBlockElement = parameter.SingleOrDefault(item => stFbParameter.Equals(item.VisibleName.ToUpperInvariant()));
                // The method returns true only when the block was created and exactly one element
                // matched.
                return functionBlockElement != null;
            }

            return false;
        }
    }
}
