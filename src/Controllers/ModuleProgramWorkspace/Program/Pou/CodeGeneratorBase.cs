/*
 * Rewrites an instruction string so that each displayed user function block address in it is
 * replaced by the value mapped to that address in the current POU's relations. It returns the
 * instruction unchanged when no such address appears, and throws when an address substring is
 * found but no key matches at a name boundary.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou
{
    public class CodeGeneratorBase
    {
        public static string ConvertUserFunctionBlockFromDisplayedAddress(ProjectDescriptor projectDescriptor, Guid pouId, string instruction)
        {
            // This cheap substring test skips the relation lookup entirely for ordinary
            // instructions.
            if (projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.Any(u => instruction.Contains(u.Address)))
            {
                var udfRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(pouId, true);

                var props = new StringBuilder();

                // Keys are joined longest first, so the regex alternation tries the longer of two
                // overlapping addresses before the shorter.
                foreach (var key in udfRelations.Keys.Where(a => instruction.Contains(a)).OrderByDescending(a => a.Length))
                {
                    props.AppendFormat("|{0}", key);
                }

                // Drops the leading "|". This needs at least one contained key; with none, the
                // builder is empty and this removal throws.
                props.Remove(0, 1);

                // After the captured address there must be either the end of the string or a
                // non-identifier character, so a key is not matched at the start of a longer name.
                var reg = new Regex(string.Format(@"(?<{1}>({0}))($|[^A-Za-z0-9_])", props, "address"));

                if (reg.IsMatch(instruction))
                {
                    return reg.Replace(instruction, match =>
                        {
                            string address = match.Groups["address"].Value;
                            // The replacement is applied inside the whole match, so the trailing
                            // delimiter is kept.
                            return match.Value.Replace(address, udfRelations[address]);
                        });
                }
                throw new InvalidOperationException();
            }

            return instruction;
        }
    }
}
