using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.IlInstructionTranslators
{
    /// <summary>
    /// Translates the IL lines of a POU into the lines sent to the code generator, and lines read back
    /// from the controller into the lines the editor shows. The context (each translated line of each POU
    /// with the line it came from) is shared by all managers until <see cref="ClearContext"/>.
    /// The files name no rewriting rule, so a line is translated into itself.
    /// </summary>
    public class IlInstructionTranslatorManager : IDisposable
    {
        private static readonly Dictionary<IlLadderPou, Dictionary<string, string>> _context =
            new Dictionary<IlLadderPou, Dictionary<string, string>>();

        private static readonly IlInstructionTranslatorManager _instance = new IlInstructionTranslatorManager(null);

        private readonly ProjectDescriptor _projectDescriptor;

        /// <summary>
        /// Creates a manager for the lines of a project.
        /// </summary>
        public IlInstructionTranslatorManager(ProjectDescriptor projectDescriptor)
        {
            _projectDescriptor = projectDescriptor;
        }

        /// <summary>
        /// The manager that owns the shared context.
        /// </summary>
        public static IlInstructionTranslatorManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Translates a line of a POU for the code generator and records it in the context.
        /// </summary>
        public string Translate(IlLadderPou pou, string instructionLine)
        {
            string translation = instructionLine;
            lock (_context)
            {
                Dictionary<string, string> lines;
                if (!_context.TryGetValue(pou, out lines))
                {
                    lines = new Dictionary<string, string>();
                    _context[pou] = lines;
                }
                lines[translation] = instructionLine;
            }
            return translation;
        }

        /// <summary>
        /// Gives back the line a translated line of a POU came from (the line itself when it is not in the context).
        /// </summary>
        public string TranslateBack(IlLadderPou pou, string instructionLine)
        {
            lock (_context)
            {
                Dictionary<string, string> lines;
                string original;
                if (instructionLine != null && _context.TryGetValue(pou, out lines) && lines.TryGetValue(instructionLine, out original))
                {
                    return original;
                }
            }
            return instructionLine;
        }

        /// <summary>
        /// Forgets every translated line.
        /// </summary>
        public void ClearContext()
        {
            lock (_context)
            {
                _context.Clear();
            }
        }

        /// <summary>
        /// Ends the use of the manager; the shared context stays.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
