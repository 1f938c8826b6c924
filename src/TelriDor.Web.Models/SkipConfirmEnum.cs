namespace TelriDor.Web.Models
{
    /// <summary>
    /// 所有跳过确认的枚举: the confirmations a red reversal (RedWordPageParams.SkipConfirmEnums) may skip.
    /// No file names a member yet.
    /// </summary>
    public enum SkipConfirmEnum
    {
    }
}
