// Stand-in for the maker's foundations library (JaldeMex.CustomerSoftware.IdqsFoundations.GUIToolKit): the end
// user licence agreement shown to the user, with the clauses specific to some regions. It only holds the texts'
// files; it accepts or activates nothing.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;

namespace JaldeMex.CustomerSoftware.IdqsFoundations.GUIToolKit
{
    /// <summary>The licence agreement and its region-specific clauses.</summary>
    public class Eula
    {
        private readonly List<SpecificClause> _specificClauses = new List<SpecificClause>();

        /// <summary>Creates the agreement over <paramref name="licenseAgreement"/>.</summary>
        public Eula(LicenseAgreement licenseAgreement)
        {
            LicenseAgreement = licenseAgreement;
        }

        /// <summary>The main agreement text.</summary>
        public LicenseAgreement LicenseAgreement { get; private set; }

        /// <summary>Adds a clause that applies in one region.</summary>
        public void AddSpecificClause(SpecificClause specificClause)
        {
            _specificClauses.Add(specificClause);
        }
    }

    /// <summary>The agreement text in one language.</summary>
    public class LicenseAgreement
    {
        /// <summary>Creates the agreement of <paramref name="culture"/>, named <paramref name="name"/>, read from <paramref name="file"/>.</summary>
        public LicenseAgreement(CultureInfo culture, NeutralObject<string> name, FileInfo file)
        {
            Culture = culture;
            Name = name;
            File = file;
        }

        /// <summary>Language of the text.</summary>
        public CultureInfo Culture { get; private set; }

        /// <summary>Name shown for the language.</summary>
        public NeutralObject<string> Name { get; private set; }

        /// <summary>File holding the text.</summary>
        public FileInfo File { get; private set; }
    }

    /// <summary>A clause of the agreement that applies in one region.</summary>
    public class SpecificClause
    {
        /// <summary>Creates the clause of <paramref name="region"/>, named <paramref name="name"/>, read from <paramref name="file"/>.</summary>
        public SpecificClause(RegionInfo region, NeutralObject<string> name, FileInfo file)
        {
            Region = region;
            Name = name;
            File = file;
        }

        /// <summary>Region the clause applies in.</summary>
        public RegionInfo Region { get; private set; }

        /// <summary>Name shown for the region.</summary>
        public NeutralObject<string> Name { get; private set; }

        /// <summary>File holding the text.</summary>
        public FileInfo File { get; private set; }
    }
}
