using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck
{
    /// <summary>
    /// 作用：批量过账抽象，用在用扫描枪过账
    /// </summary>
    public interface IPassVchBatch
    {
        /// <summary>
        /// 批量扫描的单据id号
        /// </summary>
        /// <param name="bills"></param>
        /// <param name="errorcount"></param>
        /// <returns></returns>
        BillResultOutput BatchPass(BillBatchPassInfoDto bills, int errorcount=0, List<long> _errorBillNumberID=null);
    }
}
