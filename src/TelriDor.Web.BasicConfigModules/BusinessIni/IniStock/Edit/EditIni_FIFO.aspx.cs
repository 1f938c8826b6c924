/*
 * Backs a page for editing the opening stock of one product (PID) in one warehouse (KID), both
 * read from page parameters. Initialize loads the bill through the injected app service, then puts
 * display flags, unit lists and serial info into Context for the page to use. The web methods
 * answer calls from the page: serial display and duplicate checks, negative stock, unit rate,
 * float number and saving. Each database helper opens its own connection from IDbContextFactory,
 * runs one parameterized query and disposes it. Helpers called from Initialize read the PID and
 * KID fields, so those fields must be parsed before any of them runs.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.FrameWorks;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Transactions;
using JalviTec.Standard;
using JalviTec.Standard.Extensions;
using TelriDor.Web.Config;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    /// <summary>
    /// Page class that resolves its services through the IoC base page. Its public methods marked
    /// WebMethod can be called from the page script.
    /// </summary>
    public class EditIni_FIFO : IocResolvePage<IniStockPageAction>
    {
        /// <summary>
        /// Product id parsed from the "pid" page parameter in Initialize; it stays 0 until then.
        /// </summary>
        public int PID = 0;
        /// <summary>
        /// Warehouse id parsed from the "kid" page parameter. GetSerialInfo, FormEnable and
        /// AllowNegativeStock all read it.
        /// </summary>
        public int KID = 0;
        public IIniStockAppService IniStockAppService { get; }
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Both services are resolved once per page instance. Initialize and Save then use them.
        /// </summary>
        public EditIni_FIFO()
        {
            IniStockAppService = Resolve<IIniStockAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Order matters here: PID and KID must be parsed before LoadBill and before every helper
        /// that reads them. int.Parse throws if "pid", "kid" or "costing" is missing or not
        /// numeric.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            PID = int.Parse(pageParams["pid"].ToString());
            KID = int.Parse(pageParams["kid"].ToString());

            // 加载数据
            Context["BillDataSource"] = IniStockAppService.LoadBill(PID, KID);

            //初始化参数
            InitParams();

            //设置页面的可用性
            FormEnable();

            //最小单位
            Context["ptypeunitslist"] = GetPtypeUnitsList();

            // Goes to the page as a string; GetPtypeItemTypeID returns the product's ItemTypeid
            // column.
            Context["itemtypeid"] = GetPtypeItemTypeID(); //商品货品条码
            Context["iscombined"] = GetPtypeItemIsCombined();

            //是否取序列号
            Context["lblSerialInfo"] = GetSerialInfo(PID, KID);

            //是否显示货品
            Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);

            // Compared in ShowSerialPanel against EBillIniCategory values; any value not handled
            // there gives false.
            int costting = int.Parse(pageParams["costing"].ToString());

            // Because && short-circuits, ShowSerialPanel and its queries run only when
            // serialRelation is on. Every branch of ShowSerialPanel that returns true also needs
            // serialRelation.
            if (UserConfigSetting.serialRelation && ShowSerialPanel(PID.ToString(), costting))
            {
                Context["SerialPanelRun"] = true;
            }
            else
            {
                Context["SerialPanelRun"] = false;
            }
        }

        /// <summary>
        /// 初始化支持表达式参数
        /// </summary>
        private void InitParams()
        {
            // 是否启用序列号
            Context["ifshowserial_v"] = UserConfigSetting.serialRelation;
            // 是否启用货位
            Context["cargoid_v"] = UserConfigSetting.mngcargospace;
            // 是否启用改制母子件，根据暂估单据和ptype是否启用改制母子件共同判断
            Context["itemid_v"] = UserConfigSetting.IsFreeItem && ServiceUtils.ItemProduct(PID);
            // 浮动数
            Context["floatnum_v"] = ServiceUtils.FloatNum(PID);
            // With LIMIT_CHECKCOSTPRICE off, the price and total placeholders hold "****" instead
            // of an empty string. The page can use this to mask cost figures.
            Context["Ptypprice_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["Ptyptotal_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        /// <summary>
        /// The form is editable only when the warehouse's initial flag from GetIniKflag converts to
        /// false and LIMIT_CHECKCOSTPRICE is on. For example, flag false and setting on gives
        /// IsEnabled true and IsReadOnly false; either condition failing makes the page read-only.
        /// </summary>
        private void FormEnable()
        {
            bool bEnabled = !Convert.ToBoolean(ServiceUtils.GetIniKflag(KID)) && LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["IsEnabled"] = bEnabled;
            Context["IsReadOnly"] = !bEnabled;
            // True only when the "ifserial" parameter is exactly "0"; any other text gives false.
            Context["SerialEnable"] = (pageParams["ifserial"].ToString() == "0") ? true : false;
        }

        /// <summary>
        /// Returns a message with the product's serial count in this warehouse, or an empty string
        /// when serial management is off or the product does not use serials.
        /// </summary>
        private string GetSerialInfo(int PID, int KID)
        {
            if (UserConfigSetting.mngSerial)
            {
                // For a product flagged IfSerial '1', the batch returns two count rows: State 1
                // first, then State 7. For any other product it returns a single -1 row.
                string sql = @" IF EXISTS(SELECT TOP 1 1 FROM dbo.bas_ptype WHERE PID = @PID AND IfSerial = '1')
                                BEGIN
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND KID=@KID AND State = 1
	                                UNION ALL
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND KID=@KID AND State = 7
                                END
                                ELSE
                                BEGIN
	                                SELECT -1
                                END";
                using (var connection = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@KID", KID);
                    param.Add("@PID", PID);

                    var ds = connection.Select(sql, param);
                    // The single -1 row from a product without serials fails this two-row test and
                    // yields an empty string.
                    if (ds.Count == 2)
                    {
                        // Adds the two counts; for example, 3 rows in State 1 and 2 in State 7
                        // give a total of 5 in the message.
                        return $"该商品当前仓库总序列号个数：{int.Parse(ds[0]["count"].ToString()) + int.Parse(ds[1]["count"].ToString())}个";
                    }
                    else
                    {
                        return string.Empty;
                    }
                }

            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取计量单位
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetPtypeUnitsList()
        {
            // Starts as an empty list but is replaced by the query result.
            IHashObjectList ds = new HashObjectList();
            // Keeps only assist units with RateType 0 and IsUse 1 for this product. Sorting on
            // IsBaseUnit desc puts the base unit first. string.Format has no arguments here, so
            // the text passes through unchanged.
            string sql = string.Format(@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc");

            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@pid", PID);
                ds = connection.Select(sql, param);
            }

            return ds;
        }

        /// <summary>
        /// The LEFT JOIN does not filter rows, so the value is the product's own ItemTypeid column.
        /// </summary>
        private string GetPtypeItemTypeID()
        {
            string ItemTypeID = "";
            string sql = string.Format(@"
                    SELECT p.ItemTypeid
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");

            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@pid", PID);
                ItemTypeID = connection.ExecuteScalar<string>(sql, param);
            }
            return ItemTypeID;
        }

        private int GetPtypeItemIsCombined()
        {
            int flag = 0;
            // ISNULL gives 0 when the product has no matching item-type row or IsCombined is null,
            // so a product without an item type counts as not combined.
            string sql = string.Format(@"
                    SELECT ISNULL(b.IsCombined,0)
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");

            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@pid", PID);
                flag = connection.ExecuteScalar<int>(sql, param);
            }
            return flag;
        }

        /// <summary>
        /// 判断是否已经存在非期初的单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool b = false;
            // Reads config number 1 for the current user's SID. IsOpen is 1, meaning true, when
            // the stored value is null or '0', and 0 for any other value.
            var sql = "SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a " +
                " INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo " +
                " WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@SID", TelriDor.Web.Config.UserInfoSetting.SID);
                b = connection.QueryFirstOrDefault<bool>(sql, param);
            }

            return b;
        }

        /// <summary>
        /// 是否显示序列号
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool ShowSerialPanel(string pid, int costting)
        {
            //是否启用了序列号管理
            bool islihao = false;
            //是否启用商品编号
            bool isGoodsNum = false;
            //是否为改制母子件商品
            bool isItemType = false;
            //原版业务必须启用序列号
            if (UserConfigSetting.mngSerial)
            {
                // Runs only when mngSerial is on; islihao becomes true when the product row has
                // IfSerial=1.
                var sqlSerial = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@pId", pid);
                    islihao = connection.QueryFirstOrDefault(sqlSerial, param) != null;
                }
            }
            if (UserConfigSetting.IfUseGoodsNumber)//将启用商品编号开关2018/4/25
            {
                // Runs only when IfUseGoodsNumber is on. isGoodsNum matters only for the two
                // in-stock cases below.
                var sqlPtypeNo = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@pId", pid);
                    isGoodsNum = connection.QueryFirstOrDefault(sqlPtypeNo, param) != null;
                }
            }
            //启用改制母子件
            if (UserConfigSetting.IsFreeItem)
            {
                // True when the product's ItemTypeid joins to an item-type row whose ID is
                // positive. The in-stock and sale cases below use this flag.
                var sqlPtypeNo = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@pId", pid);
                    isItemType = connection.QueryFirstOrDefault(sqlPtypeNo, param) != null;
                }
            }

            // Starts false and stays false when SerialNumberFunction is off, or when costting
            // matches none of the cases.
            var runSerialPanele = false;
            if (!UserConfigSetting.SerialNumberFunction)//是否启用序列号
            {
                runSerialPanele = false;//不启用序列号
            }
            else
            {
                switch (costting)
                {
                    //入库单
                    case (int)EBillIniCategory.Deal_IniPurchaseInStock:
                    // Purchase in-stock and other in-stock share one rule. The panel shows only
                    // with mngSerial, islihao and serialRelation all on, plus at least one of:
                    // cargo space, production date, valid date, goods number or item type. For
                    // example, everything on except only mngcargospace gives true; with all five
                    // extras off the result is false.
                    case (int)EBillIniCategory.Material_OtherInStock:
                        if (UserConfigSetting.mngSerial == false)
                        {
                            runSerialPanele = false;
                        }
                        else
                        {
                            if (islihao)
                            {
                                if (UserConfigSetting.serialRelation == false) //没启用
                                {
                                    runSerialPanele = false;
                                }
                                else
                                {
                                    if (UserConfigSetting.mngcargospace == false && UserConfigSetting.IfUseProduceDate == false
                                        && UserConfigSetting.IfUseValidDate == false
                                        && isGoodsNum == false && isItemType == false) //启用了，并且都没启用
                                    {
                                        runSerialPanele = false;
                                    }
                                    else
                                    {
                                        runSerialPanele = true;
                                    }
                                }
                            }
                            else
                            {
                                runSerialPanele = false;
                            }
                        }
                        break;
                    //出库单
                    case (int)EBillIniCategory.Deal_IniSaleBill:
                        // Sale bills use a narrower rule. After the same three checks, only cargo
                        // space or item type can turn the panel on; production date, valid date
                        // and goods number are ignored.
                        if (UserConfigSetting.mngSerial == false)
                        {
                            runSerialPanele = false;
                        }
                        else
                        {
                            if (islihao)
                            {
                                if (UserConfigSetting.serialRelation == false) //没启用
                                {
                                    runSerialPanele = false;
                                }
                                else
                                {
                                    if (UserConfigSetting.mngcargospace == false && isItemType == false) //启用了，并且都没启用
                                    {
                                        runSerialPanele = false;
                                    }
                                    else
                                    {
                                        runSerialPanele = true;
                                    }
                                }
                            }
                            else
                            {
                                runSerialPanele = false;
                            }
                        }
                        break;
                    //报溢
                    case (int)EBillIniCategory.Material_OtherSpillStock:
                        // Spill bills need only mngSerial, islihao and serialRelation, with no
                        // extra feature required.
                        if (UserConfigSetting.mngSerial == false)
                        {
                            runSerialPanele = false;
                        }
                        else
                        {
                            if (islihao)
                            {
                                if (UserConfigSetting.serialRelation == false)//没启用
                                {
                                    runSerialPanele = false;
                                }
                                else//启用了，
                                {
                                    runSerialPanele = true;
                                }
                            }
                            else
                            {
                                runSerialPanele = false;
                            }
                        }
                        break;
                }

            }
            return runSerialPanele;
        }

        /// <summary>
        /// 判断仓库是否允许负库存
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool AllowNegativeStock()
        {
            // Uses the KID field, not a parameter. Returns false when the DataTable is null or the
            // column text is "0", and true for any other value.
            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@kid", KID);
                var dt = connection.QueryDataTable("SELECT AllowNegativeStock FROM bas_stock WHERE kid=@kid",param);
                if (dt == null || dt.Rows[0]["AllowNegativeStock"].ToString() == "0")
                {
                    return false;
                }
                else
                {
                    return true;
                }
               
            }
        }

        /// <summary>
        /// Requires the "save" authority. Validation failures come back to the page as a result
        /// object instead of an exception.
        /// </summary>
        [WebMethod]
        [MethodAuthority("save")]
        public BillResultOutput Save(IniStockInput inistock)
        {
            try
            {
                // Overwrites whatever FIFOStyle the client sent, so every save from this page uses
                // style 2.
                inistock.FIFOStyle = 2;
       
                // The unit text is parsed with decimal.Parse and passed as the second argument of
                // the service's Save.
                return IniStockAppService.Save(inistock, decimal.Parse(inistock.PtypeUnits));
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Collects the Errors of every invalid object into one flat list and turns it into
                // the bill result the page expects.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 获取换算率
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal NqtyRate(int PID)
        {
            // Delegates to the shared utility for the given PID argument, which may differ from
            // the page's own PID field.
            return ServiceUtils.GetNqtyRate(PID);
        }

        /// <summary>
        /// 判断该商品是否启用浮动数
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool FloatNum(int PID)
        {
            // Same check InitParams stores as floatnum_v, but for any PID the page passes.
            return ServiceUtils.FloatNum(PID);
        }

        /// <summary>
        /// 检查序列号是否有重复
        /// </summary>
        /// <param name="curserial"></param>
        /// <param name="delserials"></param>
        /// <returns></returns>
        [WebMethod]
        public string CheckSerial(string curserial, string delserials)
        {
            // Returns the serial if it already exists in the initial-serial table. Serials in
            // delserials are not counted, so a non-empty result means a duplicate.
            string strSerial = "";
            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@curserial", curserial ?? "");
                string delSert = "";
                // The client joins serials with the separator character 'я'. Each piece becomes
                // its own parameter @del0, @del1 and so on, so no serial text is placed into the
                // SQL.
                string[] strDels = delserials.Split('я');
                for (int i = 0; i < strDels.Length; i++)
                {
                    delSert += "@del" + i + ",";
                    param.Add("@del" + i, strDels[i]);
                }
                // Drops the trailing comma; for example, "S1яS2" builds "@del0,@del1".
                delSert = delSert.Substring(0, delSert.Length - 1);

                string sql = "SELECT Serial FROM Main_InitPtypeSerial WHERE Serial=@curserial";
                // An empty delserials splits into one empty string. The NOT IN clause is then
                // skipped, even though @del0 was still added as an unused parameter.
                if (!(strDels.Length == 1 && strDels[0] == ""))
                {
                    sql = sql + string.Format(" and serial not in({0})", delSert);
                }

                // Only the first matching serial is read, because the caller needs only to know
                // whether any match exists.
                strSerial = connection.QueryFirstOrDefault<string>(sql, param);
            }

            return strSerial;
        }
    }

}
