/*
 * Copies the preset cash-flow setup rows stored under Sid 0 into the working set under Sid 2,
 * lists the working projects, and deletes a single project. UsingData first deletes the Sid 2
 * distribution rows, then copies the projects and after that the distribution formulas. The
 * formulas look up the project ids of the new Sid 2 projects by UserCode, so that order matters.
 * Each copy gives child rows new ids and points their Mid at the new parent id, and it maps
 * account codes to the ids of Sid 2 accounts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

using SqlSugar;

using Ac.Model.Asset;
using Ac.IBusiness.CashFlow;
using Ac.Core.Cache;
using Ac.Business.Core.Extension;
using Models;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Model.CashFlow;

namespace Ac.Business.TypeS.CashFlow
{
    /// <summary>
    /// 现金流量项目设置列表
    /// </summary>
    public class ProjectSetListService : Ac.IBusiness.CashFlow.IProjectSetListService
    {
        /// <summary>
        /// 使用预置数据
        /// </summary>
        /// <returns></returns>
        public ObjResult<bool> UsingData()
        {
            // The whole sequence runs inside ObjectExtension.Try, and the boolean result is
            // whatever IsNullOrEmpty reports for Try's return value.
            return new ObjResult<bool>(ObjectExtension.Try(() =>
            {
                // Sid 2 distribution rows are deleted before the copy, so repeated imports do not
                // stack duplicate formulas.
                DbManger.Deleteable<Ac_Report_Flow_Distribution_Index_Db>(p => p.Sid == 2);
                DbManger.Deleteable<Ac_Report_Flow_Distribution_Formula_Db>(p => p.Sid == 2);
                UsingDataCashProject();
                UsingDataFlowDistribution();
            }).IsNullOrEmpty());
        }
        private ObjResult<bool> UsingDataCashProject()
        {
            // "SELECT TOP 1 1" yields 1 when any matching row exists and 0 otherwise, so this
            // checks that Sid 2 accounts exist at all.
            if (DbManger.Ado.GetInt("SELECT TOP 1 1 FROM Ac_Bas_Account WHERE Sid = 2") == 0)
            {
                return ObjResult<bool>.Error("请在会计科目里引入会计科目后再引入预制数据！");
            }
            // Projects are copied only when Sid 2 has none yet, which avoids a second set of
            // project codes.
            if (DbManger.Ado.GetInt("SELECT TOP 1 1 FROM Ac_Report_Cash_Project_Index WHERE Sid = 2") == 1)
            {
                return ObjResult<bool>.Error("现金流量项目设置里已经有了现金流量项目！");
            }
            var listIndex = DbManger.GetList<Ac_Report_Cash_Project_Index_Db>(p => p.Sid == 0);
            var listItem = DbManger.GetList<Ac_Report_Cash_Project_Item_Db>(p => p.Sid == 0);
            var financialParameter = CacheFinancialParameterSetting.Data;
            // These are the distinct non-empty account codes used by template items, and each one
            // needs an account id in Sid 2.
            var arrayUserCode = listItem.Where(p => p.UserCode != "").GroupBy(s => s.UserCode).Select(s => s.Key).ToArray();
            var dictionaryAidByUserCode = new Dictionary<string, int>(arrayUserCode.Length);
            // When the two number lengths add up to 4, the template codes match stored codes
            // directly and one query builds the map. Otherwise each code is resolved one at a time
            // through the account service.
            if (financialParameter.NumberLength2 + financialParameter.NumberLength3 == 4)
            {
                dictionaryAidByUserCode = DbManger.GetList<Ac_Bas_Account_Db>(p => p.Sid == 2 && arrayUserCode.Contains(p.UserCode)).ToDictionary(p => p.UserCode, p => p.Id);
            }
            else
            {
                var accountService = IocManager.Resolve<IAccountService>();
                foreach (var itemUserCode in arrayUserCode)
                {
                    var account = accountService.Get(itemUserCode, true, true);
                    // The codes are already grouped, so Add never sees a duplicate key here.
                    dictionaryAidByUserCode.Add(itemUserCode, account.Id);
                }
            }
            // Groups the template items by parent Mid, so each index row can find its children
            // without scanning the whole list.
            var dictionaryListItemByMid = new Dictionary<long, List<Ac_Report_Cash_Project_Item_Db>>();
            foreach (var itemItem in listItem)
            {
                if (!dictionaryListItemByMid.ContainsKey(itemItem.Mid))
                {
                    dictionaryListItemByMid.Add(itemItem.Mid, new List<Ac_Report_Cash_Project_Item_Db> { itemItem });
                }
                else
                {
                    dictionaryListItemByMid[itemItem.Mid].Add(itemItem);
                }
            }
            for (int i = 0; i < listIndex.Count; i++)
            {
                var mid = listIndex[i].Id;
                listIndex[i].AddFill(p => p.Sid = 2);
                if (dictionaryListItemByMid.ContainsKey(mid))
                {
                    foreach (var item in dictionaryListItemByMid[mid])
                    {
                        item.Id = IdTools.NextId();
                        item.Mid = listIndex[i].Id;
                        item.Sid = 2;
                        if (!item.UserCode.IsNullOrEmpty())
                        {
                            // When a code has no matching Sid 2 account, Aid becomes 0 and the
                            // item is still inserted.
                            item.Aid = dictionaryAidByUserCode.ContainsKey(item.UserCode) ? dictionaryAidByUserCode[item.UserCode] : 0;
                        }
                    }
                }
            }
            // Index rows are inserted before items, so parents exist before children that
            // reference them by Mid.
            DbManger.InsertableList(listIndex);
            DbManger.InsertableList(listItem);
            return new ObjResult<bool>(true);
        }

        public ObjResult<bool> UsingDataFlowDistribution()
        {
            // Template distribution rows under Sid 0 are read and then re-keyed in memory for Sid
            // 2.
            var index = DbManger.GetList<Ac_Report_Flow_Distribution_Index_Db>(s => s.Sid == 0);
            var formula = DbManger.GetList<Ac_Report_Flow_Distribution_Formula_Db>(s => s.Sid == 0);
            var addFormula = new List<Ac_Report_Flow_Distribution_Formula_Db>();

            var ftMid = new Dictionary<long, List<Ac_Report_Flow_Distribution_Formula_Db>>();

            var atypeCodeList = formula.Where(p => p.CellType == Ac.Model.Enum.Report.DistributionFormulaCellType.AccountUserCode).Select(p => p.CellValue).Distinct().ToList();
            var accountService = IocManager.Resolve<IAccountService>();
            for (int i = 0; i < atypeCodeList.Count; i++)
            {
                atypeCodeList[i] = accountService.GetAccountUserCode(atypeCodeList[i]);
            }
            // ToDictionary builds a map from UserCode to Id for Sid 2 accounts, and it throws if
            // two of them share a UserCode.
            var accounts = DbManger.Queryable<Ac_Bas_Account_Db>().Where(s => s.Sid == 2 && atypeCodeList.Contains(s.UserCode)).Select(s => new Ac_Bas_Account_Db() { UserCode = s.UserCode, Id = s.Id }).ToList().ToDictionary(p => p.UserCode, p => p.Id);

            // The Sid 2 projects must already exist here, which is why UsingData copies projects
            // first.
            var flows = DbManger.Queryable<Ac_Report_Cash_Project_Index_Db>().Where(s => s.Sid == 2).Select(s => new Ac_Report_Cash_Project_Index_Db { UserCode = s.UserCode, Id = s.Id }).ToList().ToDictionary(p => p.UserCode, p => p.Id);
            foreach (var item in formula)
            {
                if (!ftMid.ContainsKey(item.Mid))
                {
                    ftMid.Add(item.Mid, new List<Ac_Report_Flow_Distribution_Formula_Db> { item });
                }
                else
                {
                    ftMid[item.Mid].Add(item);
                }

            }
            foreach (var item in index)
            {
                // The old id is kept because template formulas still point their Mid at it.
                var oldId = item.Id;
                item.Id = IdTools.NextId();
                item.Sid = 2;
                if (ftMid.ContainsKey(oldId))
                {
                    foreach (var formulaItem in ftMid[oldId])
                    {
                        formulaItem.Id = IdTools.NextId();
                        formulaItem.Mid = item.Id;
                        formulaItem.Sid = 2;
                        // Trimming happens before both lookups, so padded template values still
                        // match codes.
                        formulaItem.CellValue = formulaItem.CellValue.Trim();
                        if (formulaItem.CellType == Ac.Model.Enum.Report.DistributionFormulaCellType.Project)
                        {
                            // Project cells resolve to the Sid 2 project id, or 0 when the code
                            // has no project.
                            formulaItem.ProjectId = flows.ContainsKey(formulaItem.CellValue) ? flows[formulaItem.CellValue] : 0;
                        }
                        else if (formulaItem.CellType == Ac.Model.Enum.Report.DistributionFormulaCellType.AccountUserCode)
                        {
                            // The trimmed CellValue is converted the same way as the codes that
                            // key the accounts dictionary, so the lookup matches them.
                            var accountUserCode = accountService.GetAccountUserCode(formulaItem.CellValue);
                            formulaItem.Aid = accounts.ContainsKey(accountUserCode) ? accounts[accountUserCode] : 0;
                        }
                        // Only formulas whose parent index exists are collected, so formulas whose
                        // Mid matches no index are not inserted.
                        addFormula.Add(formulaItem);
                    }
                }
            }
            DbManger.InsertableList(index);
            DbManger.InsertableList(addFormula);
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// 获取现金流量项目设置列表
        /// </summary>
        /// <returns></returns>
        public ObjResult<List<Ac_Report_Cash_Project_Index_Dto>> GetList()
        {
            // Projects are mapped to DTOs so that the borrow and loan display strings can be
            // filled in.
            var list = DbManger.GetList<Ac_Report_Cash_Project_Index_Db>(p => p.Sid == 2).MappingList<Ac_Report_Cash_Project_Index_Dto>();
            var listItem = DbManger.GetList<Ac_Report_Cash_Project_Item_Db>(p => p.Sid == 2);
            // SetFullName is applied to the items before they are grouped by Mid.
            listItem.SetFullName(p => p.Aid, p => p.UserCode, BasType.Atype);
            var dictionaryitemByMid = new Dictionary<long, List<Ac_Report_Cash_Project_Item_Db>>();
            foreach (var item in listItem)
            {
                if (!dictionaryitemByMid.ContainsKey(item.Mid))
                {
                    dictionaryitemByMid.Add(item.Mid, new List<Ac_Report_Cash_Project_Item_Db> { item });
                }
                else
                {
                    dictionaryitemByMid[item.Mid].Add(item);
                }
            }
            foreach (var item in list)
            {
                if (dictionaryitemByMid.ContainsKey(item.Id))
                {
                    foreach (var itemitem in dictionaryitemByMid[item.Id])
                    {
                        // Type 1 items go into the borrow text and type 2 items into the loan
                        // text. Any other type is skipped.
                        if (itemitem.Type == 1)
                        {
                            // Each code is prefixed with a comma. For codes 1001 and 1002 this
                            // builds ",1001,1002", and Substring(1) later trims it to "1001,1002".
                            item.BorrowFullName = item.BorrowFullName + "," + itemitem.UserCode;

                        }
                        else if (itemitem.Type == 2)
                        {
                            item.LoanFullName = item.LoanFullName + "," + itemitem.UserCode;
                        }
                    }
                    if (!item.BorrowFullName.IsNullOrEmpty())
                    {
                        item.BorrowFullName = item.BorrowFullName.Substring(1);
                    }
                    if (!item.LoanFullName.IsNullOrEmpty())
                    {
                        item.LoanFullName = item.LoanFullName.Substring(1);
                    }
                }
            }
            // Projects are returned sorted by UserCode.
            return new ObjResult<List<Ac_Report_Cash_Project_Index_Dto>>(list.OrderBy(p => p.UserCode).ToList());
        }

        /// <summary>
        /// 删除现金流量项目设置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ObjResult<bool> Delete(long id)
        {
            // The batch returns 0 after deleting, 1 when the project has a nonzero
            // AccumulateTotal, and 2 when voucher distributions reference it. In the last two
            // cases it returns before deleting anything. On success, formulas that reference the
            // project are removed together with the project and its items.
            var sql = @" IF EXISTS (SELECT TOP 1 1 FROM Ac_Report_Cash_Project_Index  WHERE Id = @Id AND AccumulateTotal !=0)
                            BEGIN
	                            SELECT 1
	                            RETURN 
                            END
                            IF EXISTS (SELECT TOP 1 1 FROM Ac_Bill_Voucher_Distribution  WHERE ProjectId = @Id)
                            BEGIN
	                            SELECT 2
	                            RETURN 
                            END
                            IF EXISTS (SELECT TOP 1 1 FROM Ac_Report_Flow_Distribution_Formula  WHERE ProjectId = @Id)
                            BEGIN
	                            DELETE Ac_Report_Flow_Distribution_Formula  WHERE ProjectId = @Id
                            END
                            DELETE Ac_Report_Cash_Project_Index WHERE Id = @Id 
                            DELETE Ac_Report_Cash_Project_Item WHERE Mid = @Id 
                            SELECT 0 ";
            // The id is passed as a parameter and is not concatenated into the SQL.
            var deleteResult = DbManger.Ado.GetInt(sql, new { Id = id });
            if (deleteResult == 0)
            {
                return new ObjResult<bool>(true);
            }
            else if (deleteResult == 1)
            {
                return new ObjResult<bool>("该项目已经在现金流量初始数据里录入了本年累计金额，不能删除！");
            }
            else if (deleteResult == 2)
            {
                return new ObjResult<bool>("该项目已经在会计凭证上进行了现金流量数据分配，不能删除！");
            }
            // Any result other than 0, 1 or 2 produces null instead of an ObjResult.
            return null;
        }
    }
}
