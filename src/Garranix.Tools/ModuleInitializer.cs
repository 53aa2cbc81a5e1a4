/*
 * Loads assemblies embedded as manifest resources when normal resolution fails. A module
 * initializer hooks the resolve handler, which maps the requested assembly's simple name to a
 * resource name and loads that resource's bytes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Garranix.Tools
{
    internal class ModuleInitializer
    {
        /// <summary>
        /// Runs when the module loads, so the handler is registered before code in this assembly
        /// needs an embedded dependency.
        /// </summary>
        [ModuleInitializer]
        public static void Run()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainAssemblyResolve;
        }

        private static Assembly CurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var ns = typeof(ModuleInitializer).Namespace;
            var resourceName = ns + ".Resources." + new AssemblyName(args.Name).Name + ".dll";
            return LoadAssemblyFromResource(resourceName);
        }

        private static Assembly LoadAssemblyFromResource(string resourceName)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                // Returning null lets the runtime carry on with normal resolution failure when no
                // matching resource exists.
                if (stream == null) return null;

                var block = new byte[stream.Length];
                stream.Read(block, 0, block.Length);

                return Assembly.Load(block);
            }
        }
    }
}
