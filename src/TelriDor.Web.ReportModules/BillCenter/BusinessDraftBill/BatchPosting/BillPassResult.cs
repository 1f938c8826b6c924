namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// 过账存储过程（GP_BatchPost）的返回值 @intReturn：0 过账成功，其余为失败，原因在 @strMsg
    /// </summary>
    public enum BillPassResult
    {
        Success = 0
    }
}
