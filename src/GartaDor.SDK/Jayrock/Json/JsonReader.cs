namespace Jayrock.Json
{
    /// <summary>
    /// The JSON Reader that the conversion interfaces (IExporter, IImporter, IJsonExportable, IJsonImportable) are written against.
    /// </summary>
    public abstract class JsonReader
    {
    }
}
