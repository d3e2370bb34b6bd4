/*
 * Takes a snapshot of activation, feed and license settings for the application, and wraps a
 * registration activation service built from an id in the application configuration.
 * `CreateInstance` is the only way to construct it. The other members read through to that
 * service, to configuration, or to a license agreement that is built once and cached. `Dispose`
 * passes disposal on to the wrapped service.
 */
using System;
using System.IO;
using System.Globalization;
using JaldeMex.CustomerSoftware.IdqsFoundations.GUIToolKit;
using JaldeMex.CustomerSoftware.IdqsFoundations.CS.Registration;
using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;
using JaldeMex.Automation.SoMachineBasic.Registration.SeRegistrationService;
using System.Configuration;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
	public class ApplicationActivationService : IApplicationActivationService, IDisposable
	{
		Eula _applicationEula = null;

		#region constructors
		/// <summary>
		/// Three settings are read, but only the application id is passed to the wrapped service.
		/// Construction throws if the language setting is not a valid culture name.
		/// </summary>
		private ApplicationActivationService()
		{
			var applicationId = ConfigurationManager.AppSettings.Get("Registration.ApplicationId");
			var installedSecureKey = Convert.ToInt32(ConfigurationManager.AppSettings.Get("Registration.SecureKey"), CultureInfo.InvariantCulture);
			var installedLanguage = new CultureInfo(ConfigurationManager.AppSettings.Get("Registration.Language"));

			Service = new SeRegistrationActivationService(applicationId);
		}
		#endregion

		#region properties
		/// <summary>
		/// Set once by the constructor. Every member that reads the service state, the part-number
		/// facade or `Dispose` depends on it.
		/// </summary>
		private IActivationService Service { get; set; }
		#endregion

		#region methods

		#region CreateInstance
		public static ApplicationActivationService CreateInstance()
		{
			return new ApplicationActivationService();
		}
		#endregion

		#region IApplicationActivationService members

		public IActivationService BaseService
		{
			get
			{
				return Service;
			}
		}

		public IActivationState State
		{
			get
			{
				return Service.State;
			}
		}

		/// <summary>
		/// The cast throws `InvalidCastException` if the wrapped service does not implement
		/// `IPartNumberFacade`.
		/// </summary>
		public IPartNumberFacade PartNumberFacade
		{
			get
			{
				return (IPartNumberFacade)Service;
			}
		}

        /// <summary>
        /// Read from configuration on every access, so it returns null if the key is absent.
        /// </summary>
        public string RssWebAdress
        {
            get { return ConfigurationManager.AppSettings.Get("Application.RssWebAdress"); }
        }

		public string SyndicationUri
		{
			get
			{
				return ConfigurationManager.AppSettings.Get("Application.SyndicationUri");
			}
		}

		/// <summary>
		/// Built on first access and reused afterwards. The file paths are relative, so they
		/// resolve against the process's current directory.
		/// </summary>
		public Eula ApplicationEula
		{
			get
			{
                if (_applicationEula == null)
                {
					// English en-GB is the base agreement. The Australian, German and Chinese
					// region clauses are added on top of it.
					_applicationEula = new Eula(new LicenseAgreement(new CultureInfo("en-GB"), new NeutralObject<string>("English"), new FileInfo(@".\..\..\Eula.Licenses\en\EULA_en-GB.rtf")));
                    _applicationEula.AddSpecificClause(new SpecificClause(new RegionInfo("au"), new NeutralObject<string>("Australia"), new FileInfo(@".\..\..\Eula.SpecificClauses\Au\Specific_Au.rtf")));
                    _applicationEula.AddSpecificClause(new SpecificClause(new RegionInfo("de"), new NeutralObject<string>("German"), new FileInfo(@".\..\..\Eula.SpecificClauses\De\Specific_De.rtf")));
                    _applicationEula.AddSpecificClause(new SpecificClause(new RegionInfo("cn"), new NeutralObject<string>("China"), new FileInfo(@".\..\..\Eula.SpecificClauses\Cn\Specific_Cn.rtf")));
                }

				return _applicationEula;
			}
		}
        #endregion

		#region Dispose
		/// <summary>
		/// The `as` cast gives null for any other service type, so in that case nothing is
		/// disposed.
		/// </summary>
		public void Dispose()
		{
            if (Service as SeRegistrationActivationService != null)
                (Service as SeRegistrationActivationService).Dispose();
		}
		#endregion

		#endregion
	}
}
