namespace Galbenia.Web.Themes
{
    /// <summary>
    /// Gives the address a style sheet's url("...") references are based on, in place of the
    /// style sheet's own folder (null or empty keeps that folder).
    /// </summary>
    public interface ISkinProvider
    {
        string GetProcessHost(string appPath);
    }
}
