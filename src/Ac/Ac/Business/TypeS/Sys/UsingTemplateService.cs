/*
 * Copies a report template stored under Sid 0 to one branch (par.Sid): the balance sheet from
 * TemplateId 2 and the profit statement from TemplateId 1. Both methods run the same steps. They
 * validate the branch, then either refuse when the branch already has index rows or delete its old
 * template. Every index row and formula gets a new Id under one new TemplateId, the rows are
 * inserted, and each formula's Aid is repointed to the branch account with the same UserCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness.Sys;
using Ac.Model.BaseInfo;
using Ac.Model.Report.Template;

namespace Ac.Business.TypeS.Sys
{
    public class UsingTemplateService : IUsingTemplateService
    {
        public ObjResult<bool> Balance(UsingTemplate_Dto par) {
            // Sid must be positive; 0 is the source template's own Sid.
            if (par.Sid <= 0) return ObjResult<bool>.Error("分支机构参数错误");
            // UsingType 0 copies only into a branch with no balance sheet rows yet; UsingType 1
            // replaces the existing template further down.
            if (par.UsingType == 0) {
                bool HasData = DbManger.Queryable<Ac_Report_Balance_Sheet_Index_Db>().Any(p => p.Sid == par.Sid);
                if (HasData) return ObjResult<bool>.Error("资产负债表模板存在数据");
            }
            List<Ac_Report_Balance_Sheet_Index_Db> BalanceSheetList = DbManger.GetList<Ac_Report_Balance_Sheet_Index_Db>(s => s.Sid == 0 && s.TemplateId == 2);
            List<Ac_Report_Formula_Db>  FormulaList = DbManger.GetList<Ac_Report_Formula_Db>(s => s.Sid == 0 && s.TemplateId == 2);
            List<Ac_Report_Formula_Db>  NewFormulaList = new List<Ac_Report_Formula_Db>(FormulaList.Count);
            // Groups formulas by Mid, the Id of the index row they belong to, so each can follow
            // its row's new Id.
            Dictionary<long,List<Ac_Report_Formula_Db>> groupDic = new Dictionary<long, List<Ac_Report_Formula_Db>>();
            foreach (var item in FormulaList) {
                if (!groupDic.ContainsKey(item.Mid)) {
                    groupDic.Add(item.Mid,new List<Ac_Report_Formula_Db>() { item});
                }else {
                    groupDic[item.Mid].Add(item);
                }
            }
            // One TemplateId is shared by all copied rows and formulas, so the later delete and
            // the Aid update can select the whole copy.
            var NewTemplateId = IdTools.NextId();
            // Ids are rewritten on the loaded objects themselves, so inserting these same lists
            // writes new rows. Formulas whose Mid matches no index row are never added to
            // NewFormulaList.
            foreach (var item in BalanceSheetList) {
                var oldId = item.Id;
                item.Id = IdTools.NextId();
                item.Sid = par.Sid;
                item.TemplateId = NewTemplateId;
                if (groupDic.ContainsKey(oldId)) {
                    foreach (var formula in groupDic[oldId]) {
                        formula.Id = IdTools.NextId();
                        formula.Mid = item.Id;
                        formula.Sid = par.Sid;
                        formula.TemplateId = NewTemplateId;
                        NewFormulaList.Add(formula);
                    }
                }
            }

            if (par.UsingType == 1) {
                // The branch's current template Id is read from its first index row and used to
                // delete both its rows and formulas.
                var oldTemplId = DbManger.Queryable<Ac_Report_Balance_Sheet_Index_Db>().Where(p => p.Sid == par.Sid).Select(p=>p.TemplateId).First();
                if (oldTemplId > 0) {
                    DbManger.Deleteable<Ac_Report_Balance_Sheet_Index_Db>(p => p.TemplateId == oldTemplId);
                    DbManger.Deleteable<Ac_Report_Formula_Db>(p => p.TemplateId == oldTemplId);
                }
            }

            DbManger.InsertableList(BalanceSheetList);
            DbManger.InsertableList(NewFormulaList);
            // For each formula in the new template, finds the UserCode of the account its Aid
            // points to, then sets Aid to the account in par.Sid with that UserCode. Because the
            // joins are inner joins, formulas with no matching branch account keep their old Aid.
            var SQL = @"UPDATE t SET t.Aid = t2.Id FROM Ac_Report_Formula t JOIN (
	                            SELECT  a.id ,b.UserCode FROM Ac_Report_Formula a JOIN dbo.Ac_Bas_Account b ON a.Aid = b.Id
	                            WHERE a.TemplateId = @balanceTemplateId
                            )t1 ON t.Id = t1.Id
                            JOIN dbo.Ac_Bas_Account t2 ON t2.UserCode = t1.UserCode AND t2.Sid = @varSid";
            DbManger.Ado.ExecuteCommand(SQL, new { balanceTemplateId = NewTemplateId,varSid=par.Sid });
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// Same steps as Balance, applied to the profit statement tables with source TemplateId 1.
        /// </summary>
        public ObjResult<bool> Profit(UsingTemplate_Dto par) {
            if (par.Sid <= 0) return ObjResult<bool>.Error("分支机构参数错误");
            // With UsingType 0, existing profit statement rows for the branch block the copy.
            if (par.UsingType == 0) {
                bool HasData = DbManger.Queryable<Ac_Report_Profit_Statement_Index_Db>().Any(p => p.Sid == par.Sid);
                if (HasData) return ObjResult<bool>.Error("利润表模板存在数据");
            }
            List<Ac_Report_Profit_Statement_Index_Db> ProfitList = DbManger.GetList<Ac_Report_Profit_Statement_Index_Db>(s => s.Sid == 0 && s.TemplateId == 1);
            List<Ac_Report_Formula_Db> FormulaList = DbManger.GetList<Ac_Report_Formula_Db>(s => s.Sid == 0 && s.TemplateId == 1);
            List<Ac_Report_Formula_Db> NewFormulaList = new List<Ac_Report_Formula_Db>(FormulaList.Count);
            Dictionary<long, List<Ac_Report_Formula_Db>> groupDic = new Dictionary<long, List<Ac_Report_Formula_Db>>();
            foreach (var item in FormulaList) {
                if (!groupDic.ContainsKey(item.Mid)) {
                    groupDic.Add(item.Mid, new List<Ac_Report_Formula_Db>() { item });
                } else {
                    groupDic[item.Mid].Add(item);
                }
            }
            var NewTemplateId = IdTools.NextId();
            foreach (var item in ProfitList) {
                var oldId = item.Id;
                item.Id = IdTools.NextId();
                item.Sid = par.Sid;
                item.TemplateId = NewTemplateId;
                if (groupDic.ContainsKey(oldId)) {
                    foreach (var formula in groupDic[oldId]) {
                        formula.Id = IdTools.NextId();
                        formula.Mid = item.Id;
                        formula.Sid = par.Sid;
                        formula.TemplateId = NewTemplateId;
                        NewFormulaList.Add(formula);
                    }
                }
            }
            // With UsingType 1, the branch's old profit template rows and formulas are deleted
            // before the new copy is inserted.
            if (par.UsingType == 1) {
                var OIdTmpl = DbManger.Queryable<Ac_Report_Profit_Statement_Index_Db>().Where(p => p.Sid == par.Sid).Select(p => p.TemplateId).First();
                if (OIdTmpl > 0) {
                    DbManger.Deleteable<Ac_Report_Profit_Statement_Index_Db>(p => p.TemplateId == OIdTmpl);
                    DbManger.Deleteable<Ac_Report_Formula_Db>(p => p.TemplateId == OIdTmpl);
                }
            }
            
            DbManger.InsertableList(ProfitList);
            DbManger.InsertableList(NewFormulaList);
            // Repoints formula Aid values to the branch's accounts by UserCode, exactly as in
            // Balance.
            var SQL = @"UPDATE t SET t.Aid = t2.Id FROM Ac_Report_Formula t JOIN (
	                            SELECT  a.id ,b.UserCode FROM Ac_Report_Formula a JOIN dbo.Ac_Bas_Account b ON a.Aid = b.Id
	                            WHERE a.TemplateId = @profitTemplateId
                            )t1 ON t.Id = t1.Id
                            JOIN dbo.Ac_Bas_Account t2 ON t2.UserCode = t1.UserCode AND t2.Sid = @varSid";
            DbManger.Ado.ExecuteCommand(SQL, new { profitTemplateId = NewTemplateId, varSid = par.Sid });
            return new ObjResult<bool>(true);
        }
    }
}
