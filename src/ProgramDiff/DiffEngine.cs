namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Compares two lists item by item and gives the edit script that turns the source list into
    /// the destination list. It takes the longest run of equal items, keeps it, and does the same
    /// on what stands before and after it, until no run is left; the rest is replaced, deleted or
    /// added.
    /// </summary>
    public class DiffEngine
    {
        #region Fields

        private readonly List<Tuple<int, int, int>> _matches = new List<Tuple<int, int, int>>();
        private IDiffList _source;
        private IDiffList _dest;
        private DiffStateList _stateList;
        private DiffEngineLevel _level;

        #endregion

        #region Methods

        /// <summary>
        /// Compares <paramref name="source"/> with <paramref name="destination"/>.
        /// </summary>
        /// <returns>The time the comparison took, in seconds.</returns>
        public double ProcessDiff(IDiffList source, IDiffList destination)
        {
            return ProcessDiff(source, destination, DiffEngineLevel.FastImperfect);
        }

        /// <summary>
        /// Compares <paramref name="source"/> with <paramref name="destination"/>; the level says
        /// how many start positions are tried after a run is found.
        /// </summary>
        /// <returns>The time the comparison took, in seconds.</returns>
        public double ProcessDiff(IDiffList source, IDiffList destination, DiffEngineLevel level)
        {
            var start = DateTime.Now;
            _source = source;
            _dest = destination;
            _level = level;
            _matches.Clear();
            _stateList = new DiffStateList(destination.Count());

            var ranges = new Stack<int[]>();
            ranges.Push(new[] { 0, destination.Count() - 1, 0, source.Count() - 1 });
            while (ranges.Count > 0)
            {
                var range = ranges.Pop();
                int destStart = range[0], destEnd = range[1], sourceStart = range[2], sourceEnd = range[3];
                if (destStart > destEnd || sourceStart > sourceEnd)
                {
                    continue;
                }

                int bestDest = -1, bestSource = -1, bestLength = 0;
                for (var destIndex = destStart; destIndex <= destEnd; destIndex++)
                {
                    var maxLength = Math.Min(destEnd - destIndex + 1, sourceEnd - sourceStart + 1);
                    if (maxLength <= bestLength)
                    {
                        break;
                    }

                    var state = _stateList.GetByIndex(destIndex);
                    if (!state.IsValidFor(sourceStart, sourceEnd, maxLength))
                    {
                        FindLongestRun(state, destIndex, destEnd, sourceStart, sourceEnd);
                    }

                    if (state.Status == DiffStatus.Matched)
                    {
                        if (state.Length > bestLength)
                        {
                            bestDest = destIndex;
                            bestSource = state.StartIndex;
                            bestLength = state.Length;
                        }

                        if (_level == DiffEngineLevel.FastImperfect)
                        {
                            destIndex += state.Length - 1;
                        }
                        else if (_level == DiffEngineLevel.Medium)
                        {
                            destIndex += (state.Length - 1) / 2;
                        }
                    }
                }

                if (bestLength == 0)
                {
                    continue;
                }

                _matches.Add(Tuple.Create(bestSource, bestDest, bestLength));
                ranges.Push(new[] { destStart, bestDest - 1, sourceStart, bestSource - 1 });
                ranges.Push(new[] { bestDest + bestLength, destEnd, bestSource + bestLength, sourceEnd });
            }

            return (DateTime.Now - start).TotalSeconds;
        }

        /// <summary>
        /// Gives the edit script of the last comparison, in list order.
        /// </summary>
        public List<DiffResultSpan> DiffReport()
        {
            var report = new List<DiffResultSpan>();
            if (_source == null || _dest == null)
            {
                return report;
            }

            int sourceIndex = 0, destIndex = 0;
            foreach (var match in _matches.OrderBy(m => m.Item2))
            {
                AddChanges(report, sourceIndex, match.Item1 - sourceIndex, destIndex, match.Item2 - destIndex);
                report.Add(new DiffResultSpan(DiffResultSpanStatus.NoChange, match.Item1, match.Item2, match.Item3));
                sourceIndex = match.Item1 + match.Item3;
                destIndex = match.Item2 + match.Item3;
            }

            AddChanges(report, sourceIndex, _source.Count() - sourceIndex, destIndex, _dest.Count() - destIndex);
            return report;
        }

        /// <summary>
        /// Records in <paramref name="state"/> the longest run of equal items that starts at
        /// <paramref name="destIndex"/> and stays inside both ranges.
        /// </summary>
        private void FindLongestRun(DiffState state, int destIndex, int destEnd, int sourceStart, int sourceEnd)
        {
            int bestStart = -1, bestLength = 0;
            var maxDestLength = destEnd - destIndex + 1;
            for (var sourceIndex = sourceStart; sourceIndex <= sourceEnd; sourceIndex++)
            {
                if (Math.Min(sourceEnd - sourceIndex + 1, maxDestLength) <= bestLength)
                {
                    break;
                }

                var length = 0;
                while (sourceIndex + length <= sourceEnd && length < maxDestLength
                    && _source.GetByIndex(sourceIndex + length).CompareTo(_dest.GetByIndex(destIndex + length)) == 0)
                {
                    length++;
                }

                if (length > bestLength)
                {
                    bestStart = sourceIndex;
                    bestLength = length;
                }
            }

            state.SetMatch(bestStart, bestLength);
        }

        /// <summary>
        /// Adds the steps for the items between two runs: as many replaced as both sides hold, the
        /// rest deleted from the source or added from the destination.
        /// </summary>
        private static void AddChanges(List<DiffResultSpan> report, int sourceIndex, int sourceLength, int destIndex, int destLength)
        {
            var replaced = Math.Min(sourceLength, destLength);
            if (replaced > 0)
            {
                report.Add(new DiffResultSpan(DiffResultSpanStatus.Replace, sourceIndex, destIndex, replaced));
            }

            if (sourceLength > replaced)
            {
                report.Add(new DiffResultSpan(DiffResultSpanStatus.DeleteSource, sourceIndex + replaced, -1, sourceLength - replaced));
            }

            if (destLength > replaced)
            {
                report.Add(new DiffResultSpan(DiffResultSpanStatus.AddDestination, -1, destIndex + replaced, destLength - replaced));
            }
        }

        #endregion
    }
}
