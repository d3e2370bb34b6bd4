using System;
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Bootstrapper
{
    /// <summary>
    /// The program's plain service container: each service type maps to one instance, created on first request.
    /// </summary>
    public class ServiceRegistry : IServiceLocator
    {
        #region Fields

        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly object _lock = new object();

        #endregion

        #region Registration

        /// <summary>
        /// Registers the factory that creates the single instance of <typeparamref name="T"/>.
        /// </summary>
        public void Register<T>(Func<T> factory) where T : class
        {
            lock (_lock)
            {
                _factories[typeof(T)] = () => factory();
                _instances.Remove(typeof(T));
            }
        }

        /// <summary>
        /// Registers an existing instance of <typeparamref name="T"/>.
        /// </summary>
        public void RegisterInstance<T>(T instance) where T : class
        {
            lock (_lock)
            {
                _factories[typeof(T)] = () => instance;
                _instances[typeof(T)] = instance;
            }
        }

        /// <summary>
        /// Tells whether <typeparamref name="T"/> is registered.
        /// </summary>
        public bool IsRegistered<T>()
        {
            lock (_lock)
            {
                return _factories.ContainsKey(typeof(T));
            }
        }

        /// <summary>
        /// The number of registered services.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _factories.Count;
                }
            }
        }

        #endregion

        #region IServiceLocator

        /// <summary>
        /// Gets the single instance of the service, creating it on first request.
        /// </summary>
        public object GetInstance(Type serviceType)
        {
            Func<object> factory;
            lock (_lock)
            {
                object instance;
                if (_instances.TryGetValue(serviceType, out instance))
                {
                    return instance;
                }
                if (!_factories.TryGetValue(serviceType, out factory))
                {
                    throw new ActivationException("No service registered for " + serviceType.FullName);
                }
            }
            // Created outside the lock: a constructor may resolve other services.
            object created = factory();
            lock (_lock)
            {
                object existing;
                if (_instances.TryGetValue(serviceType, out existing))
                {
                    return existing;
                }
                _instances[serviceType] = created;
                return created;
            }
        }

        /// <summary>
        /// Gets the single instance of <typeparamref name="T"/>.
        /// </summary>
        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        /// <summary>
        /// Gets the service, or null where none is registered.
        /// </summary>
        public object GetService(Type serviceType)
        {
            lock (_lock)
            {
                if (!_factories.ContainsKey(serviceType))
                {
                    return null;
                }
            }
            return GetInstance(serviceType);
        }

        #endregion
    }
}
