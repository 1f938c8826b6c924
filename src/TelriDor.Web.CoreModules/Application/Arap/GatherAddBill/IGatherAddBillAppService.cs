/*
 * Handles GatherAddBill loading by bill number id, plus two lookups keyed by bill type. The first
 * filters an array of bill number ids down to those of passed bills and returns them as a
 * List<long>. The second resolves a detail-table id from a bill number id and an int bid.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherAddBill
{
      /// <summary>
      /// GetPassBillByBillnumberIds here takes the id array first and the BillType second, the
      /// reverse of the same-named method on IPayAddBillAppService. A call written against one
      /// interface therefore does not compile against the other.
      /// </summary>
      public interface IGatherAddBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<GatherAddBillInput>, ILicenseIdentifier , IPassBillCoreAppProvider<GatherAddBillInput>, IBillAuditingAppService<GatherAddBillInput>
      {
            /// <summary>
            /// 加载收款补单
            /// </summary>
            /// <param name="billNumberID">单据内码</param>
            /// <returns></returns>
            GatherAddBillOutput LoadBill(long billNumberID);

            /// <summary>
            /// 通过billnumberids,和单据类型查询通过单据
            /// </summary>
            /// <returns></returns>
            List<long> GetPassBillByBillnumberIds(long[] billnumberids, BillType biltype);

            /// <summary>
            /// 通过billnumberid，单据类型，bid查询子表id
            /// </summary>
            /// <param name="billnumberid"></param>
            /// <param name="biltype"></param>
            /// <param name="bid"></param>
            /// <returns></returns>
            int GetBillIdByBidAndBillnumberId(long billnumberid, BillType biltype, int bid);
      }
}
