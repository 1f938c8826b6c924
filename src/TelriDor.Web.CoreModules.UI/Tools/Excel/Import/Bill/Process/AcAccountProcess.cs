/*
 * Holds the bill account check that BillHeadProcess.BaseChecker calls when the AcAccount flags are
 * set. It builds on the Process base and shares its database context and import config.
 * GetBillAcAccountId returns an empty string for any bill, and callers read that as a pass.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web;
using TelriDor.Web.Core;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class AcAccountProcess : Process
    {
        public AcAccountProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {

        }
        
        /// <summary>
        /// 单据账户科目处理
        /// </summary>
        /// <typeparam name="T">BillHead类型</typeparam>
        /// <param name="bill">导入表头单据对象</param>
        /// <returns>返回错误信息，为空表示通过</returns>
        public string GetBillAcAccountId<T>(T bill, bool isCheckCurrency = false)
        {
            return string.Empty;
        }
    }
}
