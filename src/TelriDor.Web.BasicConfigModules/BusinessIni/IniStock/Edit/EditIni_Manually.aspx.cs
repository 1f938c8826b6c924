/*
 * Backs a page for manually editing one item's opening stock in one warehouse. Initialize parses
 * pid, kid, costing and ifserial from the page parameters and loads the bill through the app
 * service. It then fills Context with configuration flags, the item's units, its item-type data
 * and a serial-count message for the page to render. The web methods answer later calls from the
 * page: saving, negative-stock and adjustment checks, whether to show the serial panel, and
 * serial-uniqueness checks. Each database helper opens its own context from the factory, runs
 * parameterized SQL and disposes the context when done.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Data;
using System.Linq;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    /// <summary>
    /// Page whose services are resolved once in the constructor, so Initialize and the web methods
    /// use them without further lookups.
    /// </summary>
    public class EditIni_Manually : IocResolvePage<IniStockPageAction>
    {
        /// <summary>
        /// Item id, parsed in Initialize and 0 until then; GetSerialInfo, GetPtypeUnitsList and the
        /// item-type helpers read this field instead of taking an argument.
        /// </summary>
        public int PID = 0;
        /// <summary>
        /// Warehouse id, also assigned only in Initialize; AllowNegativeStock and GetSerialInfo
        /// read it.
        /// </summary>
        public int KID = 0;

        public IIniStockAppService IniStockAppService { get; }
        public IPublicAppService PublicAppService { get; }

        public EditIni_Manually()
        {
            IniStockAppService = Resolve<IIniStockAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // int.Parse throws when the value is not an integer, so the page cannot initialize
            // without valid pid and kid values; both must be set before the loads and helpers
            // below run.
            PID = int.Parse(pageParams["pid"].ToString());
            KID = int.Parse(pageParams["kid"].ToString());
            Context["BillDataSource"] = IniStockAppService.LoadBill(PID, KID);
            // InitParams runs before the SerialPanelRun assignment further down, so that later
            // value replaces the plain serialRelation flag set there.
            InitParams();
            FormEnable();

            Context["ptypeunitslist"] = GetPtypeUnitsList();
            Context["itemtypeid"] = GetPtypeItemTypeID();
            Context["iscombined"] = GetPtypeItemIsCombined();
            Context["lblSerialInfo"] = GetSerialInfo(PID, KID);
            Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);
            // costing selects the branch in ShowSerialPanel: 0 or 2, 1, or 3; any other value
            // makes it return false.
            int costing = int.Parse(pageParams["costing"].ToString());
            // The && short-circuits, so when serialRelation is off ShowSerialPanel is not called
            // and its queries are skipped.
            Context["SerialPanelRun"] = UserConfigSetting.serialRelation && ShowSerialPanel(PID.ToString(), costing);
        }

        private void InitParams()
        {
            // Copies global user switches into Context; goods number and free item are also ANDed
            // with a per-item check, so they show only when enabled both globally and for this
            // item.
            Context["producedate_v"] = UserConfigSetting.IfUseProduceDate;
            Context["validdate_v"] = UserConfigSetting.IfUseValidDate;
            Context["goodsnumber_v"] = UserConfigSetting.IfUseGoodsNumber && ServiceUtils.GoodsNumProduct(PID);
            Context["floatnum_v"] = ServiceUtils.FloatNum(PID);
            Context["ifshowserial_v"] = UserConfigSetting.serialRelation;
            Context["cargoid_v"] = UserConfigSetting.mngcargospace;
            Context["itemid_v"] = UserConfigSetting.IsFreeItem && ServiceUtils.ItemProduct(PID);
            Context["SerialPanelRun"] = UserConfigSetting.serialRelation;
            // Without LIMIT_CHECKCOSTPRICE the price and total placeholders get a "****" mask;
            // with it they get an empty string.
            Context["Ptypprice_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["Ptyptotal_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        private void FormEnable()
        {
            var alloweditfinishprice = ServiceUtils.GetIniKflag(KID);
            // Fields are editable only when the warehouse flag converts to false and the
            // cost-price limit is granted; for example a true flag gives IsEnabled false and
            // IsReadOnly true whatever the limit is.
            bool IsEnabled = !Convert.ToBoolean(alloweditfinishprice) && LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["IsEnabled"] = IsEnabled;
            Context["IsReadOnly"] = !IsEnabled;
            // SerialEnable is true only for the exact text "0"; any other value, including "1",
            // gives false.
            Context["SerialEnable"] = pageParams["ifserial"].ToString() == "0" ? true : false;
        }

        #region 私有方法
        private string GetSerialInfo(int ptypeid, int ktypeid)
        {
            if (UserConfigSetting.mngSerial)
            {
                // For a serial-managed item this returns two count rows, state 1 then state 7;
                // otherwise it returns a single row holding -1.
                string strSql = @" IF EXISTS(SELECT TOP 1 1 FROM dbo.bas_ptype WHERE PID = @PID AND IfSerial = '1')
                                BEGIN
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND KID=@KID AND State = 1
	                                UNION ALL
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND KID=@KID AND State = 7
                                END
                                ELSE
                                BEGIN
	                                SELECT -1
                                END";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameters = new SqlDbParameters();
                    // Binds the KID and PID fields, not the method arguments.
                    parameters.Add("@KID", KID);
                    parameters.Add("@PID", PID);
                    var dt = db.Select(strSql, parameters) as IHashObjectList;

                    // Two rows mark the serial-item branch; the message reports their sum, e.g. 3
                    // rows in state 1 and 2 in state 7 give 5. The single -1 row yields an empty
                    // string.
                    if (dt.Count == 2)
                    {
                        return string.Format("该商品当前仓库总序列号个数：{0}个", int.Parse(dt[0]["count"].ToString()) + int.Parse(dt[1]["count"].ToString()));
                    }
                    return string.Empty;
                }

            }
            else
            {
                return string.Empty;
            }
        }

        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList dt = new HashObjectList();
            // Keeps only units with RateType 0 and IsUse 1, ordered by IsBaseUnit descending, so
            // the base unit comes first when the item has one.
            var strSql = string.Format(@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc");
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                dt = db.Select(strSql, parameters) as IHashObjectList;
            }
            return dt;
        }

        private string GetPtypeItemTypeID()
        {
            var result = "";
            // Reads the item's ItemTypeid as a string; the LEFT JOIN means an item with no
            // matching item-type row is still returned.
            var strSql = string.Format(@"
                    SELECT p.ItemTypeid
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                result = db.ExecuteScalar<string>(strSql, parameters);
            }
            return result;
        }
        private int GetPtypeItemIsCombined()
        {
            var result = 0;
            var strSql = string.Format(@"
                    SELECT ISNULL(b.IsCombined,0)
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                result = db.ExecuteScalar<int>(strSql, parameters);
            }
            return result;
        }
        #endregion 私有方法

        [WebMethod]
        public bool AllowNegativeStock()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@kid", KID);
                // Only the first row is inspected; a null result or a value of "0" means negative
                // stock is not allowed, and any other value means it is.
                var result = db.QueryDataTable("SELECT AllowNegativeStock FROM bas_stock WHERE kid=@kid", parameters);
                if (result == null || result.Rows[0]["AllowNegativeStock"].ToString() == "0")
                {
                    return false;
                }
                return true;
            }
        }

        [WebMethod]
        [MethodAuthority("save")]
        public BillResultOutput Save(IniStockInput inistock)
        {
            try
            {
                // PtypeUnits arrives as text and is parsed to a decimal unit rate passed alongside
                // the input.
                return IniStockAppService.Save(inistock, decimal.Parse(inistock.PtypeUnits));
            }
            catch (ValidationException ex)
            {
                // Only ValidationException is caught here; it is logged and the caller receives
                // null instead of a result.
                Log.Log(LogLevel.Error, ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// 是否允许调整期初
        /// </summary>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool canchanged = false;
            // IsOpen is 1 when the current user's value for config number 1 is NULL or '0', and 0
            // otherwise.
            var sql = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@SID", UserInfoSetting.SID);
                // canchanged starts false and takes the IsOpen value of the first row.
                canchanged = db.QueryFirstOrDefault<bool>(sql, parameters);
            }
            return canchanged;
        }

        /// <summary>
        /// 获取浮动系数
        /// </summary>
        [WebMethod]
        public decimal NqtyRate(int PID)
        {
            return ServiceUtils.GetNqtyRate(PID);
        }

        /// <summary>
        /// 判断是否显示序列号录入面板
        /// </summary>
        [WebMethod]
        public bool ShowSerialPanel(string pid, int costting)
        {
            // Three flags are filled first, each only when its global switch is on: isitem (item
            // has IfSerial=1), isproductdate (item has IfUseGoodsNum=1) and isvaliddate (item has
            // an item type id above 0).
            var ishow = false;
            var isproductdate = false;
            var isvaliddate = false;

            var isitem = false;
            //序列号功能开启
            if (UserConfigSetting.mngSerial)
            {
                //启用序列号
                string strSql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isitem = db.QueryFirstOrDefault(strSql, parameters) != null ? true : false;
                }
            }

            if (UserConfigSetting.IfUseGoodsNumber)
            {
                //启用批号、件号
                string strSql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isproductdate = db.QueryFirstOrDefault(strSql, parameters) != null ? true : false;
                }
            }

            if (UserConfigSetting.IsFreeItem)
            {
                //启用配套件
                string strSql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isvaliddate = db.QueryFirstOrDefault(strSql, parameters) != null ? true : false;
                }
            }
            // With the serial number function off the panel is hidden for every costing value.
            if (!UserConfigSetting.SerialNumberFunction)
            {
                ishow = false;
            }
            else
            {
                switch (costting)
                {
                    case 0://出库
                    case 2://采购退货
                        // Costing 0 or 2 needs serial management, a serial item and
                        // serialRelation, plus at least one of cargo space, produce date, valid
                        // date, isproductdate or isvaliddate; e.g. a serial item with only
                        // IfUseValidDate on shows the panel.
                        if (!UserConfigSetting.mngSerial)
                        {
                            ishow = false;
                            break;
                        }

                        if (isitem)
                        {
                            if (!UserConfigSetting.serialRelation)
                            {
                                ishow = false;
                                break;
                            }
                            if (!UserConfigSetting.mngcargospace && !UserConfigSetting.IfUseProduceDate && !UserConfigSetting.IfUseValidDate && !isproductdate && !isvaliddate)
                            {
                                ishow = false;
                                break;
                            }

                            ishow = true;
                        }
                        else
                        {
                            ishow = false;
                        }
                        break;
                    case 1://入库
                        if (!UserConfigSetting.mngSerial)
                        {
                            ishow = false;
                            break;
                        }

                        if (isitem)
                        {
                            if (!UserConfigSetting.serialRelation)
                            {
                                ishow = false;
                                break;
                            }
                            // Costing 1 is narrower: only cargo space or isvaliddate qualify, so
                            // produce-date or valid-date settings alone leave the panel hidden.
                            if (!UserConfigSetting.mngcargospace && !isvaliddate)
                            {
                                ishow = false;
                                break;
                            }

                            ishow = true;
                        }
                        else
                        {
                            ishow = false;
                        }
                        break;
                    case 3://采购收货
                        // Costing 3 needs only serial management, a serial item and
                        // serialRelation.
                        if (!UserConfigSetting.mngSerial)
                        {
                            ishow = false;
                        }
                        else if (isitem)
                        {
                            if (!UserConfigSetting.serialRelation)
                            {
                                ishow = false;
                            }
                            else
                            {
                                ishow = true;
                            }
                        }
                        else
                        {
                            ishow = false;
                        }
                        break;
                }
            }
            // A costing value matching no case leaves ishow at its initial false.
            return ishow;
        }

        /// <summary>
        /// 序列号不允许小数
        /// </summary>
        [WebMethod]
        public bool FloatNum(int PID)
        {
            return ServiceUtils.FloatNum(PID);
        }

        /// <summary>
        /// 校验序列号不重复
        /// </summary>
        [WebMethod]
        public string CheckSerial(string curserial, string delserials)
        {
            // Returns the serial when it already exists in the opening-stock serial table outside
            // the excluded list; otherwise it holds whatever the query returns when no row
            // matches.
            var result = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                // A null curserial is bound as an empty string.
                parameters.Add("@curserial", curserial ?? "");
                string newserials = "";
                // delserials is split on the 'я' character, and each piece becomes its own
                // parameter @delserial0, @delserial1 and so on, so only placeholder names enter
                // the SQL text; e.g. two pieces give "@delserial0,@delserial1".
                string[] delserial = delserials.Split('я');
                for (int l = 0; l < delserial.Length; l++)
                {
                    newserials += "@delserial" + l + ",";
                    parameters.Add("@delserial" + l, delserial[l]);
                }
                // Split always yields at least one piece, so there is always a trailing comma here
                // to remove.
                newserials = newserials.Substring(0, newserials.Length - 1);
                var strSql = "SELECT Serial FROM Main_InitPtypeSerial WHERE Serial=@curserial";
                // An empty delserials splits into one empty piece; the NOT IN clause is skipped
                // then, so the empty string is never treated as an excluded serial.
                if (!(delserial.Length == 1 && delserial[0] == ""))
                {
                    strSql += $" and serial not in({newserials})";
                }

                result = db.QueryFirstOrDefault<string>(strSql, parameters);
            }
            return result;
        }
    }
}
