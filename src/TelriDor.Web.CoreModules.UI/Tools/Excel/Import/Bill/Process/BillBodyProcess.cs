/*
 * Gives the bill-detail pre-processing step that runs before detail rows are handled, sharing the
 * base context and config. PreProcess receives a header and a detail object, but its body makes no
 * changes.
 */
using TelriDor.DbConnection;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class BillBodyProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {

        public BillBodyProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {

        }

        /// <summary>
        /// 单据明细预处理(处理单据明细前调用)
        /// </summary>
        /// <typeparam name="T">表头对象类型</typeparam>
        /// <typeparam name="U">表身对象类型</typeparam>
        /// <param name="bill"></param>
        /// <param name="detail"></param>
        public void PreProcess<T,U>(T bill, U detail)
        {
        }

   
    }
}
