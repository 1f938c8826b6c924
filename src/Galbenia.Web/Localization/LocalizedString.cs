using System;

namespace Galbenia.Web.Localization
{
    public class LocalizedString
    {
        public LocalizedString(string name, string value) : this(name, value, false)
        { }

        /// <summary>
        /// Passes a null searched location.
        /// </summary>
        public LocalizedString(string name, string value, bool resourceNotFound) : this(name, value, resourceNotFound, null)
        { }

        /// <summary>
        /// Creates a <see cref="LocalizedString"/>.
        /// </summary>
        /// <param name="name">The name of the string in the resource file.</param>
        /// <param name="value">The value of the string for current culture.
        /// If resource for current culture is not found in a resource file, or the resource value was not translated,
        /// then the value is same as the name.</param>
        /// <param name="resourceNotFound">If the localized string resource was found in a resource file, or was translated.
        /// False: value points at a resource, or the resource was translated, true: otherwise.</param>
        /// <param name="searchedLocation">The location where the resource was searched in, even if it was not found.</param>
        public LocalizedString(string name, string value, bool resourceNotFound, string searchedLocation)
        {
            // Both name and value are required; a missing translation should pass the name as the
            // value rather than null.
            if (name == null) { throw new ArgumentNullException(nameof(name)); }
            if (value == null) { throw new ArgumentNullException(nameof(value)); }

            Name = name;
            Value = value;
            ResourceNotFound = resourceNotFound;
            SearchedLocation = searchedLocation;
        }

        /// <summary>
        /// A null LocalizedString converts to a null string instead of throwing.
        /// </summary>
        public static implicit operator string(LocalizedString localizedString)
        {
            return localizedString?.Value;
        }

        /// <summary>
        /// The name of the string in the resource file.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The value of the string for current culture.
        /// If resource for current culture is not found in a resource file, or the resource value was not translated,
        /// then the value is same as the name.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// If the localized string resource was found in a resource file, or was translated.
        /// False: value points at a resource, or the resource was translated, true: otherwise.
        /// </summary>
        public bool ResourceNotFound { get; }

        /// <summary>
        /// The location where the resource was searched in, even if it was not found.
        /// </summary>
        public string SearchedLocation { get; }
        /// <summary>
        /// To string
        /// </summary>
        /// <returns></returns>
        public override string ToString() => Value;
    }
}
