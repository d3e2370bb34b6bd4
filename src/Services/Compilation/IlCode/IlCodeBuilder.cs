/*
 * Sorts POU code builders into per-category collections as they are added, then returns their IL
 * lines grouped by category or flattened into one list. AddBuilder is the only way in and routes
 * each builder by its runtime type. Main-task builders keep their insertion order, and where the
 * step builders sit in that order splits them into a part before the first step, the steps
 * themselves, and a part after the last step. Clear empties every collection so the instance can
 * be filled again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode
{
    public class IlCodeBuilder
    {
        /// <summary>
        /// Holds both step builders and plain POU builders in the order they were added; that order
        /// alone decides which builders fall before, among or after the steps.
        /// </summary>
        private readonly List<PouCodeBuilder> _mastPouIlCodeBuilders;
        private readonly List<FreePouIlCodeBuilder> _freePouIlCodeBuilders;
        /// <summary>
        /// Only one fast builder is kept: it is null until one is added, replaced by any later one,
        /// and reset to null by Clear.
        /// </summary>
        private FastPouIlCodeBuilder _fastPouIlCodeBuilder;

        private readonly List<EventPouIlCodeBuilder> _eventPouIlCodeBuilders;
        private readonly List<UserFunctionPouIlCodeBuilder> _userFunctionPouIlCodeBuilders;
        private readonly List<UserFunctionBlockPouIlCodeBuilder> _userFunctionBlockPouIlCodeBuilders;

        public IlCodeBuilder()
        {
            _mastPouIlCodeBuilders = new List<PouCodeBuilder>();
            _freePouIlCodeBuilders = new List<FreePouIlCodeBuilder>();
            _eventPouIlCodeBuilders = new List<EventPouIlCodeBuilder>();
            _userFunctionPouIlCodeBuilders = new List<UserFunctionPouIlCodeBuilder>();
            _userFunctionBlockPouIlCodeBuilders = new List<UserFunctionBlockPouIlCodeBuilder>();
        }

        public IEnumerable<IEnumerable<IlLineFormat>> GetFirstMastPousIlLines()
        {
            // convert builders in list for evaluating first step on last step
            // if there is a grafcet in Mast we need to retrieve uploaded variables not in the first and last step
            if (_mastPouIlCodeBuilders.OfType<StepPouIlCodeBuilder>().Any())
            {
                List<PouCodeBuilder> convertedList = _mastPouIlCodeBuilders.ToList();
                // This is the index of the first step builder in the mixed list; with [A, B, S1,
                // C, S2, D] it is 2, so GetRange(0, 2) yields A and B.
                int firstStepPouIndex = _mastPouIlCodeBuilders.IndexOf(_mastPouIlCodeBuilders.OfType<StepPouIlCodeBuilder>().First());

                return convertedList.GetRange(0, firstStepPouIndex).Select(builder => builder.IlLinesFormat);
            }

            // if there is no grafcet in MAST, we retrieve uploaded variables in all Mast POU
            return _mastPouIlCodeBuilders.Select(builder => builder.IlLinesFormat).ToList();
        }

        public IEnumerable<IEnumerable<IlLineFormat>> GetGrafcetMastPousIlLines()
        {
            // Returns every step builder in insertion order, wherever it sits; in the example
            // above that is S1 and S2.
            return _mastPouIlCodeBuilders.OfType<StepPouIlCodeBuilder>().Select(builder => builder.IlLinesFormat);
        }

        public IEnumerable<IEnumerable<IlLineFormat>> GetLastMastPousIlLines()
        {
            // convert builders in list for evaluating first step on last step
            if (_mastPouIlCodeBuilders.OfType<StepPouIlCodeBuilder>().Any())
            {
                List<PouCodeBuilder> convertedList = _mastPouIlCodeBuilders.ToList();
                int lastStepPouIndex = _mastPouIlCodeBuilders.IndexOf(_mastPouIlCodeBuilders.OfType<StepPouIlCodeBuilder>().Last());

                // With [A, B, S1, C, S2, D] the last step S2 is at index 4, so the range starts at
                // 5 with length 6 - 1 - 4 = 1, giving D; if a step is last, the length is 0.
                // Non-step builders between the first and last step, such as C, are returned by
                // none of the three main-task methods.
                return convertedList.GetRange(lastStepPouIndex + 1, _mastPouIlCodeBuilders.Count - 1 - lastStepPouIndex).Select(builder => builder.IlLinesFormat);
            }

            // Without steps, GetFirstMastPousIlLines already returns every main-task builder, so
            // the trailing part is empty.
            return new List<List<IlLineFormat>>();
        }

        public IEnumerable<IEnumerable<IlLineFormat>> GetFreePousIlLines()
        {
            return _freePouIlCodeBuilders.Select(builder => builder.IlLinesFormat);
        }

        public IEnumerable<IlLineFormat> GetFastPouIlLines()
        {
            if (_fastPouIlCodeBuilder == null)
            {
                return new List<IlLineFormat>();
            }

            return _fastPouIlCodeBuilder.IlLinesFormat;
        }

        public IEnumerable<IEnumerable<IlLineFormat>> GetEventPousIlLines()
        {
            return _eventPouIlCodeBuilders.Select(builder => builder.IlLinesFormat);
        }

        public IEnumerable<IEnumerable<IlLineFormat>> GetUserFunctionPousIlLines()
        {
            return _userFunctionPouIlCodeBuilders.Select(builder => builder.IlLinesFormat);
        }

        public IEnumerable<IEnumerable<IlLineFormat>> GetUserFunctionBlockPousIlLines()
        {
            return _userFunctionBlockPouIlCodeBuilders.Select(builder => builder.IlLinesFormat);
        }

        /// <summary>
        /// Concatenates the categories in a fixed order: main-task lines before, among and after
        /// the steps, then free, fast, event, user function and user function block lines.
        /// </summary>
        public IEnumerable<IlLineFormat> GetAllLines()
        {
            var lines = new List<IlLineFormat>();

            lines.AddRange(GetFirstMastPousIlLines().SelectMany(i => i));
            lines.AddRange(GetGrafcetMastPousIlLines().SelectMany(i => i));
            lines.AddRange(GetLastMastPousIlLines().SelectMany(i => i));
            lines.AddRange(GetFreePousIlLines().SelectMany(i => i));
            lines.AddRange(GetFastPouIlLines());
            lines.AddRange(GetEventPousIlLines().SelectMany(i => i));
            lines.AddRange(GetUserFunctionPousIlLines().SelectMany(i => i));
            lines.AddRange(GetUserFunctionBlockPousIlLines().SelectMany(i => i));

            return lines;
        }

        public void Clear()
        {
            _mastPouIlCodeBuilders.Clear();
            _freePouIlCodeBuilders.Clear();
            _fastPouIlCodeBuilder = null;
            _eventPouIlCodeBuilders.Clear();
            _userFunctionPouIlCodeBuilders.Clear();
            _userFunctionBlockPouIlCodeBuilders.Clear();
        }

        /// <summary>
        /// The first matching type test wins, so a builder matching several tests lands only in the
        /// first list checked. Step builders are tested before the general PouIlCodeBuilder test
        /// and both go to the main-task list, and a builder matching none of the tests is not
        /// stored.
        /// </summary>
        public void AddBuilder(PouCodeBuilder pouIlCodeBuilder)
        {
            if (pouIlCodeBuilder is StepPouIlCodeBuilder)
            {
                _mastPouIlCodeBuilders.Add((PouCodeBuilder)pouIlCodeBuilder);
                return;
            }

            if (pouIlCodeBuilder is FastPouIlCodeBuilder)
            {
                _fastPouIlCodeBuilder = (FastPouIlCodeBuilder)pouIlCodeBuilder;
                return;
            }

            if (pouIlCodeBuilder is FreePouIlCodeBuilder)
            {
                _freePouIlCodeBuilders.Add((FreePouIlCodeBuilder)pouIlCodeBuilder);
                return;
            }

            if (pouIlCodeBuilder is EventPouIlCodeBuilder)
            {
                _eventPouIlCodeBuilders.Add((EventPouIlCodeBuilder)pouIlCodeBuilder);
                return;
            }

            if (pouIlCodeBuilder is UserFunctionBlockPouIlCodeBuilder)
            {
                _userFunctionBlockPouIlCodeBuilders.Add((UserFunctionBlockPouIlCodeBuilder)pouIlCodeBuilder);
                return;
            }

            if (pouIlCodeBuilder is UserFunctionPouIlCodeBuilder)
            {
                _userFunctionPouIlCodeBuilders.Add((UserFunctionPouIlCodeBuilder)pouIlCodeBuilder);
                return;
            }

            if (pouIlCodeBuilder is PouIlCodeBuilder)
            {
                _mastPouIlCodeBuilders.Add((PouCodeBuilder)pouIlCodeBuilder);
            }
        }
    }
}
