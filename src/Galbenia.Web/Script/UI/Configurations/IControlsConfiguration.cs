namespace Galbenia.Web.Script.UI.Configurations
{
    /// <summary>
    /// Marks a provider of control configurations.
    /// </summary>
    public interface IControlsConfiguration
    {
    }
}
