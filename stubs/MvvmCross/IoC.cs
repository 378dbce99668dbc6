// Stand-in for the MvvmCross 5.7 IoC container (not served here): the static Mvx registry with
// lazy singletons, per-resolve types and constructor injection, plus the type-scanning extensions
// (EndingWith, AsInterfaces, RegisterAsLazySingleton) that MvxApplication.Initialize chains.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Platform
{
    /// <summary>
    /// The process-wide container: register, resolve and construct with constructor injection.
    /// </summary>
    public static class Mvx
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// Built on the first resolve, then the same instance every time.
        /// </summary>
        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Register(typeof(TInterface), Once(() => constructor()));
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            Register(typeof(TInterface), () => instance);
        }

        /// <summary>
        /// A new TTo, built by constructor injection, on every resolve.
        /// </summary>
        public static void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Register(typeof(TFrom), () => IocConstruct(typeof(TTo)));
        }

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Register(typeof(TInterface), () => constructor());
        }

        public static T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)IocConstruct(typeof(T));
        }

        /// <summary>
        /// Uses the public constructor with the most parameters that can all be resolved; a
        /// parameter of an unregistered concrete class is itself constructed.
        /// </summary>
        public static object IocConstruct(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanInject(p.ParameterType)));
            if (constructor == null)
            {
                throw new InvalidOperationException($"Mvx: no constructor of {type.FullName} has only resolvable parameters");
            }

            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        /// <summary>
        /// Forgets every registration (for tests and a fresh start).
        /// </summary>
        public static void Reset()
        {
            lock (_lock)
            {
                _resolvers.Clear();
            }
        }

        /// <summary>
        /// Wraps a constructor so that it runs once; a throw is not kept, the next call tries again.
        /// </summary>
        internal static Func<object> Once(Func<object> constructor)
        {
            var gate = new object();
            object instance = null;
            return () =>
            {
                lock (gate)
                {
                    return instance ?? (instance = constructor());
                }
            };
        }

        internal static object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_lock)
            {
                _resolvers.TryGetValue(type, out resolver);
            }

            if (resolver != null)
            {
                return resolver();
            }

            if (IsConstructible(type))
            {
                return IocConstruct(type);
            }

            throw new InvalidOperationException($"Mvx: {type.FullName} is not registered");
        }

        internal static void Register(Type type, Func<object> resolver)
        {
            lock (_lock)
            {
                _resolvers[type] = resolver;
            }
        }

        private static bool CanInject(Type type)
        {
            lock (_lock)
            {
                if (_resolvers.ContainsKey(type))
                {
                    return true;
                }
            }

            return IsConstructible(type);
        }

        private static bool IsConstructible(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructors().Length > 0;
        }
    }
}

namespace MvvmCross.Platform.IoC
{
    /// <summary>
    /// Chains over the app's creatable types: filter by name, bind to interfaces, register.
    /// </summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
        {
            return types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));
        }

        /// <summary>
        /// Binds each type to every interface it implements.
        /// </summary>
        public static IEnumerable<KeyValuePair<Type, Type[]>> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new KeyValuePair<Type, Type[]>(t, t.GetInterfaces()));
        }

        /// <summary>
        /// Binds each type only to those of the listed interfaces it implements.
        /// </summary>
        public static IEnumerable<KeyValuePair<Type, Type[]>> AsInterfaces(this IEnumerable<Type> types, params Type[] interfaces)
        {
            return types.Select(t => new KeyValuePair<Type, Type[]>(t, t.GetInterfaces().Intersect(interfaces).ToArray()));
        }

        /// <summary>
        /// One instance per type, built on the first resolve of any of its interfaces.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<KeyValuePair<Type, Type[]>> bindings)
        {
            foreach (var binding in bindings)
            {
                var implementation = binding.Key;
                var instance = Mvx.Once(() => Mvx.IocConstruct(implementation));
                foreach (var serviceType in binding.Value)
                {
                    Mvx.Register(serviceType, instance);
                }
            }
        }
    }
}
