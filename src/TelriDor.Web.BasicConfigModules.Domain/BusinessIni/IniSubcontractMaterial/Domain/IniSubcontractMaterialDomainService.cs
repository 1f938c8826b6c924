/*
 * Saves and reloads subcontract opening-stock records for one product, keyed by PID and BID. Save
 * and LoadBill both call setCost first. setCost fills the shared Costing field from the user
 * setting or, when that setting is 4, from the product's costingmethod column, and that value
 * picks the branch taken. Save opens one context and transaction and stores them and the entity in
 * properties that SaveCore reads; SaveCore packs the detail lines into a DataTable and passes
 * them, with the header totals, to a stored procedure. LoadBill picks one of three readers, each
 * on its own context, which read a header row, detail rows and serial numbers. When
 * ifShowSerialPanel approves the product, the readers fold the serials onto the rows as 'я'-joined
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor;
using Dapper;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using System.IO;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial.Domain
{
    /// <summary>
    /// Per-call state (context, entity, Costing) lives in properties, so one instance must not run
    /// Save or LoadBill for two calls at once.
    /// </summary>
    internal class IniSubcontractMaterialDomainService : IIniSubcontractMaterialDomainService, ITransientDependency
    {
        /// <summary>
        /// Defaults to IocInstance.Log; only SaveCore writes to it, logging a database error before
        /// turning it into a failure message.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Assigned by Save's using statement and disposed when that block ends; SaveCore uses it
        /// for the stored-procedure call and its transaction, so it is only valid while Save runs.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The entity being saved; Save sets it after setCost, and SaveCore reads it and may update
        /// its Qty and CostPrice before sending them.
        /// </summary>
        protected IniSubcontractMaterialEntity IniSubcontractMaterialEntity { get; set; }
        /// <summary>
        /// Save, LoadBill and each reader open their own context from this factory;
        /// ifShowSerialPanel instead resolves a factory from IocInstance.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        protected int Cargoid { get; set; } = 0;

        public IniSubcontractMaterialDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        protected List<IniSubcontractMaterialEntity> listIniSubcontractMaterialEntity { get; set; }

        /// <summary>
        /// Written by setCost and read right afterwards by Save or LoadBill to choose a branch; a
        /// user setting of 4 is replaced here by the product's costingmethod column.
        /// </summary>
        protected int Costing { get; set; }

        /// <summary>
        /// Starts from the user-level costing setting; when it is 4, the bas_ptype row for PID is
        /// read within db's transaction and its costingmethod is used instead. Example: setting 2
        /// is kept as 2; setting 4 with a product column of 1 gives 1. If no row matches, result is
        /// null and reading costingmethod throws.
        /// </summary>
        private void setCost(IDbContext db, int PID)
        {
            Costing = UserConfigSetting.Costing;
            if (Costing == 4)
            {
                dynamic result = db.QueryFirstOrDefault("select costingmethod from bas_ptype where pid=@pid", new { pid = PID }, db.Transaction);
                Costing = result.costingmethod;
            }
        }

        /// <summary>
        /// Writes the detail lines of entity for its PID inside one transaction and returns a
        /// result; rate is only passed on to SaveCoreManually. A BillHandleResultException becomes
        /// the returned result after rollback, and any other exception is rethrown after rollback.
        /// </summary>
        public BillHandleResult Save(IniSubcontractMaterialEntity entity,decimal rate)
        {
            if (entity == null)
            {
                // A null entity is rejected before any context or transaction is opened.
                throw new NullReferenceException(nameof(entity));
            }
            //新增IDbContext
            using (IDbContext = DbContextFacotry.Create())
            {
                // The transaction must begin before setCost and SaveCore, because both pass
                // IDbContext.Transaction to their commands.
                IDbContext.BeginTransaction();
                try
                {
                    // PID comes from the entity, so setCost resolves the costing method of the
                    // very product being saved.
                    var PID = entity.PID;

                    //判断启用成本管理方式，获取启用成本管理方式对应的参数（根据成本管理方式判断是否启用按商品限制负库存）
                    setCost(IDbContext, PID);
                    //实体赋值
                    IniSubcontractMaterialEntity = entity;

                    //【加权平均法】和【先进先出法】新增模式处理
                    if (Costing == 0 || Costing == 2)
                    {
                        //保存数据
                        SaveCore();
                    }
                    //【手动录入】新增模式处理
                    if (Costing == 3)
                    {
                        //保存数据
                        SaveCoreManually(rate);
                    }
                    // Reached for every Costing value, including those that match neither branch;
                    // then nothing is written, yet the commit runs and the success result below is
                    // returned.
                    IDbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // SaveCore reports its own database failure through
                    // BillHandleResultException.ThrowError; when that exception lands here, the
                    // rollback undoes the partial write and the caller receives its HandleResult
                    // instead of an exception.
                    IDbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    IDbContext.Rollback();
                    throw e;
                }
                // default(MsgType) is the enum's zero value, returned as the success type together
                // with the success message.
                return new BillHandleResult() { Type = default(MsgType), Message = "保存成功！" };
            }

        }

        /// <summary>
        /// Costing values 0, 2 and 3 all read through GetData_Weight, while 1 chooses between
        /// GetData_FIFO and GetData_FIFO1 by GoodsNoCargoItemEnable. Any other value returns the
        /// empty entity created below. Example: user setting 4, product costingmethod 1, IsFreeItem
        /// on and an item type above 0 leads to GetData_FIFO.
        /// </summary>
        public IniSubcontractMaterialOutputEntity LoadBill(int PID, int BID)
        {
            // This context serves only setCost and GoodsNoCargoItemEnable; each reader opens and
            // disposes its own.
            using (var db = DbContextFacotry.Create())
            {

                IniSubcontractMaterialOutputEntity result = new IniSubcontractMaterialOutputEntity();

                setCost(db, PID);
                if (Costing == 0 || Costing == 2 || Costing == 3) //【加权平均法】和【先进先出法】
                {
                    result = GetData_Weight(PID, BID);
                }
                if (Costing == 1) //先进先出主子表法
                {
                    if (GoodsNoCargoItemEnable(db, PID))
                    {
                        result = GetData_FIFO(PID, BID);
                    }
                    else
                    {
                        result = GetData_FIFO1(PID, BID);
                    }
                }

                return result;
            }
        }
        #region 单据保存与审核
        //保存数据
        private void SaveCore()
        {
            // These names form the @tb table parameter of Gp_InsertGoodsInitMV_Subcontract.
            // Columns added by name alone have DataType string, so every value set below is stored
            // in the row as text.
            string[] columns = { "Qty", "CargoId", "GoodsNumber", "ItemId", "FloatQty", "Serial", "Remarks1", "Remarks2", "ProduceDate", "Validdate" };

            DataTable tb = new DataTable();
            foreach (var item in columns)
            {
                tb.Columns.Add(item);
            }

            // Sum of BaseQty over all lines; it becomes the header Qty and the divisor for the
            // price correction. Example: lines with BaseQty 4 and 6 give 10.
            decimal totalQty = 0;

            decimal detailFloatQty = 0;

            foreach (var item in IniSubcontractMaterialEntity.PublicEntity)
            {
                var row = tb.NewRow();

                // Overwritten below with BaseQty, so the Qty column sent to the procedure holds
                // the base quantity, not item.Qty.
                row["Qty"] = item.Qty;

                row["CargoId"] = 0;//默认所有存货所有仓位，为了能拆分多批次

                // Trim is called on each string field, so a null GoodsNumber, Serial, Remarks1,
                // Remarks2, ProduceDate or ValidDate throws here, outside SaveCore's own try; Save
                // then rolls back and rethrows it.
                row["GoodsNumber"] = item.GoodsNumber.Trim();
                row["ItemId"] = item.ItemID;
                row["FloatQty"] = item.FloatQty;
                row["Serial"] = item.Serial.Trim();
                row["Remarks1"] = item.Remarks1.Trim();
                row["Remarks2"] = item.Remarks2.Trim();
                row["ProduceDate"] = item.ProduceDate.Trim();
                row["Validdate"] = item.ValidDate.Trim();

                detailFloatQty = item.BaseQty;

                row["Qty"] = detailFloatQty;
                totalQty += detailFloatQty;

                tb.Rows.Add(row);
            }
            // With no detail lines, the header Qty, CostPrice and CostTotal are sent exactly as
            // the entity holds them.
            if (tb.Rows.Count > 0)
            {
                IniSubcontractMaterialEntity.Qty = totalQty;
                var curPrice = IniSubcontractMaterialEntity.CostPrice;
                // The correction needs both a nonzero price and a nonzero total quantity, and the
                // second of these also keeps the division below from dividing by zero.
                if (!AllowNegativeStock(IDbContext, IniSubcontractMaterialEntity.BID) || totalQty != 0) //库存不允许负库存 或者 当次期初数量不等于0
                {
                    if (curPrice != 0 && totalQty != 0)
                    {
                        // The price times the quantity, after ToTotal, is compared with CostTotal
                        // as text; a mismatch means the entered price cannot reproduce the entered
                        // total, so the price is derived from the total instead. Example:
                        // CostTotal 10, totalQty 3 and price 3.33 give 9.99, which differs from
                        // 10, so CostPrice becomes 10 / 3 = 3.3333…
                        if ((totalQty * curPrice).ToTotal().ToString() != IniSubcontractMaterialEntity.CostTotal.ToString())
                        {
                            IniSubcontractMaterialEntity.CostPrice = IniSubcontractMaterialEntity.CostTotal / totalQty; //比如：单据输入出总价33330 然后数量10 算出单价是三位数 但是 原修改结果单价就会为四位数的 所以需要优化
                        }
                    }
                }
            }

            try
            {
                // @SID comes from the logged-in user's settings; the other values come from the
                // entity after the adjustments above, so @qty is the summed base quantity whenever
                // lines exist.
                var paras = new SqlDbParameters();
                paras.Add("@SID", UserInfoSetting.SID);
                paras.Add("@PID", IniSubcontractMaterialEntity.PID);
                paras.Add("@BID", IniSubcontractMaterialEntity.BID);
                //输入总数量
                paras.Add("@qty", IniSubcontractMaterialEntity.Qty);
                paras.Add("@price", IniSubcontractMaterialEntity.CostPrice);
                paras.Add("@total", IniSubcontractMaterialEntity.CostTotal);
                paras.Add("@tb", tb);
                // Runs on Save's transaction, so the rollback in Save undoes this call when a
                // later step fails.
                IDbContext.Execute("Gp_InsertGoodsInitMV_Subcontract", paras, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                // The raw exception is logged, then replaced by a fixed failure message passed to
                // BillHandleResultException.ThrowError, whose exception Save catches and returns
                // as its result.
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "保存失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 保存单据 手动录入
        /// </summary>
        private void SaveCoreManually(decimal rate)
        {
        }
        #endregion

        #region 数据查询加载
        /// <summary>
        /// 存货单价显示
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="BID"></param>
        /// <returns></returns>
        private IniSubcontractMaterialOutputEntity GetData_Weight(int PID, int BID)
        {
            // Reads the header, detail and serial data for one PID and BID on its own context,
            // outside any transaction. Unlike GetData_FIFO, its detail query also returns
            // costprice, IsService, ifserial and a computed costtotal.
            IniSubcontractMaterialOutputEntity Object = new IniSubcontractMaterialOutputEntity();

            using (var db = DbContextFacotry.Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@PID", PID);
                paras.Add("@BID", BID);
                string sql = "";

                //获取基本属性
                sql = @"SELECT a.usefullifeday, a.serialcount, a.ifserial, a.usercode,a.fullname,A1.ProducingArea,c.fullname as unitename,k.BID 
                            ,CASE WHEN k.BID=@BID THEN dbo.F_RoundQty(b.qty) ELSE 0 END AS qty
                            ,CASE WHEN b.DealBID=@BID THEN dbo.F_RoundPrice(b.costprice) ELSE 0 END AS costprice
                            ,CASE WHEN b.DealBID=@BID THEN dbo.F_RoundTotal( b.costtotal) ELSE 0 END AS costtotal 
                            FROM bas_ptype a 
                        LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID
                        LEFT JOIN Bas_BType k ON 1=1
                        LEFT JOIN Ini_Main_GoodsStocks_Subcontract b ON a.pid=b.pid AND k.BID=b.DealBID
                        LEFT JOIN bas_Ptype_Unit c ON a.baseunitid=c.uid
                        WHERE a.pid=@pid  AND k.BID=@BID ";
                // The header joins every Bas_BType row and keeps only BID, so price and total come
                // from the stock row for that BID or fall back to 0 when there is none. The qty
                // CASE always takes its THEN branch because WHERE already fixes k.BID.
                // FirstOrDefault keeps the first row if the joins yield several.
                Object = db.Query<IniSubcontractMaterialOutputEntity>(sql, paras).FirstOrDefault();
                //获取明细表数据
                sql = @"SELECT dbo.F_RoundPrice(a.costprice) costprice,p.IsService,p.ifserial,a.id, dbo.F_RoundQty(a.qty) AS baseqty,a.itemid,REPLACE(B.FULLNAME,'я','/') AS itemname,a.goodsnumber,dbo.F_RoundQty(a.qty) as qty,dbo.F_RoundQty(a.FloatQty) as FloatQty,a.producedate,a.validdate
                            ,dbo.F_RoundTotal(a.qty*a.CostPrice) AS costtotal
                            FROM Ini_Main_GoodsStocks_Qty_Subcontract a
							left join bas_ptype p on a.pid=p.pid
                        LEFT JOIN Bas_PType_Item b ON a.ItemId=b.ItemId  WHERE a.PID=@PID AND a.DealBID=@BID";
                // REPLACE turns 'я' in item names into '/', keeping them free of the character
                // used below to join serial values; costtotal is computed as qty times CostPrice
                // rather than read from a stored total.
                List<IniSubcontractMaterialDetailOutputEntity> detailList = db.Query<IniSubcontractMaterialDetailOutputEntity>(sql, paras).ToList();
                Object.PublicEntity = detailList;

                //序列号SerialPanel显示
                sql = @"SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.SubcontractBID=@BID AND a.state = 40 ";

                // Only serials in state 40 whose SubcontractBID equals this BID are shown.
                List<SerialOutputEntity> serialList = db.Query<SerialOutputEntity>(sql, paras).ToList();

                // temSerialIniGoodsStockQTY_ID remembers the id of the first detail row, which
                // also receives the serials tied to no row (IniGoodsStockQTY_ID 0).
                string SerialIniGoodsStockQTY_ID = string.Empty;
                string temSerialIniGoodsStockQTY_ID = string.Empty;
                string str = string.Empty;
                string r1 = string.Empty;
                string r2 = string.Empty;

                // Serials are folded in only when ifShowSerialPanel approves the product and at
                // least one serial exists; otherwise the rows keep whatever Serial and Remarks
                // values the query mapping gave them.
                if (ifShowSerialPanel(PID) && detailList != null && serialList != null && serialList.Count > 0)
                {
                    if (Object.PublicEntity.Count > 0)
                    {
                        foreach (IniSubcontractMaterialDetailOutputEntity officeMainExpEntry in Object.PublicEntity)
                        {
                            SerialIniGoodsStockQTY_ID = officeMainExpEntry.ID.ToString();
                            if (temSerialIniGoodsStockQTY_ID == "")
                            {
                                temSerialIniGoodsStockQTY_ID = SerialIniGoodsStockQTY_ID;
                            }
                            str = string.Empty; r1 = string.Empty; r2 = string.Empty;
                            for (int s = 0; s < serialList.Count; s++)
                            {
                                // Example: detail ids 7 and 9 with serials (A,7), (B,0), (C,9)
                                // give row 7 "AяBя" and row 9 "Cя". Every value, the last
                                // included, is followed by 'я', and Remarks1 and Remarks2 are
                                // built in the same positions.
                                if (SerialIniGoodsStockQTY_ID == serialList[s].IniGoodsStockQTY_ID.ToString() || (SerialIniGoodsStockQTY_ID == temSerialIniGoodsStockQTY_ID && serialList[s].IniGoodsStockQTY_ID == 0))
                                {
                                    str += serialList[s].Serial.ToString() + "я";
                                    r1 += serialList[s].Remarks1.ToString() + "я";
                                    r2 += serialList[s].Remarks2.ToString() + "я";
                                }
                            }

                            officeMainExpEntry.Serial = str;
                            officeMainExpEntry.Remarks1 = r1;
                            officeMainExpEntry.Remarks2 = r2;
                            // HasSerial is '√' when at least one serial matched the row, and empty
                            // otherwise.
                            officeMainExpEntry.HasSerial = !string.IsNullOrEmpty(officeMainExpEntry.Serial) ? "√" : "";

                        }
                    }
                    else
                    {
                        // With no detail rows, one blank row is added to carry every serial,
                        // whatever its IniGoodsStockQTY_ID.
                        IniSubcontractMaterialDetailOutputEntity de = new IniSubcontractMaterialDetailOutputEntity();
                        str = string.Empty;
                        r1 = string.Empty;
                        r2 = string.Empty;
                        for (int s = 0; s < serialList.Count; s++)
                        {
                            str += serialList[s].Serial.ToString() + "я";
                            r1 += serialList[s].Remarks1.ToString() + "я";
                            r2 += serialList[s].Remarks2.ToString() + "я";
                        }
                        de.Serial = str;
                        de.Remarks1 = r1;
                        de.Remarks2 = r2;
                        de.HasSerial = !string.IsNullOrEmpty(de.Serial) ? "√" : "";
                        Object.PublicEntity.Add(de);
                    }
                }
            }
            return Object;
        }

        /// <summary>
        /// 存货单价和额显示
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="BID"></param>
        /// <returns></returns>
        private IniSubcontractMaterialOutputEntity GetData_FIFO(int PID, int BID)
        {
            // Uses the same header query and serial folding as GetData_Weight. It also sets
            // FIFO_Up_Detail to the rows of the subcontract stock table for PID and BID, read
            // without the rounding functions.
            IniSubcontractMaterialOutputEntity Object = new IniSubcontractMaterialOutputEntity();

            using (var db = DbContextFacotry.Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@PID", PID);
                paras.Add("@BID", BID);
                string sql = "";

                //获取基本属性
                sql = @"SELECT a.usefullifeday, a.serialcount, a.ifserial, a.usercode,a.fullname,A1.ProducingArea,c.fullname as unitename,k.BID 
                            ,CASE WHEN k.BID=@BID THEN dbo.F_RoundQty(b.qty) ELSE 0 END AS qty
                            ,CASE WHEN b.DealBID=@BID THEN dbo.F_RoundPrice(b.costprice) ELSE 0 END AS costprice
                            ,CASE WHEN b.DealBID=@BID THEN dbo.F_RoundTotal( b.costtotal) ELSE 0 END AS costtotal 
                            FROM bas_ptype a 
                        LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID
                        LEFT JOIN Bas_BType k ON 1=1
                        LEFT JOIN Ini_Main_GoodsStocks_Subcontract b ON a.pid=b.pid AND k.BID=b.DealBID
                        LEFT JOIN bas_Ptype_Unit c ON a.baseunitid=c.uid
                        WHERE a.pid=@pid  AND k.BID=@BID ";
                Object = db.Query<IniSubcontractMaterialOutputEntity>(sql, paras).FirstOrDefault();

                //明细主表
                sql = @"SELECT qty,COSTPRICE,COSTTOTAL FROM Ini_Main_GoodsStocks_Subcontract WHERE PID=@PID AND DealBID=@BID";
                List<IniSubcontractMaterialFIFO_Up_DetailOutputEntity> mainlist = db.Query<IniSubcontractMaterialFIFO_Up_DetailOutputEntity>(sql, paras).ToList();
                Object.FIFO_Up_Detail = mainlist;

                //明细
                sql = @"SELECT a.id, dbo.F_RoundQty(a.qty) AS baseqty,a.itemid,REPLACE(B.FULLNAME,'я','/') AS itemname,a.goodsnumber,dbo.F_RoundQty(a.qty) as qty,dbo.F_RoundQty(a.floatqty) as floatqty,a.producedate,a.validdate FROM Ini_Main_GoodsStocks_Qty_Subcontract a LEFT JOIN Bas_PType_Item b ON a.ItemId=b.ItemId  WHERE a.PID=@PID AND a.DealBID=@BID";
                // Unlike GetData_Weight, the detail rows are read without costprice, costtotal,
                // IsService or ifserial.
                List<IniSubcontractMaterialDetailOutputEntity> list = db.Query<IniSubcontractMaterialDetailOutputEntity>(sql, paras).ToList();
                Object.PublicEntity = list;

                //序列号SerialPanel显示
                sql = @"SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.SubcontractBID=@BID AND a.state = 40 ";

                List<SerialOutputEntity> serialList = db.Query<SerialOutputEntity>(sql, paras).ToList();

                string SerialIniGoodsStockQTY_ID = string.Empty;
                string temSerialIniGoodsStockQTY_ID = string.Empty;
                string str = string.Empty;
                string r1 = string.Empty;
                string r2 = string.Empty;

                // This guard tests mainlist rather than the detail list, but serials are still
                // folded onto the PublicEntity rows and matched by detail id as in GetData_Weight.
                if (ifShowSerialPanel(PID) && mainlist != null && serialList != null && serialList.Count > 0)
                {
                    if (Object.PublicEntity.Count > 0)
                    {
                        foreach (IniSubcontractMaterialDetailOutputEntity officeMainExpEntry in Object.PublicEntity)
                        {
                            SerialIniGoodsStockQTY_ID = officeMainExpEntry.ID.ToString();
                            if (temSerialIniGoodsStockQTY_ID == "")
                            {
                                temSerialIniGoodsStockQTY_ID = SerialIniGoodsStockQTY_ID;
                            }
                            str = string.Empty; r1 = string.Empty; r2 = string.Empty;
                            for (int s = 0; s < serialList.Count; s++)
                            {
                                if (SerialIniGoodsStockQTY_ID == serialList[s].IniGoodsStockQTY_ID.ToString() || (SerialIniGoodsStockQTY_ID == temSerialIniGoodsStockQTY_ID && serialList[s].IniGoodsStockQTY_ID == 0))
                                {
                                    str += serialList[s].Serial.ToString() + "я";
                                    r1 += serialList[s].Remarks1.ToString() + "я";
                                    r2 += serialList[s].Remarks2.ToString() + "я";
                                }
                            }

                            officeMainExpEntry.Serial = str;
                            officeMainExpEntry.Remarks1 = r1;
                            officeMainExpEntry.Remarks2 = r2;
                            officeMainExpEntry.HasSerial = !string.IsNullOrEmpty(officeMainExpEntry.Serial) ? "√" : "";

                        }
                    }
                    else
                    {
                        IniSubcontractMaterialDetailOutputEntity de = new IniSubcontractMaterialDetailOutputEntity();
                        str = string.Empty;
                        r1 = string.Empty;
                        r2 = string.Empty;
                        for (int s = 0; s < serialList.Count; s++)
                        {
                            str += serialList[s].Serial.ToString() + "я";
                            r1 += serialList[s].Remarks1.ToString() + "я";
                            r2 += serialList[s].Remarks2.ToString() + "я";
                        }
                        de.Serial = str;
                        de.Remarks1 = r1;
                        de.Remarks2 = r2;
                        de.HasSerial = !string.IsNullOrEmpty(de.Serial) ? "√" : "";
                        Object.PublicEntity.Add(de);
                    }
                }
            }
            return Object;
        }

        /// <summary>
        /// 存货单价和额显示
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="BID"></param>
        /// <returns></returns>
        private IniSubcontractMaterialOutputEntity GetData_FIFO1(int PID, int BID)
        {
            // Builds its rows from the subcontract stock table itself rather than from the detail
            // quantity table, fills FIFO_1_Detail and leaves PublicEntity unset.
            IniSubcontractMaterialOutputEntity Object = new IniSubcontractMaterialOutputEntity();

            using (var db = DbContextFacotry.Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@PID", PID);
                paras.Add("@BID", BID);
                string sql = "";

                //获取基本属性
                sql = @"SELECT TOP 1  a.serialcount, a.ifserial, a.usercode,a.usercode,a.usercode,a.fullname,A1.ProducingArea,b.fullname as unitename,
                        (SELECT SUM(dbo.F_RoundQty(floatqty)) FROM Ini_Main_GoodsStocks_Qty_Subcontract WHERE pid=@pid AND DealBID=@BID) as floatqty
                        FROM bas_ptype a 
                        LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID
                        LEFT JOIN bas_Ptype_Unit b ON a.baseunitid=b.uid
                        WHERE a.pid=@pid ";
                // The header has no BID join and no qty, price or total; floatqty is the rounded
                // float quantity summed over all detail rows for PID and BID, and TOP 1 keeps a
                // single row even if the joins multiply them.
                Object = db.Query<IniSubcontractMaterialOutputEntity>(sql, paras).FirstOrDefault();

                //明细主表
                sql = @"SELECT dbo.F_RoundQty(qty) AS baseqty, goodsorder AS id ,dbo.F_RoundQty(qty) as Qty, dbo.F_RoundPrice(costPrice) as costPrice
                        ,dbo.F_RoundTotal(costTotal) as costTotal FROM Ini_Main_GoodsStocks_Subcontract WHERE pid=@pid AND DealBID=@BID";
                // goodsorder is mapped to ID, so the serials below are matched to these rows
                // through IniGoodsStockQTY_ID by goodsorder, and serials with 0 go to the first
                // row.
                List<IniSubcontractMaterialFIFO_1DetailOutputEntity> mainlist = db.Query<IniSubcontractMaterialFIFO_1DetailOutputEntity>(sql, paras).ToList();
                Object.FIFO_1_Detail = mainlist;

                //序列号SerialPanel显示
                sql = @"SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.SubcontractBID=@BID AND a.state = 40 ";

                List<SerialOutputEntity> serialList = db.Query<SerialOutputEntity>(sql, paras).ToList();

                string SerialIniGoodsStockQTY_ID = string.Empty;
                string temSerialIniGoodsStockQTY_ID = string.Empty;
                string str = string.Empty;
                string r1 = string.Empty;
                string r2 = string.Empty;

                if (ifShowSerialPanel(PID) && mainlist != null && serialList != null && serialList.Count > 0)
                {
                    if (Object.FIFO_1_Detail.Count > 0)
                    {
                        foreach (IniSubcontractMaterialFIFO_1DetailOutputEntity officeMainExpEntry in Object.FIFO_1_Detail)
                        {
                            SerialIniGoodsStockQTY_ID = officeMainExpEntry.ID.ToString();
                            if (temSerialIniGoodsStockQTY_ID == "")
                            {
                                temSerialIniGoodsStockQTY_ID = SerialIniGoodsStockQTY_ID;
                            }
                            str = string.Empty; r1 = string.Empty; r2 = string.Empty;
                            for (int s = 0; s < serialList.Count; s++)
                            {
                                if (SerialIniGoodsStockQTY_ID == serialList[s].IniGoodsStockQTY_ID.ToString() || (SerialIniGoodsStockQTY_ID == temSerialIniGoodsStockQTY_ID && serialList[s].IniGoodsStockQTY_ID == 0))
                                {
                                    str += serialList[s].Serial.ToString() + "я";
                                    r1 += serialList[s].Remarks1.ToString() + "я";
                                    r2 += serialList[s].Remarks2.ToString() + "я";
                                }
                            }

                            officeMainExpEntry.Serial = str;
                            officeMainExpEntry.Remarks1 = r1;
                            officeMainExpEntry.Remarks2 = r2;
                            officeMainExpEntry.HasSerial = !string.IsNullOrEmpty(officeMainExpEntry.Serial) ? "√" : "";

                        }
                    }
                    else
                    {
                        // With no stock rows, one blank FIFO_1 row carries every serial.
                        IniSubcontractMaterialFIFO_1DetailOutputEntity de = new IniSubcontractMaterialFIFO_1DetailOutputEntity();
                        str = string.Empty;
                        r1 = string.Empty;
                        r2 = string.Empty;
                        for (int s = 0; s < serialList.Count; s++)
                        {
                            str += serialList[s].Serial.ToString() + "я";
                            r1 += serialList[s].Remarks1.ToString() + "я";
                            r2 += serialList[s].Remarks2.ToString() + "я";
                        }
                        de.Serial = str;
                        de.Remarks1 = r1;
                        de.Remarks2 = r2;
                        de.HasSerial = !string.IsNullOrEmpty(de.Serial) ? "√" : "";
                        Object.FIFO_1_Detail.Add(de);
                    }
                }
            }
            return Object;
        }
        #endregion

        /// <summary>
        /// 如果关闭了 系统参数中 仓库和商品影响关系 点击SerialPanel 按钮时 由于此仓库是 0 加载相应内容 则可使序列号仅与商品影响。反之 则与商品+仓库有关系
        /// </summary>
        /// <param name="db"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public bool GoodsNoCargoItemEnable(IDbContext db, int pid)
        {
            // True only when the IsFreeItem setting is on and the product's ItemTypeid joins a
            // Bas_PType_ItemType row with an id above 0; with the setting off, no query runs. It
            // uses db.Transaction, so it runs within the caller's transaction.
            bool result = false;
            if (UserConfigSetting.IsFreeItem)
            {
                var sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                DataTable itemdt = db.QueryDataTable(sql, new { pId = pid }, db.Transaction);
                // SELECT 1 WHERE EXISTS returns either one row or none, so any row means a match.
                if (itemdt != null && itemdt.Rows.Count > 0) result = true;
            }
            return result;
        }

        /// <summary>
        /// 账套参数：是否启用序列号
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        private bool ifShowSerialPanel(int pid)
        {
            //账套参数：序列号功能
            bool serPanel = false;
            // Decides whether serials are folded onto the loaded rows. Each lookup below opens a
            // fresh context from a factory resolved through IocInstance and runs outside any
            // transaction.
            bool ifUseGoodsNumber = false;//启用批次   false
            bool ifItemTypeID = false;
            //获取成本计算法
            var costMethod = 0;
            // costMethod is the product's own CostingMethod column, not the user setting that
            // setCost starts from; if PID has no row, the query yields 0 and the case 0 rules
            // apply.
            var sql = @"SELECT CostingMethod FROM bas_ptype WHERE pid=@pId ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@pId", pid);
                costMethod = db.QueryFirstOrDefault<Int32>(sql, paras);
            }

            //是否启用序列号：0 未启用，-1 启用
            bool isUseSer = false;
            // isUseSer is queried only while mngSerial is on; every case tests mngSerial first, so
            // its default false is never consulted when unqueried.
            if (UserConfigSetting.mngSerial)
            {
                sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@pId", pid);
                    isUseSer = db.QueryFirstOrDefault(sql, paras) != null;
                }
            }
            //是否启用批次：0 未启用，-1 启用
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                // Batch use counts only when both the IfUseGoodsNumber setting and the product's
                // IfUseGoodsNum flag are on.
                sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@pId", pid);
                    ifUseGoodsNumber = db.QueryFirstOrDefault(sql, paras) != null;
                }
            }
            if (UserConfigSetting.IsFreeItem)
            {
                // The same item-type test as GoodsNoCargoItemEnable, run on its own context.
                sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@pId", pid);
                    ifItemTypeID = db.QueryFirstOrDefault(sql, paras) != null;
                }
            }
            // With SerialNumberFunction off the panel stays hidden for every product, whatever the
            // other flags.
            if (UserConfigSetting.SerialNumberFunction == false)
            {
                serPanel = false;
            }
            else
            {
                // Each case needs mngSerial, the product's IfSerial flag and serialRelation. Cases
                // 0 and 2 also need produce date, valid date, batch or item type; case 1 needs an
                // item type; case 3 needs nothing more. A costMethod outside 0–3 leaves serPanel
                // false. Example: costMethod 1 with every serial flag on but no item type gives
                // false.
                switch (costMethod)
                {
                    //0-【加权平均】启用序列号+启用关系+启用日期+变动方式
                    case 0:
                        {
                            if (UserConfigSetting.mngSerial == false)
                            {
                                serPanel = false;
                            }
                            else
                            {
                                if (isUseSer)
                                {
                                    if (UserConfigSetting.serialRelation == false)
                                    {
                                        serPanel = false;
                                    }
                                    else
                                    {
                                        if (UserConfigSetting.IfUseProduceDate || UserConfigSetting.IfUseValidDate || ifUseGoodsNumber || ifItemTypeID) //日期
                                        {
                                            serPanel = true;
                                        }
                                        else
                                        {
                                            serPanel = false;
                                        }
                                    }
                                }
                                else
                                {
                                    serPanel = false;
                                }
                            }
                            break;
                        }
                    case 1:
                        {
                            if (UserConfigSetting.mngSerial == false)
                            {
                                serPanel = false;
                            }
                            else
                            {
                                if (isUseSer)
                                {
                                    if (UserConfigSetting.serialRelation == false)
                                    {
                                        serPanel = false;
                                    }
                                    else
                                    {
                                        if (ifItemTypeID)
                                        {
                                            serPanel = true;
                                        }
                                        else
                                        {
                                            serPanel = false;
                                        }
                                    }
                                }
                                else
                                {
                                    serPanel = false;
                                }
                            }
                            break;
                        }
                    //2-【先进先出】启用序列号+启用关系+启用日期+变动方式
                    case 2: //带入数量、序列号、关系
                        {
                            if (UserConfigSetting.mngSerial == false)
                            {
                                serPanel = false;
                            }
                            else
                            {
                                if (isUseSer)
                                {
                                    if (UserConfigSetting.serialRelation == false)
                                    {
                                        serPanel = false;
                                    }
                                    else
                                    {
                                        if (UserConfigSetting.IfUseProduceDate || UserConfigSetting.IfUseValidDate || ifUseGoodsNumber || ifItemTypeID)
                                        {
                                            serPanel = true;
                                        }
                                        else
                                        {
                                            serPanel = false;
                                        }
                                    }
                                }
                                else
                                {
                                    serPanel = false;
                                }
                            }
                            break; //带入数量、序列号、关系
                        }
                    //3-成本录入法 启用序列号+启用关系
                    case 3:
                        {
                            if (UserConfigSetting.mngSerial == false)
                            {
                                serPanel = false;
                            }
                            else
                            {
                                if (isUseSer)
                                {
                                    if (UserConfigSetting.serialRelation == false)
                                    {
                                        serPanel = false;
                                    }
                                    else
                                    {
                                        serPanel = true;
                                    }
                                }
                                else
                                {
                                    serPanel = false;
                                }
                            }
                            break;
                        }
                }
            }
            return serPanel;
        }
        /// <summary>
        /// true=启用按商品限制负库存并且选中的是分批录入的反审核 ，保存时需修改单据默认单价
        /// </summary>
        /// <param name="db"></param>
        /// <param name="BID"></param>
        /// <returns></returns>
        public bool AllowNegativeStock(IDbContext db, int BID)
        {
            return false;
        }
    }
}
