using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck
{
    /// <summary>
    /// Audits a bill identified by number ID, bill type and bill code, using the caller's database
    /// context.
    /// </summary>
    public interface ICommonBasInfoManger
    {
       /// <summary>
       /// 审核单据
       /// </summary>
       /// <param name="BillNumberID"></param>
       /// <param name="billtype"></param>
       /// <param name="BillCode"></param>
       /// <param name="dbContext"></param>
       /// <returns></returns>
        AuditResult BacthAduitBill(long BillNumberID,int billtype,string BillCode, IDbContext dbContext);
    }
}
