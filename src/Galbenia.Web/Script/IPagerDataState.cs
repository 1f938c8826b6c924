namespace Galbenia.Web.Script
{
    /// <summary>
    /// A data source that takes commands from its grid (such as a change of display mode).
    /// </summary>
    public interface IPagerDataState
    {
        void SetState(object state);
    }
}
