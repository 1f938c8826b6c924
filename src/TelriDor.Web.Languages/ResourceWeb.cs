namespace TelriDor.Web.Languages
{
    /// <summary>
    /// Messages of the purchase bill's whole-bill import checks, worded as the sale import and the
    /// bills' own checks word the same refusals.
    /// </summary>
    public class ResourceWeb
    {
        public const string PaymentWarnDayErr = "单据付款期限不能小于0！";

        public const string PaymentrecivedErr2 = "系统控制单据上的收付款不能大于本单金额，请确认后重试!";
    }
}
