using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// The languages of the application and the user's preferred one (kept in PreferedLanguage.txt in the
    /// application data folder).
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// The language of the neutral resources.
        /// </summary>
        private const string NeutralLanguage = "en";

        /// <summary>
        /// Gets the languages: the neutral one and each culture with a satellite resource folder beside the assembly.
        /// </summary>
        public static IEnumerable<Language> AllLanguages
        {
            get
            {
                var codes = new List<string> { NeutralLanguage };
                string resourcesName = typeof(LanguageHelper).Assembly.GetName().Name + ".resources.dll";
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures).Where(c => !string.IsNullOrEmpty(c.Name)))
                {
                    if (!codes.Contains(culture.Name) && File.Exists(Path.Combine(Path.Combine(baseDirectory, culture.Name), resourcesName)))
                    {
                        codes.Add(culture.Name);
                    }
                }

                return codes.Select(c => new Language(c, CultureInfo.GetCultureInfo(c).NativeName)).ToList();
            }
        }

        private static string PreferedLanguagePath
        {
            get { return Path.Combine(ApplicationPathHelper.GetApplicationDataPath(), "PreferedLanguage.txt"); }
        }

        /// <summary>
        /// Stores the preferred language (applied at the next start).
        /// </summary>
        /// <param name="code">The culture name of the language.</param>
        public static void StorePreferedLanguage(string code)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PreferedLanguagePath));
            File.WriteAllText(PreferedLanguagePath, code ?? string.Empty);
        }

        /// <summary>
        /// Retrieves the preferred language: the stored one, else the user's UI culture.
        /// </summary>
        public static CultureInfo RetrievePreferedLanguage()
        {
            if (File.Exists(PreferedLanguagePath))
            {
                try
                {
                    return CultureInfo.GetCultureInfo(File.ReadAllText(PreferedLanguagePath).Trim());
                }
                catch (CultureNotFoundException)
                {
                    // an unknown stored name falls back to the UI culture
                }
            }

            return CultureInfo.CurrentUICulture;
        }
    }
}
