using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The tags a page template may use under one namespace ("Galbenia.UI"...), each the control
    /// class of the same name. Part of the page renderer's stand-in: the tags are registered and
    /// looked up, the stand-in renders no template markup.
    /// </summary>
    public class TagLibrary
    {
        private static readonly Dictionary<string, TagLibrary> libraries = new Dictionary<string, TagLibrary>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Type> tags = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public static void Register(string namespaceURI, TagLibrary library)
        {
            lock (libraries)
                libraries[namespaceURI] = library;
        }

        public static TagLibrary GetTagLibrary(string namespaceURI)
        {
            lock (libraries)
                return libraries.TryGetValue(namespaceURI, out TagLibrary library) ? library : null;
        }

        protected void RegisterTag(Type controlType)
        {
            this.tags[controlType.Name] = controlType;
        }

        /// <summary>
        /// The control class of a tag, or null.
        /// </summary>
        public Type GetTagType(string tagName)
        {
            return this.tags.TryGetValue(tagName, out Type type) ? type : null;
        }

        /// <summary>
        /// Adds the other library's tags to this one (a tag of the same name is replaced).
        /// </summary>
        public void Merge(TagLibrary other)
        {
            foreach (var pair in other.tags)
                this.tags[pair.Key] = pair.Value;
        }
    }
}
