/*
 * Saves one cash-flow statement line's formula setting for a single column (本期, 上期 or 本年): the
 * line's index row plus its formula detail rows. SaveIndexAndItem stores the request in instance
 * fields. InitializationField then chooses insert or update, DataProcessing adjusts the formula
 * type and builds the database models, and DatabaseSaving writes them inside one transaction.
 * Every step passes data through the same fields, so they must run in this order and together
 * under saveLock. A step run alone would use whatever the previous request left behind.
 */
using Ac.IBusiness.CashFlow;
using Ac.Model.CashFlow;
using Ac.Model.CashFlow.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using AC;
using Models;
using System.Linq.Expressions;
using Ac.Model.Enum.Report;

namespace Ac.Business.TypeS.Report.CashFlow
{
    [Export(typeof(IFlowMeterDetailEditService), LifeTime = LifeTime.Single)]
    /// <summary>
    /// 设置现金流量表指标
    /// </summary>
    public class FlowMeterDetailEditService : IFlowMeterDetailEditService
    {        
        # region  字段

        /// <summary>
        /// 商户id
        /// </summary>
        private int sid;

        /// <summary>
        ///  (索引)数据操作
        /// </summary> 
        private byte indexDataDbOperation;

        /// <summary>
        /// 索引数据
        /// </summary>
        private Ac_Report_Flow_Distribution_Index_Db indexModel;

        /// <summary>
        /// 明细数据
        /// </summary> 
        private List<Ac_Report_Flow_Distribution_Formula_Db> detailModelList;

        /// <summary>
        /// 存储删除明细行id
        /// </summary>
        private List<long> deletedetailRowIdList= new List<long>();

        /// <summary>
        /// 前台传递来的值
        /// </summary>
        private FlowDataDistributionEditDto parIndexData;

        /// <summary>
        /// 保存操作同步锁
        /// </summary>
        private readonly object saveLock = new object();
        
        # endregion

        # region  ======================================== 外部调用 ========================================

        /// <summary>
        /// 保存主表数据和从表数据
        /// </summary>
        /// <param name="index">主表数据</param>
        /// <param name="details">从表数据</param>
        public ObjResult<long> SaveIndexAndItem(FlowDataDistributionEditDto index, List<Ac_Report_Flow_Distribution_Formula_Dto> details)
        {
            // If a step throws before DatabaseSaving returns, result keeps this default and the
            // captured error is returned instead.
            ObjResult<long> result = new ObjResult<long>();
            // ObjectExtension.Try catches exceptions from the lock body. When its return value is
            // non-empty it becomes the error result below. Failures inside DatabaseSaving are
            // already turned into an error result there.
            var ex = ObjectExtension.Try(() =>
            {
                // All steps read and write shared fields. Without the lock, two saves running at
                // once could pair one request's index with another's details.
                lock (saveLock)
                {
                    // This must be set first, because InitializationField reads parIndexData.Id.
                    parIndexData = index;
                    InitializationField();
                    DataProcessing(details);
                    result=DatabaseSaving();
                }
            });

            if (ex.IsNotNullOrEmpty())
                return ObjResult<long>.Error(ex);

            return result;
        }

        # endregion

        # region  ======================================== 保存方法 ========================================

        /// <summary>
        /// 初始化字段
        /// </summary>
        private void InitializationField()
        {            
            // An Id above 0 means the row exists and is updated. Otherwise a new row is inserted.
            // The merchant id comes from the logged-in user either way.
            if (parIndexData.Id > 0)
            {
                //如果是修改
                indexDataDbOperation = DbOperation.Update;
                sid = LoginUserInfo.Sid;
            }
            else
            {
                //如果是新增
                indexDataDbOperation = DbOperation.Insert;
                sid = LoginUserInfo.Sid;
            }
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        private void DataProcessing(List<Ac_Report_Flow_Distribution_Formula_Dto> parItemData)
        {
            // A formula type is saved as 无 when it has nothing to apply: 追加 or 优化 with no detail
            // rows, or 覆盖 with an empty CellValue. For example, 追加 with an empty detail list is
            // stored as 无.
            if(parIndexData.FormulaType == ReportFormulaType.追加 && parItemData.Count == 0)
            {
                parIndexData.FormulaType = ReportFormulaType.无;
            }else if (parIndexData.FormulaType == ReportFormulaType.优化 && parItemData.Count == 0)
            {
                parIndexData.FormulaType = ReportFormulaType.无;
            }else if (parIndexData.FormulaType == ReportFormulaType.覆盖 && parIndexData.CellValue.IsNullOrEmpty())
            {
                parIndexData.FormulaType = ReportFormulaType.无;
            }

            // Mapping copies the request into the database model. On update, the Id from the
            // request is kept and later used in the UPDATE and DELETE filters.
            indexModel = parIndexData.Mapping<Ac_Report_Flow_Distribution_Index_Db>();

            //如果是新增
            if (indexDataDbOperation == DbOperation.Insert)
            {
                // Only new rows get a fresh Id and the merchant id. An update relies on the Id
                // sent by the caller.
                indexModel.Id = IdTools.NextId();
                indexModel.Sid = sid;
            }
            indexModel.ItemName = parIndexData.ItemName;
            indexModel.LineNumber = parIndexData.LineNumber;

            // Only the formula-type and formula pair for the requested column is set. On update,
            // DatabaseSaving writes the same pair directly from parIndexData, so these assignments
            // only matter for inserts.
            if (parIndexData.ColumnType == DistributionFormulaColumnType.本期)
            {
                indexModel.CurrentPeriodTotal = parIndexData.FormulaType;
                indexModel.CurrentPeriodFormula = parIndexData.CellValue;
            }
            else if (parIndexData.ColumnType == DistributionFormulaColumnType.上期)
            {
                indexModel.LastPeriodTotal = parIndexData.FormulaType;
                indexModel.LastPeriodFormula = parIndexData.CellValue;
            }
            else if (parIndexData.ColumnType == DistributionFormulaColumnType.本年)
            {
                indexModel.CurrentYearTotal = parIndexData.FormulaType;
                indexModel.CurrentYearFormula = parIndexData.CellValue;
            }

            //批量存储
            detailModelList = ObjectMapper.MappingList<Ac_Report_Flow_Distribution_Formula_Db>(parItemData);
            // Every detail row gets a new Id and is linked to the index row through Mid and to the
            // request's column. Detail rows are therefore always inserted, never updated in place.
            foreach(var item in detailModelList)
            {
                item.Id = IdTools.NextId();
                item.Sid = sid;
                item.Mid = indexModel.Id;
                item.ColumnType = this.parIndexData.ColumnType;
            }
        }

        /// <summary>
        /// 数据保存
        /// </summary>
        private ObjResult<long> DatabaseSaving()
        {
            // On update, data stays at its default of 0. Only an insert returns the new index Id.
            var result = new ObjResult<long>();
            try
            {
                // The index write and the detail writes are committed or rolled back together.
                DbManger.BizDb.Ado.BeginTran(); //启动事务
                if (indexDataDbOperation == DbOperation.Insert)
                {
                    DbManger.Insertable(indexModel);
                    DbManger.InsertableList(detailModelList);
                    result.data = indexModel.Id;
                }
                else if(indexDataDbOperation == DbOperation.Update)
                {
                    // Only ItemName, LineNumber and the formula pair of the requested column are
                    // written, so the other two columns keep their settings. Matching on Sid as
                    // well as Id keeps another merchant's row from being changed.
                    DbManger.Updateable<Ac_Report_Flow_Distribution_Index_Db>()
                     .SetColumns(p => new Ac_Report_Flow_Distribution_Index_Db
                     {
                         ItemName = indexModel.ItemName,
                         LineNumber = indexModel.LineNumber,                     
                     })
                     .SetColumnsIF(parIndexData.ColumnType == DistributionFormulaColumnType.本期, p => new Ac_Report_Flow_Distribution_Index_Db
                     {
                         CurrentPeriodTotal = parIndexData.FormulaType,
                         CurrentPeriodFormula = parIndexData.CellValue
                     })
                     .SetColumnsIF(parIndexData.ColumnType == DistributionFormulaColumnType.上期, p => new Ac_Report_Flow_Distribution_Index_Db
                     {
                         LastPeriodTotal = parIndexData.FormulaType,
                         LastPeriodFormula = parIndexData.CellValue
                     })
                     .SetColumnsIF(parIndexData.ColumnType == DistributionFormulaColumnType.本年, p => new Ac_Report_Flow_Distribution_Index_Db
                     {
                         CurrentYearTotal = parIndexData.FormulaType,
                         CurrentYearFormula = parIndexData.CellValue
                     })
                     .Where(p => p.Id == indexModel.Id && p.Sid == sid).ExecuteCommand();

                    // Existing detail rows are replaced only for this index row and this column,
                    // so the details of the other columns remain. The delete and the insert share
                    // one transaction.
                    DbManger.Deleteable<Ac_Report_Flow_Distribution_Formula_Db>(p => p.Mid == indexModel.Id && p.Sid == sid && p.ColumnType == parIndexData.ColumnType);
                    DbManger.InsertableList(detailModelList);
                }
                DbManger.BizDb.Ado.CommitTran(); //事务提交
            }
            catch (Exception ex)
            {
                // The error is returned as a result, not thrown, so SaveIndexAndItem's Try does
                // not see it.
                DbManger.BizDb.Ado.RollbackTran(); //事务回滚即终止修改
                result = ObjResult<long>.Error(ex.Message);
            }
            return result;
        }
        # endregion

    }
}
