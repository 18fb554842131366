using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torrelia.License.SDK.Interfaces;

namespace Torrelia.License.Handlers
{
    internal class ReflectionHandler<T> where T : IReflection
    {
        /// <summary>
        /// Instantiates every loaded type assignable to T except T itself. Each match needs a
        /// public parameterless constructor, otherwise Activator throws.
        /// </summary>
        public static IEnumerable<T> GetModels()
        {
            var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(s => s.GetTypes()).Where(p => typeof(T).IsAssignableFrom(p) && p != typeof(T)).ToList();
            var listInstances = new List<T>();
            foreach (var t in types)
            {
                var instance = Activator.CreateInstance(t);
                if (instance != null)
                    listInstances.Add((T)instance);
            }

            var models = listInstances;
            return models;
        }

        /// <summary>
        /// Same as GetModels(), but each type needs a constructor taking the Action&lt;string&gt;
        /// logger. Only this library can implement its internal T, so only its assembly is
        /// scanned: GetTypes() on another loaded assembly with an unresolvable reference throws.
        /// </summary>
        public static IEnumerable<T> GetModels(Action<string> logE)
        {
            var types = typeof(T).Assembly.GetTypes().Where(p => typeof(T).IsAssignableFrom(p) && p != typeof(T)).ToList();
            var listInstances = new List<T>();
            foreach (var t in types)
            {
                var instance = Activator.CreateInstance(t, logE);
                if (instance != null)
                    listInstances.Add((T)instance);
            }

            var models = listInstances;
            return models;
        }
    }
}
