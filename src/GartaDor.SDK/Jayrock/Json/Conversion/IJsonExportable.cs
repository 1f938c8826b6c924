#region Imports


#endregion

namespace Jayrock.Json.Conversion
{
    /// <summary>
    /// IJsonExportable defines the interface of any object that can export itself as JSON.
    /// </summary>

    public interface IJsonExportable
    {
        /// <summary>
        /// Writes a JSON representation of the object by means of the
        /// <paramref name="writer" />.
        /// </summary>

        void Export(ExportContext context, JsonWriter writer);
    }
}
