/*
 * Drives the transfer template list page. Initialize exposes the period info, the permission flags
 * and the grid data source through Context. Three Ajax methods act on the selected templates:
 * CreateVouchers passes them to the list service, SetState sets IsStop, and Delete removes
 * templates together with their items and formula rows in one transaction. The grid query joins
 * each template to its voucher for the current period, so templates without a voucher can be
 * marked with a preview text.
 */
using Ac.IBusiness.Accounting.IntelligentTransfer;
using Ac.Model.Accounting.IntelligentTransfer;
using Ac.Web.Core;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Models;

namespace Ac.Web.Ui.Pages.Accounting.IntelligentTransfer
{
    public class IntelligentTransferList : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context.SetAcPeriodInfo();

            Context["Limit_Voucher_Add"] = UserPermission.Limit_Voucher_Add;//凭证新增权限

            Context[nameof(UserPermission.Limit_IntelligentTransfer_Add)] = UserPermission.Limit_IntelligentTransfer_Add;
            Context[nameof(UserPermission.Limit_IntelligentTransfer_Update)] = UserPermission.Limit_IntelligentTransfer_Update;
            Context[nameof(UserPermission.Limit_IntelligentTransfer_Stop)] = UserPermission.Limit_IntelligentTransfer_Stop;
            Context[nameof(UserPermission.Limit_IntelligentTransfer_Delete)] = UserPermission.Limit_IntelligentTransfer_Delete;
            Context[nameof(UserPermission.Limit_IntelligentTransfer_Print)] = UserPermission.Limit_IntelligentTransfer_Print;
            Context[nameof(UserPermission.Limit_IntelligentTransfer_Export)] = UserPermission.Limit_IntelligentTransfer_Export;


            // The permission flags above are only passed to the page. SetState and Delete check
            // their own permission again on the server.
            Context["GridDataSource"] = new IntelligentTransferListDataSource();
        }


        [WebMethod]
        public ObjResult<List<string>> CreateVouchers(Ac_Bas_End_Transfer_Index_Dto[] template)
        {
            // The templates, the false argument and the service's result are passed straight
            // through.
            var data = IocManager.Resolve<IIntelligentTransferListService>().CreateVouchers(template, false);
            return data;
        }

        [WebMethod]
        public ObjResult<bool> SetState(bool isStop, long[] ids)
        {
            // Without the stop permission nothing is updated, and the result is false with a
            // message. count > 0 makes the result true only when at least one row matched ids.
            if (!UserPermission.Limit_IntelligentTransfer_Stop) return new ObjResult<bool>(false) { message = "没有停用权限" };
            int count = DbManger.Updateable<Ac_Bas_End_Transfer_Index_Db>(p => new Ac_Bas_End_Transfer_Index_Db { IsStop = isStop }, p => ids.Contains(p.Id));
            return new ObjResult<bool>(count > 0);
        }


        [WebMethod]
        public ObjResult<bool> Delete(long[] ids)
        {
            if (!UserPermission.Limit_IntelligentTransfer_Delete) return new ObjResult<bool>(false) { message = "没有删除权限" };
            // An empty id list returns success without opening a transaction.
            if (ids.Length == 0) return new ObjResult<bool>(true);

            try
            {
                // The index, item and formula rows are removed together. Items and formulas are
                // matched on Mid, the template id.
                DbManger.Ado.BeginTran();
                DbManger.Deleteable<Ac_Bas_End_Transfer_Index_Db>(p => ids.Contains(p.Id));//删除主表
                DbManger.Deleteable<Ac_Bas_End_Transfer_Item_Db>(p => ids.Contains(p.Mid));//删除明细表
                DbManger.Deleteable<Ac_Bas_End_Transfer_Item_Formula_Db>(p => ids.Contains(p.Mid));
                DbManger.Ado.CommitTran();
            }
            catch (Exception ee)
            {
                DbManger.BizDb.Ado.RollbackTran();
                return new ObjResult<bool>(false) { message = $"删除失败：{ee.Message}" };
            }

            return new ObjResult<bool>(true);
        }


    }


    /// <summary>
    /// The query takes no filters and returns every template row with Sid 2.
    /// </summary>
    [Serializable]
    public class IntelligentTransferListDataSource : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            // PreviewStr holds the preview label only when CurrentPeriod(2) returns a period. The
            // same call is made again to get the year and month.
            var periodObj = Ac.Business.Core.Bill.PeriodService.CurrentPeriod(2);
            string previewStr = periodObj != null ? "预览" : string.Empty;
            var model = Ac.Business.Core.Bill.PeriodService.CurrentPeriod(2);

            // The left join keeps templates that have no voucher; such a template gets PreviewStr
            // only if it is not stopped and TypeNo is empty. With no current period, FYear and
            // FMonth are DBNull, so no voucher matches and PreviewStr is empty.
            return DbManger.Ado.GetDataTable(
                @"select 
                a.Id, a.UserCode,a.FullName,a.Comment,a.[Type],a.IsStop, a.IsAxiliaryTransfer,ISNULL(b.TypeNo,'') TypeNo,b.Id as VoucherId
                ,case when a.IsStop = 0 AND ISNULL(b.TypeNo,'') = '' then @PreviewStr else '' end  as PreviewStr
                from   Ac_Bas_End_Transfer_Index a  left join Ac_Bill_Voucher_Index b 
                on b.Sid = 2 AND b.FYear = @FYear AND b.FMonth= @FMonth and b.SourceType = 8 and b.DataId = a.Id
                where a.Sid = 2",
                new SugarParameter[]
                {
                    new SugarParameter("@FYear", model != null ? (object)model.FYear : DBNull.Value),
                    new SugarParameter("@FMonth", model != null ? (object)model.FMonth : DBNull.Value),
                    new SugarParameter("@PreviewStr", previewStr)
                });
        }
    }
}
