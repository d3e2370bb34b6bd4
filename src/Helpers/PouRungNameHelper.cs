namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Common.CommonResources;
    using Entities;
    using Entities.Program.Pou;
    using Entities.Program.Pou.Grafcet;
    using Entities.Program.Pou.IlLadder;
    using Microsoft.Practices.ServiceLocation;
    using OperationParser;
    using Parser = JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
    using Services.Program;

    /// <summary>
    /// PouRungNameHelper class - Contains static method to compute all the names of POUs and RUNGs, all logic naming is here
    /// </summary>
    public static class PouRungNameHelper
    {
        /// <summary>
        /// Loop or condition name: instruction type, then its index, for example "If 3".
        /// </summary>
        private const string LoopCondNameFormat = "{0} {1}";

        /// <summary>
        /// Fills the localized template with prefix, name and suffix; prefix or suffix may be null.
        /// </summary>
        public static string PouDisplayedName(ProgramOrganizationUnits programOrganizationUnits, PouType pouType)
        {
            return string.Format(CultureInfo.CurrentUICulture, LocalizationResources.DisplayedNameTemplate, PouPrefix(programOrganizationUnits, pouType), programOrganizationUnits.Name, PouSuffix(programOrganizationUnits));
        }

        public static string PouPrefix(ProgramOrganizationUnits programOrganizationUnits, PouType pouType)
        {
            // Subroutines get no prefix, only the subroutine-number suffix.
            if (pouType == PouType.MainIlLadder || pouType == PouType.UserFunction || pouType == PouType.UserFunctionBlock || pouType == PouType.UserFunctionStructuredText)
            {
                var sr = programOrganizationUnits as Subroutine;
                if (sr != null)
                {
                    return null;
                }

                // Unnamed units use a separate template that shows only the index.
                return string.IsNullOrEmpty(programOrganizationUnits.Name)
                    ? string.Format(CultureInfo.CurrentUICulture, LocalizationResources.PouIndexWithoutNameTemplate, programOrganizationUnits.PouIndex)
                    : string.Format(CultureInfo.CurrentUICulture, LocalizationResources.PouIndexTemplate, programOrganizationUnits.PouIndex);
            }

            if (pouType == PouType.Grafcet)
            {
                return string.IsNullOrEmpty(programOrganizationUnits.Name)
                    ? string.Format(CultureInfo.CurrentUICulture, LocalizationResources.DefaultGrafcetStepName, ((GrafcetStepPou)programOrganizationUnits).StepNumber)
                    : string.Format(CultureInfo.CurrentUICulture, LocalizationResources.GrafcetStepIndexTemplate, ((GrafcetStepPou)programOrganizationUnits).StepNumber);
            }

            return null;
        }

        public static string PouSuffix(ProgramOrganizationUnits programOrganizationUnits)
        {
            var sr = programOrganizationUnits as Subroutine;
            if (sr == null)
            {
                return null;
            }

            // Invariant culture here, unlike the prefix, which uses the current UI culture.
            return string.Format(CultureInfo.InvariantCulture, LocalizationResources.SrNumberTemplate, sr.Number).InsideParenthesis();
        }

        private static string GetLoopOrCondName(RungEntity rungEntity)
        {
            var ilLadderIndexService = ServiceLocator.Current.GetInstance<ILoopsAndConditionsIndexService>();
            // Then relations are dropped and the rest are ordered by type, so the first entry is
            // If or For when present.
            var data = ilLadderIndexService.GetRelations(rungEntity)
                    .Where(relation => relation.InstructionType != Parser.InstructionType.Then)
                    .OrderBy(relation => relation.InstructionType).ToList();

            if (!data.Any())
            {
                return string.Empty;
            }

            // For a rung, there is only If, Then and End If or For and EndFor loop couple
            return string.Format(LoopCondNameFormat, data.First().InstructionType, data.First().Index);
        }

        /// <summary>
        /// /2 - <rungName> pattern if a non empty rungName is provided
        /// 3 - final rung displayed name
        /// </summary>
        /// <param name="rungEntity">The rung entity.</param>
        /// <param name="parentPouType">Type of the parent pou.</param>
        /// <returns>
        /// /3 - Standard displayed name
        /// </returns>
        public static string RungDisplayedName(RungEntity rungEntity, PouType parentPouType) // - final rung displayed name
        {
            // 1 - <rungIndex> pattern
            string displayedName = RungTextBefore(rungEntity, parentPouType);

            if (!string.IsNullOrEmpty(rungEntity.Name))
            {
                displayedName += rungEntity.Name;
            }

            return displayedName;
        }

        public static string RungTextBefore(RungEntity rungEntity, PouType parentPouType)
        {
            string displayedName = RungDisplayedIndex(rungEntity, parentPouType);

            if (!string.IsNullOrEmpty(rungEntity.Name))
            {
                displayedName += " - ";
            }

            return displayedName;
        }

        /// <summary>
        /// A loop or condition label takes precedence over the numeric rung index.
        /// </summary>
        public static string RungDisplayedIndex(RungEntity rungEntity, PouType parentPouType)
        {
            // Check if a condition or a loop has to be displayed
            string loopOrConditionDescriptor = GetLoopOrCondName(rungEntity);
            if (!string.IsNullOrEmpty(loopOrConditionDescriptor))
            {
                return loopOrConditionDescriptor;
            }

            // Classical displayed index
            if (parentPouType == PouType.GrafcetTransition)
            {
                // Grafcet transition are identified with transition N+1
                return string.Format(LocalizationResources.TransitionIndexTemplateShort, rungEntity.RungIndex + 1);
            }

            return string.Format(LocalizationResources.RungIndexTemplateShort, rungEntity.RungIndex);
        }
    }
}
