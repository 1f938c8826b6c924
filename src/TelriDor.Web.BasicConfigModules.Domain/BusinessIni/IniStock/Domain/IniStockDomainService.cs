/*
 * Loads and saves a product's opening stock in one warehouse, and the costing method decides how
 * the rows are laid out. Save opens a context and keeps it, together with the incoming entity, in
 * instance properties. It resolves the costing method through setCost, then hands off to one of
 * four private writers, all inside one transaction. Each writer packs the detail rows into
 * string-typed DataTables and passes them to a stored procedure. LoadBill reads the same costing
 * method and builds an output entity from a header query, detail or lot rows and serial rows, and
 * ifShowSerialPanel decides whether serial text is attached. Costing, Cargoid and the current
 * entity live on the instance, so setCost must run before anything that branches on Costing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain
{
    /// <summary>
    /// The properties below carry state from Save into its private writers and from setCost into
    /// LoadBill, so two overlapping calls on one instance would share and overwrite them.
    /// </summary>
    internal class IniStockDomainService : IIniStockDomainService, ITransientDependency
    {
        /// <summary>
        /// Context opened by Save. SaveCore and the other writers run every command on it and on
        /// its Transaction, so they only work inside Save's using block.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Entity passed to Save. The writers read its header values and detail lists, and SaveCore
        /// also writes Qty and CostPrice back onto it.
        /// </summary>
        protected IniStockEntity IniStockEntity { get; set; }
        /// <summary>
        /// Factory for every context this class opens, except the ones in ifShowSerialPanel, which
        /// resolves its own factory from IocInstance.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Cargo id looked up in Bas_CargoType by the entity's KID. When cargo-space management is
        /// off, the writers use it for every detail row instead of the row's own CargoID.
        /// </summary>
        protected int Cargoid { get; set; }
        /// <summary>
        /// Defaults to the shared IocInstance log. The writers log a procedure exception here
        /// before turning it into a failure result.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        public IniStockDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        protected List<IniStockEntity> listIniStockEntity { get; set; }
        /// <summary>
        /// Costing method for the current call. It holds the global UserConfigSetting value, or the
        /// product's own costingmethod when the global value is 4. Save and LoadBill branch only on
        /// 0 to 3.
        /// </summary>
        protected int Costing { get; set; }

        /// <summary>
        /// Sets Costing for product PID. With the global value 4, the product's
        /// bas_ptype.costingmethod is read on db's transaction and used instead; any other global
        /// value is kept as is.
        /// </summary>
        private void setCost(IDbContext db, int PID)
        {
            Costing = UserConfigSetting.Costing;
            if (Costing == 4)     //商品分类成本
            {
                dynamic obj = db.QueryFirstOrDefault("select costingmethod from bas_ptype where pid=@pid", new { pid = PID }, db.Transaction);
                Costing = obj.costingmethod;
            }
        }
        /// <summary>
        /// Writes the opening stock for entity within one transaction. rate reaches only the FIFO
        /// and manual writers; SaveCore does not take it. A BillHandleResultException, which each
        /// writer raises on a procedure error, causes a rollback and its HandleResult is returned.
        /// Any other exception also rolls back and is rethrown. A null entity throws before any
        /// context is opened.
        /// </summary>
        public BillHandleResult Save(IniStockEntity entity,decimal rate)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The context is also stored in IDbContext so the parameterless writers can reach it;
            // it is disposed when this block ends.
            using (IDbContext db = this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // setCost must run first: the branches below read Costing, and the writers
                    // read IniStockEntity and Cargoid, which are set on the next two lines.
                    setCost(IDbContext, entity.PID);
                    IniStockEntity = entity;
                    Cargoid = IDbContext.QueryFirstOrDefault<int>("select cargoid from Bas_CargoType where kid=@kid", new { kid = IniStockEntity.KID }, IDbContext.Transaction);
                    // Methods 0 and 2 share the single-table layout of SaveCore. A Costing outside
                    // 0 to 3 matches no branch, so nothing is written, but the commit still runs
                    // and success is returned.
                    if (Costing == 0 || Costing == 2)
                    {
                        SaveCore();
                    }
                    if (Costing == 1)
                    {
                        // Here the layout follows the caller's FIFOStyle, while LoadBill picks its
                        // FIFO reader through GoodsNoCargoItemEnable. Style 2 writes lot rows plus
                        // detail rows; any other style writes lot rows only.
                        if (entity.FIFOStyle == 2)
                        {
                            SaveCoreFIFO(rate);
                        }
                        else
                        {
                            SaveCoreFIFO1(rate);
                        }
                        
                    }
                    if (Costing == 3)
                    {
                        SaveCoreManually(rate);
                    }
                    // The commit happens only after the chosen writer returns. A writer failure
                    // arrives as BillHandleResultException and goes to the rollback below.
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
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
        /// Builds the opening-stock view of product PID in warehouse KID. Costing 0, 2 and 3 use
        /// GetData_Weight. Costing 1 uses GetData_FIFO when GoodsNoCargoItemEnable is true and
        /// GetData_FIFO1 otherwise. Any other value returns an empty IniStockOutputEntity.
        /// </summary>
        public IniStockOutputEntity LoadBill(int PID, int KID)
        {
            using (var db = DbContextFacotry.Create())
            {
                IniStockOutputEntity entity = new IniStockOutputEntity();
                // db is opened without beginning a transaction. The readers open their own
                // contexts, so db serves only setCost and GoodsNoCargoItemEnable.
                setCost(db, PID);
                if (Costing == 0 || Costing == 2 || Costing == 3)
                {
                    entity = GetData_Weight(PID, KID);
                }
                if (Costing == 1)
                {
                    if (GoodsNoCargoItemEnable(db, PID))
                    {
                        entity = GetData_FIFO(PID, KID);     //找到库存成本及库存成本明细
                    }
                    else
                    {
                        entity = GetData_FIFO1(PID, KID);
                    }
                    
                }

                return entity;
            }
        }
        /// <summary>
        /// Writes one header plus detail rows through Gp_InsertGoodsInitMV. The detail table
        /// carries base quantities and the header quantity is their sum, so the header price can be
        /// reconciled with CostTotal before sending.
        /// </summary>
        private void SaveCore()
        {
            string[] realNames = new string[]
            {
                "Qty",
                "CargoId",
                "GoodsNumber",
                "ItemId",
                "FloatQty",
                "Serial",
                "Remarks1",
                "Remarks2",
                "ProduceDate",
                "Validdate"
            };
            // Columns.Add with only a name creates string columns, so every cell is stored as text
            // and the procedure receives a table of strings.
            var tb = new DataTable();
            foreach (var filed in realNames)
            {
                tb.Columns.Add(filed);
            }
            // allqty accumulates each row's BaseQty and ends as the header quantity.
            decimal allqty = 0, baseqty = 0;
            foreach (IniStockDetailEntity detail in IniStockEntity.PublicEntity)
            {
                DataRow newRow = tb.NewRow();
                newRow[realNames[0]] = detail.Qty;
                // mngcargospace chooses between the row's own cargo and the default Cargoid looked
                // up in Save.
                newRow[realNames[1]] = UserConfigSetting.mngcargospace ? detail.CargoID : Cargoid;
                // These Trim calls need GoodsNumber, Serial, Remarks1, Remarks2, ProduceDate and
                // ValidDate to be non-null on every detail.
                newRow[realNames[2]] = detail.GoodsNumber.Trim();
                newRow[realNames[3]] = detail.ItemID;
                newRow[realNames[4]] = detail.FloatQty;
                newRow[realNames[5]] = detail.Serial.Trim();
                newRow[realNames[6]] = detail.Remarks1.Trim();
                newRow[realNames[7]] = detail.Remarks2.Trim();
                newRow[realNames[8]] = detail.ProduceDate.Trim();
                newRow[realNames[9]] = detail.ValidDate.Trim();
                baseqty = detail.BaseQty;
                // The Qty written above is replaced by BaseQty, so the table always carries
                // base-unit quantities.
                newRow[realNames[0]] = baseqty;
                allqty += baseqty;
                tb.Rows.Add(newRow);
            }
            // With no detail rows, the header keeps the entity's own Qty and CostPrice.
            if (tb.Rows.Count > 0)
            {
                IniStockEntity.Qty = allqty;
                decimal Price = IniStockEntity.CostPrice;
                // When the warehouse allows negative stock and the rows sum to zero, the price is
                // left as entered; otherwise the reconciliation below applies.
                if (AllowNegativeStock(IDbContext, IniStockEntity.KID) && allqty == 0)
                {
                    //overflow
                }
                else
                {
                    if (Price != 0 && allqty != 0)
                    {
                        // Price is recomputed only when the rounded qty times price differs from
                        // the stored total, compared as strings. Example: qty 3, price 3.33 and
                        // total 10 give 9.99, which differs from 10, so CostPrice becomes 10/3 ≈
                        // 3.3333. Qty 4, price 2.5 and total 10 match, so the price is kept.
                        if ((allqty * Price).ToTotal().ToString() != IniStockEntity.CostTotal.ToString())
                        {
                            IniStockEntity.CostPrice = IniStockEntity.CostTotal / allqty;
                        }
                    }
                }
            }
            // Any error from the procedure is logged and rethrown as a BillHandleResultException,
            // which Save turns into a rollback and a returned result.
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", IniStockEntity.PID);
                parameters.Add("@KID", IniStockEntity.KID);
                parameters.Add("@qty", IniStockEntity.Qty);
                parameters.Add("@price", IniStockEntity.CostPrice);
                parameters.Add("@total", IniStockEntity.CostTotal);
                parameters.Add("@tb", tb);

                IDbContext.Execute("Gp_InsertGoodsInitMV", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "保存失败，请确认后重试！");
            }
        }
        private void SaveCoreFIFO(decimal rate)
        {
            string[] realNames = new string[]
            {
                "qty",
                "price",
                "total",
            };
            string[] realNames1 = new string[]
           {
                "qty",
                "cargoid",
                "goodsnumber",
                "itemid",
                "floatqty",
                "Serial",
                "Remarks1",
                "Remarks2"
           };
            var tb = new DataTable();
            var tb1 = new DataTable();
            for (int i = 0; i < realNames.Length; i++)
            {
                tb.Columns.Add(realNames[i]);
            }
            for (int i = 0; i < realNames1.Length; i++)
            {
                tb1.Columns.Add(realNames1[i]);
            }
            // Each lot row starts with the entered values, and the rate adjustment below may
            // overwrite qty and price.
            foreach (IniStockFIFO_Up_DetailEntity detail in IniStockEntity.FIFO_Up_Detail)
            {
                DataRow newRow = tb.NewRow();
                newRow[realNames[0]] = detail.Qty;
                newRow[realNames[1]] = detail.CostPrice;
                newRow[realNames[2]] = detail.CostTotal;

                // For a priced lot with rate not equal to 1, quantity is multiplied by rate and
                // price is rederived from the unchanged total. Example: qty 10, total 100 and rate
                // 2 give qty 20 and price 5. If the scaled qty is 0, price is set to 1. Lots with
                // price 0 keep their unscaled qty.
                if (rate != 1&&detail.CostPrice!=0)
                {
                    newRow[realNames[0]] = detail.Qty * rate;
                    decimal qty = detail.Qty * rate;
                    if (qty == 0)
                    {
                        newRow[realNames[1]] = 1;
                    }
                    else
                    {
                        newRow[realNames[1]] = (detail.CostTotal / qty);
                    }
                }
                tb.Rows.Add(newRow);
            }
            // Detail rows carry no price; the stored procedure receives only quantities and
            // tracking attributes here.
            foreach (IniStockDetailEntity entity in IniStockEntity.PublicEntity)
            {
                DataRow newRow = tb1.NewRow();
                newRow[realNames1[0]] = entity.Qty;
                newRow[realNames1[1]] = UserConfigSetting.mngcargospace ? entity.CargoID : Cargoid;
                newRow[realNames1[2]] = entity.GoodsNumber.Trim();
                newRow[realNames1[3]] = entity.ItemID;
                newRow[realNames1[4]] = entity.FloatQty;
                newRow[realNames1[5]] = entity.Serial.Trim();
                newRow[realNames1[6]] = entity.Remarks1.Trim();
                newRow[realNames1[7]] = entity.Remarks2.Trim();

                // Detail quantities scale by rate whatever the price, so they can differ from lots
                // whose price is 0.
                if (rate != 1)
                {
                    newRow[realNames1[0]] = entity.Qty * rate;
                }
                tb1.Rows.Add(newRow);
            }

            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", IniStockEntity.PID);
                parameters.Add("@KID", IniStockEntity.KID);
                parameters.Add("@tb1", tb);
                parameters.Add("@tb2", tb1);

                IDbContext.Execute("Gp_InsertGoodsInitFIFO", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "保存失败，请确认后重试！");
            }
        }
        /// <summary>
        /// Writes lot rows with serial and remarks from FIFO_1_Detail, plus the header FloatQty, to
        /// Gp_InsertPtypeInit; PublicEntity is not read.
        /// </summary>
        private void SaveCoreFIFO1(decimal rate)
        {
            string[] realNames = new string[]
            {
                "qty",
                "price",
                "total",
                "serial",
                "Remarks1",
                "Remarks2"
            };
            var tb = new DataTable();
            for (int i = 0; i < realNames.Length; i++)
            {
                tb.Columns.Add(realNames[i]);
            }
            foreach (IniStockFIFO_1DetailEntity detail in IniStockEntity.FIFO_1_Detail)
            {
                DataRow newRow = tb.NewRow();
                newRow[realNames[0]] = detail.Qty;
                newRow[realNames[1]] = detail.CostPrice;
                newRow[realNames[2]] = detail.CostTotal;
                newRow[realNames[3]] = detail.Serial.Trim();
                newRow[realNames[4]] = detail.Remarks1.Trim();
                newRow[realNames[5]] = detail.Remarks2.Trim();

                if (rate != 1 && detail.CostPrice != 0)
                {
                    // Quantity is derived from total divided by price rather than from detail.Qty,
                    // then multiplied by rate. Price is divided by rate, which keeps the total
                    // unchanged. Example: total 100, price 10 and rate 2 give qty 20 and price 5.
                    // Values are parsed back from the string cells written just above.
                    newRow[realNames[0]] = (decimal.Parse(newRow[realNames[2]].ToString()) / decimal.Parse(newRow[realNames[1]].ToString()) * rate);
                    newRow[realNames[1]] = (decimal.Parse(newRow[realNames[1]].ToString()) / rate);
                }
                tb.Rows.Add(newRow);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", IniStockEntity.PID);
                parameters.Add("@KID", IniStockEntity.KID);
                parameters.Add("@FloatQty", IniStockEntity.FloatQty);
                parameters.Add("@tb", tb);

                IDbContext.Execute("Gp_InsertPtypeInit", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "保存失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Writes every PublicEntity row, with its own price, total and tracking attributes, to
        /// Gp_InsertGoodsInitManSimple.
        /// </summary>
        private void SaveCoreManually(decimal rate)
        {
            string[] realNames = new string[]
            {
                "qty",
                "floatqty",
                "price",
                "total",
                "cargoid",
                "itemid",
                "producedate",
                "validdate",
                "goodsnumber",
                "Serial",
                "Remarks1",
                "Remarks2",
            };
            var tb = new DataTable();
            for (int i = 0; i < realNames.Length; i++)
            {
                tb.Columns.Add(realNames[i]);
            }
            foreach (IniStockDetailEntity detail in IniStockEntity.PublicEntity)
            {
                DataRow newRow = tb.NewRow();
                newRow[realNames[0]] = detail.Qty;
                newRow[realNames[1]] = detail.FloatQty;
                newRow[realNames[2]] = detail.CostPrice;
                newRow[realNames[3]] = detail.CostTotal;
                newRow[realNames[4]] = UserConfigSetting.mngcargospace ? detail.CargoID : Cargoid;
                newRow[realNames[5]] = detail.ItemID;
                newRow[realNames[6]] = detail.ProduceDate.Trim();
                newRow[realNames[7]] = detail.ValidDate.Trim();
                newRow[realNames[8]] = detail.GoodsNumber.Trim();
                newRow[realNames[9]] = detail.Serial.Trim();
                newRow[realNames[10]] = detail.Remarks1.Trim();
                newRow[realNames[11]] = detail.Remarks2.Trim();

                // With rate not equal to 1 and a non-zero price, qty becomes BaseQty and price
                // becomes total divided by BaseQty, rounded by ToPrice. Example: total 100 and
                // BaseQty 40 give price 2.5. The total cell is parsed back from its string form.
                if (rate != 1 && detail.CostPrice != 0)
                {
                    newRow[realNames[0]] = detail.BaseQty;
                    newRow[realNames[2]] = (decimal.Parse(newRow[realNames[3]].ToString()) / decimal.Parse(newRow[realNames[0]].ToString())).ToPrice();

                }
                tb.Rows.Add(newRow);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", IniStockEntity.PID);
                parameters.Add("@KID", IniStockEntity.KID);
                parameters.Add("@tb", tb);

                IDbContext.Execute("Gp_InsertGoodsInitManSimple", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "保存失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 是否需要显示序列号面板
        /// 根据用户参数和物品资料的比较计算而出
        /// </summary>
        /// <param name="pid">商品id</param>
        /// <returns></returns>
        private bool ifShowSerialPanel(int pid)
        {
            // result stays false unless every gate below passes. Each lookup opens a separate
            // context resolved from IocInstance rather than DbContextFacotry, with no transaction.
            bool result = false;
            bool ifUseSerial = false;
            bool ifUseGoodsNumber = false;
            bool isfreeitem = false;
            int costingManage = 0;
            string sql = "SELECT CostingMethod FROM bas_ptype WHERE pid=@pId ";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@pId", pid);
                // This reads the product's own costing method, not the Costing property, so the
                // product is judged by its own value even when the global setting is not 4.
                costingManage = db.QueryFirstOrDefault<int>(sql, parameters);
            }
            bool ifSerial = false;

            //商品档案有用到序列号此时才会有影响(此处的ifSerial为系统变量)
            if (UserConfigSetting.mngSerial)
            {
                sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    // Any returned row means the flag is set; with no row the call yields null,
                    // which gives false.
                    ifSerial = db.QueryFirstOrDefault(sql, parameters) != null;
                }
            }
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    ifUseGoodsNumber = db.QueryFirstOrDefault(sql, parameters) != null;
                }
            }
            // A free item here means the product's ItemTypeid joins a Bas_PType_ItemType row with
            // an id above 0.
            if (UserConfigSetting.IsFreeItem)//商品档案启用自由项
            {
                sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isfreeitem = db.QueryFirstOrDefault(sql, parameters) != null;
                }
            }

            // The global serial function, mngSerial, the product's IfSerial and serialRelation
            // must all be on. After that, method 0 or 2 also needs cargo space, produce date,
            // valid date, goods number or a free item. Method 1 needs cargo space or a free item,
            // method 3 needs nothing more, and any other method gives false.
            if (UserConfigSetting.SerialNumberFunction == false)//指的是系统参数
            {
                result = false;
            }
            else
            {
                // Per the inline labels, weighted average and individual pricing need at least one
                // further tracked attribute before serials are shown.
                if (costingManage == 0 || costingManage == 2)//加权平均法0，个别计价法2
                {
                    if (UserConfigSetting.mngSerial == false)
                    {
                        result = false;
                    }
                    else//商品档案设置使用序列号
                    {
                        if (ifSerial)
                        {
                            if (UserConfigSetting.serialRelation == false)
                            {
                                result = false;
                            }
                            else if (UserConfigSetting.mngcargospace == true || UserConfigSetting.IfUseProduceDate == true ||
                                UserConfigSetting.IfUseValidDate == true || ifUseGoodsNumber == true || isfreeitem == true)
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                else if (costingManage == 1)//实际进价组合计价1
                {
                    if (UserConfigSetting.mngSerial == false)
                    {
                        result = false;
                    }
                    else//商品档案设置使用序列号
                    {
                        if (ifSerial)
                        {
                            if (UserConfigSetting.serialRelation == false)
                            {
                                result = false;
                            }
                            else if (UserConfigSetting.mngcargospace == true || isfreeitem == true)
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                else if (costingManage == 3)//分批计价3
                {
                    if (UserConfigSetting.mngSerial == false)
                    {
                        result = false;
                    }
                    else//商品档案设置使用序列号
                    {
                        if (ifSerial)
                        {
                            if (UserConfigSetting.serialRelation == false)
                            {
                                result = false;
                            }
                            else
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// 加权平均法组装输出的初始Entity实体
        /// 根据出库组合计价法对各自值得输出而定
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <returns>返回组装完成的IniStockOutputEntity实体</returns>
        private IniStockOutputEntity GetData_Weight(int PID, int KID)
        {
            // GoodsDetail is replaced by the header query result below, so this initial instance
            // is only a placeholder.
            IniStockOutputEntity GoodsDetail = new IniStockOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@PID", PID);
                parameters.Add("@KID", KID);
                string sql = "";
                // bas_stock is joined on 1=1 and filtered to @kid, so the header row exists even
                // without an Ini_Main_GoodsStocks record; the CASE expressions then yield 0 for
                // qty, price and total.
                sql = "SELECT a.usefullifeday, a.serialcount, a.ifserial, a.usercode,a.fullname,A1.ProducingArea,c.fullname as unitename,"
                    + "CASE WHEN b.kid=@kid THEN dbo.F_RoundQty(b.qty) ELSE 0 END AS qty,"
                    + "CASE WHEN b.kid=@kid THEN dbo.F_RoundPrice(b.costprice) ELSE 0 END AS costprice,"
                    + "CASE WHEN b.kid=@kid THEN dbo.F_RoundTotal( b.costtotal) ELSE 0 END AS costtotal "
                    + " FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID "
                    + " LEFT JOIN bas_stock k ON 1=1 "
                    + " LEFT JOIN Ini_Main_GoodsStocks b ON a.pid=b.pid AND k.kid=b.kid "
                    + " LEFT JOIN bas_Ptype_Unit c ON a.baseunitid=c.uid "
                    + " WHERE a.pid=@pid  AND k.kid=@kid ";
                // FirstOrDefault returns null when the product or warehouse row is missing; the
                // PublicEntity assignment below relies on a row being found.
                GoodsDetail = db.Query<IniStockOutputEntity>(sql, parameters).FirstOrDefault();

                // Detail rows come from Ini_Main_GoodsStocks_Qty, and their total is computed from
                // qty times price. Any я in the item name becomes /, because я is the separator
                // used in the serial text built below.
                sql = "SELECT dbo.F_RoundPrice(a.costprice) costprice,p.IsService,p.ifserial,a.id, "
                    + "dbo.F_RoundQty(a.qty) AS baseqty,a.cargoid,c.fullname as cargofullname,"
                    + "a.itemid,REPLACE(B.FULLNAME,'я','/') AS itemname,a.goodsnumber,dbo.F_RoundQty(a.qty) as qty,"
                    + "dbo.F_RoundQty(a.FloatQty) as FloatQty,a.producedate,a.validdate,"
                    + "dbo.F_RoundTotal(a.qty*a.CostPrice) AS costtotal "
                    + " FROM Ini_Main_GoodsStocks_Qty a left join bas_ptype p on a.pid=p.pid "
                    + " LEFT JOIN Bas_PType_Item b ON a.ItemId=b.ItemId "
                    + " LEFT JOIN Bas_CargoType c ON a.CargoId=c.CargoId "
                    + " WHERE a.PID=@PID AND a.KID=@KID";
                var Detaillist = db.Query<IniStockDetailOutputEntity>(sql, parameters).ToList();
                GoodsDetail.PublicEntity = Detaillist;

                // Only serial rows with state 1 are read, for the same product and warehouse.
                sql = "SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.KID=@KID AND a.state = 1";
                List<SerialOutputEntity> Serial = db.Query<SerialOutputEntity>(sql, parameters).ToList();
                string strid = string.Empty;
                string strid1 = string.Empty;
                string serialText = string.Empty;
                string remarks1Text = string.Empty;
                string remarks2Text = string.Empty;
                // Serial text is attached only when ifShowSerialPanel allows it; otherwise Serial,
                // Remarks1, Remarks2 and HasSerial stay as the query mapping leaves them.
                if (ifShowSerialPanel(PID))
                {
                    if (Detaillist != null && Serial != null && Serial.Count > 0)
                    {
                        if (GoodsDetail.PublicEntity.Count > 0)
                        {
                            // Each detail gets the serials whose IniGoodsStockQTY_ID equals its
                            // ID. Serials with IniGoodsStockQTY_ID 0 go only to the first detail,
                            // whose id strid1 records, and every value ends with я. Example:
                            // serials A→5 and B→0 with details 5 and 7 give detail 5 AяBя and
                            // detail 7 an empty string with no check mark.
                            foreach (IniStockDetailOutputEntity gd in GoodsDetail.PublicEntity)
                            {
                                int gid = gd.ID;
                                strid = gid.ToString();
                                if (strid1 == "")
                                {
                                    strid1 = strid;
                                }
                                serialText = string.Empty;
                                remarks1Text = string.Empty;
                                remarks2Text = string.Empty;
                                for (int j = 0; j < Serial.Count; j++)
                                {                                     
                                    if (strid == Serial[j].IniGoodsStockQTY_ID.ToString()||(strid == strid1 && Serial[j].IniGoodsStockQTY_ID == 0))
                                    {
                                        serialText = serialText + Serial[j].Serial.ToString() + "я";
                                        remarks1Text = remarks1Text + Serial[j].Remarks1.ToString() + "я";
                                        remarks2Text = remarks2Text + Serial[j].Remarks2.ToString() + "я";
                                    }
                                }
                                gd.Serial = serialText;
                                gd.Remarks1 = remarks1Text;
                                gd.Remarks2 = remarks2Text;
                                gd.HasSerial = (string.IsNullOrEmpty(gd.Serial) == true) ? "" : "√";
                            }

                        }
                        else
                        {
                            // With serials but no detail rows, one new detail row holding all the
                            // serials is appended so they are still shown.
                            IniStockDetailOutputEntity gd = new IniStockDetailOutputEntity();
                            serialText = string.Empty;
                            remarks1Text = string.Empty;
                            remarks2Text = string.Empty;
                            for (int j = 0; j < Serial.Count; j++)
                            {
                                serialText = serialText + Serial[j].Serial.ToString() + "я";
                                remarks1Text = remarks1Text + Serial[j].Remarks1.ToString() + "я";
                                remarks2Text = remarks2Text + Serial[j].Remarks2.ToString() + "я";
                            }
                            gd.Serial = serialText;
                            gd.Remarks1 = remarks1Text;
                            gd.Remarks2 = remarks2Text;
                            gd.HasSerial = (string.IsNullOrEmpty(gd.Serial) == true) ? "" : "√";
                            GoodsDetail.PublicEntity.Add(gd);
                        }
                    }
                }
            }
            return GoodsDetail;
        }

        /// <summary>
        /// 先进先出法初始化并组合计价法输出单据
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <returns>返回组装完成的IniStockOutputEntity实体</returns>
        private IniStockOutputEntity GetData_FIFO(int PID, int KID)
        {
            // Same shape as GetData_Weight, plus lot rows from Ini_Main_GoodsStocks placed in
            // FIFO_Up_Detail; the detail rows on this path carry no price or total.
            IniStockOutputEntity GoodsDetail = new IniStockOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@PID", PID);
                parameters.Add("@KID", KID);
                string sql = "";
                sql = "SELECT a.usefullifeday, a.serialcount, a.ifserial, a.usercode,a.fullname,A1.ProducingArea,c.fullname as unitename,"
                    + "CASE WHEN b.kid=@kid THEN dbo.F_RoundQty(b.qty) ELSE 0 END AS qty,"
                    + "CASE WHEN b.kid=@kid THEN dbo.F_RoundPrice(b.costprice) ELSE 0 END AS costprice,"
                    + "CASE WHEN b.kid=@kid THEN dbo.F_RoundTotal( b.costtotal) ELSE 0 END AS costtotal "
                    + " FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID "
                    + " LEFT JOIN bas_stock k ON 1=1 "
                    + " LEFT JOIN Ini_Main_GoodsStocks b ON a.pid=b.pid AND k.kid=b.kid "
                    + " LEFT JOIN bas_Ptype_Unit c ON a.baseunitid=c.uid "
                    + " WHERE a.pid=@pid  AND k.kid=@kid ";
                GoodsDetail = db.Query<IniStockOutputEntity>(sql, parameters).FirstOrDefault();

                // The lot rows are read unrounded, unlike the rounded header and detail values.
                sql = "SELECT qty,COSTPRICE,COSTTOTAL FROM Ini_Main_GoodsStocks WHERE PID=@PID AND KID=@KID";
                var Up_Detaillist = db.Query<IniStockFIFO_Up_DetailOutputEntity>(sql, parameters).ToList();
                GoodsDetail.FIFO_Up_Detail = Up_Detaillist;

                sql = "SELECT a.id, dbo.F_RoundQty(a.qty) AS baseqty,a.cargoid,c.fullname as cargofullname,"
                    + "a.itemid,REPLACE(B.FULLNAME,'я','/') AS itemname,a.goodsnumber,"
                    + "dbo.F_RoundQty(a.qty) as qty,dbo.F_RoundQty(a.floatqty) as floatqty,a.producedate,a.validdate "
                    + " FROM Ini_Main_GoodsStocks_Qty a "
                    + " LEFT JOIN Bas_PType_Item b ON a.ItemId=b.ItemId LEFT JOIN bas_CargoType c ON a.CargoId=c.CargoId "
                    + " WHERE a.pid=@PID AND a.KID=@KID";
                var Detaillist = db.Query<IniStockDetailOutputEntity>(sql, parameters).ToList();
                GoodsDetail.PublicEntity = Detaillist;

                sql = "SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.KID=@KID AND a.state = 1";
                List<SerialOutputEntity> Serial = db.Query<SerialOutputEntity>(sql, parameters).ToList();
                string strid = string.Empty;
                string strid1 = string.Empty;
                string serialText = string.Empty;
                string remarks1Text = string.Empty;
                string remarks2Text = string.Empty;
                if (ifShowSerialPanel(PID))
                {
                    // The guard tests the lot list, but the serial grouping is applied to the
                    // PublicEntity detail rows exactly as in GetData_Weight.
                    if (Up_Detaillist != null && Serial != null && Serial.Count > 0)
                    {
                        if (GoodsDetail.PublicEntity.Count > 0)
                        {
                            foreach (IniStockDetailOutputEntity gd in GoodsDetail.PublicEntity)
                            {
                                int gid = gd.ID;
                                strid = gid.ToString();
                                if (strid1 == "")
                                {
                                    strid1 = strid;
                                }
                                serialText = string.Empty;
                                remarks1Text = string.Empty;
                                remarks2Text = string.Empty;
                                for (int j = 0; j < Serial.Count; j++)
                                {
                                    if (strid == Serial[j].IniGoodsStockQTY_ID.ToString() || (strid == strid1 && Serial[j].IniGoodsStockQTY_ID == 0))
                                    {
                                        serialText = serialText + Serial[j].Serial.ToString() + "я";
                                        remarks1Text = remarks1Text + Serial[j].Remarks1.ToString() + "я";
                                        remarks2Text = remarks2Text + Serial[j].Remarks2.ToString() + "я";
                                    }
                                }
                                gd.Serial = serialText;
                                gd.Remarks1 = remarks1Text;
                                gd.Remarks2 = remarks2Text;
                                gd.HasSerial = (string.IsNullOrEmpty(gd.Serial) == true) ? "" : "√";
                            }

                        }
                        else
                        {
                            IniStockDetailOutputEntity gd = new IniStockDetailOutputEntity();
                            serialText = string.Empty;
                            remarks1Text = string.Empty;
                            remarks2Text = string.Empty;
                            for (int j = 0; j < Serial.Count; j++)
                            {
                                serialText = serialText + Serial[j].Serial.ToString() + "я";
                                remarks1Text = remarks1Text + Serial[j].Remarks1.ToString() + "я";
                                remarks2Text = remarks2Text + Serial[j].Remarks2.ToString() + "я";
                            }
                            gd.Serial = serialText;
                            gd.Remarks1 = remarks1Text;
                            gd.Remarks2 = remarks2Text;
                            gd.HasSerial = (string.IsNullOrEmpty(gd.Serial) == true) ? "" : "√";
                            GoodsDetail.PublicEntity.Add(gd);
                        }
                    }
                }
            }
            return GoodsDetail;
        }
        /// <summary>
        /// 先进先出法初始化并组合计价法输出单据
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <returns>返回组装完成的IniStockOutputEntity实体</returns>
        private IniStockOutputEntity GetData_FIFO1(int PID, int KID)
        {
            // Lot-only view: there are no detail rows, and serials are grouped onto the lots in
            // FIFO_1_Detail.
            IniStockOutputEntity GoodsDetail = new IniStockOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@PID", PID);
                parameters.Add("@KID", KID);
                string sql = "";
                // The header carries no warehouse values. Its FloatQty is the sum of the rounded
                // floating quantities of the product's detail rows in this warehouse.
                sql = @"SELECT TOP 1  a.serialcount, a.ifserial, a.usercode,a.usercode,a.usercode,a.fullname,A1.ProducingArea,b.fullname as unitename,
(SELECT SUM(dbo.F_RoundQty(floatqty)) FROM Ini_main_GoodsStocks_Qty WHERE pid=@pid AND kid=@kid) as floatqty
FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID LEFT JOIN bas_Ptype_Unit b ON a.baseunitid=b.uid WHERE a.pid=@pid ";
                GoodsDetail = db.Query<IniStockOutputEntity>(sql, parameters).FirstOrDefault();

                // Lots use goodsorder as their ID, so serials are matched to lots by comparing
                // IniGoodsStockQTY_ID with goodsorder.
                sql = @"SELECT dbo.F_RoundQty(qty) AS baseqty, goodsorder AS id ,dbo.F_RoundQty(qty) as Qty, dbo.F_RoundPrice(costPrice) as costPrice
,dbo.F_RoundTotal(costTotal) as costTotal FROM Ini_main_GoodsStocks WHERE pid=@pid AND kid=@kid";
                var Up_Detaillist = db.Query<IniStockFIFO_1DetailOutputEntity>(sql, parameters).ToList();
                GoodsDetail.FIFO_1_Detail = Up_Detaillist;

                sql = "SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE a.PID=@PID AND a.KID=@KID AND a.state = 1";
                List<SerialOutputEntity> Serial = db.Query<SerialOutputEntity>(sql, parameters).ToList();
                string strid = string.Empty;
                string strid1 = string.Empty;
                string serialText = string.Empty;
                string remarks1Text = string.Empty;
                string remarks2Text = string.Empty;
                if (ifShowSerialPanel(PID))
                {
                    if (Up_Detaillist != null && Serial != null && Serial.Count > 0)
                    {
                        // The grouping works as in GetData_Weight but over FIFO_1_Detail;
                        // PublicEntity is never filled on this path.
                        if (GoodsDetail.FIFO_1_Detail.Count > 0)
                        {
                            foreach (IniStockFIFO_1DetailOutputEntity gd in GoodsDetail.FIFO_1_Detail)
                            {
                                int gid = gd.ID;
                                strid = gid.ToString();
                                if (strid1 == "")
                                {
                                    strid1 = strid;
                                }
                                serialText = string.Empty;
                                remarks1Text = string.Empty;
                                remarks2Text = string.Empty;
                                for (int j = 0; j < Serial.Count; j++)
                                {
                                    if (strid == Serial[j].IniGoodsStockQTY_ID.ToString() || (strid == strid1 && Serial[j].IniGoodsStockQTY_ID == 0))
                                    {
                                        serialText = serialText + Serial[j].Serial.ToString() + "я";
                                        remarks1Text = remarks1Text + Serial[j].Remarks1.ToString() + "я";
                                        remarks2Text = remarks2Text + Serial[j].Remarks2.ToString() + "я";
                                    }
                                }
                                gd.Serial = serialText;
                                gd.Remarks1 = remarks1Text;
                                gd.Remarks2 = remarks2Text;
                                gd.HasSerial = (string.IsNullOrEmpty(gd.Serial) == true) ? "" : "√";
                            }

                        }
                        else
                        {
                            IniStockFIFO_1DetailOutputEntity gd = new IniStockFIFO_1DetailOutputEntity();
                            serialText = string.Empty;
                            remarks1Text = string.Empty;
                            remarks2Text = string.Empty;
                            for (int j = 0; j < Serial.Count; j++)
                            {
                                serialText = serialText + Serial[j].Serial.ToString() + "я";
                                remarks1Text = remarks1Text + Serial[j].Remarks1.ToString() + "я";
                                remarks2Text = remarks2Text + Serial[j].Remarks2.ToString() + "я";
                            }
                            gd.Serial = serialText;
                            gd.Remarks1 = remarks1Text;
                            gd.Remarks2 = remarks2Text;
                            gd.HasSerial = (string.IsNullOrEmpty(gd.Serial) == true) ? "" : "√";
                            GoodsDetail.FIFO_1_Detail.Add(gd);
                        }
                    }
                }
            }
            return GoodsDetail;
        }
        /// <summary>
        /// True whenever cargo-space management is on. Otherwise it is true only when free items
        /// are enabled and the product's ItemTypeid joins an item type above 0. The query runs on
        /// db's transaction.
        /// </summary>
        public bool GoodsNoCargoItemEnable(IDbContext db, int pid)//不使用库位 启用自由项
        {
            bool result = false;
            if (UserConfigSetting.mngcargospace == false && UserConfigSetting.IsFreeItem)//未启用库位管理
            {
                string sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                DataTable rechecs = db.QueryDataTable(sql, new { pid = pid }, db.Transaction);
                if (rechecs != null && rechecs.Rows.Count > 0)
                {
                    result = true;
                }
            }
            // When mngcargospace is set, the check above is skipped and result stays false, so
            // this OR supplies the cargo-space case.
            return UserConfigSetting.mngcargospace | result;
        }

        /// <summary>
        /// Reads the warehouse's AllowNegativeStock flag. A missing warehouse row yields true, and
        /// only a stored value that converts to false yields false.
        /// </summary>
        public bool AllowNegativeStock(IDbContext db, int KID)//允许负库存
        {
            bool result = true;
            DataTable checks = db.QueryDataTable("SELECT AllowNegativeStock FROM bas_stock WHERE kid=@kid", new { kid = KID }, db.Transaction);
            if (checks != null && checks.Rows.Count > 0)
            {
                if (!Convert.ToBoolean(checks.Rows[0]["AllowNegativeStock"]))
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
