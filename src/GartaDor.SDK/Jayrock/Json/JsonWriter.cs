namespace Jayrock.Json
{
    /// <summary>
    /// The JSON Writer that the conversion interfaces (IExporter, IImporter, IJsonExportable, IJsonImportable) are written against.
    /// </summary>
    public abstract class JsonWriter
    {
    }
}
