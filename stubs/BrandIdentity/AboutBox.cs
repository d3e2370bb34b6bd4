// Stand-in for the maker's branding library (JaldeMex.BrandIdentity.AboutBox): what the About box shows
// (product name, version, icon, copyright, component versions). Plain holders; no box is shown. Called members only.
using System;
using System.Collections.Generic;

namespace JaldeMex.BrandIdentity.AboutBox
{
    /// <summary>Copyright of the product.</summary>
    public interface ICopyrightInfo
    {
        /// <summary>Company holding the copyright.</summary>
        string Company { get; }

        /// <summary>Copyright text.</summary>
        string Copyright { get; }
    }

    /// <summary>What the About box shows of the product.</summary>
    public interface ISoftwareInfo
    {
        /// <summary>Product name.</summary>
        string Name { get; }

        /// <summary>Product version.</summary>
        string Version { get; }

        /// <summary>Product icon.</summary>
        Uri IconUri { get; }

        /// <summary>Copyright.</summary>
        ICopyrightInfo CopyrightInfo { get; }

        /// <summary>Components and their versions.</summary>
        ICollection<SoftwareComponentInfo> Subcomponents { get; }
    }

    /// <summary>Copyright of the product.</summary>
    public class CopyrightInfo : ICopyrightInfo
    {
        /// <summary>Creates the copyright of <paramref name="company"/>.</summary>
        public CopyrightInfo(string company, string copyright)
        {
            Company = company;
            Copyright = copyright;
        }

        /// <summary>Company holding the copyright.</summary>
        public string Company { get; private set; }

        /// <summary>Copyright text.</summary>
        public string Copyright { get; private set; }
    }

    /// <summary>A component of the product and its version.</summary>
    public class SoftwareComponentInfo
    {
        /// <summary>Creates the component <paramref name="name"/> at <paramref name="version"/>.</summary>
        public SoftwareComponentInfo(string name, string version)
        {
            Name = name;
            Version = version;
        }

        /// <summary>Component name.</summary>
        public string Name { get; private set; }

        /// <summary>Component version.</summary>
        public string Version { get; private set; }
    }

    /// <summary>What the About box shows of the product.</summary>
    public class SoftwareInfo : ISoftwareInfo
    {
        private readonly List<SoftwareComponentInfo> _subcomponents = new List<SoftwareComponentInfo>();

        /// <summary>Creates the information of the product <paramref name="name"/> at <paramref name="version"/>.</summary>
        public SoftwareInfo(string name, string version, Uri iconUri)
        {
            Name = name;
            Version = version;
            IconUri = iconUri;
        }

        /// <summary>Product name.</summary>
        public string Name { get; private set; }

        /// <summary>Product version.</summary>
        public string Version { get; private set; }

        /// <summary>Product icon.</summary>
        public Uri IconUri { get; private set; }

        /// <summary>Product description.</summary>
        public string Description { get; set; }

        /// <summary>Copyright.</summary>
        public ICopyrightInfo CopyrightInfo { get; set; }

        /// <summary>Components and their versions.</summary>
        public ICollection<SoftwareComponentInfo> Subcomponents
        {
            get { return _subcomponents; }
        }
    }
}
