/*
 * Saves one report indicator cell from the formula editor, together with its A-type formula rows
 * and their auxiliary rows, for either a profit statement (template type 1) or a balance sheet
 * (template type 2). Save stores the incoming indicator and then runs three steps in a fixed
 * order. InitializationField decides between add and edit and fixes the template id, sid and
 * primary key. DataProcessing turns the DTOs into entity models, hands out new ids and collects
 * what must be deleted. DatabaseSaving writes it all inside one transaction, and all three steps
 * share the instance fields below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Report.Template;

namespace Tallenex.Business.TypeS.Report.Ledger
{
    using Model = Ac.Model;

    /// <summary>
    /// Holds per-save state in fields, so each step reads what the previous step left behind.
    /// </summary>
    public class ReportFormulaEditService : IReportFormulaEditService
    {
        /// <summary>
        /// 1 selects the profit statement models and 2 the balance sheet models; any other value
        /// leaves both index models unset in DataProcessing.
        /// </summary>
        byte templateType = 0;
        /// <summary>
        /// 模板ID
        /// </summary>
        long templateId = 0;
        /// <summary>
        /// 模板内置编码
        /// </summary>
        int sid = 0;
        /// <summary>
        /// 指标数据操作
        /// 1添加
        /// 2修改
        /// </summary>
        byte indexDataDbOperation = 0;
        /// <summary>
        /// 主键id
        /// </summary>
        long mid = 0;
        /// <summary>
        /// 利润表指标数据
        /// </summary>
        Ac_Report_Profit_Statement_Index_Db indexProfitModel;
        /// <summary>
        /// 资产负债表指标数据
        /// </summary>
        Ac_Report_Balance_Sheet_Index_Db indexBalanceModel;

        /// <summary>
        /// A类型的集合
        /// </summary>
        List<Ac_Report_Formula_Db> atypeModelList;

        /// <summary>
        /// 辅助类型的集合
        /// </summary>
        List<Ac_Report_Formula_Auxiliary_Db> auxiliaryModelList;

        /// <summary>
        /// 需要删除omid集合
        /// </summary>
        List<long> deleteAtypeRowIdList = new List<long>();

        /// <summary>
        /// 需要删除辅助的编码和辅助类型集合
        /// </summary>
        List<Dictionary<string, object>> deleteAuxiliaryList = new List<Dictionary<string, object>>();

        /// <summary>
        /// 指标数据
        /// </summary>
        ReportItemDto parIndexData;

        /// <summary>
        /// 公式编辑保存
        /// </summary>
        /// <param name="indexData">指标数据</param>
        /// <param name="atypeData">A类型编码的数据</param>
        /// <param name="auxiliaryData">辅助类型数据</param>
        /// <returns></returns>
        public ObjResult<object> Save(ReportItemDto indexData, List<Ac_Report_Formula_Dto> atypeData, List<Ac_Report_Formula_Auxiliary_Dto> auxiliaryData)
        {
            // The caller gets this result only when the steps run without error; DatabaseSaving
            // replaces it with its own result.
            var result = new ObjResult<object>();
            // The three steps run inside ObjectExtension.Try, and a non-empty string coming back
            // from it is returned as an error result instead of the saved data.
            var einfo = ObjectExtension.Try(() =>
            {
                // Kept in a field because every later step reads it, and DataProcessing may
                // rewrite its FormulaType.
                parIndexData = indexData;
                //初始化字段和值
                InitializationField();
                //数据处理
                DataProcessing(atypeData, auxiliaryData);
                //数据保存
                result = DatabaseSaving();
            });
            if (!einfo.IsNullOrEmpty())
            {
                return ObjResult<object>.Error(einfo);
            }
            return result;
        }

        /// <summary>
        /// 初始化字段和值
        /// 如果是新增数据则要查询模板ID
        /// </summary>
        private void InitializationField()
        {
            templateType = parIndexData.TemplateType;
            // A positive Id means the indicator already exists, so the sid, template id and key
            // all come from the incoming data.
            if (parIndexData.Id > 0)
            {
                //取指标编辑的sid,所取指标数据的sid都改为次sid
                sid = parIndexData.Sid;
                // 2 marks an edit; DatabaseSaving then updates columns and deletes stale formula
                // rows instead of inserting the indicator.
                indexDataDbOperation = 2;
                //有ID说明是修改数据,ID就是单位指标数据主键
                templateId = parIndexData.TemplateId;
                mid = parIndexData.Id;
            }
            else
            {
                // A new indicator belongs to the logged-in account's sid.
                sid = LoginUserInfo.Sid;
                indexDataDbOperation = 1;
                if (templateType == 1)
                {
                    // Reuses the template id of an existing profit statement indicator with the
                    // same sid, so the new row joins that template.
                    templateId = DbManger.Queryable<Ac_Report_Profit_Statement_Index_Db>().Where(p => p.Sid == sid).Select(p => p.TemplateId).First();
                }
                else
                {
                    templateId = DbManger.Queryable<Ac_Report_Balance_Sheet_Index_Db>().Where(p => p.Sid == sid).Select(p => p.TemplateId).First();
                }
                //templateId小于0说明该登陆账套编码没有公式,所以要生成一个报表模板ID给该账本编码
                templateId = templateId <= 0 ? IdTools.NextId() : templateId;
                // The new key is generated here, before any insert, so that new formula and
                // auxiliary rows can already point at it through Mid and MMid.
                mid = IdTools.NextId();
            }
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        private void DataProcessing(List<Ac_Report_Formula_Dto> parAtypeData, List<Ac_Report_Formula_Auxiliary_Dto> parAuxiliaryData)
        {
            //如果是公式且公式编辑数据是0则该指标改为手工录入
            if (parIndexData.FormulaType == Model.Enum.Report.ReportFormulaType.公式 && parAtypeData.Count == 0)
            {
                // For example, an indicator saved as 公式 with an empty atypeData becomes 手工录入, and
                // DatabaseSaving then skips inserting formula rows on the add path.
                parIndexData.FormulaType = Model.Enum.Report.ReportFormulaType.手工录入;
            }
            //如果是键值计算且输入的键值是空的则该指标改为手工录入
            if (parIndexData.FormulaType == Model.Enum.Report.ReportFormulaType.键值计算 && parIndexData.CellValue.IsNullOrEmpty())
            {
                parIndexData.FormulaType = Model.Enum.Report.ReportFormulaType.手工录入;
            }
            // The profit model has a single name and line number, so they are taken from ItemName1
            // and LineNumber1.
            if (templateType == 1)
            {
                indexProfitModel = ObjectMapper.Mapping<Ac_Report_Profit_Statement_Index_Db>(parIndexData);
                // Only a new row needs its key, template and sid stamped here; on edit the values
                // mapped from the DTO stand.
                if (indexDataDbOperation == 1)
                {
                    indexProfitModel.Id = mid;
                    indexProfitModel.TemplateId = templateId;
                    indexProfitModel.Sid = sid;
                }
                indexProfitModel.ItemName = parIndexData.ItemName1;
                indexProfitModel.LineNumber = parIndexData.LineNumber1;
                // Only the column being edited gets its formula type and cell value; the other
                // column keeps whatever the mapping produced.
                if (parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.CurrentPeriodTotal)
                {
                    indexProfitModel.CurrentPeriodTotal = parIndexData.FormulaType;
                    indexProfitModel.CurrentPeriodFormula = parIndexData.CellValue;
                }
                else if (parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.CurrentYearTotal)
                {
                    indexProfitModel.CurrentYearTotal = parIndexData.FormulaType;
                    indexProfitModel.CurrentYearFormula = parIndexData.CellValue;
                }
            }
            else if (templateType == 2)
            {
                // The balance sheet has four value columns, and only the one named by ColumnType
                // is overwritten, just as for the profit statement.
                indexBalanceModel = ObjectMapper.Mapping<Ac_Report_Balance_Sheet_Index_Db>(parIndexData);
                if (indexDataDbOperation == 1)
                {
                    indexBalanceModel.Id = mid;
                    indexBalanceModel.TemplateId = templateId;
                    indexBalanceModel.Sid = sid;
                }
                if (parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.BeginTotal1)
                {
                    indexBalanceModel.BeginTotal1 = parIndexData.FormulaType;
                    indexBalanceModel.BeginTotal1Formula = parIndexData.CellValue;
                }
                else if (parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.EndTotal1)
                {
                    indexBalanceModel.EndTotal1 = parIndexData.FormulaType;
                    indexBalanceModel.EndTotal1Formula = parIndexData.CellValue;
                }
                else if (parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.BeginTotal2)
                {
                    indexBalanceModel.BeginTotal2 = parIndexData.FormulaType;
                    indexBalanceModel.BeginTotal2Formula = parIndexData.CellValue;
                }
                else if (parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.EndTotal2)
                {
                    indexBalanceModel.EndTotal2 = parIndexData.FormulaType;
                    indexBalanceModel.EndTotal2Formula = parIndexData.CellValue;
                }
            }

            //如果是修改则找出要删除的omid集合
            if (indexDataDbOperation == 2)
            {
                // Formula rows of this indicator and column that are missing from the request are
                // marked for deletion. Example: stored ids 10, 11 and 12 with a request carrying
                // 11 gives 10 and 12. With no positive ids, WhereIF drops the filter and every row
                // of the column is marked.
                var currentIds = parAtypeData.Where(p => p.Id > 0).Select(p => p.Id).ToArray();
                // On edit the model id comes from the mapped DTO and equals mid.
                var id = templateType == 1 ? indexProfitModel.Id : indexBalanceModel.Id;
                deleteAtypeRowIdList = DbManger.Queryable<Ac_Report_Formula_Db>()
                    .Where(p => p.Mid == id && p.ColumnType == parIndexData.ColumnType)
                    .WhereIF(currentIds.Length > 0, p => !currentIds.Contains(p.Id))
                    .Select(p => p.Id).ToList();
            }

            //新添加行的行号与新生成ID的对应关系，用于辅助类型找到所属的A类型
            var newRowIdMap = new Dictionary<int, long>();

            //给新添加的A类型赋值
            foreach (var item in parAtypeData.Where(p => p.Id <= 0))
            {
                // Rows without a positive Id are new and get a fresh key stamped with this
                // indicator's template, sid, key and column.
                item.Id = IdTools.NextId();
                item.TemplateId = templateId;
                item.Sid = sid;
                item.Mid = mid;
                item.ColumnType = parIndexData.ColumnType;
                // NewRowId is the row number given on the client. When two rows share one, the
                // first keeps the mapping, and a value of 0 or less is never mapped.
                if (item.NewRowId > 0 && !newRowIdMap.ContainsKey(item.NewRowId))
                {
                    newRowIdMap.Add(item.NewRowId, item.Id);
                }
            }
            //如果是修改则找出要删除的辅助编码和辅助类型
            if (indexDataDbOperation == 2)
            {
                // An existing row flagged with an IsEdit flag has its auxiliaries of that kind
                // cleared. Each flag adds one Mid plus AuxiliaryType key, and DatabaseSaving
                // deletes those keys before it inserts the incoming auxiliaries.
                foreach (var item in parAtypeData.Where(p => p.Id > 0 && (p.IsEditBtype || p.IsEditDtype || p.IsEditEtype || p.IsEditBrtype || p.IsEditPtype)))
                {
                    if (item.IsEditBtype)
                    {
                        deleteAuxiliaryList.Add(new Dictionary<string, object> { { "Mid", item.Id }, { "AuxiliaryType", 1 } });
                    }
                    if (item.IsEditDtype)
                    {
                        deleteAuxiliaryList.Add(new Dictionary<string, object> { { "Mid", item.Id }, { "AuxiliaryType", 2 } });
                    }
                    if (item.IsEditEtype)
                    {
                        deleteAuxiliaryList.Add(new Dictionary<string, object> { { "Mid", item.Id }, { "AuxiliaryType", 3 } });
                    }
                    if (item.IsEditBrtype)
                    {
                        deleteAuxiliaryList.Add(new Dictionary<string, object> { { "Mid", item.Id }, { "AuxiliaryType", 5 } });
                    }
                    if (item.IsEditPtype)
                    {
                        deleteAuxiliaryList.Add(new Dictionary<string, object> { { "Mid", item.Id }, { "AuxiliaryType", 8 } });
                    }
                }
            }
            //辅助类型赋值
            foreach (var item in parAuxiliaryData)
            {
                // Every auxiliary row gets a new key, so auxiliaries are always inserted and never
                // updated.
                item.Id = IdTools.NextId();
                item.TemplateId = templateId;
                item.Sid = sid;
                // MMid links to the indicator. Mid links to the formula row: a positive Mid is
                // kept, otherwise it is looked up through MnewRowId, and the indexer throws if no
                // new A-type row carried that row number.
                item.MMid = mid;
                //公式辅助中的Mid是公式的具体编码，新添加的行通过行号取新生成的ID
                item.Mid = item.Mid > 0 ? item.Mid : newRowIdMap[item.MnewRowId];
                item.ColumnType = parIndexData.ColumnType;
            }

            // The mapping runs after the ids are assigned, so the entity lists carry the generated
            // keys.
            atypeModelList = ObjectMapper.MappingList<Ac_Report_Formula_Db>(parAtypeData);
            auxiliaryModelList = ObjectMapper.MappingList<Ac_Report_Formula_Auxiliary_Db>(parAuxiliaryData);
        }

        /// <summary>
        /// 数据库保存
        /// </summary>
        /// <returns></returns>
        private ObjResult<object> DatabaseSaving()
        {
            var result = new ObjResult<object>();
            // All writes share one transaction, and any exception below rolls every one of them
            // back.
            DbManger.BizDb.Ado.BeginTran();
            try
            {
                //说明是要添加指标和指标公式
                if (indexDataDbOperation == 1)
                {
                    if (templateType == 1)
                    {
                        // Add path: the indicator row itself is written first.
                        DbManger.Insertable(indexProfitModel);
                    }
                    else
                    {
                        DbManger.Insertable(indexBalanceModel);
                    }
                    //只有公式才添加公式
                    if (parIndexData.FormulaType == Model.Enum.Report.ReportFormulaType.公式 && atypeModelList.Count > 0)
                    {
                        // Formula rows are written only for the 公式 type with a non-empty list, and
                        // auxiliary rows only together with them.
                        DbManger.InsertableList(atypeModelList);
                        if (auxiliaryModelList.Count > 0)
                        {
                            DbManger.InsertableList(auxiliaryModelList);
                        }
                    }
                    // The saved model is returned so the caller learns the generated key and
                    // template id; on the edit path data stays unset.
                    if (templateType == 1)
                    {
                        result.data = indexProfitModel;
                    }
                    else
                    {
                        result.data = indexBalanceModel;
                    }
                }
                else if (indexDataDbOperation == 2)
                {
                    if (templateType == 1)
                    {
                        // The name and line number are always written, and SetColumnsIF adds only
                        // the type and formula pair of the edited column, leaving the other
                        // column's stored values untouched.
                        DbManger.Updateable<Ac_Report_Profit_Statement_Index_Db>()
                            .SetColumns(p => new Ac_Report_Profit_Statement_Index_Db() { ItemName = indexProfitModel.ItemName, LineNumber = indexProfitModel.LineNumber })
                            .SetColumnsIF(parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.CurrentPeriodTotal, p => new Ac_Report_Profit_Statement_Index_Db() { CurrentPeriodTotal = parIndexData.FormulaType, CurrentPeriodFormula = parIndexData.CellValue })
                            .SetColumnsIF(parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.CurrentYearTotal, p => new Ac_Report_Profit_Statement_Index_Db() { CurrentYearTotal = parIndexData.FormulaType, CurrentYearFormula = parIndexData.CellValue })
                            .Where(p => p.Id == indexProfitModel.Id).ExecuteCommand();
                    }
                    else if (templateType == 2)
                    {
                        // The balance sheet writes both item names and both line numbers, then the
                        // single edited column pair out of the four.
                        DbManger.Updateable<Ac_Report_Balance_Sheet_Index_Db>()
                            .SetColumns(p => new Ac_Report_Balance_Sheet_Index_Db() { ItemName1 = indexBalanceModel.ItemName1, ItemName2 = indexBalanceModel.ItemName2, LineNumber1 = indexBalanceModel.LineNumber1, LineNumber2 = indexBalanceModel.LineNumber2 })
                            .SetColumnsIF(parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.BeginTotal1, p => new Ac_Report_Balance_Sheet_Index_Db() { BeginTotal1 = parIndexData.FormulaType, BeginTotal1Formula = parIndexData.CellValue })
                            .SetColumnsIF(parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.BeginTotal2, p => new Ac_Report_Balance_Sheet_Index_Db() { BeginTotal2 = parIndexData.FormulaType, BeginTotal2Formula = parIndexData.CellValue })
                            .SetColumnsIF(parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.EndTotal1, p => new Ac_Report_Balance_Sheet_Index_Db() { EndTotal1 = parIndexData.FormulaType, EndTotal1Formula = parIndexData.CellValue })
                            .SetColumnsIF(parIndexData.ColumnType == Model.Enum.Report.ReportColumnType.EndTotal2, p => new Ac_Report_Balance_Sheet_Index_Db() { EndTotal2 = parIndexData.FormulaType, EndTotal2Formula = parIndexData.CellValue })
                            .Where(p => p.Id == indexBalanceModel.Id).ExecuteCommand();
                    }
                    //先根据该列类型的值删除A类型和辅助类型
                    if (deleteAtypeRowIdList.Count > 0)
                    {
                        // Formula rows dropped in the editor are removed by primary key before the
                        // remaining list is stored.
                        DbManger.Deleteable<Ac_Report_Formula_Db>(deleteAtypeRowIdList.ToArray());
                    }
                    // Storageable splits atypeModelList into rows to insert and rows to update, so
                    // new rows with fresh keys are inserted and kept rows are overwritten.
                    var sotrage = DbManger.BizDb.Storageable(atypeModelList).ToStorage();
                    sotrage.AsInsertable.ExecuteCommand();
                    sotrage.AsUpdateable.ExecuteCommand();
                    //删除已删除的A类型对应的所有辅助
                    if (deleteAtypeRowIdList.Count > 0)
                    {
                        // Auxiliaries that belong to the removed formula rows are deleted as well,
                        // matched on their Mid.
                        DbManger.Deleteable<Ac_Report_Formula_Auxiliary_Db>(p => deleteAtypeRowIdList.Contains(p.Mid));
                    }
                    //根据指标中的当前列类型，A类型中是已选择的，删除对应的已选中的辅助类型，用于公式编辑中删除
                    if (deleteAuxiliaryList.Count > 0)
                    {
                        // Each dictionary in the list is a Mid plus AuxiliaryType pair, so only
                        // the auxiliary kinds flagged as edited are cleared before the
                        // replacements go in.
                        DbManger.Deleteable<Ac_Report_Formula_Auxiliary_Db>().WhereColumns(deleteAuxiliaryList).ExecuteCommand();
                    }
                    // On edit all incoming auxiliaries are inserted without checking the formula
                    // type, and the list may be empty.
                    DbManger.InsertableList(auxiliaryModelList);
                }
                // Committing only after every write keeps the indicator, its formulas and its
                // auxiliaries consistent with one another.
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception exp)
            {
                // On failure everything is undone and only the exception message reaches the
                // caller, with no data attached.
                DbManger.BizDb.Ado.RollbackTran();
                result = ObjResult<object>.Error(exp.Message);
            }
            // Holds the model on the add path, empty data on the edit path, or the error built in
            // the catch.
            return result;
        }
    }
}
