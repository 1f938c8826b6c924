/*
 * Describes the service for in-season and off-season sale request bills: it loads and audits
 * single bills, writes sale data, and saves a list of generated inputs in one batch call.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill
{
    /// <summary>
    /// 应季/非应季 申请销售单
    /// </summary>
    public interface IPriceResponseBillAppService : ISaveBillAppProvider<PriceResponseBillInput>
    {
        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberID">单据id</param>
        /// <returns></returns>
        PriceResponseBillOutput LoadBill(long billNumberID);


        /// <summary>
        /// The caller supplies the database context along with the bill id and its BillType, and
        /// the method returns void, so it hands back no result object.
        /// </summary>
        void WriteSaleData(IDbContext dbContext, long billnumberId, BillType billType);

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Auditing(PriceResponseBillInput input);

        /// <summary>
        /// 批量保存生成的单据
        /// </summary>
        BillBatchHandleResult GenerateBill(System.Collections.Generic.List<PriceResponseBillInput> inputs, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type);
    }
}
