#region Imports

using System;

#endregion

namespace Jayrock.Json.Conversion
{
    /// <summary>
    /// IImporter defines the interface of objects that
    /// import CLR objects from JSON.
    /// </summary>

    public interface IImporter
    {
        /// <summary>
        /// A Type indicating the type of the object that this importer will create.
        /// </summary>

        Type OutputType { get; }

        /// <summary>
        /// Tells the importer to import an object from a specified
        /// <paramref name="reader"/> and return it.
        /// <param name="context">
        /// The <see cref="ImportContext"/> object that provides context used when
        /// resolving nested import references.        
        /// </param>
        /// </summary>

        object Import(ImportContext context, JsonReader reader);
    }
}
