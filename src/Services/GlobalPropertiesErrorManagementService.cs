using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Validates the pages of the project properties and publishes the result as the
    /// application's global properties status.
    /// </summary>
    public class GlobalPropertiesErrorManagementService : IGlobalPropertiesErrorManagementService
    {
        #region Fields

        private readonly IApplicationContext _applicationContext;
        private readonly List<IDirtyViewModel> _pages;
        private readonly ModulePropertiesController _controller;
        private bool _disposed;

        #endregion

        #region Constructor

        /// <summary>
        /// Takes the property pages of <paramref name="controller"/> and validates them once.
        /// </summary>
        public GlobalPropertiesErrorManagementService(ModulePropertiesController controller)
        {
            _applicationContext = SoMachineBasicContext.Instance.ApplicationContext;
            _controller = controller;
            _pages = new List<IDirtyViewModel>
            {
                controller.UserInformationsViewModel,
                controller.CompanyInformationsViewModel,
                controller.ProjectInformationsViewModel,
                controller.ProjectProtectionViewModel,
                controller.ApplicationProtectionViewModel
            }.Where(page => page != null).ToList();

            DoValidation();
        }

        #endregion

        #region IGlobalPropertiesErrorManagementService

        /// <summary>
        /// Sets the global properties status: error when a page holds an invalid value.
        /// </summary>
        public void DoValidation()
        {
            if (_disposed)
            {
                return;
            }

            _applicationContext.GlobalPropertiesStatus = MessageLevelConvert.ToStatus(
                IsValid(_controller.ProjectProtectionViewModel),
                IsValid(_controller.ApplicationProtectionViewModel),
                _pages.All(page => page.IsValid));
        }

        private static bool IsValid(IDirtyViewModel page)
        {
            return page == null || page.IsValid;
        }

        /// <summary>
        /// Lets the pages go; later validations do nothing.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            _pages.Clear();
        }

        #endregion
    }
}
