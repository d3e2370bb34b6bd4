// Stand-in for CommonServiceLocator 1.x (namespace Microsoft.Practices.ServiceLocation), which no
// registry here serves (NuGet has only 2.x, under another namespace). Called members only.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>Resolves services by type.</summary>
    public interface IServiceLocator : IServiceProvider
    {
        object GetInstance(Type serviceType);
        T GetInstance<T>();
    }

    /// <summary>Hands out the current service locator.</summary>
    public delegate IServiceLocator ServiceLocatorProvider();

    /// <summary>The ambient service locator.</summary>
    public static class ServiceLocator
    {
        private static ServiceLocatorProvider _provider;

        /// <summary>The locator the provider hands out.</summary>
        public static IServiceLocator Current
        {
            get
            {
                if (_provider == null)
                {
                    throw new InvalidOperationException("ServiceLocator.SetLocatorProvider was not called");
                }
                return _provider();
            }
        }

        /// <summary>Sets the provider of the current locator.</summary>
        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            _provider = newProvider;
        }
    }

    /// <summary>Raised when a service cannot be resolved.</summary>
    [Serializable]
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
        public ActivationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
