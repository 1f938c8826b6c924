/*
 * Backs the asset-decrease list page. Initialize fills the page Context with the user's
 * asset-reduce permission flags, a default decrease-date range and a grid data source. Three web
 * methods pass deletion, batch booking or voucher creation, and business-bill creation to services
 * resolved from the IoC container on each call, returning their results unchanged.
 */
using System.Collections.Generic;
using Ac.IBusiness.Asset.Business;
using Ac.IBusiness.Asset.Report;
using Ac.Model;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Web.Core;
using Ac.Core.Cache;
using Ac.Model.Asset;
using Ac.Model.Cache;
using Ac.Model.Enum.Report;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    public class AssetDecreaseList : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context.SetQuerySchemeDataSource(QuerySchemeType.AssetDecreaseList);

            //存放数据到context中, 下同.
            Context["Limit_AssetReduce_Add"] = UserPermission.Limit_AssetReduce_Add;
            Context["Limit_AssetReduce_Update"] = UserPermission.Limit_AssetReduce_Update;
            Context["Limit_AssetReduce_Delete"] = UserPermission.Limit_AssetReduce_Delete;
            Context["Limit_AssetReduce_Print"] = UserPermission.Limit_AssetReduce_Print;
            Context["Limit_AssetReduce_Export"] = UserPermission.Limit_AssetReduce_Export;
            // The cached accounting period for the logged-in user's Sid sets the default
            // decrease-date filter when one exists.
            Ac_Bas_Period_Cache period = CachePeriod.GetData(LoginUserInfo.Sid);
            if (period != null)
            {
                Context["DecreaseDateStart"] = period.FbeginData.Format("yyyy-MM-dd");
                Context["DecreaseDateEnd"] = period.FEndData.Format("yyyy-MM-dd");
            }
            else
            {
                // With no cached period, the range runs from the start of the current month to
                // today, both formatted as yyyy-MM-dd.
                Context["DecreaseDateStart"] = DateExtension.StartMonth.Format("yyyy-MM-dd");
                Context["DecreaseDateEnd"] = DateExtension.CurrentDate.Format("yyyy-MM-dd");
            }
            Context["GridDataSource"] = new AssetDecreaseListDataSource(null);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<List<string>> Delete(long[] ids)
        {
            IAssetDecreaseListService dService = IocManager.Resolve<IAssetDecreaseListService>();
            // The service result is passed back to the caller as-is, so any error it carries
            // reaches the page unchanged.
            var res = dService.Delete(ids);
            return res;
        }

        /// <summary>
        /// 批量处理
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<List<string>> BatchProcess(BillBatchHandleDto par)
        {
            // The service is resolved before the operation type is checked, so even an unknown
            // type resolves it.
            IAssetDecreaseBillService svr = IocManager.Resolve<IAssetDecreaseBillService>();
            //1: 批量记账
            if (par.OperationType == 1)
            {
                return svr.BatchBook(par.Ids);
            }
            //3: 批量创建凭证
            else if (par.OperationType == 3)
            {
                return svr.BatchCreateVoucher(par.Ids);
            }
            // Any OperationType other than 1 or 3, such as 2, gets this error result without
            // calling the service.
            return ObjResult<List<string>>.Error("操作类型不存在！");
        }

        /// <summary>
        /// 批量生成业务编码
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<List<string>> BatchCreateBusinessBill(BusinessBillDto par)
        {
            IAssetDecreaseBillService svr = IocManager.Resolve<IAssetDecreaseBillService>();
            // The whole DTO goes to the service untouched; this method adds no checks of its own.
            return svr.BatchCreateBusinessBill(par);
        }
    }
}
