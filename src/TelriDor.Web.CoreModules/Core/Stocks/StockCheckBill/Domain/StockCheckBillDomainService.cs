/*
 * Saves and posts stock-check bills (盘点单) and loads them for display. Save and Pass each open a
 * context from the factory and store it, with the entity, in the IDbContext and
 * StockCheckBillEntity properties, then run the work in one transaction. SaveCore and its helpers
 * read those two properties, so they only work after Save or Pass has set them. SaveCore validates
 * first, then writes the index row (which gives a new bill its BillNumberId), then the details and
 * serials, the custom columns and the code seed. A BillHandleResultException is rolled back and
 * returned as the result, while any other exception is rolled back and rethrown. LoadBill opens
 * its own context with no transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Validation;
using System.Data.Common;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Config;
using System.Linq.Expressions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
    /// <summary>
    /// "盘点单据"领域服务   
    /// </summary>
    public class StockCheckBillDomainService : IStockCheckBillDomainService, ITransientDependency
    {


        #region 字段属性


        /// <summary>
        /// Receives the exceptions caught in BillIndexSave and BillDetailDTSave before they are
        /// replaced by a generic bill message.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// 数据上下文连接对象
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 实体对象
        /// </summary>
        protected StockCheckBillEntity StockCheckBillEntity { get; set; }

        /// <summary>
        /// 数据访问服务
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 单据基础服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 业务验证器
        /// </summary>
        protected IStockCheckBillDomainValidator Validator { get; set; }

        #endregion


        #region 构造函数


        /// <summary>
        /// Only the factory is injected. The context, entity, BaseUtil and Validator properties are
        /// filled by each Save or Pass call, so an instance keeps the state of its latest call.
        /// </summary>
        public StockCheckBillDomainService(IDbContextFactory dbContextFacotry
           )
        {
            DbContextFacotry = dbContextFacotry;
        }

        #endregion
        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="entity">领域单据对象</param>
        /// <returns></returns>
        public BillHandleResult Save(StockCheckBillEntity entity)
        {
            // Checked before any context is opened, so a null entity starts no transaction.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The chained assignment keeps the context local for disposal by the using block and
            // also in the IDbContext property, which CheckBillIndex, BillIndexSave and the detail
            // helpers read for their queries and transaction.
            using (IDbContext context = IDbContext = DbContextFacotry.Create())
            {
                // Every write in SaveCore passes IDbContext.Transaction, so the index, details,
                // serials, custom columns and seed commit or roll back together.
                context.BeginTransaction();
                try
                {
                    // This must be set before SaveCore, because every helper reads the bill from
                    // this property rather than from a parameter.
                    this.StockCheckBillEntity = entity;
                    SaveCore();
                    context.Commit();

                }
                catch (BillHandleResultException ex)
                {
                    context.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure is also rolled back before it is rethrown.
                    context.Rollback();
                    throw ex;
                }

                // The id is read from the property because BillIndexSave replaces -1 with the new
                // id for a new bill.
                return new BillHandleResult(
                    )
                {
                    BillNumberid = this.StockCheckBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="entity">领域单据对象</param>
        /// <returns></returns>
        public BillHandleResult Pass(StockCheckBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            using (IDbContext context = IDbContext = DbContextFacotry.Create())
            {
                context.BeginTransaction();
                try
                {
                    this.StockCheckBillEntity = entity;
                    //配置参数：盘点单配置相关权限时 过账时先保存
                    if (TelriDor.Web.Config.LimitSetting.LIMIT_STOCKCHECKBILL_ADD || TelriDor.Web.Config.LimitSetting.LIMIT_STOCKCHECKBILL_MODIFY)
                    {
                        SaveCore();
                    }
                    // Runs in the same transaction, after the optional save.
                    PassCore();
                    context.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    context.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    throw ex;
                }

                return new BillHandleResult(
                    )
                {
                    BillNumberid = this.StockCheckBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }

        /// <summary>
        /// Reads one bill with its details and each detail's auxiliary units. It runs one index
        /// query, one detail query and then one unit query per detail, so a bill with 3 details
        /// costs 5 queries.
        /// </summary>
        public StockCheckBillOutputEntity LoadBill(long billNumberID)
        {
            StockCheckBillOutputEntity billEntity = new StockCheckBillOutputEntity();

            using (IDbContext IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);

                // Only the first row returned by the index procedure is used.
                var _entity = IDbContext.Query<StockCheckBillOutputEntity>(
                    "[Web_Stat_StockCheckBillIndexDraftQuery]", new
                    {
                        billNumberID
                    }, commandType: CommandType.StoredProcedure
                    ).FirstOrDefault();

                // A missing bill raises MessageException rather than returning an empty object.
                if (_entity == null)
                {
                    throw new MessageException("单据不存在");
                }
                billEntity = _entity;

                // 获取明细表
                var details = IDbContext.Query<StockCheckBillDetailOutputEntity>(
                     "[Web_Stat_StockCheckBillDetailDraftQuery]", new
                     {
                         billNumberID
                     }, commandType: CommandType.StoredProcedure
                     ).ToList();
                // The details are attached before the loop, which then fills each one's unit list.
                billEntity.Details = details;

                //获取辅计量
                foreach (var item in billEntity.Details)
                {
                    SqlDbParameters _parameters = new SqlDbParameters();
                    _parameters.Add("@PID", item.PID);
                    // The LEFT JOINs keep the product row, so a product that has no auxiliary
                    // units still gives one row with null unit columns. A PID that matches no
                    // product gives no rows.
                    string sqlTest = @"
                          SELECT U.UId AS assistantuid,UA.UnitRate AS assistantunitrate,U.FullName AS assistantunit FROM
                          Bas_PType P
                          LEFT JOIN  Bas_PType_AuxiliaryUnits UA ON UA.PID = P.PID
                          LEFT JOIN Bas_PType_Unit U ON U.UId = UA.UId WHERE P.PID = @PID";

                    var customassistantunits = IDbContext.Query<customassistantunits>(sqlTest, _parameters).ToList();
                    item.customassistantunits = customassistantunits;
                }
            }
            return billEntity;
        }

        #region   核心保存 过账方法体

        #region 单据索引规则验证  保存前强制验证   部分 业务验证 在这里执行

        /// <summary>
        /// 单据索引规则验证 
        /// </summary>
        /// <param name="IsCruxDataModify">是否有关键性数据改变(两表合一的只做单据索引的判断)</param>
        private void CheckBillIndex(bool IsCruxDataModify)
        {
            // Rejects the bill when the handler (EID) or the stock (KID) is deleted or is not a
            // leaf (sonnum not 0).
            SqlDbParameters sqlParameters2 = new SqlDbParameters();
            sqlParameters2.Add("BillNumberId", this.StockCheckBillEntity.BillNumberId);
            sqlParameters2.Add("Maker", SessionManager.EID);
            sqlParameters2.Add("BillCode", this.StockCheckBillEntity.BillCode);

            sqlParameters2.Add("KID", this.StockCheckBillEntity.KID);
            sqlParameters2.Add("EID", this.StockCheckBillEntity.EID);
            sqlParameters2.Add("@checkResult", 0, DbType.Int32, ParameterDirection.Output);
            // Each of the four branches yields at most one row through top 1, so checkResult
            // ranges from 0 to 4. For example, a deleted handler and a non-leaf stock give 2. The
            // query runs inside the open transaction.
            IDbContext.Execute(@"select @checkResult = count(1) from (
select top 1 1 as flag FROM Bas_Employee WHERE Deleted = 1 and EID= @EID
union all 
select top 1 1 from Bas_Employee WHERE sonnum <> 0 and EID=@EID
union all
select top 1 1 from Bas_Stock WHERE sonnum<>0 AND KID= @KID
union all 
select top 1 1 from Bas_Stock WHERE Deleted = 1 AND KID= @KID) t", sqlParameters2, IDbContext.Transaction);
            // The output value is only available after Execute has run. Any count above 0 fails
            // the bill with one shared message.
            int checkResult = sqlParameters2.Get<int>("@checkResult");
            BillHandleResultException.ThrowError(checkResult > 0, "经手人或仓库已删除或不是末级，请确认后重试！");
        }
        #endregion

        #region  保存

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {

            //辅助服务                       
            BaseUtil = new BaseDomainService(this.IDbContext);

            //基础验证器准备
            Validator = new StockCheckBillDomainValidator(this.IDbContext, this.StockCheckBillEntity);

            //基础检查
            Validator.ProcessValidation(true, false);
            // Both the validator's rules and this handler and stock check run before the index is
            // written, so a rejected bill reaches no write.
            CheckBillIndex(true);



            //单据索引存储
            BillIndexSave();

            //单据明细存储
            BillDetailDTSave(

                );


            //自定义字段
            BaseUtil.CustomColumnsSave(
                this.StockCheckBillEntity.BillNumberId,
                (int)this.StockCheckBillEntity.BillType,
                this.StockCheckBillEntity.UserDefineIndex,
                this.StockCheckBillEntity.UserDefineDetail);

            //单号流水的存储
            if (UserConfigSetting.BillCodeCreateTime != "1")
            {
                // The seed is saved unless BillCodeCreateTime is "1". It uses the BillNumberId
                // that BillIndexSave has already set, so it must come after the index save.
                BaseUtil.SaveSeed(
                    this.StockCheckBillEntity.BillNumberId,
                    this.StockCheckBillEntity.BillDate,
                    this.StockCheckBillEntity.BillType,
                    this.StockCheckBillEntity.BillCode
                    );
            }
        }

        #endregion

        #region  过账

        private void PassCore()
        {
        }
        #endregion

        #region   保存 过账 业务流程中的方法
        /// <summary>
        /// 单据索引保存
        /// </summary>
        private void BillIndexSave()
        {
            //新增
            if (this.StockCheckBillEntity.BillNumberId == -1)
            {
                // A BillNumberId of -1 marks a new bill. The insert procedure's output becomes the
                // bill's id.
                int ReturnValue = 0;
                try
                {
                    //插入Index
                    SqlDbParameters indexParams = new SqlDbParameters();
                    // The -1 marker is passed through to the insert procedure as the id.
                    indexParams.Add("@BillNumberId", this.StockCheckBillEntity.BillNumberId);
                    indexParams.Add("@BillType", (int)this.StockCheckBillEntity.BillType);
                    indexParams.Add("@BillDate", this.StockCheckBillEntity.BillDate);
                    // The maker comes from the session, not from the entity.
                    indexParams.Add("@Maker", SessionManager.EID);
                    indexParams.Add("@IfAudit", this.StockCheckBillEntity.IfAudit);
                    indexParams.Add("@BillCode", this.StockCheckBillEntity.BillCode);
                    indexParams.Add("@KID", this.StockCheckBillEntity.KID);
                    indexParams.Add("@EID", this.StockCheckBillEntity.EID);
                    indexParams.Add("@Comment", this.StockCheckBillEntity.Comment);
                    indexParams.Add("@IfRepair", this.StockCheckBillEntity.IfRepair);
                    indexParams.Add("@IfSerialCheck", this.StockCheckBillEntity.IfSerialCheck);
                    indexParams.Add("@StockQtyEndDate", this.StockCheckBillEntity.StockQtyEndDate);

                    // This output carries either the new id or a negative code.
                    indexParams.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("GP_InsertStockCheckIndex", indexParams, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    ReturnValue = indexParams.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // For a negative return such as -2, the message ends in " -2" and no id is
                // assigned.
                if (ReturnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", ReturnValue));
                }
                // From here on, the details, serials, custom columns and seed all use this new id.
                this.StockCheckBillEntity.BillNumberId = ReturnValue;
            }
            else
            {
                // In the update branch, the bill keeps its id, and the session user is recorded as
                // reviser instead of maker.
                int ReturnValue = 0;
                string MessageValue = string.Empty;
                try
                {
                    SqlDbParameters indexParams = new SqlDbParameters();
                    indexParams.Add("@BillNumberId", this.StockCheckBillEntity.BillNumberId);
                    indexParams.Add("@BillType", this.StockCheckBillEntity.BillType);
                    indexParams.Add("@BillDate", this.StockCheckBillEntity.BillDate);
                    indexParams.Add("@Reviser", SessionManager.EID);
                    indexParams.Add("@IfAudit", this.StockCheckBillEntity.IfAudit);
                    indexParams.Add("@BillCode", this.StockCheckBillEntity.BillCode);
                    indexParams.Add("@KID", this.StockCheckBillEntity.KID);
                    indexParams.Add("@EID", this.StockCheckBillEntity.EID);
                    indexParams.Add("@Comment", this.StockCheckBillEntity.Comment);
                    indexParams.Add("@IfRepair", this.StockCheckBillEntity.IfRepair);
                    indexParams.Add("@IfSerialCheck", this.StockCheckBillEntity.IfSerialCheck);
                    indexParams.Add("@StockQtyEndDate", this.StockCheckBillEntity.StockQtyEndDate);

                    // @intReturn gives the status code and @strMsg gives an optional explanation.
                    // Both are read after Execute.
                    indexParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    indexParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.IDbContext.Execute("GP_UpdateStockCheckIndex", indexParams, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    ReturnValue = indexParams.Get<int>("@intReturn");
                    MessageValue = indexParams.Get<string>("@strMsg");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                if (ReturnValue < 0)
                {
                    // The procedure's message is shown when it returned one; otherwise a generic
                    // message with the code.
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(MessageValue), MessageValue);
                    // Reached only when the procedure gave no message. For example, -3 gives the
                    // generic text ending in -3.
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", ReturnValue));
                }
            }
        }
        /// <summary>
        /// Builds one table holding every detail row and one list of their serials, then stores
        /// both in a single procedure call inside the transaction. After that, it refreshes the
        /// bill's stock-serial rows.
        /// </summary>
        private void BillDetailDTSave()
        {
            // There are 19 columns. Columns.Add(string) creates string-typed columns, so every
            // value is stored as text in the table.
            string[] fields = { "BillNumberID", "ID", "PID","Qty","FloatUID",
            "FloatUnitRate","FloatQty","GoodsNumber","ProduceDate","ValidDate",
            "GoodsCostPrice","GoodsCostOrder","StockQty","RedWord","StockFloatQty",
            "CargoID","ItemID", "ShowOrder", "BillType" };
            DataTable detailDT = new System.Data.DataTable();
            List<SerialEntity> serials = new List<SerialEntity>();
            List<PromotionEntity> promotions = new List<PromotionEntity>();
            foreach (var item in fields)
            {
                detailDT.Columns.Add(item);
            }
            foreach (var m in this.StockCheckBillEntity.Details)
            {
                // Serials are collected per detail row and tagged with the bill id and the row
                // index.
                BaseUtil.AppendSerialToTable(serials, m.Serial, m.Remarks1, m.Remarks2, this.StockCheckBillEntity.BillNumberId, m.__RowIndex);

                DataRow row = detailDT.NewRow();
                // Uses the id set by BillIndexSave, so this method must run after the index save.
                row["BillNumberID"] = this.StockCheckBillEntity.BillNumberId;
                row["ID"] = m.ID;
                row["PID"] = m.PID;
                row["Qty"] = m.Qty;
                row["FloatUID"] = m.FloatUID;
                row["FloatUnitRate"] = m.FloatUnitRate;
                row["FloatQty"] = m.FloatQty;
                row["GoodsNumber"] = m.GoodsNumber;
                row["ProduceDate"] = m.ProduceDate;
                row["ValidDate"] = m.ValidDate;
                row["GoodsCostPrice"] = m.GoodsCostPrice;
                row["GoodsCostOrder"] = m.GoodsCostOrder;
                row["StockQty"] = m.StockQty;
                row["RedWord"] = m.RedWord;
                row["StockFloatQty"] = m.StockFloatQty;
                row["CargoID"] = m.CargoID;
                row["ItemID"] = m.ItemID;
                // ShowOrder holds the row index. UpdateStockSerial later picks out new rows by
                // matching b.showorder against these same indexes.
                row["ShowOrder"] = m.__RowIndex;
                row["BillType"] = (int)this.StockCheckBillEntity.BillType;
                detailDT.Rows.Add(row);
            }


            try
            {
                //序列号信息 以及 明细
                SqlDbParameters sqlDbParameters2 = new SqlDbParameters();
                // The details and serials go to the procedure as table parameters in one call.
                sqlDbParameters2.Add("@details", detailDT);
                sqlDbParameters2.Add("@serials", serials.ToDataTable());
                IDbContext.Execute("Gp_InsertStockCheckBillDT", sqlDbParameters2, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                SqlDbParameters _sqlDbParameters = new SqlDbParameters();
                _sqlDbParameters.Add("@billNumberID", this.StockCheckBillEntity.BillNumberId);
                // When serial checking is off, all of the bill's stock-serial snapshot rows are
                // removed.
                if (!this.StockCheckBillEntity.IfSerialCheck)
                {
                    IDbContext.Execute("Delete from Bill_StockCheck_StockSerial Where BillNumberID = @BillNumberID ", _sqlDbParameters, this.IDbContext.Transaction);
                }
                
                // A refresh rebuilds every row's serials. Without a refresh, only rows with ID at
                // or below 0 get serials added. If there is neither a refresh nor a new row, the
                // snapshot is left as it is.
                if (this.StockCheckBillEntity.IfRefreshStockSerial)
                {
                    UpdateStockSerial();
                }
                else if (this.StockCheckBillEntity.Details.Exists(t => t.ID <= 0))
                {
                    UpdateStockSerial(true);
                }

            }
            catch (Exception ex)
            {
                // Any failure here, including one from UpdateStockSerial, is logged and replaced
                // by a generic detail message.
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Fills Bill_StockCheck_StockSerial from the current serial stock for the bill's saved
        /// rows and returns the count Execute reports. By default, it first deletes all of the
        /// bill's rows. With updateNewRows, it keeps the existing rows and adds serials only for
        /// the new rows.
        /// </summary>
        public int UpdateStockSerial(bool updateNewRows = false)
        {
            SqlDbParameters _sqlDbParameters = new SqlDbParameters();
            _sqlDbParameters.Add("@billNumberID", this.StockCheckBillEntity.BillNumberId);
            if (!updateNewRows)
            {
                IDbContext.Execute("Delete from Bill_StockCheck_StockSerial Where BillNumberID = @BillNumberID ", _sqlDbParameters, this.IDbContext.Transaction);
            }

            // Matches serials in state 1 to detail rows on product, cargo, batch, dates and cost
            // price, and adds an item match only when IfSerialCheck is set. rank() numbers each
            // row's serials by serial value, so serials A, B and C get 1, 2 and 3.
            string insertSQLOption = @"INSERT INTO Bill_StockCheck_StockSerial(BillNumberID,BillDetailID,ItemID,GoodsNumber,ProduceDate,ValidDate,Serial,Remarks1,Remarks2,showOrder,CargoID)
                           select b.BillNumberID,b.ID,m.ItemID,m.GoodsNumber,m.ProduceDate,m.ValidDate,m.Serial,m.Remarks1,m.Remarks2,rank() over(partition by b.BillNumberID,b.ID order by serial) showOrder,m.CargoID
                           from Main_CruPtypeSerial m 
                           INNER JOIN Bill_StockCheck b on b.pid = m.pid and m.CargoID=b.CargoID and b.goodsnumber = m.goodsnumber and b.ProduceDate = m.ProduceDate and b.ValidDate = m.ValidDate and m.CostPrice=b.GoodsCostPrice " + (this.StockCheckBillEntity.IfSerialCheck ? " and b.itemid = m.itemid " : "") + "where b.billnumberid=@billnumberid and m.State = 1 ";
            if (updateNewRows)
            {
                // For example, if rows 2 and 5 are new, the filter becomes " and b.showorder in
                // (2,5) ". With no new rows, no filter is added.
                var updateRows = this.StockCheckBillEntity.Details.Where(t => t.ID <= 0).Select(t => t.__RowIndex).ToList();
                if(updateRows != null && updateRows.Count > 0)
                {
                    insertSQLOption += " and b.showorder in (" + string.Join(",", updateRows) + ") ";
                }
            }
            // The GROUP BY follows the WHERE, so it also follows any showorder filter, and it
            // collapses duplicate matches into one row per serial.
            insertSQLOption += " GROUP BY b.BillNumberID,b.ID,m.CargoID,m.ItemID,m.GoodsNumber,m.ProduceDate,m.ValidDate,m.Serial,m.Remarks1,m.Remarks2 ";
            return IDbContext.Execute(insertSQLOption, _sqlDbParameters, this.IDbContext.Transaction);
        }

        #endregion

        #endregion


    }
}
