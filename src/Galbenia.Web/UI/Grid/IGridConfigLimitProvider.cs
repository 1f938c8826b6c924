namespace Galbenia.Web.UI.Grid
{
    /// <summary>
    /// Tells what the current user may change in grid settings (the program registers it).
    /// </summary>
    public interface IGridConfigLimitProvider
    {
        GridConfigLimitEntity Limit();
    }
}
