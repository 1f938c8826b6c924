namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// The view a report data source serves (its GetType): 1 the bill list, 2 the details, as the
    /// other list and detail providers return them by number
    /// </summary>
    public enum ReportViewType
    {
        Master = 1,
        Detail = 2
    }
}
