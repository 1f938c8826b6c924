using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill
{
      /// <summary>
      /// Price inquiry contract. It does not inherit IBillBaseAppService, and it adds generation of
      /// purchase requests and orders plus writing an operation log.
      /// </summary>
      public interface IAskPriceBillAppService : ISaveBillAppProvider<AskPriceBillInput>, ILicenseIdentifier , IBillAuditingAppService<AskPriceBillInput>
      {
            /// <summary>
            /// 加载一个询价单
            /// </summary>
            /// <param name="billNumberID"></param>
            /// <returns></returns>
            AskPriceBillOutput LoadBill(long billNumberID);

            /// <summary>
            /// 询价生成采购申请单
            /// </summary>
            /// <param name="input"></param>
            /// <returns></returns>
            BuyRequestQueryEntity LoadRequestBill(BuyRequestQueryInput input);

            /// <summary>
            /// 询价生成采购订单
            /// 询价单 生成采购订单弹框界面 单击发放提交时 触发该方法 
            /// </summary>
            /// <param name="bill"></param>
            /// <returns></returns>
            BillResultOutput GenerateBuyOrderBill(AskPriceBillInput bill);

            /// <summary>
            /// 写单据操作日志
            /// </summary>
            /// <param name="dbContext"></param>
            /// <param name="billnumberId"></param>
            /// <param name="billType"></param>
            void WriteBuyData(IDbContext dbContext, long billnumberId, BillType billType);
      }
}
