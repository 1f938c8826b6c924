/*
 * Sets up the batch asset entry bill list and forwards its actions to business services resolved
 * from IocManager. Initialize publishes permissions, a default posting date range and the grid
 * source. Delete, BatchProcess and BatchCreateBusinessBill hand the request to a service and
 * return its result unchanged, so the page adds no checks of its own.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Asset.Business;
using Ac.IBusiness.Asset.Report;
using Ac.Model.Asset;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    public class AssetEntryList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(QuerySchemeType.AssetEntryList);
            Context["Limit_BatchPosting_Add"] = UserPermission.Limit_BatchPosting_Add;
            Context["Limit_BatchPosting_Update"] = UserPermission.Limit_BatchPosting_Update;
            Context["Limit_BatchPosting_Delete"] = UserPermission.Limit_BatchPosting_Delete;
            Context["Limit_BatchPosting_Print"] = UserPermission.Limit_BatchPosting_Print;
            Context["Limit_BatchPosting_Export"] = UserPermission.Limit_BatchPosting_Export;

            // When a current period is cached for the session, the default range covers that
            // period; otherwise it runs from the first day of this month to today.
            var period = CachePeriod.GetData(LoginUserInfo.Sid); // 从缓存中获取当前会计期间
            if (period != null)
            {
                Context["PostingDateStart"] = period.FbeginData.Format("yyyy-MM-dd");
                Context["PostingDateEnd"] = period.FEndData.Format("yyyy-MM-dd");
            }
            else
            {
                Context["PostingDateStart"] = DateExtension.StartMonth.Format("yyyy-MM-dd");
                Context["PostingDateEnd"] = DateExtension.CurrentDate.Format("yyyy-MM-dd");
            }

            Context["GridDataSource"] = new AssetEntryListDataSource(null);
        }

        /// <summary>
        /// 删除入账单
        /// </summary>
        /// <param name="ids">编号</param>
        [WebMethod]
        public ObjResult<List<string>> Delete(long[] ids)
        {
            IAssetEntryListService service = IocManager.Resolve<IAssetEntryListService>();
            return service.Delete(ids);
        }

        /// <summary>
        /// 批量处理
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<List<string>> BatchProcess(BillBatchHandleDto par)
        {
            IAssetEntryBillService service = IocManager.Resolve<IAssetEntryBillService>();
            // The numeric code selects the action: only 1 and 3 are handled, and any other value,
            // including 2, falls through to the error result.
            if (par.OperationType == 1)
            {
                // 审核
                return service.BatchBook(par.Ids);
            }
            else if (par.OperationType == 3)
            {
                // 生成凭证
                return service.BatchCreateVoucher(par.Ids);
            }
            // Reached for an unknown operation code; no service call is made.
            return ObjResult<List<string>>.Error("操作类型不存在！");
        }

        /// <summary>
        /// 【生成应付应收单】
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<List<string>> BatchCreateBusinessBill(BusinessBillDto par)
        {
            IAssetEntryBillService service = IocManager.Resolve<IAssetEntryBillService>();
            return service.BatchCreateBusinessBill(par);
        }
    }
}
