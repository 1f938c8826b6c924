/*
 * Backs the opening-balance page: Initialize fills the view context with currency choices, the
 * starting period and edit flags, and the Ajax methods write opening-balance rows. Rows come from
 * one of three sources: inventory cost totals, fixed-asset totals, or figures typed on the page,
 * saved either per account (Save) or per account with detail lines (SaveItems). Each writer checks
 * the update permission, finds the starting year and month, and works inside one BizDb
 * transaction. In that transaction it deletes the affected rows and inserts the new ones, rolling
 * back and returning the exception message on failure. GetpPriodInfo supplies the period used by
 * Initialize, UsingStockTotal, Save and SaveItems.
 */
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Model.System.Manage.Finance;
using Ac.Web.Core.Selecter;
using Galbenia.Web.Script;
using SqlSugar;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Models;

namespace Ac.Web.Ui.Pages.BasicSet
{
    public class FinanceInitList : Page
    {
        public override void Initialize()
        {

            base.Initialize();


            // The currency list feeds two context values: a "cid=name," option string and the row
            // list, which gains an extra 9999 entry.
            var currencyList = new BaseInfoQueryService().GetCurrencylist();
            var currencyValue = string.Empty;
            foreach (var item in currencyList)
            {
                // Two currencies 1=A and 2=B give "1=A,2=B," here, and the next line makes it
                // "1=A,2=B,9999=所有币种".
                currencyValue += string.Format("{0}={1},", item.cid, item.fullname);
            }
            currencyValue += "9999=所有币种";
            Context["currency"] = currencyValue;
            // Inserting at index 1 needs at least one currency in the list; on an empty list
            // List.Insert throws ArgumentOutOfRangeException. The count sent to the client below
            // includes this extra row.
            currencyList.Insert(1, new Ac_Bas_Currency_Dto() { cid = 9999, fullname = "综合本位币" });
            Context["dataCurrency"] = currencyList;


            // Element 0 is the year and element 1 is the month; both are 0 when no start month is
            // configured.
            var priodInfo = GetpPriodInfo();
            Context["year"] = priodInfo[0];
            Context["month"] = priodInfo[1];

            var isOpen = Business.Core.Bill.PeriodService.IsAccountOpening();
            Context["isOpen"] = isOpen;
            // Editing needs both an unopened ledger and the update permission.
            var CanModify = !isOpen && UserPermission.Limit_FinancialIni_Update;
            // The current-year flag also needs a start month after January, so a January start or
            // no start period (month 0) turns it off.
            var CanModifyCurrentYear = CanModify && priodInfo[1] > 1;

            Context["CanModify"] = CanModify;
            Context["CanModifyCurrentYear"] = CanModifyCurrentYear;
            Context["Limit_FinancialIni_Print"] = UserPermission.Limit_FinancialIni_Print;
            Context["Limit_FinancialIni_Export"] = UserPermission.Limit_FinancialIni_Export;
            AddClientContext("cidCount", currencyList.Count, true);
            AddClientContext("canModifyCurrentYear", CanModifyCurrentYear, true);


        }
        /// <summary>
        /// Takes the first period flagged as the start month and returns {FYear, FMonth}; with no
        /// such period it returns a zero-filled two-element array and does not throw.
        /// </summary>
        public int[] GetpPriodInfo()
        {
            var model = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.IsStartMonth == true).First();
            if(model != null)
            {
                return new int[] { model.FYear, model.FMonth };
            }
            return new int[2];
        }

        [Galbenia.Web.Ajax.WebMethod] 
        public ObjResult<bool> UsingStockTotal()
        { 
            // Every writer repeats this permission check before touching data.
            if (!UserPermission.Limit_FinancialIni_Update)
            {
                return new ObjResult<bool>(false) { message = "没有修改期初数据的权限！" };
            }
            // The account check's own result, with its data and message, goes back to the caller
            // unchanged when it fails.
            var result = IocManager.Resolve<IAccountService>().HasAccount(0);
            if(!result.data)
            {
                return result;
            }

            // Sums goods-stock cost per store SID and per account, where the account is found
            // through each product's stock type; only accounts that belong to the same SID join.
            var sqlStr = @"select K.SID,AC.Id AS Aid,SUM(AT.CostTotal) AS IniTotal from Ini_Main_GoodsStocks AT
                INNER JOIN Bas_Stock K ON AT.KID = K.KID
                INNER JOIN Bas_PType P ON P.PID = AT.PID
                INNER JOIN Bas_ptypestocktype BP ON BP.id = P.stocktypeid
                INNER JOIN Ac_Bas_Account AC ON AC.Sid = K.SID AND AC.ID = BP.accountitemid
                GROUP BY AC.Id, K.SID ";
            var dataList = DbManger.SqlQueryable<Ac_Bas_Finance_Init_Db>(sqlStr).ToList();
            // Only rows for the logged-in user's SID are kept, so other SIDs' totals are dropped
            // here.
            dataList = dataList.Where(p => p.Sid == LoginUserInfo.Sid).ToList();
            if (dataList.Count() == 0)
            {
                // No stock totals counts as success, and nothing is deleted or written.
                return new ObjResult<bool>(true);
            }

            var accountDataList = DbManger.GetList<Ac_Bas_Account_Db>(p => dataList.Select(p1 => p1.Aid).Contains(p.Id));
            List<string> checkItemAccountList = new List<string>();
            List<int> validAccountList = new List<int>();
            foreach (var item in accountDataList)
            {
                // Accounts that track business unit, department, employee or product cannot take a
                // plain total, so they are listed as "code name" and skipped.
                if (item.CheckBtype || item.CheckDepartment || item.CheckEmployee || item.CheckPtype)
                {
                    checkItemAccountList.Add(item.UserCode + " " + item.FullName);
                    continue;
                }
                validAccountList.Add(item.Id);
            }

            var resultInfo = new ObjResult<bool>(true);
            // When the flagged list is as long as the imported rows, nothing is importable: the
            // result stays true, but the message tells the user to enter these accounts by hand
            // and nothing is written.
            if (checkItemAccountList.Count == dataList.Count)
            {
                resultInfo.message = string.Format("商品存货科目 {0}有启用辅助核算信息，不能直接引入业务库存期初，请在科目里手工录入期初数据。",
                    string.Join("、", checkItemAccountList.ToArray()));
                return resultInfo;
            }

            var sid = LoginUserInfo.Sid;
            var priodInfo = GetpPriodInfo();
            // Only rows whose account had no auxiliary tracking remain for the write.
            dataList = dataList.Where(p =>
             {
                 return validAccountList.Contains(p.Aid);
             }).ToList();
            dataList.ForEach(x =>
            {
                // Every row gets a new Id, the starting period, currency 1 and the current SID.
                // The total also seeds the year total and the Y-suffixed copies, so a row with
                // IniTotal 500 stores 500 in all four fields.
                x.Id = IdTools.NextId();
                x.IniYear = priodInfo[0];
                x.IniMonth = priodInfo[1];
                x.Cid = 1;
                x.Sid = sid;
                x.CreateDate = DateTime.Now;
                x.YearTotal = x.IniTotal;
                x.YearTotalY = x.IniTotal;
                x.IniTotalY = x.IniTotal;
            });

            try
            {
                //事务处理 
                DbManger.BizDb.Ado.BeginTran();
                //删除数据 
                DbManger.BizDb.Deleteable<Ac_Bas_Finance_Init_Item_Db>(p => validAccountList.Contains(p.Aid)).ExecuteCommand();
                // Existing detail items and main rows are cleared only for the accounts being
                // re-imported, so other accounts' opening balances are left alone.
                DbManger.Deleteable<Ac_Bas_Finance_Init_Db>(p => validAccountList.Contains(p.Aid));
                //保存数据 
                DbManger.InsertableList<Ac_Bas_Finance_Init_Db>(dataList);
                //提交事务 
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                //操作发生异常时，回滚事务 
                DbManger.BizDb.Ado.RollbackTran();
                return new ObjResult<bool>(false) { message = string.Format("保存失败：{0}", ex.Message) };
            }
            // After a successful write, any skipped accounts are still reported; the prefix is
            // added only when at least one account was imported.
            if (checkItemAccountList.Count > 0)
            {
                resultInfo.message = string.Format(" {0}商品存货科目 {1}有启用辅助核算信息，不能直接引入业务库存期初，请在科目里手工录入期初数据。",
                    validAccountList.Count > 0 ? "部分引入成功成功," : "",
                    string.Join("、", checkItemAccountList.ToArray()));
            }
            return resultInfo;
        }


        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<bool> UsingAssetTotal()
        {
            if (!UserPermission.Limit_FinancialIni_Update)
            {
                return new ObjResult<bool>(false) { message = "没有修改期初数据的权限！" };
            }
            var result = IocManager.Resolve<IAccountService>().HasAccount(0);
            if (!result.data)
            {
                return result;
            }
            var sid = LoginUserInfo.Sid;
            // This method takes the period from the period service for the SID rather than from
            // GetpPriodInfo, and uses its begin date as the cut-off.
            var priodInfo = Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(sid);

            // Assets posted before the start date are copied into a temp table. Three result sets
            // then sum original value, opening depreciation and impairment provision, each grouped
            // by its own account id.
            var sqlStr = @"select AssetAid,OriginalTotal,DepreciationAid ,IniDepreciationTotal,ImpairmentAid ,IniImpairmentProvision into #TempTable from Ac_Bas_Asset_Index
                            where PostingDate < @date
                            select AssetAid as Aid, sum (OriginalTotal) as IniTotal from #TempTable group by AssetAid 
                            select DepreciationAid as Aid, sum (IniDepreciationTotal) as IniTotal from #TempTable group by DepreciationAid 
                            select ImpairmentAid as Aid, sum (IniImpairmentProvision) as IniTotal from #TempTable group by ImpairmentAid 
                            drop table #TempTable  ";
            var reuslt = DbManger.BizDb.Ado.SqlQuery<Ac_Bas_Finance_Init_Db, Ac_Bas_Finance_Init_Db, Ac_Bas_Finance_Init_Db>(sqlStr, new
            {
                date = priodInfo.FbeginData.Format("yyyy-MM-dd")
            });
            var dataList = new List<Ac_Bas_Finance_Init_Db>();
            // The three result sets are handled the same way, so an asset, depreciation or
            // impairment total each becomes one opening row for its account.
            var lists = new List<List<Ac_Bas_Finance_Init_Db>>() { reuslt.Item1, reuslt.Item2, reuslt.Item3 };
            foreach (var dt in lists)
            {
                dt.ForEach(x =>
                {
                    x.Id = IdTools.NextId();
                    x.IniYear = (int)priodInfo.FYear;
                    x.IniMonth = (int)priodInfo.FMonth;
                    x.Cid = 1;
                    x.Sid = sid;
                    x.CreateDate = DateTime.Now;
                    x.YearTotal = x.IniTotal;
                    x.YearTotalY = x.IniTotal;
                    x.IniTotalY = x.IniTotal;
                    dataList.Add(x);
                });
            }

            // With no assets before the cut-off the call succeeds without deleting anything.
            if (dataList.Count() == 0)
            {
                return new ObjResult<bool>(true);
            }
            try
            {
                // Only accounts present in the new rows have their old main rows and detail items
                // deleted before the insert.
                var aidArr = dataList.Select(p1 => p1.Aid).ToArray();
                //事务处理 
                DbManger.BizDb.Ado.BeginTran();
                //删除数据 
                DbManger.BizDb.Deleteable<Ac_Bas_Finance_Init_Item_Db>(p => aidArr.Contains(p.Aid)).ExecuteCommand();
                DbManger.Deleteable<Ac_Bas_Finance_Init_Db>(p => aidArr.Contains(p.Aid));
                //保存数据 
                DbManger.InsertableList<Ac_Bas_Finance_Init_Db>(dataList);
                //提交事务 
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                //操作发生异常时，回滚事务 
                DbManger.BizDb.Ado.RollbackTran();
                return new ObjResult<bool>(false) { message = string.Format("保存失败：{0}", ex.Message) };
            }
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// Builds a Content text listing the enabled auxiliary checks and indents UserCode by
        /// level. Flags for business unit and warehouse yield "、往来单位、仓库", and Substring(1) drops
        /// the leading separator to give "往来单位、仓库". With no flags, Content is empty.
        /// </summary>
        private void UserCodeProcess(List<Ac_Bas_Account_Dto> list)
        {
            var value = string.Empty;
            list.ForEach(p =>
            {
                //辅助核算
                var itemStr = "";
                itemStr = (p.CheckBtype ? "、往来单位" : value)
                        + (p.CheckDepartment ? "、部门" : value)
                        + (p.CheckEmployee ? "、职员" : value)
                        + (p.CheckStock ? "、仓库" : value)
                        + (p.CheckBrand ? "、品牌" : value)
                        + (p.CheckStype ? "、分支机构" : value)
                        + (p.CheckProject ? "、项目" : value)
                        + (p.CheckPtype ? "、商品" : value);
                p.Content = itemStr.Length > 1 ? itemStr.Substring(1) : value;

                // Pads two spaces per level below the top: code "1001" at level 3 gets a width of
                // 4 + 2*2 = 8, so four leading spaces.
                p.UserCode = p.UserCode.PadLeft(p.UserCode.Length + (p.Leveal - 1) * 2);
            });
        }


        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<bool> Save(FinanceInitSaveDto par)
        {
            if (!UserPermission.Limit_FinancialIni_Update)
            {
                return new ObjResult<bool>(false) { message = "没有修改期初数据的权限！" };
            }

            // An empty submission is rejected before the opening check and before any delete.
            if (par.Main.Count == 0)
            {
                return new ObjResult<bool>(false) { message = "没有要保存的数据" };
            }

            // Once the general ledger has opened, manual edits to opening figures are refused.
            if (Business.Core.Bill.PeriodService.IsAccountOpening())
            {
                return new ObjResult<bool> { data=false, message = "总账期初已开账，不能执行该操作！" };
            }

            try
            {
                par.Sid = LoginUserInfo.Sid;
                var dataList = par.Main.MappingList<Ac_Bas_Finance_Init_Db>();
                var priodInfo = GetpPriodInfo();
                dataList.AddFill(x =>
                {
                    x.IniYear = priodInfo[0];
                    x.IniMonth = priodInfo[1];
                    // For currency 1 the Y-suffixed amounts mirror the entered ones; for other
                    // currencies they keep the mapped values.
                    if (par.Cid == 1)
                    {
                        x.IniTotalY = x.IniTotal;
                        x.PlTotalY = x.PlTotal;
                        x.YearBorrowY = x.YearBorrow;
                        x.YearLoanY = x.YearLoan;
                        x.YearTotalY = x.YearTotal;
                    }
                });

                //事务处理 
                DbManger.BizDb.Ado.BeginTran();
                // Accounts listed in checkItemIds keep their rows, since those are maintained
                // through SaveItems. Every other row for this SID and currency is replaced by the
                // submitted list.
                if (par.checkItemIds != null && par.checkItemIds.Length > 0)
                {
                    DbManger.Deleteable<Ac_Bas_Finance_Init_Db>(p => p.Sid == par.Sid && p.Cid == par.Cid && par.checkItemIds.Contains(p.Aid) == false);
                }
                else
                {
                    // With no check-item ids, all rows for this SID and currency are replaced.
                    DbManger.Deleteable<Ac_Bas_Finance_Init_Db>(p => p.Sid == par.Sid && p.Cid == par.Cid);
                }

                //保存数据 
                DbManger.InsertableList<Ac_Bas_Finance_Init_Db>(dataList);
                //提交事务 
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                //操作发生异常时，回滚事务 
                DbManger.BizDb.Ado.RollbackTran();
                return new ObjResult<bool>(false) { message = string.Format("保存失败：{0}", ex.Message) };
            }

            return new ObjResult<bool>(true) ;
        }


        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<bool> SaveItems(FinanceInitSaveItemsDto par)
        {
            if (!UserPermission.Limit_FinancialIni_Update)
            {
                return new ObjResult<bool>(false) { message = "没有修改期初数据的权限！" };
            }
            if (Business.Core.Bill.PeriodService.IsAccountOpening())
            {
                return new ObjResult<bool> { data = false, message = "总账期初已开账，不能执行该操作！" };
            }
            try
            {
                par.Sid = LoginUserInfo.Sid;
                // The main row keeps the Id sent by the client, and the detail items point to it
                // through Mid.
                var indexModel = par.Main.Mapping<Ac_Bas_Finance_Init_Db>();
                var itemsList = par.Details.MappingList<Ac_Bas_Finance_Init_Item_Db>();
                var priodInfo = GetpPriodInfo();
                indexModel.Fill(x =>
                {
                    x.Id = par.Main.Id;
                    x.IniYear = priodInfo[0];
                    x.IniMonth = priodInfo[1];
                    if (par.Cid == 1)
                    {
                        x.IniTotalY = x.IniTotal;
                        x.PlTotalY = x.PlTotal;
                        x.YearBorrowY = x.YearBorrow;
                        x.YearLoanY = x.YearLoan;
                        x.YearTotalY = x.YearTotal;
                    }
                });
                // With no details, itemsList stays empty, so the later delete removes every
                // existing item for this main row and nothing is added back.
                if (par.Details.Count() > 0)
                {
                    itemsList.Fill(x =>
                    {
                        x.Id = IdTools.NextId();
                        x.Mid = par.Main.Id;
                        if (par.Cid == 1)
                        {
                            x.IniTotalY = x.IniTotal;
                            x.PlTotalY = x.PlTotal;
                            x.YearBorrowY = x.YearBorrow;
                            x.YearLoanY = x.YearLoan;
                            x.YearTotalY = x.YearTotal;
                        }
                    });
                }
                //事务处理 
                DbManger.BizDb.Ado.BeginTran();
                DbManger.Updateable(indexModel);
                // Storageable splits the main row into insert or update depending on whether it
                // already exists, so the same call creates or edits it.
                var storageResult = DbManger.BizDb.Storageable(indexModel).ToStorage();
                storageResult.AsInsertable.ExecuteCommand();
                storageResult.AsUpdateable.ExecuteCommand();
                //删除数据 
                DbManger.Deleteable<Ac_Bas_Finance_Init_Item_Db>(p => p.Mid == indexModel.Id);
                //保存数据 
                DbManger.InsertableList<Ac_Bas_Finance_Init_Item_Db>(itemsList);
                //提交事务 
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                //操作发生异常时，回滚事务 
                DbManger.BizDb.Ado.RollbackTran();
                return new ObjResult<bool>(false) { message = string.Format("保存失败：{0}", ex.Message) };
            }
            return new ObjResult<bool>(true);
        }
    }
}
