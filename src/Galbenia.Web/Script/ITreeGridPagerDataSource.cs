namespace Galbenia.Web.Script
{
    /// <summary>
    /// Marks a data source whose rows form a tree (child rows follow their parent).
    /// </summary>
    public interface ITreeGridPagerDataSource
    {
    }
}
