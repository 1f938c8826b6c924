#region Imports


#endregion

namespace Jayrock.Json.Conversion
{
    /// <summary>
    /// IJsonImportable defines the interface of any object that can import itself from JSON.
    /// </summary>

    public interface IJsonImportable
    {
        /// <summary>
        /// Tells the object to import its state from the specified 
        /// <paramref name="context"/> and <paramref name="reader"/>.
        /// </summary>

        void Import(ImportContext context, JsonReader reader);
    }
}
