/*
 * Supports PayAddBill loading by bill number id and the same two lookups as the gather-add
 * service: passed-bill ids filtered from an id array, and a detail-table id from a bill number id
 * and bid. GetQuoteMoneyBill takes a single bill number id and returns an untyped IHashObjectList
 * rather than a DTO.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill
{
    /// <summary>
    /// GetPassBillByBillnumberIds here takes the BillType first and the id array second, the
    /// reverse of IGatherAddBillAppService. Because the parameter types differ, a positional call
    /// copied between the two will not compile.
    /// </summary>
    public interface IPayAddBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<PayAddBillInput>, ILicenseIdentifier, IPassBillCoreAppProvider<PayAddBillInput>,
        IBillAuditingAppService<PayAddBillInput>
    {
        /// <summary>
        /// 根据单据编号查找单据信息
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        PayAddBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 通过billnumberids,和单据类型查询通过单据
        /// </summary>
        /// <returns></returns>
        List<long> GetPassBillByBillnumberIds(BillType biltype,long[] billnumberids);

        /// <summary>
        /// 通过billnumberid，单据类型，bid查询子表id
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="biltype"></param>
        /// <param name="bid"></param>
        /// <returns></returns>
        int GetBillIdByBidAndBillnumberId(long billnumberid, BillType biltype, int bid);

        /// <summary>
        /// 报价核销生成付款单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        IHashObjectList GetQuoteMoneyBill(long billnumberid);
    }
}
