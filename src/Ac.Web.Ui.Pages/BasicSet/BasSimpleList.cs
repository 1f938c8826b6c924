/*
 * Lists custom items (type 1) or settlement methods (type 2), chosen by the type query-string
 * value, and publishes permissions, captions and a paged data source for that type. Delete removes
 * one record after reading its type from the database. For settlement methods, it refuses while
 * cashier records still refer to it. The data source filters by Type only and passes the page
 * total from DoQuery to DoSum.
 */
using System;
using Models;
using System.Linq;
using System.Web;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Ac.Model.Cashier.Bill;
using Ac.Model.Cashier;

namespace Ac.Web.Ui.Pages.BasicSet
{
    [NeedLogin]
    public class BasSimpleList : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // int.Parse throws FormatException for a non-numeric value, and a missing type key
            // fails on the ToString call.
            int type = int.Parse(HttpContext.Request.QueryString["type"].ToString());
            if (type == 1)
            {
                // Query permission guards the page; the Can* flags then tell the view which
                // actions to offer.
                if (!UserPermission.Limit_CustomItem_Query)
                {
                    this.RedirectToNoPermissionPage();
                }
                Context["CanAdd"] = UserPermission.Limit_CustomItem_Add;
                Context["CanUpdate"] = UserPermission.Limit_CustomItem_Update;
                Context["CanDelete"] = UserPermission.Limit_CustomItem_Delete;
                Context["CanPrint"] = UserPermission.Limit_CustomItem_Print;
                Context["CanExport"] = UserPermission.Limit_CustomItem_Export;
            }
            else if (type == 2)
            {
                if (!UserPermission.Limit_SettlementMethod_Query)
                {
                    this.RedirectToNoPermissionPage();
                }

                Context["CanAdd"] = UserPermission.Limit_SettlementMethod_Add;
                Context["CanUpdate"] = UserPermission.Limit_SettlementMethod_Update;
                Context["CanDelete"] = UserPermission.Limit_SettlementMethod_Delete;
                Context["CanPrint"] = UserPermission.Limit_SettlementMethod_Print;
                Context["CanExport"] = UserPermission.Limit_SettlementMethod_Export;
            }

            #region 页面显示信息
            // Any type other than 1 or 2 gets no permission flags, an empty title and null
            // captions, while the grid still queries by that type.
            var queryParams = new Models.Ac_Bas_Simple_Dto { Type = type };
            string title = string.Empty;
            string[] caption = new string[4];
            if (type == 1)
            {
                title = "自定义项目";
                caption[0] = "项目编号";
                caption[1] = "项目名称";
                caption[2] = "助记码";
                caption[3] = "备注";
            }
            else if (type == 2)
            {
                title = "结算方式";
                caption[0] = "结算方式编号";
                caption[1] = "结算方式名称";
                caption[2] = "助记码";
                caption[3] = "备注";
            }

            Context["Title"] = title;
            Context["UserCodeCaption"] = caption[0];
            Context["FullNameCaption"] = caption[1];
            Context["PyCodeCaption"] = caption[2];
            Context["CommentCaption"] = caption[3];
            #endregion

            Context["GridDataSourse"] = new BasSimpleListDataSource(queryParams);
        }

        [WebMethod]
        public ObjResult<bool> Delete(long id, int type)
        {
            // The type argument is replaced: 2 when a record with this id has Type 2, otherwise 1,
            // so an unknown id is checked against the custom-item delete permission.
            type = DbManger.Queryable<Ac_Bas_Simple_Db>().Any(p => p.Id == id && p.Type == 2) ? 2 : 1;
            if ((type == 2 && !UserPermission.Limit_SettlementMethod_Delete) || (type == 1 && !UserPermission.Limit_CustomItem_Delete))
            {
                return new ObjResult<bool>("没有删除权限！");
            }
            // Settlement methods in use are protected. Bank statement opening items, cashier
            // account bills and journal bills are checked in that order, and the first table that
            // refers to the id through SettlementType returns its message.
            if (id > 0 && type == 2)
            {
                var count= DbManger.Queryable<Ac_Bas_Cashier_Bank_Init_Item_Db>().Any(p=>p.SettlementType==id);
                if (count)
                {
                    return new ObjResult<bool>("当前结算方式已在【银行对账单期初】使用过，不能删除！");
                }
                count = DbManger.Queryable<Ac_Bill_Cashier_Account_Db>().Any(p=>p.SettlementType==id);
                if (count) {
                    return new ObjResult<bool>("当前结算方式已在【银行对账单】使用过，不能删除！");
                }

                count = DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Any(p => p.SettlementType == id);
                if (count)
                {
                    return new ObjResult<bool>("当前结算方式已在【日记账】使用过，不能删除！");
                }
            }
            // Reached only after the permission and reference checks; the record is removed by id.
            DbManger.Deleteable<Ac_Bas_Simple_Db>(p => p.Id == id);
            return new ObjResult<bool>(true);
        }
    }
    [Serializable]
    public class BasSimpleListDataSource : SpPagerDataSource<Ac_Bas_Simple_Dto>
    {
        private int totalCount;

        public BasSimpleListDataSource(Ac_Bas_Simple_Dto par)
        {
            this.queryParams = par;
        }
        protected override System.Data.DataTable DoQuery(int first, int count)
        {
            // A page size of zero or less falls back to 20, which also keeps the page calculation
            // from dividing by zero: first 0 with count 0 gives page 1 of 20 rows.
            count = count <= 0 ? 20 : count;
            int offset = first / count + 1, pagesize = count;
            // ToPageList writes the total row count for this Type into totalCount, which DoSum
            // later reports as itemCount.
            var pageList = DbManger.Queryable<Ac_Bas_Simple_Db>().Where(p => p.Type == queryParams.Type).ToPageList(offset, pagesize, ref totalCount);
            return pageList.ToDataTable();
        }

        /// <summary>
        /// 统计方法
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = this.totalCount;
            return new HashObject();
        }
    }
}
