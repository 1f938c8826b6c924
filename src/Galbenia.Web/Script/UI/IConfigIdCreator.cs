namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Gives the id under which a page's control configuration is kept.
    /// </summary>
    public interface IConfigIdCreator
    {
        string GenerateID(ConfigIdCreatorEntity entity);
    }
}
