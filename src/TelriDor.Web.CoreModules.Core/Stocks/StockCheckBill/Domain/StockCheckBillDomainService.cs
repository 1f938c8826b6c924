/*
 * Saves, passes and loads stock-check bills against the database. Save and Pass each open a
 * context and start a transaction. They then put the context and the bill into instance
 * properties, which SaveCore and its helpers read, so those helpers only work inside one of these
 * two calls. SaveCore validates, writes the header through a stored procedure, sends detail and
 * serial rows as table parameters, then saves custom columns and the code seed. A
 * BillHandleResultException rolls back and is returned as the result; any other exception rolls
 * back and is rethrown. LoadBill reads a bill back on its own context, with no transaction.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
    /// <summary>
    /// Keeps the current context and bill in properties, so two overlapping Save or Pass calls on
    /// one instance would overwrite each other's state.
    /// </summary>
    public class StockCheckBillDomainService : IStockCheckBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Set by Save and Pass for the length of their using block; the private helpers run every
        /// command on it and on its Transaction.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being handled; BillIndexSave writes the stored id back into it, and every later
        /// step reads that id from here.
        /// </summary>
        protected StockCheckBillEntity StockCheckBillEntity { get; set; }

        /// <summary>
        /// Creates a new context for each public call; the context in LoadBill is local and does
        /// not touch the DbContext property.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt by SaveCore on every save around the current DbContext, since it is constructed
        /// with that context.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Built by SaveCore from the current context and bill, and run before any write.
        /// </summary>
        protected IStockCheckBillDomainValidator Validator { get; set; }
        
        /// <summary>
        /// Receives the exceptions caught around the stored-procedure calls before they are
        /// reported as bill errors.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public StockCheckBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(StockCheckBillEntity entity)
        {
            // A null bill is rejected before any context or transaction is opened.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            // Assigning the property in the using disposes the context at the end of the block,
            // after commit or rollback, including when the catch returns early.
            using (DbContext = DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();
                try
                {
                    // Must be set before SaveCore, which builds the validator and every write from
                    // this property.
                    StockCheckBillEntity = entity;

                    SaveCore();

                    // Commit runs only after all save steps finish; a throw from any step lands in
                    // one of the catches below, which roll back.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();

                    return ex.HandleResult; //不是错误贿赂的系统性报错，只是业务性报错，在此直接返回该值给前台。
                }
                catch (Exception ex)
                {
                    // Any other failure undoes every write made in this call before the exception
                    // leaves the method.
                    DbContext.Rollback();

                    throw ex;
                }
                // BillNumberid is read after the save, so a bill sent in with -1 reports the id
                // that the insert procedure returned, for example 1234.
                return new BillHandleResult()
                {
                    BillNumberid = StockCheckBillEntity.BillNumberId,
                    Type = MsgType.success,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// 過賬
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(StockCheckBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            using (DbContext = DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();
                try
                {
                    StockCheckBillEntity = entity;
                    // Either flag makes Pass save the bill first, in the same transaction; with
                    // both off, PassCore runs on the bill as it was received.
                    if (LimitSetting.LIMIT_STOCKCHECKBILL_ADD || LimitSetting.LIMIT_STOCKCHECKBILL_MODIFY)
                    {
                        SaveCore();
                    }
                    PassCore();
                    // Save and pass share one commit, so a failure in either step leaves nothing
                    // from this call in the database.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();

                    return ex.HandleResult; //不是错误贿赂的系统性报错，只是业务性报错，在此直接返回该值给前台。
                }
                catch (Exception ex)
                {
                    DbContext.Rollback();

                    throw ex;
                }
                return new BillHandleResult()
                {
                    BillNumberid = StockCheckBillEntity.BillNumberId,
                    Type = MsgType.success,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }
        
        /// <summary>
        /// Reads a bill with its detail lines and, for each line, the product's auxiliary units,
        /// all on a separate context without a transaction.
        /// </summary>
        public StockCheckBillOutputEntity LoadBill(long billNumberID)
        {
            StockCheckBillOutputEntity result = new StockCheckBillOutputEntity();
            using (var dbcontext = DbContextFacotry.Create(""))
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@billNumberID", billNumberID);
                // The header comes from a stored procedure, and only its first row is used.
                result = dbcontext.Query<StockCheckBillOutputEntity>(
                    "[Web_Stat_StockCheckBillIndexDraftQuery]",
                    new
                    {
                        billNumberID = billNumberID
                    }, 
                    commandType: System.Data.CommandType.StoredProcedure).
                FirstOrDefault();
                // An unknown id fails here with a message exception, before any details are
                // queried.
                if (result == null)
                {
                    throw new MessageException("单据不存在");
                }
                // Details for the same id come from a second procedure; ToList means Details is
                // never null after this.
                result.Details =
                    dbcontext.
                    Query<StockCheckBillDetailOutputEntity>(
                        "[Web_Stat_StockCheckBillDetailDraftQuery]", 
                        new
                        {
                            billNumberID = billNumberID
                        }, 
                        commandType: System.Data.CommandType.StoredProcedure).
                    ToList();
                // Runs one extra query per detail line, so a bill with 50 lines makes 50 unit
                // queries after the two procedure calls.
                foreach (var item in result.Details)
                {
                    var @params = new SqlDbParameters();
                    @params.Add("@PID", item.PID);

                    // The LEFT JOINs from the product keep one row with null unit fields when a
                    // product has no auxiliary units, and an unknown PID gives no rows. The column
                    // aliases match the customassistantunits property names.
                    var sql = @"
                          SELECT U.UId AS assistantuid,UA.UnitRate AS assistantunitrate,U.FullName AS assistantunit FROM
                          Bas_PType P
                          LEFT JOIN  Bas_PType_AuxiliaryUnits UA ON UA.PID = P.PID
                          LEFT JOIN Bas_PType_Unit U ON U.UId = UA.UId WHERE P.PID = @PID";
                    List<customassistantunits> customassistantunits = dbcontext.Query<customassistantunits>(sql, @params, commandType: System.Data.CommandType.Text).ToList();
                    item.customassistantunits = customassistantunits;
                }
            }
            return result;
        }

        private void CheckBillindex()
        {
            SqlDbParameters p = new SqlDbParameters();
            p.Add("BillNumberId", StockCheckBillEntity.BillNumberId);
            p.Add("Maker", SessionManager.EID);
            p.Add("BillCode", StockCheckBillEntity.BillCode);
            p.Add("KID", StockCheckBillEntity.KID);
            p.Add("EID", StockCheckBillEntity.EID);
            DbContext.Execute(@"select top 1 1 FROM Bas_Employee WHERE Deleted = 1 and EID= @EID
union all 
select top 1 1 from Bas_Employee WHERE sonnum <> 0 and EID=@EID
union all
select top 1 1 from Bas_Stock WHERE sonnum<>0 AND KID= @KID
union all 
select top 1 1 from Bas_Stock WHERE sonnum<>0 AND KID= @KID", p,
                DbContext.Transaction,
                commandType: System.Data.CommandType.Text
                );
        }

        /// <summary>
        /// The order matters: validation runs before any write, the header before the details so
        /// that a new bill has its real id, and custom columns and seed after both.
        /// </summary>
        private void SaveCore()
        {
            // Both helpers capture the current DbContext and bill, so they are recreated on every
            // save.
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new StockCheckBillDomainValidator(DbContext, StockCheckBillEntity);

            Validator.ProcessValidation();

            CheckBillindex();

            // Must run before BillDetailDTSave and CustomColumnsSave, which use the BillNumberId
            // that this step may replace.
            BillIndexSave();
            BillDetailDTSave();
            //Step6:自定义项存储
            BaseUtil.CustomColumnsSave(StockCheckBillEntity.BillNumberId, (int)StockCheckBillEntity.BillType, StockCheckBillEntity.UserDefineIndex, StockCheckBillEntity.UserDefineDetail);
            // The seed is saved unless the bill-code creation setting equals "1".
            if (UserConfigSetting.BillCodeCreateTime != "1")
            {
                BaseUtil.SaveSeed(StockCheckBillEntity.BillNumberId, StockCheckBillEntity.BillDate, StockCheckBillEntity.BillType, StockCheckBillEntity.BillCode);
            }
        }

        private void PassCore()
        {
            
        }

        /// <summary>
        /// Inserts a header when BillNumberId is -1 and updates it otherwise. Both branches run in
        /// the current transaction and report failure through BillHandleResultException.ThrowError.
        /// </summary>
        private void BillIndexSave()
        {
            //执行存储过程并返回自增ID,存储过程返回负数值则表示保存失败
            int intM;
            // -1 marks a bill that has not been stored yet.
            if (StockCheckBillEntity.BillNumberId == -1)
            {
                intM = 0;
                try
                {
                    var @params = new SqlDbParameters();
                    @params.Add("@BillNumberId", StockCheckBillEntity.BillNumberId);
                    @params.Add("@BillType", (int)StockCheckBillEntity.BillType);
                    @params.Add("@BillDate", StockCheckBillEntity.BillDate);
                    @params.Add("@Maker", SessionManager.EID);
                    @params.Add("@IfAudit", StockCheckBillEntity.IfAudit);
                    @params.Add("@BillCode", StockCheckBillEntity.BillCode);
                    @params.Add("@KID", StockCheckBillEntity.KID);
                    @params.Add("@EID", StockCheckBillEntity.EID);
                    @params.Add("@Comment", StockCheckBillEntity.Comment);
                    @params.Add("@IfRepair", StockCheckBillEntity.IfRepair);
                    @params.Add("@IfSerialCheck", StockCheckBillEntity.IfSerialCheck);
                    @params.Add("@StockQtyEndDate", StockCheckBillEntity.StockQtyEndDate);
                    @params.Add("@returnValue", 0,direction: System.Data.ParameterDirection.Output);
                    DbContext.Execute("GP_InsertStockCheckIndex", @params, DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    intM = @params.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // Example: a return of -2 reports the failure text with -2 appended; a return of
                // 1234 passes and becomes the bill's id below.
                if (intM < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intM));
                }

                // Writing the id back lets the detail rows, custom columns, seed and success
                // result all use the stored id instead of -1.
                StockCheckBillEntity.BillNumberId = intM;
        }
            else
        {
            // The update keeps the existing id; its procedure returns a status code and an
            // optional message instead of a new id.
            int RESULT = 0;
            string STRMSG = string.Empty;
            try
            {
                    var @params = new SqlDbParameters();
                    @params.Add("@BillNumberId", StockCheckBillEntity.BillNumberId);
                    @params.Add("@BillType", StockCheckBillEntity.BillType);
                    @params.Add("@BillDate", StockCheckBillEntity.BillDate);
                    // On updates the session user is passed as Reviser, while the insert passes it
                    // as Maker.
                    @params.Add("@Reviser", SessionManager.EID);
                    @params.Add("@IfAudit", StockCheckBillEntity.IfAudit);
                    @params.Add("@BillCode", StockCheckBillEntity.BillCode);
                    @params.Add("@KID", StockCheckBillEntity.KID);
                    @params.Add("@EID", StockCheckBillEntity.EID);
                    @params.Add("@Comment", StockCheckBillEntity.Comment);
                    @params.Add("@IfRepair", StockCheckBillEntity.IfRepair);
                    @params.Add("@IfSerialCheck", StockCheckBillEntity.IfSerialCheck);
                    @params.Add("@StockQtyEndDate", StockCheckBillEntity.StockQtyEndDate);
                    @params.Add("@intReturn", 0, direction: System.Data.ParameterDirection.Output);
                    @params.Add("@strMsg", string.Empty, direction: System.Data.ParameterDirection.Output);

                    DbContext.Execute("GP_UpdateStockCheckIndex", @params, DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    RESULT = @params.Get<int>("@intReturn");
                    STRMSG = @params.Get<string>("@strMsg");
                }
                catch (Exception ex)
            {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

            // A negative result fails with the procedure's message, or with a general message
            // and the number when that message is empty.
            if (RESULT < 0)
            {
                    BillHandleResultException.ThrowError(true, string.IsNullOrEmpty(STRMSG) ? string.Format("更新单据索引失败，请确认后重试！ {0}", RESULT) : STRMSG);
                }
        }
    }

        /// <summary>
        /// Builds one DataTable of detail rows plus two serial lists, then sends all three to a
        /// single procedure call.
        /// </summary>
        private void BillDetailDTSave()
        {
            string[] columns = { 
                "BillNumberID",
                "PID",
                "Qty",
                "FloatQty",
                "GoodsNumber",
                "ProduceDate",
                "ValidDate",
                "GoodsCostPrice",
                "GoodsCostOrder",
                "StockQty",
                "RedWord",
                "StockFloatQty",
                "CargoID",
                "ItemID",
                "ShowOrder",
                "BillType"
            };
            // A 1-based line number shared by each detail row's serials and its ShowOrder.
            int num = 1;//明细行号            

            DataTable dt = new DataTable();
            //序列号
            List<SerialEntity> serials = new List<SerialEntity>();
            //二级序列号
            List<SerialEntity> kserials = new List<SerialEntity>();
            //list of promotion
            List<PromotionEntity> promotions = new List<PromotionEntity>();

            foreach (string column in columns)
            {
                // The table's columns are named exactly as in columns, and the row assignments
                // below use the same names.
                dt.Columns.Add(column);
            }

            //明细行
            foreach (var item in StockCheckBillEntity.Details)
            {
                // Both serial calls run before num++ below, so the first detail's serials and its
                // ShowOrder are all 1, and the second's are all 2.
                BaseUtil.AppendSerialToTable(
                    serials,
                    item.Serial,
                    item.Remarks1,
                    item.Remarks2,
                    (int)StockCheckBillEntity.BillNumberId,
                    num);
                // Second-level serials go to their own list with empty remark fields.
                BaseUtil.AppendSerialToTable(
                    kserials,
                    item.stockcheckserial,
                    "",
                    "",
                    (int)StockCheckBillEntity.BillNumberId,
                    num
                );
                DataRow drowItem = dt.NewRow();
                // Uses the id set by BillIndexSave, which is why this method must run after it.
                drowItem["BillNumberID"] = (int)StockCheckBillEntity.BillNumberId;
                drowItem["PID"] = item.PID;
                drowItem["Qty"] = item.Qty;
                drowItem["FloatQty"] = item.FloatQty;
                drowItem["GoodsNumber"] = item.GoodsNumber;
                drowItem["ProduceDate"] = item.ProduceDate;
                drowItem["ValidDate"] = item.ValidDate;
                drowItem["GoodsCostPrice"] = item.GoodsCostPrice;
                drowItem["GoodsCostOrder"] = item.GoodsCostOrder;
                drowItem["StockQty"] = item.StockQty;
                drowItem["RedWord"] = item.RedWord;
                drowItem["StockFloatQty"] = item.StockFloatQty;
                drowItem["CargoID"] = item.CargoID;
                drowItem["ItemID"] = item.ItemID;
                drowItem["ShowOrder"] = num++;
                drowItem["BillType"] = (int)StockCheckBillEntity.BillType;
                dt.Rows.Add(drowItem);
            }

            //提交后台
            try
            {
                
                SqlDbParameters p = new SqlDbParameters();                                
                p.Add("@details", dt);
                p.Add("@serials", serials.ToDataTable());
                p.Add("@kserials", kserials.ToDataTable());
                // Details and both serial tables are saved in one call within the bill's
                // transaction; a failure is logged and reported through ThrowError.
                DbContext.Execute("Gp_InsertStockCheckBillDT", p, DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (Exception sqlex)
            {
                Logger.Error(sqlex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

    }   

    /// <summary>
    /// 盘点查询输出明细
    /// </summary>
    public class StockCheckBillOutputEntity
    {
        /// <summary>
        /// Filled from the header procedure in LoadBill; Details is filled afterwards by a second
        /// query.
        /// </summary>
        public long BillNumberId { get; set; }

        public BillType BillType { get; set; }

        public bool Draft { get; set; }

        public string BillDate { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        public int IfAudit { get; set; }

        public string BillCode { get; set; }

        public int KID { get; set; }

        public int SID { get; set; }

        public int EID { get; set; }

        public string Comment { get; set; }

        public bool IfRepair { get; set; }

        public bool IfSerialCheck { get; set; }

        public bool IfCargo { get; set; }

        public DateTime StockQtyEndDate { get; set; }

        public DateTime BillTime { get; set; }

        public string EFullName { get; set; }

        public string KFullName { get; set; }

        /// <summary>
        /// LoadBill sets this to a list, possibly empty, after the header is found.
        /// </summary>
        public List<StockCheckBillDetailOutputEntity> Details { get; set; }

        /// <summary>
        /// LoadBill does not fill this or UserDefineDetail.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义项明细(包含所有自定负责人)
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// Row shape of the detail procedure in LoadBill, extended with a per-line auxiliary unit list.
    /// </summary>
    public class StockCheckBillDetailOutputEntity
    {
        public Int32 __RowIndex { get; set; }


        public Int32 ifusegoodsnum { get; set; }


        public decimal munitrate { get; set; }


        public long BillNumberID { get; set; }


        public Int32 PID { get; set; }


        public Int32 Deleted { get; set; }


        public Int32 CostingMethod { get; set; }


        public decimal Qty { get; set; }


        public decimal MQty { get; set; }


        public decimal FloatQty { get; set; }

        /// <summary>
        /// Set by the per-line query in LoadBill; it is empty when the PID matches no product.
        /// </summary>
        public List<customassistantunits> customassistantunits { get; set; }

        public Int32 ID { get; set; }


        public String GoodsNumber { get; set; }


        public String ProduceDate { get; set; }


        public String ValidDate { get; set; }


        public decimal GoodsCostPrice { get; set; }


        public Int32 GoodsCostOrder { get; set; }


        public decimal StockQty { get; set; }

        public decimal StockMQty { get; set; }

        public Int32 RedWord { get; set; }


        public Int32 KID { get; set; }

        public decimal StockFloatQty { get; set; }

        public Int32 CargoID { get; set; }


        public Int32 ItemID { get; set; }


        public Int32 ShowOrder { get; set; }


        public BillType BillType { get; set; }


        public String Serial { get; set; }


        public Int32 IfSerial { get; set; }


        public Int32 SerialLength { get; set; }


        public String Remarks1 { get; set; }


        public String Remarks2 { get; set; }


        public String UserCode { get; set; }


        public String FullName { get; set; }


        public String Munitcode { get; set; }


        public String CargoFullname { get; set; }


        public String Munit { get; set; }


        public String Unit { get; set; }


        public String FloatUnit { get; set; }


        public String ItemName { get; set; }


        public Int32 ItemTypeID { get; set; }


        public Int32 floatuid { get; set; }


        public decimal FloatUnitRate { get; set; }
    }
    /// <summary>
    /// One auxiliary unit row from the text query in LoadBill; all three values are read as
    /// strings.
    /// </summary>
    public class customassistantunits
    {
        public string assistantuid { get; set; }
        public string assistantunit { get; set; }
        public string assistantunitrate { get; set; }
    }

    /// <summary>
    /// 盘点单
    /// </summary>
    public class StockCheckBillEntity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 草稿状态
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 创建员工
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改员工
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核者
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 制单人/经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否维修
        /// </summary>
        public bool IfRepair { get; set; }

        /// <summary>
        /// 是否盘点二级序列号
        /// </summary>
        public bool IfSerialCheck { get; set; }

        /// <summary>
        /// 是否货位模式
        /// </summary>
        public bool IfCargo { get; set; }

        /// <summary>
        /// 报检库存日期
        /// </summary>
        public DateTime StockQtyEndDate { get; set; }

        /// <summary>
        /// 单据日期   5.0时间   临时解决序列号 ID问题
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        public List<StockCheckBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义项头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义项明细(包含所有自定负责人)
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
