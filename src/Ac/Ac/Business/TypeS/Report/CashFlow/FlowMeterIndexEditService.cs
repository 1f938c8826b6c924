/*
 * Saves the full list of cash-flow statement line definitions for the current merchant as a
 * replacement set. Rows in the list are updated or inserted, and the merchant's rows missing from
 * the list are deleted along with their formula detail rows. SaveIndex runs DataProcessing, which
 * computes the update and delete ids into shared fields and numbers the lines. DatabaseSaving then
 * applies the changes in one transaction, with both steps under saveLock.
 */
using Ac.IBusiness.CashFlow;
using Ac.Model.CashFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using AC;
using System.Linq.Expressions;

namespace Ac.Business.TypeS.Report.CashFlow
{
    /// <summary>
    /// 现金流量表指标定义
    /// </summary>
    [Export(typeof(IFlowMeterIndexEditService), LifeTime = LifeTime.Single)]
    public class FlowMeterIndexEditService : IFlowMeterIndexEditService
    {
        #region 字段
        /// <summary>
        /// 要删除的主表主键ID
        /// </summary>
        private long[] deleteRowIds;

        /// <summary>
        /// 需要更新的主表主键ID
        /// </summary>
        private long[] updateRowIds;

        /// <summary>
        /// 保存操作同步锁
        /// </summary>
        private readonly object saveLock = new object();
        #endregion

        #region 外部调用

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="parList">主表数据</param>
        public ObjResult<bool> SaveIndex(List<Ac_Report_Flow_Distribution_Index_Dto> parList)
        {
            // updateRowIds and deleteRowIds are fields that connect the two steps, so both must
            // run inside one lock. An exception thrown in DataProcessing is not caught here.
            lock (saveLock)
            {
                DataProcessing(parList);
                return DatabaseSaving(parList);
            }
        }
        #endregion

        #region ===================================== 保存功能 =====================================  

        /// <summary>
        /// 数据保存之前
        /// </summary>
        private void DataProcessing(List<Ac_Report_Flow_Distribution_Index_Dto> parList)
        {
            //本商户已有的行id
            var existRowIds = DbManger.Queryable<Ac_Report_Flow_Distribution_Index_Db>()
                .Where(p => p.Sid == LoginUserInfo.Sid)
                .Select(p => p.Id).ToArray();
            //需要更新的行id
            updateRowIds = parList.Where(p => p.Id > 0 && existRowIds.Contains(p.Id)).Select(p => p.Id).ToArray();
            //要删除的id
            deleteRowIds = existRowIds.Where(id => !updateRowIds.Contains(id)).ToArray();

            // LineNumber is renumbered from 1 in list order, so the third item gets 3. Any
            // merchant row whose Id is not in the list ends up in deleteRowIds, so an empty list
            // deletes all of them.
            short rowNumberSign = 1;
            foreach (var item in parList)
            {
                item.LineNumber = rowNumberSign++;
                item.Sid = LoginUserInfo.Sid;
                // Only an Id of 0 or less gets a new value. A positive Id that is not among the
                // merchant's rows keeps its value and goes down the insert path.
                if (item.Id <= 0)
                {
                    item.Id = IdTools.NextId();
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="parList">主表集合</param>
        private ObjResult<bool> DatabaseSaving(List<Ac_Report_Flow_Distribution_Index_Dto> parList)
        {
            // Mapping happens after DataProcessing so the models carry the assigned Ids, Sid and
            // LineNumber.
            var modelList = ObjectMapper.MappingList<Ac_Report_Flow_Distribution_Index_Db>(parList);
            var result = new ObjResult<bool>();
            try
            {
                DbManger.BizDb.Ado.BeginTran(); //启动事务

                //更新
                if (updateRowIds.Length > 0)
                {
                    // Only the name and line number change, so the formula columns set by
                    // FlowMeterDetailEditService stay as they are.
                    DbManger.UpdateableAppointColumns(
                        modelList.Where(p => updateRowIds.Contains(p.Id)).ToList(), 
                        p=> new { p.ItemName , p.LineNumber } //更新的字段
                        );
                }

                //新增
                if (updateRowIds.Length != modelList.Count)
                {
                    // Every row not being updated is inserted. For example, 5 rows with 3 updates
                    // give 2 inserts. When all rows are updates, this step is skipped.
                    DbManger.InsertableList(modelList.Where(p => !updateRowIds.Contains(p.Id)).ToList());
                }

                //删除
                if (deleteRowIds.Length > 0)
                {
                    // Removing an index row also removes its formula rows, which are linked by
                    // Mid, in the same transaction.
                    DbManger.Deleteable<Ac_Report_Flow_Distribution_Index_Db>(deleteRowIds); //删除主表
                    DbManger.Deleteable<Ac_Report_Flow_Distribution_Formula_Db>(p => deleteRowIds.Contains(p.Mid)); //删除从表
                }

                DbManger.BizDb.Ado.CommitTran(); //事务提交
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran(); //事务回滚即终止修改
                // On failure the transaction is rolled back and the exception message is returned
                // in the result, not thrown.
                result = new ObjResult<bool>(ex.Message);
            }
            return result;
        }
        #endregion
    }
}
