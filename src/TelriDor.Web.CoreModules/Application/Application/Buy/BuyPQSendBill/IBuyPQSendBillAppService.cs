/*
 * Defines what a PQSendBill service offers. It can load one by bill number id and type, and it can
 * build one from a purchase order, where LoadOrderBill and OrderGenPQSendBill both take an
 * OrderBillInputDto and both return a BuyPQSendBillOutput. It also covers reverse audit and two
 * batch paths: a list of BuyPQSendBillInput, or a QC bill request. CheckGenQCBill, documented as
 * the check before QC-based generation, takes the selected ids as one string and returns a
 * List<long>. GenerateBill's IDbContext parameter defaults to null, so a caller may omit it or
 * pass its own context.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill
{
      /// <summary>
      /// Alongside its own members, an implementation must also satisfy IBillBaseAppService,
      /// ILicenseIdentifier and an ISaveBillAppProvider closed over BuyPQSendBillInput. That save
      /// input is the same element type GenerateBill accepts in bulk.
      /// </summary>
      public interface IBuyPQSendBillAppService : IBillBaseAppService, ISaveBillAppProvider<BuyPQSendBillInput>, ILicenseIdentifier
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
            /// 数据加载
            /// </summary>
            /// <param name="billNumberID"></param>
            /// <param name="billtype"></param>
            /// <returns></returns>
            BuyPQSendBillOutput LoadBill(long billNumberID, BillType billtype);

            /// <summary>
            /// 采购订单生成委外发料单
            /// </summary>
            /// <param name="input"></param>
            /// <returns></returns>
            BuyPQSendBillOutput LoadOrderBill(OrderBillInputDto input);

            /// <summary>
            /// 采购订单生成委外发料单
            /// </summary>
            /// <param name="input"></param>
            /// <returns></returns>
            BuyPQSendBillOutput OrderGenPQSendBill(OrderBillInputDto input);

            /// <summary>
            /// 批量保存生成发料单
            /// </summary>
            /// <param name="inputs"></param>
            /// <param name="eid"></param>
            /// <param name="db"></param>
            /// <returns></returns>
            BillBatchHandleResult GenerateBill(List<BuyPQSendBillInput> inputs, int eid, BillOperationType billOperationType, IDbContext db = null);

            /// <summary>
            /// 采购检验单生成委外发料单前检查
            /// </summary>
            /// <returns></returns>
            List<long> CheckGenQCBill(string checkIdStrs);

            /// <summary>
            /// 采购检验单生成委外发料单
            /// </summary>
            /// <returns></returns>
            List<GenBillOutputPro> GenerateBuyQCBill(GenerateBuyQCBillInput generateBuyQCBillInput);
      }
}
