/*
 * Maps each type to one service instance; registering a type again replaces the earlier instance,
 * and resolving an unregistered type throws.
 */
using System;
using System.Collections.Generic;

namespace LORMEVIA.Core.DI
{
    public class ServiceContainer
    {
        private readonly Dictionary<Type, object> _services = new();

        /// <summary>
        /// The key is the static type argument T, so a service registered under a base type
        /// resolves only by that base type.
        /// </summary>
        public void Register<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        public T Resolve<T>()
        {
            if (_services.TryGetValue(typeof(T), out object service))
                return (T)service;

            throw new Exception($"Сервис {typeof(T).Name} не зарегистрирован в контейнере!");
        }
    }
}
