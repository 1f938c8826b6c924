/*
 * Builds the voucher template edit page and saves what it submits. Initialize picks a title from
 * operationtype. For copy (2) or modify (3), it loads the header for the login Sid and its detail
 * rows, and works out per-row flags and a slash-joined Content summary for the view. Save checks
 * ownership, that the code is unique within the Sid and that the detail list is not empty, then
 * writes the header and replaces all detail rows in one BizDb transaction.
 */
using System;
using Models;
using System.Linq;
using System.Web;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using SqlSugar;
using Ac.Model.BasicSet.Voucher;
using Ac.Model.QueryParams.BaseInfo;
namespace Ac.Web.Ui.Pages.BasicSet
{
	[NeedLoginAttribute]
	public class BasCommonVoucherEdit : System.PageController<Models.EditParams>
	{
		public override void Initialize()
		{
			base.Initialize();

            CommonVoucheEditDto edit = new CommonVoucheEditDto();
            // Indexed directly by operationtype, so values outside 0 to 3 throw
            // IndexOutOfRangeException; 0 and 1 share the same text.
            Context["Title"] = new[] { "空白新增", "空白新增", "复制新增", "修改" }[pageParams.operationtype];
            if (pageParams.operationtype == 2 || pageParams.operationtype == 3)
            {
                var sid = LoginUserInfo.Sid;
                // The Sid condition restricts loading to templates of the logged-in account.
                edit = DbManger.Queryable<Ac_Bas_Common_Voucher_Db>().First(p => p.Id == pageParams.Id && p.Sid == sid).Mapping<CommonVoucheEditDto>();
                edit.Details = IocManager.Resolve<Ac.IBusiness.BasicSet.Voucher.ICommoVoucherItemService>().GetItems(edit.Id);
                string caption = string.Empty;
                edit.Details.Fill(x =>
                {
                    // ValidContent is true when any of the five auxiliary checks is on, and only
                    // then is Content built; EditCurrency is set only when ValidCid equals 9999.
                    x.ValidContent = x.CheckBtype || x.CheckDepartment || x.CheckEmployee || x.CheckBrand || x.CheckPtype;
                    x.EditCurrency = x.ValidCid == 9999;
                    x.EditUnit = x.ValidQty;
                    if (x.ValidContent)
                    {
                        // Each enabled check with a non-empty name adds "/name" in the fixed order
                        // Btype, Employee, Department, Brand, Ptype, and the others add caption,
                        // which is empty. Example: CheckBtype with bfullname A and CheckPtype with
                        // pfullname P give "/A/P".
                        x.Content = string.Format("{0}{1}{2}{3}{4}", (x.CheckBtype && !x.bfullname.IsNullOrEmpty()) ? "/" + x.bfullname : caption,
                                                            (x.CheckEmployee && !x.efullname.IsNullOrEmpty()) ? "/" + x.efullname : caption,
                                                            (x.CheckDepartment && !x.dfullname.IsNullOrEmpty()) ? "/" + x.dfullname : caption,
                                                            (x.CheckBrand && !x.brfullname.IsNullOrEmpty()) ? "/" + x.brfullname : caption,
                                                            (x.CheckPtype && !x.pfullname.IsNullOrEmpty()) ? "/" + x.pfullname : caption);
                        if (!x.Content.IsNullOrEmpty())
                        {
                            // Drops the leading slash, turning "/A/P" into "A/P"; an empty result
                            // is left as it is.
                            x.Content = x.Content.Substring(1);
                        }
                    }
                });
                // Sorted by Id after filling, so the grid shows rows in Id order whatever order
                // GetItems returned.
                edit.Details = edit.Details.OrderBy(p => p.Id).ToList();
            }
            edit.operationtype = pageParams.operationtype;
            Context["obj"] = edit;


            Ac.Web.Core.Selecter.BaseInfoQueryService service = new Ac.Web.Core.Selecter.BaseInfoQueryService();
            // 币别
            Context["dataCurrency"] = service.GetCurrencylistStr();
            // 计量单位
            Context["dataPTypeUnit"] = service.GetPTypeUnitlistStr();

            // Blank (1) and copy (2) creation need the add permission; every other value,
            // including 0 and modify (3), uses the update permission.
            if (pageParams.operationtype == 1 || pageParams.operationtype == 2)
            {
                Context["canModify"] = UserPermission.Limit_VoucherTemplate_Add;
            }
            else
            {
                Context["canModify"] = UserPermission.Limit_VoucherTemplate_Update;
            }
        }

        [WebMethod]
        public ObjResult<bool> Save(CommonVoucheEditDto par)
        {
            try
            {
                // Sid is taken from the session, so any Sid sent by the client is replaced.
                var item = par.Mapping<Ac_Bas_Common_Voucher_Db>();
                var items = par.Details.MappingList<Ac_Bas_Common_Voucher_Item_Db>();
                item.Sid = LoginUserInfo.Sid;
                // An existing Id must belong to the current Sid, otherwise the save stops before
                // any write.
                if (item.Id > 0 && !DbManger.Queryable<Ac_Bas_Common_Voucher_Db>().Any(p => p.Id == item.Id && p.Sid == item.Sid))
                {
                    return new ObjResult<bool>(false)
                    {
                        message = "保存失败：记录不存在"
                    };
                }
                // UserCode must be unique within the Sid; for an existing record its own Id is
                // excluded, so keeping an unchanged code passes.
                var where = Expressionable.Create<Ac_Bas_Common_Voucher_Db>()
                                          .And(p => p.Sid == item.Sid)
                                          .AndIF(item.Id > 0, p => p.Id != item.Id)
                                          .And(p => p.UserCode == item.UserCode)
                                          .ToExpression();
                var result = DbManger.Queryable<Ac_Bas_Common_Voucher_Db>().Any(where);
                if (result)
                {
                    return new ObjResult<bool>(false)
                    {
                        message = string.Format("编号【{0}】已存在", item.UserCode)
                    };
                }

                if (items.Count == 0)
                {
                    return new ObjResult<bool>(false)
                    {
                        message = "请录入明细行"
                    };
                }

                // The header is filled before the detail loop, so each detail's Mid takes the
                // header Id as it stands after AddFill or EditFill.
                if (item.Id <= 0) item.AddFill();
                else item.EditFill();
                items.Fill(x =>
                {
                    // Every detail row gets a fresh Id, including rows that existed before,
                    // because modify deletes all old rows and reinserts the whole list.
                    x.Id = IdTools.NextId();
                    x.Mid = item.Id;
                });
                DbManger.BizDb.Ado.BeginTran();
                // Modify path: update the header, then delete every detail row with this Mid so
                // the submitted list replaces them completely.
                if (par.Id > 0)
                {
                    DbManger.Updateable(item);
                    DbManger.Deleteable<Ac_Bas_Common_Voucher_Item_Db>(p => p.Mid == item.Id);
                }
                else
                {
                    DbManger.Insertable(item);
                }
                DbManger.InsertableList(items);
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception in the block rolls back and returns its message inside the result
                // instead of propagating.
                DbManger.BizDb.Ado.RollbackTran();
                return new ObjResult<bool>(false)
                {
                   message=string.Format("保存失败：{0}",ex.Message)
                };
            }
            return new ObjResult<bool>(true);
        }
	}
}
