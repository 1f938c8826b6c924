namespace TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo
{
    /// <summary>
    /// 价格明细状态(Bas_PriceDetail.State): 2 audited, 3 void (the repository's SQL); the rows still to audit are the others
    /// </summary>
    public enum eStatus
    {
        NotAudit = 0, // numbers not shown by the project
        AuditModify = 1, // numbers not shown by the project
        Audited = 2,
        Invaild = 3
    }
}
