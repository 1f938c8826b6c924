using System;

namespace Galbenia.Web.Localization
{
    /// <summary>
    /// Specifies the root namespace of the assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public class RootNamespaceAttribute : Attribute
    {
        /// <summary>
        /// Constructs an instance of a <see cref="RootNamespaceAttribute"/>.
        /// </summary>
        /// <param name="rootNamespace">The root namespace of the assembly.</param>
        public RootNamespaceAttribute(string rootNamespace)
        {
            // An empty string is rejected just like null, and both throw ArgumentNullException.
            if (string.IsNullOrEmpty(rootNamespace))
            {
                throw new ArgumentNullException(nameof(rootNamespace));
            }

            RootNamespace = rootNamespace;
        }

        /// <summary>
        /// The root namespace of the assembly.
        /// </summary>
        public string RootNamespace { get; }
    }
}
