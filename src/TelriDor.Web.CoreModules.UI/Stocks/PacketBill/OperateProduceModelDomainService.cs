/*
 * Saves an assembly/disassembly template in one database transaction and can also create a draft
 * bill from it. Save keeps the entity and a new context in instance fields, then SaveCore runs
 * three steps. The index step writes the header and reads back the template ID. The detail step
 * writes both component lists under that ID. The optional draft step sets billCode. Each step logs
 * its own failure and reports it through BillHandleResultException, which Save catches to roll
 * back and return the result. GetLastOrNextBillInfo is a separate read-only query that also reuses
 * the IDbContext field.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 组装拆卸单 DomainService类
    /// </summary>
    public class OperateProduceModelDomainService : IOperateProduceModelDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        /// 数据库事务
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 当前组装拆卸模板对象
        /// </summary>
        protected OperateProduceModelEntity OperateProduceEntity { get; set; }
        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// 基础类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 验证
        /// </summary>
        protected IOperateProduceModelDomainService Validator { get; set; }
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Empty until ProduceModelToDraftBill copies the draft bill code from the procedure's
        /// output parameter. Save reads it only when building the draft success message.
        /// </summary>
        public string billCode = string.Empty;
        #endregion

        /// <summary>
        ///  构造注入
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接工厂</param>
        /// <param name="_multAccountAsBillService"></param>
        public OperateProduceModelDomainService(IDbContextFactory dbContextFacotry,
            BillPublicService.MultipleAccount.MultipleAccountAsBillService _multAccountAsBillService)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        #region 新增修改
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">保存对象</param>
        public BillHandleResult Save(OperateProduceModelEntity entity)
        {
            // A null entity throws before any connection is opened, so nothing needs rolling back.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // The helper methods read the entity and context from these fields, not from
            // parameters. One instance should therefore run only one Save at a time.
            OperateProduceEntity = entity;

            IDbContext = DbContextFacotry.Create();

            // myDB and IDbContext are the same object, so the context is disposed when this block
            // ends.
            using (var myDB = IDbContext)
            {
                // Every write in SaveCore passes IDbContext.Transaction, so the index, the details
                // and the draft commit or roll back together.
                IDbContext.BeginTransaction();//设置手动提交
                try
                {
                    this.SaveCore();//保存单据
                    IDbContext.Commit();

                }
                catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
                {
                    // The helper methods wrap their own failures in this exception type. Catching
                    // it here turns a failed step into a returned result instead of a thrown
                    // error.
                    IDbContext.Rollback();//回滚事务

                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure, such as a null details list in BillDetailDTSave, still
                    // rolls back but is thrown on to the caller.
                    IDbContext.Rollback();//回滚事务

                    throw ex;
                }
            }
            // By this point PacketModelID holds the ID read back from the index procedure. A null
            // ID becomes 0 in the returned result.
            if (OperateProduceEntity.IsCreateDraftBill)
            {
                return new BillHandleResult { BillNumberid = (long)OperateProduceEntity.PacketModelID.GetValueOrDefault(), Type = MsgType.WithOk, Message = $"组装拆卸单，{billCode}按计划生产数量生成成功！" };

            }
            else
            {
                return new BillHandleResult { BillNumberid = (long)OperateProduceEntity.PacketModelID.GetValueOrDefault(), Type = MsgType.WithOk, Message = $"模板保存成功！" };
            }
        }
        /// <summary>
        /// 保存核心方法
        /// </summary>
        private void SaveCore()
        {
            this.BaseUtil = new BaseDomainService(IDbContext);

            // The index must be saved first because it sets PacketModelID, which the detail rows
            // and the draft procedure both use.
            this.BillIndexSave();

            this.BillDetailDTSave();

            // The draft step runs last, inside the same transaction, so a failed draft also undoes
            // the template save.
            if (OperateProduceEntity.IsCreateDraftBill)
            {
                this.ProduceModelToDraftBill();
            }

        }

        /// <summary>
        /// 获取界面模板上一张或者下一张
        /// </summary>
        /// <param name="flag">上一张或者下一张标记</param>
        public DataTable GetLastOrNextBillInfo(long billNumberID, int flag, object pageparams)
        {
            // Filter values are read from pageparams by lower-case keys such as "kinids" and
            // "drafttype". They are sent with the current operator ID, the bill ID and the
            // direction flag to the stored procedure.
            DataTable dtbillinfo = new DataTable();
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@billNumberID", billNumberID);
            parameters.Add("@flag", flag);
            parameters.Add("@ModelName", pageparams.GetStringValue("modelname"));
            parameters.Add("@PUserCode", pageparams.GetStringValue("propusercode"));
            parameters.Add("@PFullName", pageparams.GetStringValue("propfullname"));
            parameters.Add("@KInIDs", pageparams.GetStringValue("kinids"));
            parameters.Add("@KOutIDs", pageparams.GetStringValue("koutids"));
            parameters.Add("@Comment", pageparams.GetStringValue("comment"));
            parameters.Add("@DraftType", pageparams.GetIntValue("drafttype"));
            parameters.Add("@OrderBy", pageparams.GetStringValue("orderby"));
            // This also overwrites the shared IDbContext field, and that context is disposed when
            // the block ends.
            using (var myDb = IDbContext = this.DbContextFacotry.Create())
            {
                dtbillinfo = IDbContext.QueryDataTable("GP_GetLastOrNextProduceModeInfo", parameters);
            }
            return dtbillinfo;
        }

        /// <summary>
        /// 组装拆卸保存
        /// </summary>
        private void BillIndexSave()
        {
            try
            {
                SqlDbParameters idbparameters = new SqlDbParameters();
                // For SaveType 2 (save as), the procedure receives 0 in place of the existing
                // template's ID. For any other SaveType, the current ID is passed unchanged.
                if (OperateProduceEntity.SaveType == 2)
                {
                    OperateProduceEntity.PacketModelID = 0;//组装拆卸单 index 表PacketModelId 设置为0              
                }

                idbparameters.Add("@PacketModelID", OperateProduceEntity.PacketModelID);//组装拆卸单PacketModelId
                // The name is trimmed to match the trimmed name the header validator checks for
                // duplicates.
                idbparameters.Add("@PacketModelName", OperateProduceEntity.ModelName.Trim());//组装拆卸单模板名称
                idbparameters.Add("@KInID", OperateProduceEntity.KinID);//入库仓库
                idbparameters.Add("@KOutID", OperateProduceEntity.KoutID);//出库仓库
                idbparameters.Add("@PlanQty", OperateProduceEntity.PlanQty);//计划生产数量

                idbparameters.Add("@PacketDiff", OperateProduceEntity.PacketDiff);//组装拆卸
                idbparameters.Add("@Comment", OperateProduceEntity.Comment);//备注
                idbparameters.Add("@DraftType", OperateProduceEntity.DraftType);//按百分比或数量拆卸：0：按数量  1：按百分比

                // Both dates are sent as strings, so their format follows the server's current
                // culture.
                idbparameters.Add("@CreateDate", DateTime.Now.ToString());//制单日期
                idbparameters.Add("@Maker", SessionManager.EID);//制单人,
                idbparameters.Add("@LastUpdateTime", DateTime.Now.ToString());//最后修改时间
                idbparameters.Add("@Reviser", SessionManager.EID);//修改人
                // After Execute, this output value replaces PacketModelID. The detail rows and the
                // draft procedure depend on that new value.
                idbparameters.Add("@returnValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

                IDbContext.Execute("Gp_InsertOPModelIndex", idbparameters, IDbContext.Transaction);

                OperateProduceEntity.PacketModelID = idbparameters.Get<int>("@returnValue");

            }
            catch (Exception e)
            {
                // The exception is only logged. The caller gets the fixed message passed to
                // ThrowError, which Save's handler returns as a result.
                Logger.Error(e);
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 组装拆卸单保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // Both tables use this one column list. The row code writes "MQty" into the "MQTY"
            // column, which works because DataTable column lookup ignores case when the names are
            // otherwise unique.
            string[] arrCol = new string[] { "UserCode", "FullName", "MUID", "MQTY", "PID", "AssemblyType", "ShowOrder", "PacketModelID" };

            DataTable dtTable = new DataTable();
            DataTable dtTable2 = new DataTable();
            foreach (var item in arrCol)
            {
                dtTable.Columns.Add(item);
            }
            // Numbering continues from the highest ShowOrder in the whole detail table and runs on
            // across both lists. Example: with a max of 40, two details1 rows get 41 and 42, and
            // three details2 rows get 43 to 45. The max is read on its own connection, outside the
            // save transaction.
            int showorder = GetShowORder();
            // If details1 or details2 is null, the loop throws outside the try below, so Save's
            // general catch handles it.
            foreach (var itemEntity in OperateProduceEntity.details1)
            {

                showorder = showorder + 1;
                DataRow dr = dtTable.NewRow();
                dr["UserCode"] = itemEntity.PID;
                dr["FullName"] = itemEntity.FullName;
                dr["MUID"] = itemEntity.MUID;
                dr["PID"] = itemEntity.PID;
                dr["MQty"] = itemEntity.MQty;
                // AssemblyType 0 marks the details1 rows and 1 marks the details2 rows.
                dr["AssemblyType"] = 0;
                dr["ShowOrder"] = showorder;
                // This is the ID read back in BillIndexSave, so this method must run after it.
                dr["PacketModelID"] = OperateProduceEntity.PacketModelID;

                dtTable.Rows.Add(dr);
            }

            //拆出子件
            foreach (var item in arrCol)
            {
                dtTable2.Columns.Add(item);
            }
            foreach (var itemOut in OperateProduceEntity.details2)
            {
                showorder = showorder + 1;
                DataRow dr = dtTable2.NewRow();
                dr["UserCode"] = itemOut.PID;
                dr["FullName"] = itemOut.FullName;
                dr["MUID"] = itemOut.MUID;
                dr["PID"] = itemOut.PID;
                dr["MQty"] = itemOut.MQty;
                dr["AssemblyType"] = 1;
                dr["ShowOrder"] = showorder;
                dr["PacketModelID"] = OperateProduceEntity.PacketModelID;

                dtTable2.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters idbparameters = new SqlDbParameters();
                idbparameters.Add("@details1", dtTable);
                idbparameters.Add("@details2", dtTable2);
                // Both tables are written in one procedure call on the save transaction.
                IDbContext.Execute("Gp_InsertOPModelDetails", idbparameters, IDbContext.Transaction);
            }
            catch (Exception e)
            {
                // Logged, then reported with the same fixed message as the index step.
                Logger.Error(e);
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
            }
        }
        #endregion

        /// <summary>
        /// 获取明细当前最大序号
        /// </summary>
        /// <returns></returns>
        private int GetShowORder()
        {
            int intShowOrder = 0;
            using (var myDB = DbContextFacotry.Create())
            {
                // The query is not filtered by template, so the maximum comes from rows of every
                // template.
                string commandText = $"SELECT TOP 1 ShowOrder AS ShowOrder FROM PacketModel_Detail  ORDER BY ShowOrder DESC";

                intShowOrder = myDB.ExecuteScalar<int>(commandText);
            }
            return intShowOrder;
        }

        /// <summary>
        /// 根据组装拆卸模板生成草稿单
        /// </summary>
        private void ProduceModelToDraftBill()
        {
            try
            {
                SqlDbParameters idbparameters = new SqlDbParameters();

                idbparameters.Add("@OperatorId", SessionManager.EID);//操作员
                idbparameters.Add("@PacketModelID", OperateProduceEntity.PacketModelID);//组装拆卸单PacketModelId               
                idbparameters.Add("@inputMQty", OperateProduceEntity.PlanQty);//计划生产数量
                idbparameters.Add("@KinID", OperateProduceEntity.KinID);//入库仓库
                idbparameters.Add("@KoutID", OperateProduceEntity.KoutID);//出库仓库
                idbparameters.Add("@drafttype", OperateProduceEntity.DraftType);//按百分比或数量拆卸
                idbparameters.Add("@PacketDiff", OperateProduceEntity.PacketDiff);//组装拆卸
                // The client address comes from GetIP and is empty when there is no request
                // object.
                idbparameters.Add("@clientip", this.GetIP());

                idbparameters.Add("@outBillCode", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);

                IDbContext.Execute("Gp_ProduceModelToDraft", idbparameters, IDbContext.Transaction);
                // The draft bill code is stored in the field so Save can include it in its success
                // message.
                billCode = idbparameters.Get<string>("@outBillCode");



            }
            catch (Exception e)
            {
                Logger.Error(e);
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(true, "生成草稿失败，请确认后重试！");
            }


        }
        /// <summary>
        /// Returns the address reported by the current HTTP request, or an empty string when
        /// Request is null.
        /// </summary>
        private string GetIP()
        {
            var req = HttpContext.Current.Request;
            if (req == null)
                return string.Empty;
            return req.UserHostAddress;
        }


    }
}
