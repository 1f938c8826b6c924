namespace Jayrock.Json.Conversion
{
    /// <summary>
    /// The context of a JSON Export that the conversion interfaces are written against.
    /// </summary>
    public class ExportContext
    {
    }
}
