namespace TelriDor.Web.Core
{
    /// <summary>
    /// The outcome codes that a page's result carries by name (ResultInfo.Code = RETURN_STATUS.X.ToString()).
    /// </summary>
    public enum RETURN_STATUS
    {
        SUCCESS,
        ERROR,
        SQLERROR,
        DBTip,
        CheckNoPass,
        PeriodEmpty,
    }
}
