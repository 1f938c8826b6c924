namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Where a grid shows its pager; NoPager (None) when it shows all rows.
    /// </summary>
    public enum PagerPosition
    {
        NoPager = 0,
        None = NoPager,
        Bottom = 1,
        Top = 2
    }
}
