namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// Marks the object that carries a submitted bill (to save, load or pass) and its bill type.
    /// </summary>
    public interface IBillObjectMapper
    {
    }
}
