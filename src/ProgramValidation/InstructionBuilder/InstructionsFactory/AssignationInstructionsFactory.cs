/*
 * Builds the validation patterns for assignments of the form 'destination := source', optionally
 * preceded by OPER and with the assignment placed between AddOpenBrace and AddCloseBrace parts.
 * BuildRegex builds thirteen groups, each ended by MemorizeRegex. The first three handle PTO axis,
 * motion table and drive axis parameters. The other ten pair a writable destination object type
 * with the source types allowed for it. BuildOperatorEntities registers one ':=' operator entity
 * that serves every group. Both overrides are protected in a sealed class and are not called here,
 * so the base factory decides when they run.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Assignation.
    /// </summary>
    public sealed class AssignationInstructionsFactory : InstructionsBaseFactory
    {
        #region constructor

        public AssignationInstructionsFactory()
        {
            this.InvalidateAll();
        }

        #endregion

        #region methods

        /// <summary>
        /// Builds regex.
        /// </summary>
#pragma warning disable 109
        protected override void BuildRegex()
        {
            // OPER(%PTOj.Param = %MWi99|%MW[x][d][f]i|%PTOj.Value
            //      %PTOj.Param|%MWi99|%MW[x][d][f]i|%MTj.Param|%DRVj.Param)
            this.AddPart(UnaryOperator, "(OPER)?");

            // The preceding '(OPER)?' part makes the OPER keyword optional. Every group in this
            // method starts with that same part.
            this.AddOpenBrace();

            // The destination must be a PTO axis parameter. The same constant reappears as the
            // last source alternative, so a PTO axis parameter may also be the source.
            this.AddPart(Operand1, InstructionConstants.PtoAxisParameters, true);
            this.AddPart(Operator1, @":=");

            // The source may be a run of digits such as '500', a PTO object such as '%PTO0', a
            // memory word such as '%MW10', a constant word such as '%KW3', or another PTO axis
            // parameter.
            this.AddPart(Operand2, @"\d+");
            this.AddPart(Operand2, @"(%PTO(\d+))", true);
            this.AddPart(Operand2, @"%MW\d+", true);
            this.AddPart(Operand2, @"%KW\d+", true);
            this.AddPart(Operand2, InstructionConstants.PtoAxisParameters, true);

            this.AddCloseBrace();

            this.MemorizeRegex();

            //MotionTable
            //OPER(%MTi.Param = %MWi99|%MW[x][d][f]i|%MTi.Value
            //     %PTOi.Param|%MWi99|%MW[x][d][f]i|%MTi.Param|%DRVi.Param)

            this.AddPart(UnaryOperator, @"(OPER)?");

            this.AddOpenBrace();

            // This group has the same shape as the PTO group, but both sides use motion table
            // parameters and the object alternative is '%MT' plus digits, for example '%MT2'.
            this.AddPart(Operand1, InstructionConstants.PtoMotionTableParameters, true);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, @"\d+");
            this.AddPart(Operand2, @"(%MT(\d+))", true);
            this.AddPart(Operand2, @"%MW\d+", true);
            this.AddPart(Operand2, @"%KW\d+", true);
            this.AddPart(Operand2, InstructionConstants.PtoMotionTableParameters, true);

            this.AddCloseBrace();

            this.MemorizeRegex();
            // %DRVi.Param = %DRVi.Param|%MWi99|%MW[x][d][f]i
            //               %PTOi.Param|%MWi99|%MW[x][d][f]i|%MTi.Param|%DRVi.Param
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // In the drive axis group, the destination and the last source are drive parameters
            // and the object alternative is '%DRV' plus digits. The digit, %MW and %KW sources are
            // the same as in the PTO group.
            this.AddPart(Operand1, InstructionConstants.DriveAxisParameters, true);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, @"\d+");
            this.AddPart(Operand2, @"(%DRV(\d+))", true);
            this.AddPart(Operand2, @"%MW\d+", true);
            this.AddPart(Operand2, @"%KW\d+", true);
            this.AddPart(Operand2, InstructionConstants.DriveAxisParameters, true);

            this.AddCloseBrace();

            this.MemorizeRegex();
            // %M[x]i99 = %M[x]i99
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // From here on, every destination part asks for Write access and every source part
            // asks for ReadWrite access.
            this.AddPart(Operand1, ObjectType.RangeBit, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.RangeBit, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %MW[x+]i = %M[x]i99

            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // Both a word and an indexed word are offered as destinations, and the only source is
            // a bit range.
            this.AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            this.AddPart(Operand1, ObjectType.IndexWord, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.RangeBit, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %MD[x+]i = %M[x]i99

            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // The double-word destinations follow the word group above, again with only a
            // bit-range source.
            this.AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            this.AddPart(Operand1, ObjectType.IndexDoubleWord, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.RangeBit, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %M[x]i99 = %MW[x+]i|%MD[x+]i
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // This group runs the other way: a bit-range destination may take a word, indexed
            // word, double word or indexed double word source.
            this.AddPart(Operand1, ObjectType.RangeBit, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.IndexWord, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.IndexDoubleWord, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %MW[x+]i = %MW[x+]i|%M[x+]w
            //         %PTOj.Param|%MTj.Param|%DRVj.Param
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            this.AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            this.AddPart(Operand1, ObjectType.IndexWord, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.IndexWord, ObjectAccessType.ReadWrite);
            // Besides word and indexed word sources, the word group accepts parameters from all
            // three motion constant sets. Here the third argument is false, while the motion
            // groups above pass true for the same constants.
            this.AddPart(Operand2, InstructionConstants.PtoAxisParameters, false);
            this.AddPart(Operand2, InstructionConstants.PtoMotionTableParameters, false);
            this.AddPart(Operand2, InstructionConstants.DriveAxisParameters, false);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %MD[x+]i = %MD[x+]i|%M[d+]d
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // Double words take only double-word or indexed double-word sources. No bit-range,
            // word or motion parameter source is listed here.
            this.AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            this.AddPart(Operand1, ObjectType.IndexDoubleWord, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.IndexDoubleWord, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %MF[x+]i = %M%[f]i|%MF[x+]i (9999.99|Value$)
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // Float destinations accept only float or indexed float sources. Word and double-word
            // sources are not alternatives in this group.
            this.AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            this.AddPart(Operand1, ObjectType.IndexFloat, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.IndexFloat, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %M[x]i.99 = %M[x]i.99|(%MW[x+]i).9|%M[x+]w.9
            //        9.9
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // A word-range destination takes a plain word or another word range. The indexed kinds
            // allowed in earlier groups are absent here.
            this.AddPart(Operand1, ObjectType.RangeWord, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.RangeWord, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %M[x]i.99 = %M[x]i.99|%M[w+]d.9|%M[x+]w.9 9.9
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // This is the double-word counterpart of the word-range group above.
            this.AddPart(Operand1, ObjectType.RangeDoubleWord, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.RangeDoubleWord, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();

            // %M[x]i.99 = %M[x]i.99|%M[f+]f.9
            this.AddPart(UnaryOperator, "(OPER)?");

            this.AddOpenBrace();

            // This is the float-range counterpart and the last group, so the MemorizeRegex call
            // below ends the method.
            this.AddPart(Operand1, ObjectType.RangeFloat, ObjectAccessType.Write);
            this.AddPart(Operator1, @":=");

            this.AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            this.AddPart(Operand2, ObjectType.RangeFloat, ObjectAccessType.ReadWrite);

            this.AddCloseBrace();

            this.MemorizeRegex();
        }
#pragma warning restore 109

        /// <summary>
        /// Builds operator entities.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // One entity with the Sets operator and ':=' text stands for all thirteen groups. No
            // entity is registered for the OPER prefix.
            this.OperatorEntities.Add(new BinaryInstructionOperatorEntity(BinaryInstructionOperator.Sets, ":=",
                BaseOperatorType.OperatorWithLeftAndRightOperand));
        }

        #endregion
    }
}
