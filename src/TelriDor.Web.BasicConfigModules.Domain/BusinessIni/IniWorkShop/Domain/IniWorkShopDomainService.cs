/*
 * Loads and saves the opening stock of one product (PID) in one workshop (WID), picking a path by
 * a costing-method code. setCost has to run first, because both Save and LoadBill branch on the
 * Costing value it sets. Save creates a context and begins a transaction, then stores the context
 * and the entity in instance properties that SaveCore reads. It runs the routine chosen by
 * Costing, then commits, or rolls back on any exception. LoadBill picks one of three GetData
 * queries, and each opens its own context to read a header row, detail rows and serial rows. When
 * ifShowSerialPanel allows, the serials are joined onto the detail rows as 'я'-delimited strings.
 * Because Costing, IDbContext and IniWorkShopEntity live on the instance, each call overwrites the
 * values left by an earlier call.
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
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain
{
    /// <summary>
    /// 按工序管理期初库存的服务类实现！
    /// </summary> 
    internal class IniWorkShopDomainService : IIniWorkShopDomainService, ITransientDependency
    {
        /// <summary>
        /// Context created by Save and held for the length of the save, so that SaveCore runs its
        /// stored procedure inside the same transaction; the using in Save disposes it, but this
        /// property still refers to it afterwards.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Entity being saved, set by Save before the save routine runs; SaveCore writes Qty and
        /// may rewrite CostPrice on this object, so the caller's instance is changed.
        /// </summary>
        protected IniWorkShopEntity IniWorkShopEntity { get; set; }

        /// <summary>
        /// Every load and save path creates its own context from this factory; ifShowSerialPanel
        /// instead resolves a factory from the container for each of its lookups.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Defaults to the container's log; in this class it is written only when the stored
        /// procedure in SaveCore fails.
        /// </summary>
        public ILogger Logger { get; set; } = FrameWorks.IocInstance.Log;


        /// <summary>
        /// The factory is the only dependency injected; the logger and the user and config settings
        /// come from static sources.
        /// </summary>
        public IniWorkShopDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        protected List<IniWorkShopEntity> listIniWorkShopEntity { get; set; }

        /// <summary>
        /// Costing code read by Save and LoadBill; setCost fills it from the global setting, or
        /// from the product row when the global value is 4.
        /// </summary>
        protected int Costing { get; set; }

        /// <summary>
        /// 获得计价方法
        /// </summary>
        /// <param name="db"></param>
        /// <param name="PID"></param>
        private void setCost(IDbContext db, int PID)
        {
            // The global value wins unless it is 4; in that case the product's own costingmethod
            // column replaces it.
            Costing = UserConfigSetting.Costing;

            //按品种厂商计价
            if (Costing == 4)
            {
                // The query joins the context's current transaction through the IORMContext cast,
                // so in Save it sees uncommitted work; if no bas_ptype row matches the PID,
                // costTest is null and reading costingmethod on the next line throws.
                dynamic costTest = db.QueryFirstOrDefault($"select costingmethod from bas_ptype where pid=@pid", new { pid = PID }, ((IORMContext)db).Transaction);
                Costing = costTest.costingmethod;
            }
        }


        /// <summary>
        /// Returns a success result, or the HandleResult carried by a BillHandleResultException;
        /// any other exception propagates after rollback. rate is handed only to the FIFO and
        /// manual routines.
        /// </summary>
        public BillHandleResult Save(IniWorkShopEntity entity, decimal rate)
        {
            // A null entity is rejected before any context or transaction is opened.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            using IDbContext db = IDbContext = DbContextFacotry.Create();
            // The using declaration disposes the context when the method exits, which is after
            // Commit or Rollback has run.
            IDbContext.BeginTransaction();
            try
            {
                // The per-product costing lookup runs on the transactional context, so it sees the
                // same data the save will write.
                setCost(IDbContext, entity.PID);
                // Must be assigned before the save routines run, because they read the entity from
                // this property rather than from a parameter.
                IniWorkShopEntity = entity;
                // Codes 0 and 2 go through SaveCore, 1 through a FIFO routine and 3 through
                // SaveCoreManually; any other code runs no routine, yet the transaction still
                // commits and the success result is returned.
                if (Costing == 0 || Costing == 2) SaveCore();
                if (Costing == 1)
                {
                    // FIFOStyle 2 selects SaveCoreFIFO; every other FIFOStyle value, including 0,
                    // selects SaveCoreFIFO1.
                    if (entity.FIFOStyle == 2)
                        SaveCoreFIFO(rate);
                    else
                        SaveCoreFIFO1(rate);
                }
                if (Costing == 3) SaveCoreManually(rate);
                // Reached only if the chosen routine returned without throwing, so partial writes
                // are never committed.
                IDbContext.Commit();
            }
            catch (BillHandleResultException ex)
            {
                // SaveCore reports stored-procedure failures with this exception type, so such
                // failures end here as a rollback plus a returned result, not as a thrown error.
                IDbContext.Rollback();
                return ex.HandleResult;
            }
            catch (Exception ex)
            {
                // Unexpected errors, such as a null string field being trimmed in SaveCore, also
                // undo the transaction before being rethrown.
                IDbContext.Rollback();
                throw ex;
            }

            // The success message is built here rather than by the routines, so it is returned for
            // every code that reaches Commit.
            return new BillHandleResult
            {
                Type = MsgType.WithOk,
                Message = "保存成功！"
            };
        }

        /// <summary>
        /// 获取初始化库存单据的信息
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="WID"></param>
        /// <returns></returns>
        public IniWorkShopOutputEntity LoadBill(int PID, int WID)
        {
            using IDbContext db = DbContextFacotry.Create();
            // Stays as this empty entity when Costing is not 0 to 3, for example a per-product
            // costingmethod of 5.
            IniWorkShopOutputEntity SmallEntity = new IniWorkShopOutputEntity();//通用-单据实体(一条)
            // The lookup uses this short-lived context, but each GetData method opens its own
            // context rather than reusing db.
            setCost(db, PID);
            // Codes 0, 2 and 3 share the weighted query, so manually priced products load the same
            // shape as weighted ones.
            if (Costing == 0 || Costing == 2 || Costing == 3) SmallEntity = GetData_Weight(PID, WID);
            if (Costing == 1) //先进先出
            {
                // The item-type check decides the FIFO shape: with an item type, detail rows come
                // from the quantity table (GetData_FIFO); without one, rows come from the stock
                // table, one per goodsorder (GetData_FIFO1).
                if (GoodsNoCargoItemEnable(db, PID))
                    SmallEntity = GetData_FIFO(PID, WID);
                else
                    SmallEntity = GetData_FIFO1(PID, WID);

            }

            return SmallEntity;
        }

        #region 获取期初库存的原内容

        /// <summary>
        /// 加权计价核心 MV
        /// </summary>
        private void SaveCore()
        {
            // These names become the columns of the table passed as @tb; Columns.Add(string)
            // creates string-typed columns, so each value is stored as text.
            string[] Str = { "Qty", "GoodsNumber", "ItemId", "FloatQty", "Serial", "Remarks1", "Remarks2", "ProduceDate",
                "Validdate" };
            DataTable dtCostTotalPrecision = new DataTable();
            foreach (string s in Str)
            {
                dtCostTotalPrecision.Columns.Add(s);
            }
            // qty accumulates BaseQty over every detail row and becomes the header quantity;
            // baseqty holds the current row's value.
            decimal qty = default;
            decimal baseqty = default;
            // Each detail row is copied into the table; a null GoodsNumber, Serial, Remarks or
            // date string fails on Trim outside the try below, so Save rolls back and rethrows.
            foreach (IniWorkShopDetailEntity restInstoEntity in IniWorkShopEntity.PublicEntity)
            {
                DataRow dr = dtCostTotalPrecision.NewRow();
                // Filled with the entered Qty but overwritten with BaseQty a few lines below, so
                // the procedure receives base-unit quantities.
                dr["Qty"] = restInstoEntity.Qty;
                dr["GoodsNumber"] = restInstoEntity.GoodsNumber.Trim();
                dr["ItemId"] = restInstoEntity.ItemID;
                dr["FloatQty"] = restInstoEntity.FloatQty;
                dr["Serial"] = restInstoEntity.Serial.Trim();
                dr["Remarks1"] = restInstoEntity.Remarks1.Trim();
                dr["Remarks2"] = restInstoEntity.Remarks2.Trim();
                dr["ProduceDate"] = restInstoEntity.ProduceDate.Trim();
                dr["Validdate"] = restInstoEntity.ValidDate.Trim();

                baseqty = restInstoEntity.BaseQty;

                dr["Qty"] = baseqty;
                // Example: detail rows with BaseQty 3 and 2 give qty 5, which then replaces the
                // header Qty.
                qty += baseqty;
                dtCostTotalPrecision.Rows.Add(dr);

            }
            // With no detail rows the header Qty, CostPrice and CostTotal are passed through as
            // supplied.
            if (dtCostTotalPrecision.Rows.Count > 0)
            {
                IniWorkShopEntity.Qty = qty;
                decimal costPrice = IniWorkShopEntity.CostPrice;
                if (AllowNegativeStock(IDbContext, IniWorkShopEntity.WID) && qty == 0)
                {

                }
                else
                if (costPrice != 0 && qty != 0)
                {

                    // Compared as strings, so scale counts: a ToTotal result of 9.99 against a
                    // CostTotal of 10 differs and triggers the recompute.
                    if ((qty * costPrice).ToTotal().ToString() !=
                        IniWorkShopEntity.CostTotal.ToString())
                    {
                        // Example: CostTotal 10 over qty 3 gives a CostPrice of 3.3333…, which is
                        // then sent as @price unrounded.
                        IniWorkShopEntity.CostPrice = IniWorkShopEntity.CostTotal / qty;
                    }
                }
            }
            try
            {
                // SID comes from the current user settings; the other scalars come from the header
                // after the adjustments above.
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@SID", UserInfoSetting.SID);
                dbParameters.Add("@PID", IniWorkShopEntity.PID);
                dbParameters.Add("@WID", IniWorkShopEntity.WID);
                dbParameters.Add("@qty", IniWorkShopEntity.Qty);
                dbParameters.Add("@price", IniWorkShopEntity.CostPrice);
                dbParameters.Add("@total", IniWorkShopEntity.CostTotal);
                dbParameters.Add("@tb", dtCostTotalPrecision);
                // The procedure runs in Save's transaction through the IORMContext cast, so it
                // commits or rolls back with the rest of the save.
                IDbContext.Execute("Gp_InsertGoodsInitMV_WorkShop", dbParameters, ((IORMContext)IDbContext).Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                // The exception is logged before ThrowError is called with a failure message;
                // Save's first catch handles BillHandleResultException, returning its result after
                // rollback.
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "保存失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 先进先出 核心
        /// </summary>
        /// <param name="rate"></param>
        private void SaveCoreFIFO(decimal rate)
        {
        }

        /// <summary>
        /// 先进先出-保存
        /// </summary>
        /// <param name="rate"></param>
        private void SaveCoreFIFO1(decimal rate)
        {
        }

        /// <summary>
        /// 手工计价或先进先出为手工输入计价时调用的方法
        /// </summary>
        /// <param name="rate"></param>
        private void SaveCoreManually(decimal rate)
        {
        }

        /// <summary>
        /// 判断是否出现序列号层
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        private bool ifShowSerialPanel(int pid)
        {
            // Decides whether the GetData methods attach serial strings; each flag below starts
            // false and is set only when its config switch is on and the product row matches.
            bool showSerial = false;
            bool useItemDate = false;
            bool useItem = false;
            int costingmethod = 0;
            // Reads the product's own costingmethod and does not consult the global Costing
            // setting, so this check can branch differently from setCost.
            string sqlCol1 = "SELECT CostingMethod FROM bas_ptype WHERE pid=@pId ";

            // Every lookup here opens a separate context from a container-resolved factory,
            // outside any context the caller holds.
            using (IDbContext dbCol1 = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters db = new SqlDbParameters();
                db.Add("@pId", pid);
                costingmethod = dbCol1.QueryFirstOrDefault<int>(sqlCol1, db);
            }

            bool ifUseItem = false;
            // ifUseItem becomes true only when serial management is on and the product row has
            // IfSerial=1.
            if (UserConfigSetting.mngSerial)
            {
                sqlCol1 = $"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (IDbContext dbCol1 = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters db = new SqlDbParameters();
                    db.Add("@pId", pid);
                    ifUseItem = dbCol1.QueryFirstOrDefault(sqlCol1, db) != null;
                }
            }
            // useItemDate becomes true only when goods numbers are enabled and the product has
            // IfUseGoodsNum=1.
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                sqlCol1 = $"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (IDbContext dbCol1 = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters db = new SqlDbParameters();
                    db.Add("@pId", pid);
                    useItemDate = dbCol1.QueryFirstOrDefault(sqlCol1, db) != null;
                }
            }
            // useItem uses the same item-type test as GoodsNoCargoItemEnable: the product's
            // ItemTypeid must join an item type with an id above 0.
            if (UserConfigSetting.IsFreeItem)
            {
                sqlCol1 = $"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (IDbContext dbCol1 = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters db = new SqlDbParameters();
                    db.Add("@pId", pid);
                    useItem = dbCol1.QueryFirstOrDefault(sqlCol1, db) != null;
                }
            }


            // With the serial feature switched off, nothing else is consulted and the result is
            // false.
            if (!UserConfigSetting.SerialNumberFunction)
            {
                showSerial = false;
            }
            else
            {
                // All three branches require mngSerial, ifUseItem and serialRelation; codes 0 and
                // 2 also need a produce date, valid date, goods number or item type, code 1 needs
                // an item type, and any other code yields false. Example: code 1 with every switch
                // on but no item type gives false.
                switch (costingmethod)
                {
                    case 0:
                    case 2:
                        {
                            if (UserConfigSetting.mngSerial)
                            {
                                if (ifUseItem)
                                {
                                    if (UserConfigSetting.serialRelation)
                                    {
                                        if (UserConfigSetting.IfUseProduceDate || (UserConfigSetting.IfUseValidDate || (useItemDate || useItem)))
                                        {
                                            showSerial = true;
                                        }
                                        else
                                        {
                                            showSerial = false;
                                        }
                                        
                                    }
                                    else
                                    {
                                        showSerial = false;
                                    }
                                }
                                else
                                {
                                    showSerial = false;
                                }
                            }
                            else
                            {
                                showSerial = false;
                            }
                        }

                        break;
                    case 1:
                        {
                            if (UserConfigSetting.mngSerial)
                            {
                                if (ifUseItem)
                                {
                                    if (UserConfigSetting.serialRelation)
                                    {
                                        if (useItem)
                                        {
                                            showSerial = true;
                                        }
                                        else
                                        {
                                            showSerial = false;
                                        }
                                    }
                                    else
                                    {
                                        showSerial = false;
                                    }
                                }
                                else
                                {
                                    showSerial = false;
                                }
                            }
                            else
                            {
                                showSerial = false;
                            }

                        }
                        break;
                    case 3:
                        {
                            if ((UserConfigSetting.mngSerial) == false)
                            {
                                showSerial = false;
                            }
                            else
                            {
                                if (ifUseItem)
                                {
                                    if (UserConfigSetting.serialRelation)
                                    {
                                        showSerial = true;
                                    }
                                    else
                                    {
                                        showSerial = false;
                                    }
                                }
                                else
                                {
                                    showSerial = false;
                                }
                            }
                        }
                        break;
                }
            }


            return showSerial;
        }

        #endregion

        #region 查询方法：加权计价、辅助核算、先进先出计价、先进先出计价_辅助核算

        /// <summary>
        /// 1获取加权计价的期初库存的商品数据
        /// </summary>
        /// <returns></returns>
        private IniWorkShopOutputEntity GetData_Weight(int PID,int WID)
        {
            // Replaced by the query result below; if no bas_ptype row matches PID, FirstOrDefault
            // returns null and assigning PublicEntity throws.
            IniWorkShopOutputEntity ASmallEntity = new IniWorkShopOutputEntity();

            using IDbContext db = DbContextFacotry.Create();

            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@PID", PID);
            dbParameters.Add("@WID", WID);
            string sqlCol = "";
            //取商品多行中的第一行的数据
            sqlCol = $"SELECT a.usefullifeday, a.serialcount, a.ifserial, a.usercode,a.fullname,A1.ProducingArea,c.fullname as unitename" +
                    $",CASE WHEN b.wid=@wid THEN dbo.F_RoundQty(b.qty) ELSE 0 END AS qty,CASE WHEN b.wid=@wid THEN dbo.F_RoundPrice(b.costprice) ELSE 0 END AS costprice" +
                    $",CASE WHEN b.wid=@wid THEN dbo.F_RoundTotal( b.costtotal) ELSE 0 END AS costtotal  " +
                    $"FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID LEFT JOIN Bas_WorkShop k ON 1=1 LEFT JOIN Ini_Main_GoodsStocks_WorkShop b ON a.pid=b.pid AND k.wid=b.wid " +
                    $"LEFT JOIN bas_Ptype_Unit c ON a.baseunitid=c.uid " +
                    $"WHERE a.pid=@pid  AND k.WID=@wid ";
            ASmallEntity = db.Query<IniWorkShopOutputEntity>(sqlCol, dbParameters).FirstOrDefault();
            // Detail rows from the quantity table; 'я' in item names becomes '/', so item names
            // never contain the character that separates the joined serial values, and costtotal
            // is computed from qty*CostPrice rather than read from storage.
            sqlCol = "SELECT dbo.F_RoundPrice(a.costprice) costprice,p.IsService,p.ifserial,a.id, dbo.F_RoundQty(a.qty) AS baseqty,a.itemid,REPLACE(B.FULLNAME,'я','/') AS itemname,a.goodsnumber,dbo.F_RoundQty(a.qty) as qty,dbo.F_RoundQty(a.FloatQty) as FloatQty" +
                ",a.producedate,a.validdate" +
                $",dbo.F_RoundTotal(a.qty*a.CostPrice) AS costtotal FROM" +
                $" Ini_Main_GoodsStocks_Qty_WorkShop a left join bas_ptype p on a.pid=p.pid" +
                " LEFT JOIN Bas_PType_Item b ON a.ItemId=b.ItemId  " +
                $" WHERE a.PID=@PID AND a.WID=@wid";
            IEnumerable<IniWorkShopDetailOutputEntity> publicIniWorkShopDetailEntityList = db.Query<IniWorkShopDetailOutputEntity>(sqlCol, dbParameters);

            List<IniWorkShopDetailOutputEntity> list = publicIniWorkShopDetailEntityList.ToList();
            ASmallEntity.PublicEntity = list;

            #region 获取序列号信息

            //获取序列号层的信息（id不同表示换行）
            sqlCol = "SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE" +
                             " a.PID=@PID AND a.WID=@wid AND a.state =50";
            List<SerialOutputEntity> sequenceList = db.Query<SerialOutputEntity>(sqlCol, dbParameters).ToList();

            string IndexIDT = string.Empty;
            string IndexIDTNext = string.Empty;
            string resultCol1 = string.Empty;
            string resultCol2 = string.Empty;
            string resultCol3 = string.Empty;
            if (ifShowSerialPanel(PID))
                if (list != null && sequenceList != null)
                    if (sequenceList.Count > 0)
                    {
                        // With no detail rows, a single synthetic row carries every serial, so
                        // serials still appear on the bill.
                        if (ASmallEntity.PublicEntity.Count <= 0)//无单据明细有序列号层，批号，日期等一行
                        {
                            IniWorkShopDetailOutputEntity gvMasterContent = new IniWorkShopDetailOutputEntity();
                            resultCol1 = string.Empty;
                            resultCol2 = string.Empty;
                            resultCol3 = string.Empty;
                            // Each value gets a trailing 'я', so three serials A, B, C become
                            // "AяBяCя"; a null Serial or Remarks throws here.
                            for (int m = 0; m < sequenceList.Count; m++)
                            {
                                resultCol1 += sequenceList[m].Serial.ToString() + "я";
                                resultCol2 += sequenceList[m].Remarks1.ToString() + "я";
                                resultCol3 += sequenceList[m].Remarks2.ToString() + "я";
                            }
                            gvMasterContent.Serial = resultCol1;
                            gvMasterContent.Remarks1 = resultCol2;
                            gvMasterContent.Remarks2 = resultCol3;
                            gvMasterContent.HasSerial = !string.IsNullOrEmpty(gvMasterContent.Serial) ? "√" : "";
                            ASmallEntity.PublicEntity.Add(gvMasterContent);
                        }
                        else
                        {
                            // IndexIDTNext is fixed to the first row's ID, so serials with
                            // IniGoodsStockQTY_ID 0 go to that row (and to any later row sharing
                            // its ID). Example: rows 7 and 9 with serials (A,7), (B,0), (C,9) give
                            // row 7 "AяBя" and row 9 "Cя".
                            foreach (IniWorkShopDetailOutputEntity row in ASmallEntity.PublicEntity)
                            {
                                IndexIDT = row.ID.ToString();
                                if (IndexIDTNext == "") { IndexIDTNext = IndexIDT; }
                                resultCol1 = string.Empty;
                                resultCol2 = string.Empty;
                                resultCol3 = string.Empty;
                                for (int i = 0; i < sequenceList.Count; i++)
                                {
                                    if (IndexIDT == sequenceList[i].IniGoodsStockQTY_ID.ToString() || (IndexIDT == IndexIDTNext && (sequenceList[i].IniGoodsStockQTY_ID == 0)))
                                    {
                                        resultCol1 += sequenceList[i].Serial.ToString() + "я";
                                        resultCol2 += sequenceList[i].Remarks1.ToString() + "я";
                                        resultCol3 += sequenceList[i].Remarks2.ToString() + "я";
                                    }
                                }
                                row.Serial = resultCol1;
                                row.Remarks1 = resultCol2;
                                row.Remarks2 = resultCol3;
                                // The check mark flags rows with at least one serial; rows without
                                // a match get empty strings, not null.
                                row.HasSerial = !string.IsNullOrEmpty(row.Serial) ? "√" : "";
                            }
                        }

                    }
            #endregion

            return ASmallEntity;
        }

        /// <summary>
        /// 1获取先进先出的期初库存的商品数据
        /// </summary>
        /// <returns></returns>
        private IniWorkShopOutputEntity GetData_FIFO(int PID, int WID)
        {
            // Same header query as the weighted path; a missing product row again leaves this null
            // and the next assignment throws.
            IniWorkShopOutputEntity ASmallEntity = new IniWorkShopOutputEntity();

            using IDbContext db = DbContextFacotry.Create();

            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@PID", PID);
            dbParameters.Add("@wid", WID);
            string sqlCol = "";
            //取商品多行中的第一行的数据
            sqlCol = $"SELECT a.usefullifeday, a.serialcount, a.ifserial, a.usercode,a.fullname,A1.ProducingArea,c.fullname as unitename" +
                    $",CASE WHEN b.wid=@wid THEN dbo.F_RoundQty(b.qty) ELSE 0 END AS qty,CASE WHEN b.wid=@wid THEN dbo.F_RoundPrice(b.costprice) ELSE 0 END AS costprice" +
                    $",CASE WHEN b.wid=@wid THEN dbo.F_RoundTotal( b.costtotal) ELSE 0 END AS costtotal  " +
                    $"FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID LEFT JOIN Bas_WorkShop k ON 1=1 LEFT JOIN Ini_Main_GoodsStocks_WorkShop b ON a.pid=b.pid AND k.wid=b.wid " +
                    $"LEFT JOIN bas_Ptype_Unit c ON a.baseunitid=c.uid " +
                    $"WHERE a.pid=@pid  AND k.wid=@wid ";
            ASmallEntity = db.Query<IniWorkShopOutputEntity>(sqlCol, dbParameters).FirstOrDefault();
            // FIFO_Up_Detail holds the raw stored quantity, price and total for this workshop,
            // read without the rounding functions the other queries use.
            sqlCol = $"SELECT qty,COSTPRICE,COSTTOTAL FROM Ini_Main_GoodsStocks_WorkShop WHERE PID=@PID AND WID=@wid";
            List<IniWorkShopFIFO_Up_DetailOutputEntity> publicIniWorkShopDetailEntityList = db.Query<IniWorkShopFIFO_Up_DetailOutputEntity>(sqlCol, dbParameters).ToList();
            ASmallEntity.FIFO_Up_Detail = publicIniWorkShopDetailEntityList;

            // Detail rows carry quantities and item data only; the cost figures come from
            // FIFO_Up_Detail above.
            sqlCol = $"SELECT a.id, dbo.F_RoundQty(a.qty) AS baseqty,a.itemid,REPLACE(B.FULLNAME,'я','/') AS itemname,a.goodsnumber,dbo.F_RoundQty(a.qty) as qty,dbo.F_RoundQty(a.floatqty) as floatqty" +
                ",a.producedate,a.validdate" +
                $" FROM Ini_Main_GoodsStocks_Qty_WorkShop a LEFT JOIN Bas_PType_Item b ON a.ItemId=b.ItemId" +
                $"  WHERE a.pid=@PID AND a.WID=@wid";
            List<IniWorkShopDetailOutputEntity> publicIniWorkShopDetailEntityList1 = db.Query<IniWorkShopDetailOutputEntity>(sqlCol, dbParameters).ToList();
            ASmallEntity.PublicEntity = publicIniWorkShopDetailEntityList1;

            #region 获取序列号信息

            //获取序列号层的信息（id不同表示换行）
            sqlCol = "SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE" +
                             " a.PID=@PID AND a.WID=@wid AND a.state =50";
            List<SerialOutputEntity> sequenceList = db.Query<SerialOutputEntity>(sqlCol, dbParameters).ToList();

            string IndexIDT = string.Empty;
            string IndexIDTNext = string.Empty;
            string resultCol1 = string.Empty;
            string resultCol2 = string.Empty;
            string resultCol3 = string.Empty;
            // The serial merge matches the weighted path, including the rule that unlinked serials
            // go to the first detail row.
            if (ifShowSerialPanel(PID))
                if (publicIniWorkShopDetailEntityList != null && sequenceList != null)
                    if (sequenceList.Count > 0)
                    {
                        if (ASmallEntity.PublicEntity.Count <= 0)//无单据明细有序列号层，批号，日期等一行
                        {
                            IniWorkShopDetailOutputEntity gvMasterContent = new IniWorkShopDetailOutputEntity();
                            resultCol1 = string.Empty;
                            resultCol2 = string.Empty;
                            resultCol3 = string.Empty;
                            for (int m = 0; m < sequenceList.Count; m++)
                            {
                                resultCol1 += sequenceList[m].Serial.ToString() + "я";
                                resultCol2 += sequenceList[m].Remarks1.ToString() + "я";
                                resultCol3 += sequenceList[m].Remarks2.ToString() + "я";
                            }
                            gvMasterContent.Serial = resultCol1;
                            gvMasterContent.Remarks1 = resultCol2;
                            gvMasterContent.Remarks2 = resultCol3;
                            gvMasterContent.HasSerial = !string.IsNullOrEmpty(gvMasterContent.Serial) ? "√" : "";
                            ASmallEntity.PublicEntity.Add(gvMasterContent);
                        }
                        else
                        {
                            foreach (IniWorkShopDetailOutputEntity row in ASmallEntity.PublicEntity)
                            {
                                IndexIDT = row.ID.ToString();
                                if (IndexIDTNext == "") { IndexIDTNext = IndexIDT; }
                                resultCol1 = string.Empty;
                                resultCol2 = string.Empty;
                                resultCol3 = string.Empty;
                                for (int i = 0; i < sequenceList.Count; i++)
                                {
                                    if (IndexIDT == sequenceList[i].IniGoodsStockQTY_ID.ToString() || (IndexIDT == IndexIDTNext && (sequenceList[i].IniGoodsStockQTY_ID == 0)))
                                    {
                                        resultCol1 += sequenceList[i].Serial.ToString() + "я";
                                        resultCol2 += sequenceList[i].Remarks1.ToString() + "я";
                                        resultCol3 += sequenceList[i].Remarks2.ToString() + "я";
                                    }
                                }
                                row.Serial = resultCol1;
                                row.Remarks1 = resultCol2;
                                row.Remarks2 = resultCol3;
                                row.HasSerial = !string.IsNullOrEmpty(row.Serial) ? "√" : "";
                            }
                        }

                    }
            #endregion

            return ASmallEntity;
        }

        /// <summary>
        /// 1获取先进先出的期初库存的商品数据
        /// </summary>
        /// <returns></returns>
        private IniWorkShopOutputEntity GetData_FIFO1(int PID, int WID)
        {
            // The header row has no stock figures; floatqty is the sum of rounded floatqty over
            // this product's quantity rows in the workshop, and is null when there are none.
            IniWorkShopOutputEntity ASmallEntity = new IniWorkShopOutputEntity();

            using IDbContext db = DbContextFacotry.Create();

            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@PID", PID);
            dbParameters.Add("@wid", WID);
            string sqlCol = "";
            //取商品多行中的第一行的数据
            sqlCol = $"SELECT TOP 1  a.serialcount, a.ifserial, a.usercode,a.usercode,a.usercode,a.fullname,A1.ProducingArea,b.fullname as unitename,\n" +
                        $"(SELECT SUM(dbo.F_RoundQty(floatqty)) FROM Ini_Main_GoodsStocks_Qty_WorkShop WHERE pid=@pid AND WID=@wid) as floatqty\n" +
                        $"FROM bas_ptype a LEFT JOIN Bas_PType_Assist A1 ON A.PID=A1.PID LEFT JOIN bas_Ptype_Unit b ON a.baseunitid=b.uid WHERE a.pid=@pid ";
            ASmallEntity = db.Query<IniWorkShopOutputEntity>(sqlCol, dbParameters).FirstOrDefault();
            // goodsorder is aliased as id, so the serial matching below compares
            // IniGoodsStockQTY_ID against goodsorder values, not against quantity-table ids.
            sqlCol = $"SELECT dbo.F_RoundQty(qty) AS baseqty, goodsorder AS id ,dbo.F_RoundQty(qty) as Qty, dbo.F_RoundPrice(costPrice) as costPrice\n" +
                        $",dbo.F_RoundTotal(costTotal) as costTotal FROM Ini_Main_GoodsStocks_WorkShop WHERE pid=@pid AND WID=@wid";
            List<IniWorkShopFIFO_1DetailOutputEntity> publicIniWorkShopDetailEntityList = db.Query<IniWorkShopFIFO_1DetailOutputEntity>(sqlCol, dbParameters).ToList();
            ASmallEntity.FIFO_1_Detail = publicIniWorkShopDetailEntityList;

            #region 获取序列号信息

            //获取序列号层的信息（id不同表示换行）
            sqlCol = "SELECT a.id,a.serial,A.Remarks1,A.Remarks2,IniGoodsStockQTY_ID FROM Main_InitPtypeSerial a WHERE" +
                             " a.PID=@PID AND a.WID=@wid AND a.state =50";
            List<SerialOutputEntity> sequenceList = db.Query<SerialOutputEntity>(sqlCol, dbParameters).ToList();

            string IndexIDT = string.Empty;
            string IndexIDTNext = string.Empty;
            string resultCol1 = string.Empty;
            string resultCol2 = string.Empty;
            string resultCol3 = string.Empty;
            if (ifShowSerialPanel(PID))
                if (publicIniWorkShopDetailEntityList != null && sequenceList != null)
                    if (sequenceList.Count > 0)
                    {
                        // The branch order is reversed from the other two loaders, but the outcome
                        // is the same: serials are matched per row, or all go onto one synthetic
                        // row when no stock rows exist.
                        if (ASmallEntity.FIFO_1_Detail.Count > 0)
                        {
                            foreach (IniWorkShopFIFO_1DetailOutputEntity row in ASmallEntity.FIFO_1_Detail)
                            {
                                IndexIDT = row.ID.ToString();
                                if (IndexIDTNext == "") { IndexIDTNext = IndexIDT; }
                                resultCol1 = string.Empty;
                                resultCol2 = string.Empty;
                                resultCol3 = string.Empty;
                                for (int i = 0; i < sequenceList.Count; i++)
                                {
                                    if (IndexIDT == sequenceList[i].IniGoodsStockQTY_ID.ToString() || (IndexIDT == IndexIDTNext && (sequenceList[i].IniGoodsStockQTY_ID == 0)))
                                    {
                                        resultCol1 += sequenceList[i].Serial.ToString() + "я";
                                        resultCol2 += sequenceList[i].Remarks1.ToString() + "я";
                                        resultCol3 += sequenceList[i].Remarks2.ToString() + "я";
                                    }
                                }
                                row.Serial = resultCol1;
                                row.Remarks1 = resultCol2;
                                row.Remarks2 = resultCol3;
                                row.HasSerial = !string.IsNullOrEmpty(row.Serial) ? "√" : "";
                            }
                        }
                        else
                        {
                            IniWorkShopFIFO_1DetailOutputEntity gvMasterContentFIFO = new IniWorkShopFIFO_1DetailOutputEntity();
                            resultCol1 = string.Empty;
                            resultCol2 = string.Empty;
                            resultCol3 = string.Empty;
                            for (int m = 0; m < sequenceList.Count; m++)
                            {
                                resultCol1 += sequenceList[m].Serial.ToString() + "я";
                                resultCol2 += sequenceList[m].Remarks1.ToString() + "я";
                                resultCol3 += sequenceList[m].Remarks2.ToString() + "я";
                            }
                            gvMasterContentFIFO.Serial = resultCol1;
                            gvMasterContentFIFO.Remarks1 = resultCol2;
                            gvMasterContentFIFO.Remarks2 = resultCol3;
                            gvMasterContentFIFO.HasSerial = !string.IsNullOrEmpty(gvMasterContentFIFO.Serial) ? "√" : "";
                            ASmallEntity.FIFO_1_Detail.Add(gvMasterContentFIFO);
                        }
                    }
            #endregion

            return ASmallEntity;
        }

        #endregion

        #region 私有函数


        /// <summary>
        /// True only when the free-item setting is on and the product's item type exists with an id
        /// above 0; the query runs in db's current transaction.
        /// </summary>
        public bool GoodsNoCargoItemEnable(IDbContext db,int pid)
        {
            bool resultValue = false;
            if (UserConfigSetting.IsFreeItem)
            {
                string sql = $"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                DataTable dt = db.QueryDataTable(sql, new { pid = pid }, ((IORMContext)db).Transaction);
                if (dt != null && dt.Rows.Count > 0)
                {
                    resultValue = true;
                }
            }
            return resultValue;
        }

        public bool AllowNegativeStock(IDbContext db, int WID)
        {
            bool resultValue = false;
            return resultValue;
        }




        #endregion

    }
}
