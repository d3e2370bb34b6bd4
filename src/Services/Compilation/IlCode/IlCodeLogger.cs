using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode
{
    /// <summary>
    /// Collects the translated IL lines of the sections in their compile order, each section opened by a
    /// "#" comment line (which the compiler skips) naming its number and kind.
    /// </summary>
    internal sealed class IlCodeLogger : IDisposable
    {
        private readonly bool _traceLines;
        private readonly List<string> _ilLines = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="IlCodeLogger"/> class.
        /// </summary>
        /// <param name="traceLines">Whether the collected lines are also written to the trace when disposed.</param>
        public IlCodeLogger(bool traceLines)
        {
            _traceLines = traceLines;
        }

        /// <summary>Gets the collected lines.</summary>
        public IEnumerable<string> IlLines
        {
            get { return _ilLines; }
        }

        /// <summary>Opens an IL/ladder section.</summary>
        public void OpenIlSection(int sectionNumber)
        {
            _ilLines.Add(string.Format(CultureInfo.InvariantCulture, "# Section {0} IL", sectionNumber));
        }

        /// <summary>Opens the section of a grafcet step of the POU of the given index.</summary>
        public void OpenGrafcetSection(int sectionNumber, ushort pouIndex)
        {
            _ilLines.Add(string.Format(CultureInfo.InvariantCulture, "# Section {0} Grafcet {1}", sectionNumber, pouIndex));
        }

        /// <summary>Adds a line to the open section.</summary>
        public void AddIlLine(string ilLine)
        {
            _ilLines.Add(ilLine);
        }

        /// <summary>Adds lines to the open section.</summary>
        public void AddIlLines(IEnumerable<string> ilLines)
        {
            _ilLines.AddRange(ilLines);
        }

        /// <summary>Closes the open section.</summary>
        public void CloseSection()
        {
        }

        /// <summary>Writes the lines to the trace when asked to.</summary>
        public void Dispose()
        {
            if (_traceLines)
            {
                foreach (var line in _ilLines)
                {
                    Trace.WriteLine(line);
                }
            }
        }
    }
}
