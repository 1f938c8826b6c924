/*
 * Edit page for a cashier bank account bill, serving blank add, copy add and modify. DataBind
 * builds the model: a new bill is prefilled from a chosen cashier account, while copy and modify
 * load the stored bill. DataBind also derives the save permission, which is off for bills dated
 * before the cashier period start, and sends it to the client with the currency settings. Save
 * repeats the permission and period checks, computes the converted totals and inserts or updates
 * the row.
 */
using System.Linq;
using Ac.Business.Core.Extension;
using Ac.Core.Cache;
using Ac.Model;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;
using Ac.Model.Enum;
using Ac.Web.Core;
using Galbenia.Web;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    public class CashierAccountBillEdit : PageController<Ac_Bill_Cashier_Account_Dto>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The array is indexed by the OperationType value, so values 1 to 3 pick the three
            // titles and any value above 3 throws IndexOutOfRangeException.
            Context["Title"] = new[] { "", "空白新增", "复制新增", "修改" }[(int) pageParams.OperationType];
            Context.SetQueryConditionDataSource(SourceType.Cashier6);
            Context.SetSettlementType(true);
            DataBind();
        }

        private void DataBind()
        {
            var canChange = true;
            Ac_Bill_Cashier_Account_Dto model = null;
            if (pageParams.OperationType == OperationType.NewAdd)
            {
                if (pageParams.Caid != 0)
                {
                    // Only an active cashier account with AccountType 1 matches; otherwise model
                    // stays null and a blank DTO is used below.
                    model = DbManger.Ado.SqlQuerySingle<Ac_Bill_Cashier_Account_Dto>(
                        @"Select  a.Id as Caid, a.FullName as Acfullname, b.ValidCid as ValidCid
                    from Ac_Bas_Cashier_Account a join Ac_Bas_Account b on a.Id = @Caid AND a.Aid = b.Id AND a.AccountType = 1 AND a.IsStop = 0 ",
                        new {Caid = pageParams.Caid});
                }

                if (model == null)
                {
                    model = new Ac_Bill_Cashier_Account_Dto();
                }

                model.BusinessDate = DateExtension.CurrentDate;
                // ValidCid 9999 or 0 gives currency 1 at rate 1; any other ValidCid becomes Cid,
                // and its rate comes from CacheCurrency, which must hold that cid.
                if (model.ValidCid == 9999 || model.ValidCid == 0)
                {
                    model.Cid = 1;
                    model.Rate = 1;
                }
                else
                {
                    model.Cid = model.ValidCid;
                    model.Rate = CacheCurrency.Data.Where(p => p.cid == model.ValidCid).First().rate;
                }

                canChange = UserPermission.Limit_CashierAccountBill_Add;

            }
            else
            {
                model = DbManger.Ado.SqlQuerySingle<Ac_Bill_Cashier_Account_Dto>(
                    @"Select  a.*, b.FullName as Acfullname, c.ValidCid 
                from Ac_Bill_Cashier_Account a join Ac_Bas_Cashier_Account b on a.Caid = b.Id join Ac_Bas_Account c on b.Aid = c.Id
                where a.Id = @Id",
                    new {pageParams.Id});
                CustomError.Check(model == null, "未找到记录！");
                //Efullname
                model.SetFullName(p => p.Eid, p => p.Efullname, BasType.Etype);
                //Bfullname
                model.SetFullName(p => p.Bid, p => p.Bfullname, BasType.Btype);
                Context["Obj"] = model;
                // Copy add clears Id so Save inserts a new bill and needs the add permission;
                // Modify keeps canChange true unless the period check below clears it.
                if (pageParams.OperationType != OperationType.Modify)
                {
                    model.Id = 0;
                    canChange = UserPermission.Limit_CashierAccountBill_Add;
                }
            }
            // The period start comes from CacheCashierCurrentPeriod, falling back to
            // CacheCashierPeriod, both called with 2; if neither has one, CustomError.Check
            // reports it.
            var startPeridod = CacheCashierCurrentPeriod.GetData(2)?.FbeginData;
            if (startPeridod == null) startPeridod = CacheCashierPeriod.GetData(2)?.FbeginData;
            CustomError.Check(startPeridod == null, "出纳期间未设置！");
            // A modified bill dated before that start becomes read-only; adds are not limited by
            // date here.
            if (pageParams.OperationType == OperationType.Modify && model.BusinessDate < startPeridod.Value)
            {
                canChange = false;
            }

            // coinPoint is 1 for ValidCid 9999 or Cid 0 and otherwise Cid, so ValidCid 3 sends 3
            // and a blank new bill sends 1.
            AddClientContext("ComPar", new
            {
                StartDate = startPeridod.Value.Format("yyyy-MM-dd"),
                isLocalCurrency = model.ValidCid == 9999,
                coinPoint = model.ValidCid == 9999 ? 1 : model.Cid == 0 ? 1 : model.Cid,
                Limit_Save = canChange
            }, true);
            Context["Obj"] = model;
            Context["Limit_Save"] = canChange;
        }
        [WebMethod]
        public ObjResult<bool> Save(Ac_Bill_Cashier_Account_Dto par)
        {
            // Id 0 means insert, which needs the add permission and a chosen cashier account that
            // exists and is not stopped.
            if (par.Id == 0)
            {
                if (!UserPermission.Limit_CashierAccountBill_Add)
                {
                    return ObjResult<bool>.Error("您没有新增权限！");
                }
                if (!DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Any(p => p.Id == par.Caid && p.IsStop == false))
                {
                    return ObjResult<bool>.Error("您所选的银行账户不是有效的账户，请确认所选账户是否为银行类型的未停用账户！");
                }
            }
            else
            {
                var startPeridod = CacheCashierCurrentPeriod.GetData(2)?.FbeginData;
                if (startPeridod == null) startPeridod = CacheCashierPeriod.GetData(2)?.FbeginData;
                if (startPeridod == null)
                {
                    return ObjResult<bool>.Error("出纳期间未设置！");
                }
                var startDate = startPeridod.Value;
                // The lock uses the date stored in the database, not the posted one, so a bill
                // already dated before the period start cannot be saved.
                if (DbManger.Queryable<Ac_Bill_Cashier_Account_Db>().Any(p => p.Id == par.Id && p.BusinessDate < startDate))
                {
                    return ObjResult<bool>.Error("该单据日期早于出纳期间开始日期，不能修改！");
                }
            }
            var entityDb = ObjectMapper.Mapping<Ac_Bill_Cashier_Account_Db>(par);
            // Nulls in Comment and SettlementNo become empty strings, and every save, updates
            // included, resets AccountCheckDate and AccountCheckState.
            entityDb.Comment = entityDb.Comment ?? string.Empty;
            entityDb.SettlementNo = entityDb.SettlementNo ?? string.Empty;
            entityDb.AccountCheckDate = null;
            entityDb.AccountCheckState = 0;

            // Cid 1, which DataBind assigns when ValidCid is 9999 or 0, copies the Y totals as
            // they are; other currencies convert them through ToTotalB.
            if (entityDb.Cid == 1)
            {
                entityDb.BorrowTotal = entityDb.BorrowTotalY;
                entityDb.LoanTotal = entityDb.LoanTotalY;
            }
            else
            {
                entityDb.BorrowTotal = entityDb.BorrowTotalY.ToTotalB(entityDb.Cid);
                entityDb.LoanTotal = entityDb.LoanTotalY.ToTotalB(entityDb.Cid);
            }

            if (entityDb.Id == 0)
            {
                entityDb.AddFill();
                entityDb.Sid = 2;
                entityDb.CreateId = LoginUserInfo.UserID;
                entityDb.SourceType = 1;
                entityDb.JournalId = 0;
                DbManger.Insertable(entityDb);
            }
            else
            {
                entityDb.EditFill();
                entityDb.ModifyId = LoginUserInfo.UserID;
                DbManger.UpdateableIgnoreColumns(entityDb, p => new { p.Sid, p.SourceType, p.JournalId});

            }
            return new ObjResult<bool>(true);
        }
    }
}
