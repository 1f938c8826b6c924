/*
 * Backs the account (科目) list page: it publishes currency and permission data to the page, and
 * exposes web methods to copy the shared chart of accounts into the logged-in user's Sid, list
 * accounts, stop or delete them, and check account levels. Shared template rows are the ones
 * stored with Sid 0. UsingAccount copies them first, then copies voucher and report templates
 * whose account references are re-pointed by matching UserCode. That is why the accounts must
 * already exist when the templates are copied. A placeholder pager data source at the end returns
 * an empty table.
 */
using Ac.Core.Cache;
using Ac.Model;
using Ac.Model.Asset;
using Ac.Model.CashFlow;
using Ac.Model.Report.Template;
using Ac.Web.Core.Selecter;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;
using Models;

namespace Ac.Web.Ui.Pages.BasicSet
{
    [NeedLogin]
    public class BasAccountList : Page
    {
        /// <summary>
        /// Fills the page context with a currency list string and the user's account permission
        /// flags.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var baseInfoQueryService = new BaseInfoQueryService();
            var currencyList = baseInfoQueryService.GetCurrencylist();
            // An extra entry with cid 9999 is appended after the real currencies, so the list is
            // never empty and the Substring(1) below always has a leading comma to drop.
            currencyList.Add(new Ac_Bas_Currency_Dto() { cid = 9999, fullname = "所有币种" });
            string tCurrency = string.Empty;
            foreach (var tC in currencyList)
            {
                // Builds ",cid=name" pairs, for example currencies 1 and 2 give
                // ",1=name1,2=name2,9999=所有币种", which becomes "1=name1,2=name2,9999=所有币种" after
                // the first character is removed.
                tCurrency += $",{tC.cid}={tC.fullname}";
            }
            Context["currency"] = tCurrency.Substring(1);

            // Each permission flag is copied into the context under its own name, for the page to
            // read.
            Context["Limit_Account_Add"] = UserPermission.Limit_Account_Add;
            Context["Limit_Account_Update"] = UserPermission.Limit_Account_Update;
            Context["Limit_Account_Classify"] = UserPermission.Limit_Account_Classify;
            Context["Limit_Account_Stop"] = UserPermission.Limit_Account_Stop;
            Context["Limit_Account_Delete"] = UserPermission.Limit_Account_Delete;
            Context["Limit_Account_Print"] = UserPermission.Limit_Account_Print;
            Context["Limit_Account_Export"] = UserPermission.Limit_Account_Export;

        }

        /// <summary>
        /// 引入科目
        /// </summary>
        [WebMethod]
        public ObjResult<bool> UsingAccount(int acType)
        {
            // Refuses to import if the user already has any account of this acType, so the copy
            // below runs at most once per acType per Sid.
            if (ExistsAccount(acType).data)
            {
                return new ObjResult<bool>("科目已经被引入过，不能再次引入");
            }
            int count = 0;
            // Copies every Sid 0 account row of this acType into the user's Sid with all columns
            // unchanged, including TypeId and ParId, so the parent links keep the template's
            // codes.
            count = DbManger.Ado.ExecuteCommand(@"
                INSERT INTO dbo.Ac_Bas_Account 
                (AcType, Sid, TypeId, ParId, Leveal , SonNum, SonCount, UserCode, FullName, Name , PyCode, IsSys, Type, Type1, SettlementInfo , Format, Direction, ValidCurrency, ValidCid, FinalAdjustment , ValidQty, UnitId, CheckBtype, CheckDepartment, CheckEmployee , CheckStock, CheckBrand, CheckProject, CheckStype, CheckPtype)
                SELECT AcType, @Sid, TypeId, ParId, Leveal , SonNum, SonCount, UserCode, FullName, Name , PyCode, IsSys, Type, Type1, SettlementInfo , Format, Direction, ValidCurrency, ValidCid, FinalAdjustment , ValidQty, UnitId, CheckBtype, CheckDepartment, CheckEmployee , CheckStock, CheckBrand, CheckProject, CheckStype, CheckPtype
                FROM dbo.Ac_Bas_Account 
                WHERE Sid = 0 AND AcType = @acType   ", new { LoginUserInfo.Sid, acType });

            // The stored procedure only runs when at least one account row was actually copied.
            if (count > 0)
            {
                UpdateSAccountData();
            }
            // Templates are copied after the accounts because their SQL looks up the user's new
            // accounts by UserCode; any exception here is turned into an error result, but the
            // accounts inserted above stay in place.
            try
            {
                UsingAccountVoucherTemplate();
                UsingReportTemplate();
            }
            catch (Exception ex)
            {
                return new ObjResult<bool>(ex.Message);
            }
            return new ObjResult<bool>(count > 0);
        }
        /// <summary>
        /// 引入常用凭证模板
        /// </summary>
        private void UsingAccountVoucherTemplate()
        {
            // Copies the shared voucher templates only if the user has no voucher template index
            // rows yet.
            if (DbManger.Queryable<Ac_Bas_Template_Voucher_Index_Db>().Any(p => p.Sid == LoginUserInfo.Sid))
            {
                return;
            }
            var insertIndex = DbManger.GetList<Ac_Bas_Template_Voucher_Index_Db>(s => s.Sid == 0);
            // Loads the items belonging to the Sid 0 index rows, matched on Mid against those
            // index Ids.
            var insertItem = DbManger.GetList<Ac_Bas_Template_Voucher_Item_Db>(s => insertIndex.Select(p => p.Id).ToArray().Contains(s.Mid));
            var addList = new List<Ac_Bas_Template_Voucher_Item_Db>(insertItem.Count);
            Dictionary<long, List<Ac_Bas_Template_Voucher_Item_Db>> itemDic = new Dictionary<long, List<Ac_Bas_Template_Voucher_Item_Db>>();
            int sid = LoginUserInfo.Sid;
            // Groups items by their parent index Id (Mid) so each copied index can find its own
            // items.
            foreach (var item in insertItem)
            {
                if (!itemDic.ContainsKey(item.Mid))
                {
                    itemDic.Add(item.Mid, new List<Ac_Bas_Template_Voucher_Item_Db>() { item });
                }
                else
                {
                    itemDic[item.Mid].Add(item);
                }
            }

            for (int i = 0; i < insertIndex.Count; i++)
            {
                // The old Id is kept before AddFill runs, because the items are grouped under the
                // template's Id while Mid is then set from the Id the index carries after AddFill.
                var oldId = insertIndex[i].Id;
                insertIndex[i].AddFill(s => s.Sid = sid);
                if (itemDic.ContainsKey(oldId))
                {
                    foreach (var item in itemDic[oldId])
                    {
                        // Each item gets a fresh Id and is pointed at its new parent; the item
                        // objects are changed in place.
                        item.Id = IdTools.NextId();
                        item.Mid = insertIndex[i].Id;
                        addList.Add(item);
                    }
                }
            }


            DbManger.InsertableList(insertIndex);
            DbManger.InsertableList(insertItem);
            // Re-points each copied item's Aid from the template account to the user's account
            // with the same UserCode; items with Aid 0 or no matching account keep their old Aid.
            const string sql = @"UPDATE t SET t.Aid = t2.Id FROM Ac_Bas_Template_Voucher_Item t
                    JOIN (

                    SELECT a.Id, a.Aid, b.UserCode FROM Ac_Bas_Template_Voucher_Item a 
                    JOIN Ac_Bas_Template_Voucher_Index c ON a.Mid = c.Id AND c.Sid = @varSid
                    JOIN dbo.Ac_Bas_Account b ON a.Aid = b.Id AND a.Aid > 0

                    ) t1 ON  t1.Id = t.Id
                    JOIN Ac_Bas_Account t2 ON t2.UserCode = t1.UserCode AND t2.Sid = @varSid";
            DbManger.Ado.ExecuteCommand(sql, new { varSid = sid });
        }

        /// <summary>
        /// Runs the GP_UpdateS3Data stored procedure. A failure is logged and returned as a message
        /// string instead of being thrown, and null means success.
        /// </summary>
        private string UpdateSAccountData()
        {
            try
            {
                DbManger.Ado.UseStoredProcedure().ExecuteCommand("GP_UpdateS3Data");

            }
            catch (Exception e)
            {
                LogTools.Error(e, "更新S产品科目预支科目失败");
                return "更新S产品科目预支科目失败";
            }
            return null;
        }

        /// <summary>
        /// 引入报表模板
        /// </summary>
        private void UsingReportTemplate()
        {
            int sid = LoginUserInfo.Sid;
            // Report templates are copied only when the user has no profit statement index rows;
            // the balance sheet rows are not checked separately.
            if (DbManger.Queryable<Ac_Report_Profit_Statement_Index_Db>().Any(p => p.Sid == sid))
            {
                return;
            }

            // TemplateId 1 holds the shared profit statement rows, TemplateId 2 the balance sheet
            // rows, and the formulas cover both.
            var insertProfit = DbManger.GetList<Ac_Report_Profit_Statement_Index_Db>(s => s.Sid == 0 && s.TemplateId == 1);
            var insertBalance = DbManger.GetList<Ac_Report_Balance_Sheet_Index_Db>(s => s.Sid == 0 && s.TemplateId == 2);
            var insertFormula = DbManger.GetList<Ac_Report_Formula_Db>(s => s.Sid == 0 && s.TemplateId >= 1 && s.TemplateId <= 2);
            var addList = new List<Ac_Report_Formula_Db>(insertFormula.Count);
            Dictionary<long, List<Ac_Report_Formula_Db>> formulaDic = new Dictionary<long, List<Ac_Report_Formula_Db>>();
            // Groups formulas by the index row they belong to (Mid), in the same way as the
            // voucher items.
            foreach (var formula in insertFormula)
            {
                if (!formulaDic.ContainsKey(formula.Mid))
                {
                    formulaDic.Add(formula.Mid, new List<Ac_Report_Formula_Db>() { formula });
                }
                else
                {
                    formulaDic[formula.Mid].Add(formula);
                }
            }
            // One new template Id is generated per report, and every copied row and formula of
            // that report gets it.
            var profitTemplateId = IdTools.NextId();
            var balanceTemplateId = IdTools.NextId();
            foreach (var profit in insertProfit)
            {
                var oldId = profit.Id;
                profit.Id = IdTools.NextId();
                profit.Sid = sid;
                profit.TemplateId = profitTemplateId;
                // Formulas whose Mid matches no copied profit or balance row are never added to
                // addList and so are not inserted.
                if (formulaDic.ContainsKey(oldId))
                {
                    foreach (var formula in formulaDic[oldId])
                    {
                        formula.Id = IdTools.NextId();
                        formula.Mid = profit.Id;
                        formula.Sid = sid;
                        formula.TemplateId = profitTemplateId;
                        addList.Add(formula);
                    }
                }
            }
            foreach (var balance in insertBalance)
            {
                var oldId = balance.Id;
                balance.Id = IdTools.NextId();
                balance.Sid = sid;
                balance.TemplateId = balanceTemplateId;
                if (formulaDic.ContainsKey(oldId))
                {
                    foreach (var formula in formulaDic[oldId])
                    {
                        formula.Id = IdTools.NextId();
                        formula.Mid = balance.Id;
                        formula.Sid = sid;
                        formula.TemplateId = balanceTemplateId;
                        addList.Add(formula);
                    }
                }
            }

            // Index rows go in before formulas, and the Aid remap runs last so it sees both the
            // new formulas and the user's accounts.
            DbManger.InsertableList(insertProfit);
            DbManger.InsertableList(insertBalance);
            DbManger.InsertableList(addList);
            // Limits the remap to the two new template Ids and re-points each formula's Aid to the
            // user's account with the same UserCode; formulas with no matching account keep their
            // old Aid.
            const string sql2 = @"UPDATE t SET t.Aid = t2.Id FROM Ac_Report_Formula t JOIN (
	                            SELECT  a.id ,b.UserCode FROM Ac_Report_Formula a JOIN dbo.Ac_Bas_Account b ON a.Aid = b.Id
	                            WHERE a.TemplateId IN (@profitTemplateId,@balanceTemplateId)
                            )t1 ON t.Id = t1.Id
                            JOIN dbo.Ac_Bas_Account t2 ON t2.UserCode = t1.UserCode AND t2.Sid = @varSid";
            DbManger.Ado.ExecuteCommand(sql2, new { profitTemplateId, balanceTemplateId, varSid = sid });
        }

        /// <summary>
        /// 是否已经引入过科目
        /// </summary>
        [WebMethod]
        public ObjResult<bool> ExistsAccount(int acType)
        {
            // Returns true when the current Sid has at least one account of the given acType.
            return new ObjResult<bool>(DbManger.Queryable<Ac_Bas_Account_Db>().Any(p => p.Sid == LoginUserInfo.Sid && p.AcType == acType));
        }

        /// <param name="type">表格条件类型 ： 所有 资产 负债 资产+负债 权益 成本 损益 权益+成本+损益</param>
        /// <param name="isShowStop">是否显示已经停用科目</param>
        [WebMethod]
        public ObjResult<List<Ac_Bas_Account_Dto>> GetAccountList(int acType, BasAccountType type, bool isShowStop)
        {
            // Rows whose ParId is "00000" are excluded. A type value below 7 filters on that exact
            // account type, while 7 or above applies no type filter. Stopped accounts are included
            // only when isShowStop is true.
            List<Ac_Bas_Account_Dto> results = DbManger.Queryable<Ac_Bas_Account_Db>()
                 .Where(p => p.Sid == LoginUserInfo.Sid && p.ParId != "00000" && p.AcType == acType)
                 .WhereIF((int)type < 7, p => p.Type == (byte)type)
                 .WhereIF(!isShowStop, p => p.IsStop == false)
                 .Select<Ac_Bas_Account_Dto>(p => new Ac_Bas_Account_Dto()
                 {
                     Id = p.Id,
                     IsStop = p.IsStop,
                     IsSys = p.IsSys,
                     AcType = p.AcType,
                     Leveal = p.Leveal,
                     UserCode = p.UserCode,
                     FullName = p.FullName,
                     SonNum = p.SonNum,
                     Type = p.Type,
                     Direction = p.Direction,
                     ValidCurrency = p.ValidCurrency,
                     ValidCid = p.ValidCid,
                     CheckBtype = p.CheckBtype,
                     CheckDepartment = p.CheckDepartment,
                     CheckEmployee = p.CheckEmployee,
                     CheckStock = p.CheckStock,
                     CheckBrand = p.CheckBrand,
                     CheckProject = p.CheckProject,
                     CheckStype = p.CheckStype,
                     CheckPtype = p.CheckPtype,
                 }).OrderBy(p => p.UserCode).ToList();
            // With no matching accounts, a result built with no arguments is returned instead of
            // an empty list.
            if (results.Count == 0)
            {
                return new ObjResult<List<Ac_Bas_Account_Dto>>();
            }
            const string nullStr = "";
            // Builds Content from the check flags in a fixed order, each label followed by "、";
            // for example, CheckBtype plus CheckStock gives "往来单位、仓库" once the trailing separator
            // is cut off.
            results.ForEach(p =>
            {
                var arr = string.Empty;
                arr += p.CheckBtype ? "往来单位、" : nullStr;
                arr += p.CheckDepartment ? "部门、" : nullStr;
                arr += p.CheckEmployee ? "职员、" : nullStr;
                arr += p.CheckStock ? "仓库、" : nullStr;
                arr += p.CheckBrand ? "品牌、" : nullStr;
                arr += p.CheckStype ? "分支机构、" : nullStr;
                arr += p.CheckProject ? "项目、" : nullStr;
                arr += p.CheckPtype ? "商品、" : nullStr;
                p.Content = arr.Length > 1 ? arr.Substring(0, arr.Length - 1) : nullStr;

                // Indents the code and name by two spaces per level below the first: a level 3
                // account "100101" becomes four spaces followed by "100101".
                p.UserCode = p.UserCode.PadLeft(p.UserCode.Length + (p.Leveal - 1) * 2);
                p.FullName = p.FullName.PadLeft(p.FullName.Length + (p.Leveal - 1) * 2);
            });

            return new ObjResult<List<Ac_Bas_Account_Dto>>(results);
        }

        /// <summary>
        /// 设置是否停用
        /// </summary>
        [WebMethod]
        public ObjResult<bool> SetIsStop(int id, bool isStop)
        {
            // Only an account owned by the current Sid is updated, and the result is true only
            // when the update count equals 1.
            return new ObjResult<bool>(DbManger.Updateable<Ac_Bas_Account_Db>(p => new Ac_Bas_Account_Db
            {
                IsStop = isStop
            }, p => p.Id == id && p.Sid == LoginUserInfo.Sid) == 1);
        }

        /// <summary>
        /// 删除科目
        /// id =0 清除已经停用的科目
        /// </summary>
        [WebMethod]
        public ObjResult<bool> Delete(int id)
        {
            // For a positive id, each usage check runs in turn and the first table that still
            // refers to the account returns its message, so the account is deleted only when none
            // of them refer to it.
            if (id > 0)
            {
                // Opening balance rows block deletion only when at least one of the amount or
                // quantity columns is nonzero.
                if (DbManger.Ado.GetInt(@"SELECT TOP 1 1 FROM Ac_Bas_Finance_Init where Aid = @Aid AND Sid = @Sid AND 
                (YearTotal != 0 or YearTotalY != 0 or YearBorrow != 0 or YearBorrowY != 0 or YearLoan != 0 or YearLoanY != 0 
                or IniTotal != 0 or IniTotalY != 0 or PlTotal != 0 or PlTotalY != 0 or IniQty != 0)", new { Aid = id, LoginUserInfo.Sid }) == 1)
                {
                    return new ObjResult<bool>("财务期初数据使用过该科目，不能删除！");
                }
                else if (DbManger.Queryable<Ac_Bill_Voucher_Item_Db>().Any(p => p.Aid == id))
                {
                    return new ObjResult<bool>("会计凭证使用过该科目，不能删除！");
                }
                else if (DbManger.Queryable<Ac_Report_Formula_Db>().Any(p => p.Aid == id))
                {
                    return new ObjResult<bool>("资产负债表或利润表取数来源使用过该科目，不能删除！");
                }
                else if (DbManger.Queryable<Ac_Bas_Template_Voucher_Item_Db>().Any(p => p.Aid == id))
                {
                    return new ObjResult<bool>("凭证模板使用过该科目，不能删除！");
                }
                else if (DbManger.Queryable<Ac_Bas_Common_Voucher_Item_Db>().Any(p => p.Aid == id))
                {
                    return new ObjResult<bool>("常用凭证模板使用过该科目，不能删除！");
                }
                else if (DbManger.Queryable<Ac_Report_Cash_Project_Item_Db>().Any(p => p.Aid == id))
                {
                    return new ObjResult<bool>("现金流量项目使用过该科目，不能删除！");
                }
                else if (DbManger.Queryable<Ac_Report_Flow_Distribution_Formula_Db>().Any(p => p.Aid == id))
                {
                    return new ObjResult<bool>("现金流量表使用过该科目，不能删除！");
                }
                else if (DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Any(p => p.Aid == id))
                {
                    return new ObjResult<bool>("出纳账户使用过该科目，不能删除！");
                }
                else if (DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Any(p => p.Aid == id))
                {
                    return new ObjResult<bool>("出纳日记账使用过该科目，不能删除！");
                }
                else if (DbManger.Ado.GetInt($" SELECT TOP 1 1  FROM Bas_ptypestocktype WHERE gainitemid = {id} ") == 1)
                {
                    return new ObjResult<bool>("出货类型使用过该科目，不能删除！");
                }
                else if (DbManger.Ado.GetInt($" SELECT TOP 1 1  FROM Bas_ptypestocktype WHERE costitemid = {id} ") == 1)
                {
                    return new ObjResult<bool>("出货类型使用过该科目，不能删除！");
                }
                else if (DbManger.Ado.GetInt($" SELECT TOP 1 1  FROM Bas_ptypestocktype WHERE accountitemid = {id} ") == 1)
                {
                    return new ObjResult<bool>("出货类型使用过该科目，不能删除！");
                }
                else if (DbManger.Ado.GetInt($" SELECT TOP 1 1  FROM Sys_OtherInOutType WHERE ACINID = {id} ") == 1)
                {
                    return new ObjResult<bool>("出入库类别使用过该科目，不能删除！");
                }
                else if (DbManger.Ado.GetInt($" SELECT TOP 1 1  FROM Sys_OtherInOutType WHERE ACOUTID = {id} ") == 1)
                {
                    return new ObjResult<bool>("出入库类别使用过该科目，不能删除！");
                }

                else if (DbManger.Ado.GetInt($" SELECT TOP 1 1  FROM Sys_BusinessType WHERE ACID = {id} ") == 1)
                {
                    return new ObjResult<bool>("领料单业务类别使用过该科目，不能删除！");
                }

                else if (DbManger.Ado.GetInt($" SELECT TOP 1 1  FROM Sys_ExpensesType WHERE ACID = {id} ") == 1)
                {
                    return new ObjResult<bool>("委外加工费用单类别使用过该科目，不能删除！");
                }
                else if (DbManger.Ado.GetInt($" SELECT TOP 1 1  FROM bas_itemobject WHERE objectid = {id} ") == 1)
                {
                    return new ObjResult<bool>("项目跟科目的关联表(资金、费用、收入) 使用过该科目，不能删除！");
                }
                else
                {
                    // Returns false without changing anything when the account does not belong to
                    // the current Sid.
                    int sid = LoginUserInfo.Sid;
                    if (!DbManger.Queryable<Ac_Bas_Account_Db>().Any(p => p.Id == id && p.Sid == sid))
                    {
                        return new ObjResult<bool>(false);
                    }

                    // Decrements SonNum on the row whose TypeId equals this account's ParId. This
                    // must run before the delete, since the subquery reads the account row being
                    // removed.
                    const string LeftSql = @"UPDATE Ac_Bas_Account SET SonNum = SonNum -1 WHERE Sid = #Sid# AND TypeId = (SELECT ParId FROM dbo.Ac_Bas_Account WHERE id = #Id#)";
                    DbManger.Ado.ExecuteCommand(LeftSql.Replace("#Id#", Convert.ToString(id)).Replace("#Sid#", Convert.ToString(sid)));

                    DbManger.Deleteable<Ac_Bas_Account_Db>(p => p.Id == id && p.Sid == sid);
                    // The account's opening balance rows and their items are deleted by Aid alone.
                    DbManger.Deleteable<Ac_Bas_Finance_Init_Db>(p => p.Aid == id);
                    DbManger.Deleteable<Ac_Bas_Finance_Init_Item_Db>(p => p.Aid == id);
                }
            }
            else
            {
                // An id of zero or less deletes every stopped account of the current Sid, and none
                // of the usage checks above are run.
                int sid = LoginUserInfo.Sid;
                DbManger.Deleteable<Ac_Bas_Account_Db>(p => p.IsStop == true && p.Sid == sid);
            }
            return new ObjResult<bool>(true);

        }

        /// <summary>
        /// 分级检查
        /// </summary>
        [WebMethod]
        public ObjResult<bool> ClassificationInspection(int leveal)
        {
            // A level at or above the configured account level is rejected: with AccountLevel 4, a
            // leveal of 4 returns false with the message and a leveal of 3 returns true.
            if (leveal >= CacheFinancialParameterSetting.Data.AccountLevel)
            {
                return new ObjResult<bool>(false)
                {
                    message = $"系统科目次级为{CacheFinancialParameterSetting.Data.AccountLevel}级，不能进行该操作"

                };
            }
            return new ObjResult<bool>(true);
        }
    }

    /// <summary>
    /// A pager data source that returns an empty table with the Ac_Bas_Account_Dto shape.
    /// </summary>
    [Serializable]
    public class SBasAccountDataSource : SpPagerDataSource<Ac_Bas_Account_Dto>
    {
        /// <summary>
        /// 执行查询操作
        /// </summary>
        protected override DataTable DoQuery(int first, int count)
        {
            // The query ignores first and count and converts an empty list, so the table never
            // holds any rows.
            IEnumerable<Ac_Bas_Account_Dto> t = new List<Ac_Bas_Account_Dto>();
            return t.ToDataTable();
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // The sum step always reports an item count of 1 with an empty HashObject.
            itemCount = 1;
            return new HashObject();
        }
    }
}
