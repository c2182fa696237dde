using System;
using System.Collections.Generic;

namespace PritaRen.Core.simple_ioc
{
    public enum LifecycleScope
    {
        /// <summary>One instance, made on the first Resolve when a factory is given.</summary>
        Singleton,
        /// <summary>A new instance from the factory on every Resolve.</summary>
        Transient,
    }

    /// <summary>
    /// A small IoC container: a service type maps to an instance or a factory.
    /// </summary>
    public class SimpleIoC
    {
        private class Registration
        {
            public Func<object> Factory;
            public object Instance;
            public LifecycleScope Scope;
        }

        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly object _lock = new object();

        /// <summary>Registers the instance as its own type.</summary>
        public void Register<T>(T instance, LifecycleScope scope = LifecycleScope.Singleton, bool replace = false) => Register<T, T>(instance, scope, replace);

        /// <summary>
        /// Registers an instance. An existing registration is replaced only when replace is true.
        /// </summary>
        public void Register<TService, TImpl>(TImpl instance, LifecycleScope scope = LifecycleScope.Singleton, bool replace = false)
            where TImpl : TService
        {
            Add(typeof(TService), new Registration { Instance = instance, Scope = LifecycleScope.Singleton }, replace);
        }

        public void Register<TService, TImpl>(Func<TImpl> factory, LifecycleScope scope = LifecycleScope.Singleton, bool replace = false)
            where TImpl : TService
        {
            Add(typeof(TService), new Registration { Factory = () => factory(), Scope = scope }, replace);
        }

        private void Add(Type type, Registration registration, bool replace)
        {
            lock (_lock)
            {
                if (replace || !_registrations.ContainsKey(type))
                {
                    _registrations[type] = registration;
                }
            }
        }

        public bool IsRegistered(Type type)
        {
            lock (_lock)
            {
                return _registrations.ContainsKey(type);
            }
        }

        public bool IsRegistered<T>()
        {
            return IsRegistered(typeof(T));
        }

        /// <summary>
        /// The registered instance, or default when the type is not registered.
        /// </summary>
        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            Registration registration;
            lock (_lock)
            {
                if (!_registrations.TryGetValue(type, out registration))
                {
                    return null;
                }
                if (registration.Instance != null || registration.Factory == null)
                {
                    return registration.Instance;
                }
                if (registration.Scope == LifecycleScope.Singleton)
                {
                    registration.Instance = registration.Factory();
                    return registration.Instance;
                }
            }
            return registration.Factory();
        }
    }
}
