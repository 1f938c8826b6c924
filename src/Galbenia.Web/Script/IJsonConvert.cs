using Galbenia.Web.Ajax;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Writes the results of Ajax calls, in place of the framework's serializer.
    /// </summary>
    public interface IJsonConvert
    {
        string Serialize(object value, JavaScriptSerializer.SerializationFormat format);
    }
}
