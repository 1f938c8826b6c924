/*
 * Loads and saves the opening stock of one product in one workshop, choosing a path from a costing
 * code. Save opens a context, stores it and the incoming bill in instance properties, and begins a
 * transaction. It resolves the code through setCost and runs the matching saver; SaveCore reads
 * those properties, writes a detail DataTable and calls a stored procedure inside the same
 * transaction. LoadBill resolves the code the same way and picks one of three readers, each
 * opening its own context. Each reader asks ifShowSerialPanel whether serial rows should be folded
 * into its detail rows as separator-joined strings.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniProduct.Domain
{
    /// <summary>
    /// Per-call state (context, bill, costing code) lives in properties rather than parameters, so
    /// Save must assign them before SaveCore reads them.
    /// </summary>
    class IniProductDomainService : IIniProductDomainService, ITransientDependency
    {
        /// <summary>
        /// The context of the Save in progress; SaveCore executes on it and its Transaction, so it
        /// is only usable inside Save's using block.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being saved; SaveCore reads its details and writes Qty and CostPrice back into
        /// this same object, so the caller's entity is changed.
        /// </summary>
        protected IniProductEntity IniProductEntity { get; set; }

        /// <summary>
        /// Every Create yields a fresh context; each caller here disposes it with a using block.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// SaveCore logs stored-procedure failures here before turning them into a bill error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public IniProductDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        protected List<IniProductEntity> listIniProductEntity { get; set; }

        /// <summary>
        /// Costing code written by setCost and read by Save and LoadBill: 0 and 2 go to SaveCore or
        /// GetData_Weight, 1 to the FIFO paths, 3 to the manual saver or GetData_Weight.
        /// </summary>
        protected int Costing { get; set; }

        #region -- SaveBill --

        /// <summary>
        /// Starts from the user-level setting; only when that is 4 is the code replaced by the
        /// product's own costingmethod column, e.g. setting 4 and a product row holding 1 gives
        /// Costing 1.
        /// </summary>
        private void setCost(IDbContext db, int PID)
        {
            this.Costing = UserConfigSetting.Costing;
            if (this.Costing == 4)
            {
                // Passing db.Transaction makes this read run inside the transaction Save has
                // already opened.
                dynamic d = db.QueryFirstOrDefault("select costingmethod from bas_ptype where pid=@pid", new { pid = PID }, db.Transaction);
                this.Costing = d.costingmethod;
            }
        }

        /// <summary>
        /// A null entity throws before any connection opens. Business errors come back as a result
        /// after rollback, other exceptions are rethrown after rollback, and success is returned
        /// only after Commit; rate reaches only the FIFO and manual savers.
        /// </summary>
        public BillHandleResult Save(IniProductEntity entity, decimal rate)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The created context is both the using variable and this.IDbContext, so SaveCore can
            // reach it while disposal still happens at the end of the block.
            using (IDbContext db = this.IDbContext = this.DbContextFacotry.Create())
            {
                // The transaction begins before setCost, so the costing lookup and the stored
                // procedure share it.
                this.IDbContext.BeginTransaction();

                try
                {
                    setCost(this.IDbContext, entity.PID);
                    // Must be set before any saver runs, because the savers read the bill from
                    // this property.
                    this.IniProductEntity = entity;

                    // A Costing value outside 0 to 3 matches no branch, so Commit runs with
                    // nothing written and the success result is still returned.
                    if (this.Costing == 0 || this.Costing == 2)
                    {
                        this.SaveCore();
                    }

                    if (this.Costing == 1)
                    {
                        // FIFOStyle 2 selects SaveCoreFIFO; every other value, including 0,
                        // selects SaveCoreFIFO1.
                        if (entity.FIFOStyle == 2)
                        {
                            this.SaveCoreFIFO(rate);
                        }
                        else
                        {
                            this.SaveCoreFIFO1(rate);
                        }
                    }

                    if (this.Costing == 3)
                    {
                        this.SaveCoreManually(rate);
                    }

                    // Reached only when the chosen saver returned without throwing.
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException carries a ready result, so after rollback that
                    // result is returned to the caller instead of propagating.
                    this.IDbContext.Rollback();

                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure undoes the transaction and then propagates to the caller.
                    this.IDbContext.Rollback();

                    throw ex;
                }

                return new BillHandleResult
                {
                    Type = MsgType.WithOk,
                    Message = "保存成功！"
                };
            }
        }

        /// <summary>
        /// Resolves the costing code for PID, then dispatches: 0, 2 and 3 read through
        /// GetData_Weight, 1 through GetData_FIFO or GetData_FIFO1. Any other code returns the
        /// empty entity created below.
        /// </summary>
        public IniProductOutputEntity LoadBill(int PID, int WID)
        {
            using (IDbContext db = this.DbContextFacotry.Create())
            {
                IniProductOutputEntity entity = new IniProductOutputEntity();

                // setCost also overwrites this.Costing, the same property Save uses.
                setCost(db, PID);

                if (this.Costing == 0 || this.Costing == 2 || this.Costing == 3)
                {
                    entity = GetData_Weight(PID, WID);
                }

                if (this.Costing == 1)
                {
                    //判断如果没有货位启用则使用fifo1对应方法
                    if (GoodsNoCargoItemEnable(db, PID))
                    {
                        // GetData_FIFO fills PublicEntity and FIFO_Up_Detail, while GetData_FIFO1
                        // fills FIFO_1_Detail instead, so which list the caller receives depends
                        // on this test.
                        entity = GetData_FIFO(PID, WID);
                    }
                    else
                    {
                        entity = GetData_FIFO1(PID, WID);
                    }
                }

                return entity;
            }
        }

        /// <summary>
        /// Flattens the bill's PublicEntity rows into a DataTable, sums their base quantities into
        /// the bill, may recompute the unit price from the total, and hands everything to
        /// Gp_InsertGoodsInitMV_WorkShop in Save's transaction.
        /// </summary>
        private void SaveCore()
        {
            // Columns.Add with only a name creates string columns, so quantities, ids and dates
            // travel in the table as text.
            var tbcolnames = new string[] { "Qty", "GoodsNumber", "ItemId", "FloatQty", "Serial", "Remarks1", "Remarks2", "ProduceDate", "Validdate" };
            DataTable dtbom = new DataTable();
            foreach (var c in tbcolnames)
            {
                dtbom.Columns.Add(c);
            }

            decimal smqty = 0;
            decimal qty = 0;

            #region -- PublicEntity明细表 --

            foreach (var item in this.IniProductEntity.PublicEntity)
            {
                DataRow dr = dtbom.NewRow();
                // Overwritten at 166 by BaseQty, so the table carries the base-unit quantity, not
                // the entered one.
                dr["Qty"] = item.Qty;
                // Trim on a null field throws outside the try below, so it reaches Save's general
                // catch, which rolls back and rethrows.
                dr["GoodsNumber"] = item.GoodsNumber.Trim();
                dr["ItemId"] = item.ItemID;
                dr["FloatQty"] = item.FloatQty;
                dr["Serial"] = item.Serial.Trim();
                dr["Remarks1"] = item.Remarks1.Trim();
                dr["Remarks2"] = item.Remarks2.Trim();
                dr["ProduceDate"] = item.ProduceDate.Trim();
                dr["Validdate"] = item.ValidDate.Trim();

                qty = item.BaseQty;
                dr["Qty"] = qty;

                // Running base-quantity total, e.g. rows of 2 and 3 give smqty 5, which becomes
                // the bill's Qty.
                smqty += qty;
                dtbom.Rows.Add(dr);
            }

            #endregion --  PublicEntity明细表 --

            // With no detail rows, the bill's Qty and CostPrice are sent exactly as passed in.
            if (dtbom.Rows.Count > 0)
            {
                this.IniProductEntity.Qty = smqty;
                decimal Price = this.IniProductEntity.CostPrice;

                if (this.AllowNegativeStock(this.IDbContext, this.IniProductEntity.WID) && smqty == 0)
                { }
                else if (Price != 0 && smqty != 0)
                {
                    // The price is rebuilt only when a nonzero price and quantity exist and the
                    // text of ToTotal(smqty*Price) differs from CostTotal's text; e.g. CostTotal
                    // 12 over smqty 4 gives CostPrice 3.
                    if ((smqty * Price).ToTotal().ToString() != this.IniProductEntity.CostTotal.ToString())
                    {
                        // smqty is non-zero here; a zero quantity keeps the entered price.
                        this.IniProductEntity.CostPrice = this.IniProductEntity.CostTotal / smqty;
                    }
                }
            }

            try
            {
                // SID comes from the current user session rather than the bill.
                SqlDbParameters p = new SqlDbParameters();

                p.Add("@SID", UserInfoSetting.SID);
                p.Add("@PID", this.IniProductEntity.PID);
                p.Add("@WID", this.IniProductEntity.WID);
                p.Add("@qty", this.IniProductEntity.Qty);
                p.Add("@price", this.IniProductEntity.CostPrice);
                p.Add("@total", this.IniProductEntity.CostTotal);
                p.Add("@tb", dtbom);

                // Runs on Save's transaction, so Save's rollback also undoes this insert.
                this.IDbContext.Execute("Gp_InsertGoodsInitMV_WorkShop", p, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // The error is logged first; when ThrowError raises a BillHandleResultException,
                // Save rolls back and returns its HandleResult with this failure message.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "保存失败，请确认后重试！");
            }
        }

        private void SaveCoreFIFO(decimal rate)
        {
        }

        private void SaveCoreFIFO1(decimal rate)
        {
        }

        private void SaveCoreManually(decimal rate)
        {
        }

        #endregion -- SaveBill --

        /// <summary>
        /// 序列号显示查询
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        private bool ifShowSerialPanel(int pid)
        {
            // Decides whether serial rows are merged into detail rows. SerialNumberFunction off
            // means false; otherwise mngSerial, IfSerial=1 on the product and serialRelation must
            // all hold. Then code 0 or 2 also needs produce date, valid date, a goods-number
            // product or an item-typed product, code 1 needs an item-typed product, and code 3
            // needs nothing more. Up to four separate contexts are opened, none in a transaction.
            bool ifShowSerialPanel = false;
            bool hasIfUseGoodsNumber = false;
            bool hasIfUseItemCargo = false;
            int costingMethod = 0;

            string sqlcostingmethod = "SELECT CostingMethod FROM bas_ptype WHERE pid=@pId ";
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@pId", pid);

                // The code switched on below is the product's own CostingMethod column, not the
                // user-level setting that setCost starts from.
                costingMethod = db.QueryFirstOrDefault<int>(sqlcostingmethod, p);
            }

            bool isLockSerial = false;
            if (UserConfigSetting.mngSerial)
            {
                // Returns a row only when the product has IfSerial=1, so a non-null result means
                // true; it is only queried under mngSerial, which every case checks first anyway.
                sqlcostingmethod = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@pId", pid);

                    isLockSerial = db.QueryFirstOrDefault(sqlcostingmethod, p) != null;
                }
            }

            if (UserConfigSetting.IfUseGoodsNumber)
            {
                // Same existence pattern, testing IfUseGoodsNum=1 and only when the
                // IfUseGoodsNumber setting is on.
                sqlcostingmethod = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@pId", pid);

                    hasIfUseGoodsNumber = db.QueryFirstOrDefault(sqlcostingmethod, p) != null;
                }
            }

            if (UserConfigSetting.IsFreeItem)
            {
                // True when the product's ItemTypeid joins an item type with id above 0;
                // GoodsNoCargoItemEnable runs the same test.
                sqlcostingmethod = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@pId", pid);

                    hasIfUseItemCargo = db.QueryFirstOrDefault(sqlcostingmethod, p) != null;
                }
            }
            if (!UserConfigSetting.SerialNumberFunction)
            {
                ifShowSerialPanel = false;
            }
            else
            {
                // Codes other than 0 to 3 match no case and leave the result false.
                switch (costingMethod)
                {
                    case 0:
                    case 2:
                        if (!UserConfigSetting.mngSerial)
                        {
                            ifShowSerialPanel = false;
                        }
                        else
                        {
                            if (isLockSerial)
                            {
                                if (!UserConfigSetting.serialRelation)
                                {
                                    ifShowSerialPanel = false;
                                }
                                else
                                {
                                    // For codes 0 and 2 any one of the four extra conditions is
                                    // enough, e.g. IfUseValidDate alone shows the panel.
                                    if (UserConfigSetting.IfUseProduceDate ||
                                        UserConfigSetting.IfUseValidDate ||
                                        hasIfUseGoodsNumber ||
                                        hasIfUseItemCargo)
                                    {
                                        ifShowSerialPanel = true;
                                    }
                                    else
                                    {
                                        ifShowSerialPanel = false;
                                    }
                                }
                            }
                            else
                            {
                                ifShowSerialPanel = false;
                            }
                        }
                        break;

                    case 1:
                        if (!UserConfigSetting.mngSerial)
                        {
                            ifShowSerialPanel = false;
                        }
                        else
                        {
                            if (isLockSerial)
                            {
                                if (!UserConfigSetting.serialRelation)
                                {
                                    ifShowSerialPanel = false;
                                }
                                else
                                {
                                    // For code 1 only an item-typed product shows the panel; date
                                    // and goods-number settings are not consulted.
                                    if (hasIfUseItemCargo)
                                    {
                                        ifShowSerialPanel = true;
                                    }
                                    else
                                    {
                                        ifShowSerialPanel = false;
                                    }
                                }
                            }
                            else
                            {
                                ifShowSerialPanel = false;
                            }
                        }
                        break;

                    case 3:
                        if (!UserConfigSetting.mngSerial)
                        {
                            ifShowSerialPanel = false;
                        }
                        else
                        {
                            if (isLockSerial)
                            {
                                if (!UserConfigSetting.serialRelation)
                                {
                                    ifShowSerialPanel = false;
                                }
                                else
                                {
                                    // Code 3 needs no extra condition once the serial relation
                                    // setting is on.
                                    ifShowSerialPanel = true;
                                }
                            }
                            else
                            {
                                ifShowSerialPanel = false;
                            }
                        }
                        break;
                }
            }
            return ifShowSerialPanel;
        }

        /// <summary>
        /// Reads the header, detail rows and state-50 serials for PID and WID on one context, then
        /// folds serials into the detail rows when the panel is shown.
        /// </summary>
        private IniProductOutputEntity GetData_Weight(int PID, int WID)
        {
            IniProductOutputEntity entity = new IniProductOutputEntity();

            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@PID", PID);
                p.Add("@WID", WID);

                string sql = "";

                // Bas_WorkShop joined on 1=1 and filtered to @wid keeps a header row whenever
                // product and workshop exist; without a matching stock row, qty, costprice and
                // costtotal come back as 0.
                sql = @"SELECT a.usefullifeday, a.serialcount, a.ifserial, a.usercode,a.fullname,A1.ProducingArea,c.fullname as unitename,CASE WHEN b.wid=@wid THEN dbo.F_RoundQty(b.qty) ELSE 0 END AS qty,CASE WHEN b.wid=@wid THEN dbo.F_RoundPrice(b.costprice) ELSE 0 END AS costprice,CASE WHEN b.wid=@wid THEN dbo.F_RoundTotal( b.costtotal) ELSE 0 END AS costtotal  FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID LEFT JOIN Bas_WorkShop k ON 1=1 LEFT JOIN Ini_Main_GoodsStocks_WorkShop b ON a.pid=b.pid AND k.wid=b.wid LEFT JOIN bas_Ptype_Unit c ON a.baseunitid=c.uid WHERE a.pid=@pid  AND k.WID=@wid ";

                entity = db.Query<IniProductOutputEntity>(sql, p).FirstOrDefault();

                // Item names have 'я' replaced by '/', so they never contain the character used
                // below to join serial values.
                sql = @"SELECT dbo.F_RoundPrice(a.costprice) costprice,p.IsService,p.ifserial,a.id, dbo.F_RoundQty(a.qty) AS baseqty,a.itemid,REPLACE(B.FULLNAME,'я','/') AS itemname,a.goodsnumber,dbo.F_RoundQty(a.qty) as qty,dbo.F_RoundQty(a.FloatQty) as FloatQty,a.producedate,a.validdate,dbo.F_RoundTotal(a.qty*a.CostPrice) AS costtotal FROM Ini_Main_GoodsStocks_Qty_WorkShop a left join bas_ptype p on a.pid=p.pid LEFT JOIN Bas_PType_Item b ON a.ItemId=b.ItemId   WHERE a.PID=@PID AND a.WID=@wid";
                List<IniProductDetailOutputEntity> listIniBillDetail = db.Query<IniProductDetailOutputEntity>(sql, p).ToList();

                entity.PublicEntity = listIniBillDetail;

                sql = @"SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.WID=@wid AND a.state =50";
                List<SerialOutputEntity> listSerial = db.Query<SerialOutputEntity>(sql, p).ToList();

                string lastId = string.Empty;
                string orderString = string.Empty;
                string Serial = string.Empty;
                string Remarks1 = string.Empty;
                string Remarks2 = string.Empty;

                // Merging happens only when the panel is shown and at least one serial exists;
                // otherwise detail rows keep their queried Serial and remark values.
                if (this.ifShowSerialPanel(PID) && listIniBillDetail != null && listSerial != null && listSerial.Count > 0)
                {
                    if (entity.PublicEntity.Count > 0)
                    {
                        foreach (IniProductDetailOutputEntity item in entity.PublicEntity)
                        {
                            lastId = item.ID.ToString();
                            // orderString keeps the first detail row's id, and serials linked to
                            // id 0 attach only to that row. E.g. detail ids 7 and 9 with serials
                            // linked 9, 0, 7: row 7 gets the 0 and 7 serials in list order, row 9
                            // gets the 9 serial.
                            if (orderString == "")
                            {
                                orderString = lastId;
                            }

                            Serial = string.Empty;
                            Remarks1 = string.Empty;
                            Remarks2 = string.Empty;
                            for (int i = 0; i < listSerial.Count; i++)
                            {
                                if (lastId == listSerial[i].IniGoodsStockQTY_ID.ToString() || (lastId == orderString && listSerial[i].IniGoodsStockQTY_ID == 0))
                                {
                                    // Each value is followed by 'я', so three matches give three
                                    // separators including a trailing one.
                                    Serial = Serial + listSerial[i].Serial.ToString() + "я";
                                    Remarks1 = Remarks1 + listSerial[i].Remarks1.ToString() + "я";
                                    Remarks2 = Remarks2 + listSerial[i].Remarks2.ToString() + "я";
                                }
                            }

                            item.Serial = Serial;
                            item.Remarks1 = Remarks1;
                            item.Remarks2 = Remarks2;
                            // "√" marks rows that received at least one serial.
                            item.HasSerial = string.IsNullOrEmpty(item.Serial)
                                ? ""
                                : "√";
                        }
                    }
                    else
                    {
                        // Without detail rows, a single new row collects every serial regardless
                        // of its link id.
                        IniProductDetailOutputEntity orderEntity = new IniProductDetailOutputEntity();
                        Serial = string.Empty;
                        Remarks1 = string.Empty;
                        Remarks2 = string.Empty;
                        for (int i = 0; i < listSerial.Count; i++)
                        {
                            Serial = Serial + listSerial[i].Serial.ToString() + "я";
                            Remarks1 = Remarks1 + listSerial[i].Remarks1.ToString() + "я";
                            Remarks2 = Remarks2 + listSerial[i].Remarks2.ToString() + "я";
                        }
                        orderEntity.Serial = Serial;
                        orderEntity.Remarks1 = Remarks1;
                        orderEntity.Remarks2 = Remarks2;
                        orderEntity.HasSerial = string.IsNullOrEmpty(orderEntity.Serial) ? "" : "√";
                        entity.PublicEntity.Add(orderEntity);
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// Same header query as GetData_Weight, plus FIFO_Up_Detail from the workshop stock
        /// summary; detail rows here carry no price or total columns, and the same serial fold is
        /// applied.
        /// </summary>
        private IniProductOutputEntity GetData_FIFO(int PID, int WID)
        {
            IniProductOutputEntity entity = new IniProductOutputEntity();

            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@PID", PID);
                p.Add("@wid", WID);

                string sql = "";

                sql = @"SELECT a.usefullifeday, a.serialcount, a.ifserial, a.usercode,a.fullname,A1.ProducingArea,c.fullname as unitename,CASE WHEN b.wid=@wid THEN dbo.F_RoundQty(b.qty) ELSE 0 END AS qty,CASE WHEN b.wid=@wid THEN dbo.F_RoundPrice(b.costprice) ELSE 0 END AS costprice,CASE WHEN b.wid=@wid THEN dbo.F_RoundTotal( b.costtotal) ELSE 0 END AS costtotal  FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID LEFT JOIN Bas_WorkShop k ON 1=1 LEFT JOIN Ini_Main_GoodsStocks_WorkShop b ON a.pid=b.pid AND k.wid=b.wid LEFT JOIN bas_Ptype_Unit c ON a.baseunitid=c.uid WHERE a.pid=@pid  AND k.wid=@wid ";

                entity = db.Query<IniProductOutputEntity>(sql, p).FirstOrDefault();

                // These summary columns are returned without the rounding functions used
                // elsewhere.
                sql = @"SELECT qty,COSTPRICE,COSTTOTAL FROM Ini_Main_GoodsStocks_WorkShop WHERE PID=@PID AND WID=@wid";
                var list = db.Query<IniProductFIFO_Up_DetailOutputEntity>(sql, p).ToList();
                entity.FIFO_Up_Detail = list;

                sql = @"SELECT a.id, dbo.F_RoundQty(a.qty) AS baseqty,a.itemid,REPLACE(B.FULLNAME,'я','/') AS itemname,a.goodsnumber,dbo.F_RoundQty(a.qty) as qty,dbo.F_RoundQty(a.floatqty) as floatqty,a.producedate,a.validdate FROM Ini_Main_GoodsStocks_Qty_WorkShop a LEFT JOIN Bas_PType_Item b ON a.ItemId=b.ItemId  WHERE a.pid=@PID AND a.WID=@wid";
                List<IniProductDetailOutputEntity> listIniBillDetail = db.Query<IniProductDetailOutputEntity>(sql, p).ToList();

                entity.PublicEntity = listIniBillDetail;

                sql = @"SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.WID=@wid AND a.state =50";
                List<SerialOutputEntity> listSerial = db.Query<SerialOutputEntity>(sql, p).ToList();

                string lastId = string.Empty;
                string orderString = string.Empty;
                string Remarks1 = string.Empty;
                string Remarks2 = string.Empty;
                string ChildTid = string.Empty;

                // Here the guard checks the summary list, not the detail list, before folding
                // serials.
                if (this.ifShowSerialPanel(PID) && list != null && listSerial != null && listSerial.Count > 0)
                {
                    if (entity.PublicEntity.Count > 0)
                    {
                        foreach (IniProductDetailOutputEntity item in entity.PublicEntity)
                        {
                            lastId = item.ID.ToString();
                            if (orderString == "")
                            {
                                orderString = lastId;
                            }
                            Remarks1 = string.Empty;
                            Remarks2 = string.Empty;
                            ChildTid = string.Empty;
                            for (int i = 0; i < listSerial.Count; i++)
                            {
                                if (lastId == listSerial[i].IniGoodsStockQTY_ID.ToString() || (lastId == orderString && listSerial[i].IniGoodsStockQTY_ID == 0))
                                {
                                    // Local Remarks1 collects Serial, Remarks2 collects Remarks1
                                    // and ChildTid collects Remarks2; the assignments at 532 to
                                    // 534 map them back, giving the same fields as GetData_Weight.
                                    Remarks1 = Remarks1 + listSerial[i].Serial.ToString() + "я";
                                    Remarks2 = Remarks2 + listSerial[i].Remarks1.ToString() + "я";
                                    ChildTid = ChildTid + listSerial[i].Remarks2.ToString() + "я";
                                }
                            }
                            item.Serial = Remarks1;
                            item.Remarks1 = Remarks2;
                            item.Remarks2 = ChildTid;
                            item.HasSerial = string.IsNullOrEmpty(item.Serial) ? "" : "√";
                        }
                    }
                    else
                    {
                        IniProductDetailOutputEntity orderEntity = new IniProductDetailOutputEntity();
                        Remarks1 = string.Empty;
                        Remarks2 = string.Empty;
                        ChildTid = string.Empty;
                        for (int i = 0; i < listSerial.Count; i++)
                        {
                            Remarks1 = Remarks1 + listSerial[i].Serial.ToString() + "я";
                            Remarks2 = Remarks2 + listSerial[i].Remarks1.ToString() + "я";
                            ChildTid = ChildTid + listSerial[i].Remarks2.ToString() + "я";
                        }
                        orderEntity.Serial = Remarks1;
                        orderEntity.Remarks1 = Remarks2;
                        orderEntity.Remarks2 = ChildTid;
                        orderEntity.HasSerial = string.IsNullOrEmpty(orderEntity.Serial) ? "" : "√";
                        entity.PublicEntity.Add(orderEntity);
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// Builds the header without a workshop join and takes its rows from the stock summary
        /// table, keyed by goodsorder; serials fold into FIFO_1_Detail instead of PublicEntity.
        /// </summary>
        private IniProductOutputEntity GetData_FIFO1(int PID, int WID)
        {
            IniProductOutputEntity entity = new IniProductOutputEntity();

            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@PID", PID);
                p.Add("@wid", WID);

                string sql = "";

                // TOP 1 with no workshop filter on bas_ptype; floatqty is the sum over this
                // product's detail rows in the workshop, and SQL SUM gives NULL when there are
                // none.
                sql = @"SELECT TOP 1  a.serialcount, a.ifserial, a.usercode,a.usercode,a.usercode,a.fullname,A1.ProducingArea,b.fullname as unitename,
                        (SELECT SUM(dbo.F_RoundQty(floatqty)) FROM Ini_Main_GoodsStocks_Qty_WorkShop WHERE pid=@pid AND WID=@wid) as floatqty
                        FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID LEFT JOIN bas_Ptype_Unit b ON a.baseunitid=b.uid WHERE a.pid=@pid ";

                entity = db.Query<IniProductOutputEntity>(sql, p).FirstOrDefault();

                // goodsorder is aliased to id, so serial link ids are matched against goodsorder
                // values.
                sql = @"SELECT dbo.F_RoundQty(qty) AS baseqty, goodsorder AS id ,dbo.F_RoundQty(qty) as Qty, dbo.F_RoundPrice(costPrice) as costPrice
                        ,dbo.F_RoundTotal(costTotal) as costTotal FROM Ini_Main_GoodsStocks_WorkShop WHERE pid=@pid AND WID=@wid";
                List<IniProductFIFO_1DetailOutputEntity> list = db.Query<IniProductFIFO_1DetailOutputEntity>(sql, p).ToList();
                entity.FIFO_1_Detail = list;

                sql = @"SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.WID=@wid AND a.state =50";
                List<SerialOutputEntity> listSerial = db.Query<SerialOutputEntity>(sql, p).ToList();

                string lastId = string.Empty;
                string orderString = string.Empty;
                string Serial = string.Empty;
                string Remarks1 = string.Empty;
                string Remarks2 = string.Empty;

                if (this.ifShowSerialPanel(PID) && list != null && listSerial != null && listSerial.Count > 0)
                {
                    if (entity.FIFO_1_Detail.Count > 0)
                    {
                        foreach (IniProductFIFO_1DetailOutputEntity item in entity.FIFO_1_Detail)
                        {
                            lastId = item.ID.ToString();
                            if (orderString == "")
                            {
                                orderString = lastId;
                            }
                            Serial = string.Empty;
                            Remarks1 = string.Empty;
                            Remarks2 = string.Empty;
                            for (int i = 0; i < listSerial.Count; i++)
                            {
                                if (lastId == listSerial[i].IniGoodsStockQTY_ID.ToString() || (lastId == orderString && listSerial[i].IniGoodsStockQTY_ID == 0))
                                {
                                    Serial = Serial + listSerial[i].Serial.ToString() + "я";
                                    Remarks1 = Remarks1 + listSerial[i].Remarks1.ToString() + "я";
                                    Remarks2 = Remarks2 + listSerial[i].Remarks2.ToString() + "я";
                                }
                            }
                            item.Serial = Serial;
                            item.Remarks1 = Remarks1;
                            item.Remarks2 = Remarks2;
                            item.HasSerial = string.IsNullOrEmpty(item.Serial) ? "" : "√";
                        }
                    }
                    else
                    {
                        //entity.FIFO_Detail为0
                        IniProductFIFO_1DetailOutputEntity orderEntity = new IniProductFIFO_1DetailOutputEntity();
                        Serial = string.Empty;
                        Remarks1 = string.Empty;
                        Remarks2 = string.Empty;
                        for (int i = 0; i < listSerial.Count; i++)
                        {
                            Serial = Serial + listSerial[i].Serial.ToString() + "я";
                            Remarks1 = Remarks1 + listSerial[i].Remarks1.ToString() + "я";
                            Remarks2 = Remarks2 + listSerial[i].Remarks2.ToString() + "я";
                        }
                        orderEntity.Serial = Serial;
                        orderEntity.Remarks1 = Remarks1;
                        orderEntity.Remarks2 = Remarks2;
                        orderEntity.HasSerial = string.IsNullOrEmpty(orderEntity.Serial) ? "" : "√";
                        entity.FIFO_1_Detail.Add(orderEntity);
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// False whenever the IsFreeItem setting is off; otherwise true when the product's
        /// ItemTypeid joins an item type with id above 0. It runs on the caller's context and
        /// transaction.
        /// </summary>
        public bool GoodsNoCargoItemEnable(IDbContext db, int pid)
        {
            bool val = false;
            if (UserConfigSetting.IsFreeItem)
            {
                string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";

                var dt = db.QueryDataTable(sql, new { pid = pid }, db.Transaction, null, CommandType.Text, true);
                // A null table or one with no rows both count as false.
                if (dt != null && dt.Rows.Count > 0)
                {
                    val = true;
                }
            }
            return val;
        }

        /// <summary>
        /// Returns false for every WID as shown, so in SaveCore the price rebuild test alone
        /// decides.
        /// </summary>
        public bool AllowNegativeStock(IDbContext db, int WID)
        {
            return false;
        }
    }
}
