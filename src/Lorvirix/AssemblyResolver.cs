/*
 * Loads assemblies the runtime cannot find from resources embedded in this assembly, by hooking
 * the current AppDomain's AssemblyResolve event between Activate and Deactivate. On each resolve
 * request, it first checks a cache keyed by the requested name. On a miss, it searches the
 * manifest resources, loads the matching bytes and caches the result.
 */
namespace Lorvirix
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Reflection;

    internal static class AssemblyResolver
    {
        /// <summary>
        /// Guards isActive so the flag and the event subscription always change together.
        /// </summary>
        private static readonly object syncRoot = new object();
        private static readonly ConcurrentDictionary<String, Assembly> loadedAssemblies = new ConcurrentDictionary<String, Assembly>();
        private static Boolean isActive;

        public static Boolean IsActive
        {
            get
            {
                lock (syncRoot)
                {
                    return isActive;
                }
            }
        }

        public static void Activate()
        {
            lock (syncRoot)
            {
                // Adding the handler twice would make it run twice per request, so it is attached
                // at most once.
                if (!isActive)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += HandleAssemblyResolve;
                    isActive = true;
                }
            }
        }

        public static void Deactivate()
        {
            lock (syncRoot)
            {
                if (isActive)
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= HandleAssemblyResolve;
                    isActive = false;
                }
            }
        }

        private static Stream GetAssemblyResourceStream(AssemblyName assemblyName)
        {
            var thisAssembly = typeof(AssemblyResolver).Assembly;
            var resourceNames = thisAssembly.GetManifestResourceNames();
            foreach (var resourceName in resourceNames)
            {
                if (resourceName.EndsWith(assemblyName.Name + @".dll_", StringComparison.OrdinalIgnoreCase))
                {
                    return thisAssembly.GetManifestResourceStream(resourceName);
                }
            }
            return null;
        }

        private static Assembly HandleAssemblyResolve(Object sender, ResolveEventArgs e)
        {
            var assembly = default(Assembly);
            if (!loadedAssemblies.TryGetValue(e.Name, out assembly))
            {
                var stream = GetAssemblyResourceStream(new AssemblyName(e.Name));
                if (stream != null)
                {
                    using (var reader = new BinaryReader(stream))
                    {
                        assembly = Assembly.Load(reader.ReadBytes((Int32)stream.Length));
                    }
                    // If two threads load the same name at once, both return whichever assembly
                    // was stored first.
                    assembly = loadedAssemblies.GetOrAdd(e.Name, assembly);
                }
            }
            // Null tells the runtime this handler found no embedded copy.
            return assembly;
        }
    }
}
