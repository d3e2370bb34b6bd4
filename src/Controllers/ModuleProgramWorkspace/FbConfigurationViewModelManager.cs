using System;
using System.Collections.Generic;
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
            _factories = FactoryTypes()
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .Select(t => (IFbConfigurationViewModelFactory)Activator.CreateInstance(t))
                .ToArray();
        }

        /// <summary>
        /// The factory classes of this assembly (with a parameterless constructor). A type that doesn't load,
        /// because an assembly it names is absent where the program runs, is no factory and is passed over.
        /// </summary>
        private static IEnumerable<Type> FactoryTypes()
        {
            Type[] types;
            try
            {
                types = typeof(FbConfigurationViewModelManager).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }

            foreach (Type type in types.Where(t => t != null))
            {
                bool isFactory;
                try
                {
                    isFactory = type.IsClass && !type.IsAbstract && typeof(IFbConfigurationViewModelFactory).IsAssignableFrom(type)
                                && type.GetConstructor(Type.EmptyTypes) != null;
                }
                catch (TypeLoadException)
                {
                    isFactory = false;
                }

                if (isFactory)
                {
                    yield return type;
                }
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
