namespace Jayrock.Json.Conversion
{
    /// <summary>
    /// The context of a JSON Import that the conversion interfaces are written against.
    /// </summary>
    public class ImportContext
    {
    }
}
