using System;
using System.Linq;
using System.Reflection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Holds one instance of every function block configuration view model factory of this assembly
    /// and finds the factory of a type or of a program tree item.
    /// </summary>
    public class FbConfigurationViewModelManager : IFbConfigurationViewModelFactoryManager
    {
        private static readonly Lazy<FbConfigurationViewModelManager> _instance =
            new Lazy<FbConfigurationViewModelManager>(() => new FbConfigurationViewModelManager());

        private readonly IFbConfigurationViewModelFactory[] _factories;

        private FbConfigurationViewModelManager()
        {
            _factories = LoadableTypes()
                .Where(IsFactory)
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .Select(t => (IFbConfigurationViewModelFactory)Activator.CreateInstance(t))
                .ToArray();
        }

        /// <summary>
        /// The types of this assembly that load; a type whose base is in an assembly the runtime lacks is left out.
        /// </summary>
        private static Type[] LoadableTypes()
        {
            try
            {
                return typeof(FbConfigurationViewModelManager).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        private static bool IsFactory(Type t)
        {
            try
            {
                return t.IsClass && !t.IsAbstract && typeof(IFbConfigurationViewModelFactory).IsAssignableFrom(t)
                       && t.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static FbConfigurationViewModelManager Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Gets every factory.
        /// </summary>
        public IFbConfigurationViewModelFactory[] Factories
        {
            get { return _factories; }
        }

        /// <summary>
        /// Gets the factory of the given type, or null.
        /// </summary>
        public IFbConfigurationViewModelFactory GetFactory(Type factoryType)
        {
            return _factories.FirstOrDefault(f => f.GetType() == factoryType);
        }

        /// <summary>
        /// Gets the factory that builds the view models of the given tree item, or null.
        /// </summary>
        public IFbConfigurationViewModelFactory GetFactory(ProgramTreeItemType programTreeItemType)
        {
            return _factories.FirstOrDefault(f => f.AssociatedProgramType == programTreeItemType);
        }
    }
}
