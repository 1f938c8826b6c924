/*
 * Backs the page that turns imported business bills into vouchers in batches. Initialize sets the
 * query scheme, a default date range and the grid source. The two web methods pass create and
 * delete requests to IBusinessBillVoucherImportBatchService.
 */
using Ac.IBusiness.Accounting;
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams;
using Ac.Model.QueryParams.Accounting;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using SqlSugar;
using System.Collections.Generic;


namespace Ac.Web.Ui.Pages.Accounting
{
    public class BusinessBillVoucherImportBatch : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // The query schemes are chosen by the BusinessBillVoucherImport scheme type, not by
            // the page's class name.
            ScriptContextExtend.SetQuerySchemeDataSource(this.Context, QuerySchemeType.BusinessBillVoucherImport);

            this.Context["DateStart"] = DateExtension.BeforeDay(6).Format("yyyy-MM-dd");
            this.Context["DateEnd"] = DateExtension.CurrentDate.Format("yyyy-MM-dd");

            this.Context["GridDataSource"] = new BusinessBillVoucherImportBatchDataSource(null);
        }

        #region 操作

        /// <summary>
        /// 批量生成凭证
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<BatcheCreateVoucherResponseDto> CreateVouchers(BatcheCreateVoucherRequestDto par)
        {
            // The service is resolved on each call. Its ObjResult, including any failure message,
            // is returned to the client unchanged.
            ObjResult<BatcheCreateVoucherResponseDto> result = IocManager.Resolve<IBusinessBillVoucherImportBatchService>().CreateVouchers(par);

            return result;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> BatchDelete(List<BatcheCreateVoucherBillRequestDto> par)
        {
            // Deletion goes through the same service as creation and takes the same bill request
            // items.
            ObjResult<bool> result = IocManager.Resolve<IBusinessBillVoucherImportBatchService>().DeleteVouchers(par);
            return result;
        }
        #endregion

    }
}
