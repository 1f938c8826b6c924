/*
 * Sets out the QC bill service: load by bill number id and type, reverse audit, and batch
 * generation from a list of BuyQCBillInput under an optional IDbContext. It can also build a QC
 * bill from a PQSendBillInput in two ways, and it offers checks before downstream bills are
 * generated. CheckGenBuyBill reports through a ResultOutput while CheckGenRejectBill returns a
 * bare int, so callers read the two checks differently.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill
{
      /// <summary>
      /// Carries the same three base contracts as the PQSendBill service. Here BuyQCBillInput is
      /// the save type and also the element type GenerateBill takes.
      /// </summary>
      public interface IBuyQCBillAppService : IBillBaseAppService, ISaveBillAppProvider<BuyQCBillInput>, ILicenseIdentifier
      {
            #region 反审核
            /// <summary>
            /// 反审核
            /// </summary>
            /// <param name="billnumberId"></param>
            /// <param name="billType"></param>
            /// <returns></returns>
            ResultOutput ReverseAudit(long billnumberId, BillType billType);
            #endregion

            /// <summary>
            /// 批量生成购料入库单
            /// </summary>
            /// <param name="inputs"></param>
            /// <param name="eid"></param>
            /// <returns></returns>
            BillBatchHandleResult GenerateBill(List<BuyQCBillInput> inputs, int eid, BillOperationType billOperationType, IDbContext db = null);

            /// <summary>
            /// Loads one QC bill into a BuyQCBillOutput by its bill number id and bill type.
            /// </summary>
            BuyQCBillOutput LoadBill(long billNumberID, BillType billtype);

            /// <summary>
            /// 根据委外发料单生成采购检验单
            /// </summary>
            /// <param name="dto"></param>
            /// <returns></returns>
            BuyQCBillOutput LoadPQSendBill(PQSendBillInput dto);


            /// <summary>
            /// 委外发料单生成采购检验单
            /// </summary>
            /// <param name="input"></param>
            /// <returns></returns>
            BuyQCBillOutput PQSendGenQCBill(PQSendBillInput input);

            /// <summary>
            /// Takes the selected bill ids packed into a single string, not a list, and returns its
            /// verdict as a ResultOutput.
            /// </summary>
            ResultOutput CheckGenBuyBill(string checkIdStrs);

            /// <summary>
            /// 生成退货单检查
            /// </summary>
            /// <param name="billNumberID"></param>
            /// <returns></returns>
            int CheckGenRejectBill(long billNumberID);
      }
}
