/*
 * Wraps a non-null Assembly so that its full name and its manifest resource streams are read
 * through virtual members, which a subclass can override.
 */
using System;
using System.IO;
using System.Reflection;

namespace Galbenia.Web.Localization
{
    internal class AssemblyWrapper
    {
        public AssemblyWrapper(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            Assembly = assembly;
        }

        public Assembly Assembly { get; }

        public virtual string FullName => Assembly.FullName;

        public virtual Stream GetManifestResourceStream(string name)
        {
            return Assembly.GetManifestResourceStream(name);
        }
    }
}
