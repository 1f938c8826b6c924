/*
 * Saves an edited list of report index rows, either balance sheet or profit statement, for the
 * current login's sid. Each Save picks a template id, then DataProcessing sorts the rows into
 * updates, inserts and deletions and renumbers them, then DatabaseSaving writes everything in one
 * transaction. The four fields carry that state from one step to the next, so DataProcessing must
 * run before DatabaseSaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Report.Template;

namespace Tallenex.Business.TypeS.Report.Ledger
{
    public class ReportIndexEditService : IReportIndexEditService
    {
        private long templateId;
        private int sid;
        /// <summary>
        /// Filled by DataProcessing and read by DatabaseSaving. updateRowIds holds ids that are
        /// both in the incoming list and already stored under templateId and sid. deleteRowIds
        /// holds stored ids that the incoming list no longer contains.
        /// </summary>
        private long[] deleteRowIds;
        private long[] updateRowIds;
        /// <summary>
        /// 表格保存（资产负债表）
        /// </summary>
        /// <param name="parList"></param>
        /// <returns></returns>
        public ObjResult<bool> Save(List<Ac_Report_Balance_Sheet_Index_Db> parList)
        {
            sid = LoginUserInfo.Sid;
            // The template comes from the first row that already has an id. If every row is new,
            // FirstOrDefault yields 0.
            templateId = parList.Where(s => s.Id > 0).Select(p => p.TemplateId).FirstOrDefault();
            // The template is replaced by the first template stored for this sid when no id was
            // found or when the found template has no rows under this sid.
            if (templateId == 0 || !DbManger.Queryable<Ac_Report_Balance_Sheet_Index_Db>().Where(p => p.TemplateId == templateId && p.Sid == sid).Any())
            {
                templateId = DbManger.Queryable<Ac_Report_Balance_Sheet_Index_Db>().Where(p => p.Sid == sid).Select(p => p.TemplateId).First();
            }
            DataProcessing(parList);
            return DatabaseSaving(parList);
        }

        /// <summary>
        /// 表格保存（利润表）
        /// </summary>
        /// <param name="parList"></param>
        /// <returns></returns>
        public ObjResult<bool> Save(List<Ac_Report_Profit_Statement_Index_Db> parList)
        {
            sid = LoginUserInfo.Sid;
            templateId = parList.Where(s => s.Id > 0).Select(p => p.TemplateId).FirstOrDefault();
            if (templateId == 0 || !DbManger.Queryable<Ac_Report_Profit_Statement_Index_Db>().Where(p => p.TemplateId == templateId && p.Sid == sid).Any())
            {
                templateId = DbManger.Queryable<Ac_Report_Profit_Statement_Index_Db>().Where(p => p.Sid == sid).Select(p => p.TemplateId).First();
            }
            DataProcessing(parList);
            return DatabaseSaving(parList);
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        /// <param name="parList"></param>
        private void DataProcessing(List<Ac_Report_Balance_Sheet_Index_Db> parList)
        {
            var existingIds = DbManger.Queryable<Ac_Report_Balance_Sheet_Index_Db>()
                .Where(p => p.TemplateId == templateId && p.Sid == sid)
                .Select(p => p.Id).ToList();
            // Example: stored ids {10,11,12} and incoming ids {10,0,12,99} give updates {10,12}
            // and deletes {11}. Rows 0 and 99 count as new.
            updateRowIds = parList.Where(p => p.Id > 0 && existingIds.Contains(p.Id)).Select(p => p.Id).ToArray();
            deleteRowIds = existingIds.Where(id => !updateRowIds.Contains(id)).ToArray();
            //行号自动排序
            short lineNumber1 = (short)1;
            // The right-hand column continues after the left one. With 3 rows, LineNumber1 runs
            // 1..3 and LineNumber2 runs 4..6.
            short lineNumber2 = short.Parse(parList.Count().ToString());
            lineNumber2++;
            foreach (var item in parList)
            {
                // Rows not being updated get a fresh id and are tied to the resolved template and
                // sid. Updated rows keep their stored id.
                if (!updateRowIds.Contains(item.Id))
                {
                    item.Id = IdTools.NextId();
                    item.TemplateId = templateId;
                    item.Sid = sid;
                }
                item.LineNumber1 = lineNumber1++;
                item.LineNumber2 = lineNumber2++;
            }
        }

        private void DataProcessing(List<Ac_Report_Profit_Statement_Index_Db> parList)
        {
            var existingIds = DbManger.Queryable<Ac_Report_Profit_Statement_Index_Db>()
                .Where(p => p.TemplateId == templateId && p.Sid == sid)
                .Select(p => p.Id).ToList();
            updateRowIds = parList.Where(p => p.Id > 0 && existingIds.Contains(p.Id)).Select(p => p.Id).ToArray();
            deleteRowIds = existingIds.Where(id => !updateRowIds.Contains(id)).ToArray();
            //行号自动排序
            short lineNumber = (short)1;
            foreach (var item in parList)
            {
                // Same split as the balance sheet version: new rows get a fresh id, template and
                // sid.
                if (!updateRowIds.Contains(item.Id))
                {
                    item.Id = IdTools.NextId();
                    item.TemplateId = templateId;
                    item.Sid = sid;
                }
                item.LineNumber = lineNumber++;
            }
        }

        /// <summary>
        /// 数据保存操作
        /// </summary>
        /// <param name="parList"></param>
        /// <returns></returns>
        private ObjResult<bool> DatabaseSaving(List<Ac_Report_Profit_Statement_Index_Db> parList)
        {
            ObjResult<bool> result = new ObjResult<bool>();
            // Updates, inserts and deletes share this transaction, so a failure in any of them
            // undoes the others.
            DbManger.BizDb.Ado.BeginTran();
            try
            {
                if (updateRowIds.Length > 0)
                {
                    // Only the name and line number are written, so other stored columns of an
                    // existing row stay unchanged.
                    DbManger
                        .UpdateableAppointColumns(parList.Where(p => updateRowIds.Contains(p.Id)).ToList(),
                        p => new
                        {
                            p.ItemName,
                            p.LineNumber
                        });
                }
                // Any row outside updateRowIds was given a new id in DataProcessing and is
                // inserted here.
                if (updateRowIds.Length != parList.Count)
                {
                    DbManger
                       .InsertableList(parList.Where(p => !updateRowIds.Contains(p.Id)).ToList());
                }
                if (deleteRowIds.Length > 0)
                {
                    // Deleting an index row also deletes formula rows whose Mid matches it and
                    // auxiliary formula rows whose MMid matches it.
                    DbManger.Deleteable<Ac_Report_Profit_Statement_Index_Db>(deleteRowIds);
                    DbManger.Deleteable<Ac_Report_Formula_Db>(p => deleteRowIds.Contains(p.Mid));
                    DbManger.Deleteable<Ac_Report_Formula_Auxiliary_Db>(p => deleteRowIds.Contains(p.MMid));
                }
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                // The error message goes back to the caller inside the result instead of being
                // rethrown.
                result = new ObjResult<bool>(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Works like the profit statement version but stores two name and line number pairs per
        /// row.
        /// </summary>
        private ObjResult<bool> DatabaseSaving(List<Ac_Report_Balance_Sheet_Index_Db> parList)
        {
            ObjResult<bool> result = new ObjResult<bool>();
            DbManger.BizDb.Ado.BeginTran();
            try
            {
                if (updateRowIds.Length > 0)
                {
                    // Both column pairs are written, matching the two numbering sequences set in
                    // DataProcessing.
                    DbManger
                        .UpdateableAppointColumns(parList.Where(p => updateRowIds.Contains(p.Id)).ToList(),
                        p => new
                        {
                            p.ItemName1,
                            p.LineNumber1,
                            p.ItemName2,
                            p.LineNumber2
                        });
                }
                if (updateRowIds.Length != parList.Count)
                {
                    DbManger
                       .InsertableList(parList.Where(p => !updateRowIds.Contains(p.Id)).ToList());
                }
                if (deleteRowIds.Length > 0)
                {
                    // Removes the balance sheet rows dropped from the list, along with their
                    // formula and auxiliary formula rows below.
                    DbManger.Deleteable<Ac_Report_Balance_Sheet_Index_Db>(deleteRowIds);
                    DbManger.Deleteable<Ac_Report_Formula_Db>(p => deleteRowIds.Contains(p.Mid));
                    DbManger.Deleteable<Ac_Report_Formula_Auxiliary_Db>(p => deleteRowIds.Contains(p.MMid));
                }
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                // Rolling back keeps the table from holding only part of the edit after an
                // exception.
                DbManger.BizDb.Ado.RollbackTran();
                result = new ObjResult<bool>(ex.Message);
            }
            return result;
        }
    }
}
