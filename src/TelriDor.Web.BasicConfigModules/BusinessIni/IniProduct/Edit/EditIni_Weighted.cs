/*
 * Backs the edit page for a finished product's opening stock in one workshop, for either the
 * moving-weighted or the full-month-average costing mode. Initialize reads the product, workshop
 * and costing mode from the page parameters, loads the bill through the application service and
 * fills Context with flags and lookup data that the page template reads. The private helpers each
 * run one parameterised query against the product tables. The WebMethod members serve the page's
 * later asynchronous calls: choosing the serial panel, checking whether opening data may still be
 * changed, saving, and checking serials for duplicates.
 */
using System;
using System.Linq;
using Galbenia;
using Galbenia.Web;
using JalviTec.ORM;
using TelriDor.DbConnection;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using JalviTec.Standard;
using TelriDor.Repository;
using TelriDor.Web.DataValidate;
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    /// <summary>
    /// Each request builds one instance. The fields below are filled in Initialize and then read by
    /// the private helpers, so those helpers are only meaningful after Initialize has parsed the
    /// page parameters.
    /// </summary>
    public class EditIni_Weighted : IocResolvePage<IniProductPageAction>
    {
        public int PID;
        public int WID;
        public int Costing;
        public int SID = UserInfoSetting.SID;
        public IIniProductAppService IniProductAppService { get;}
        public IPublicAppService PublicAppService { get; }
        public EditIni_Weighted()
        {
            // Both services come from the container when the page is built, before Initialize
            // runs.
            IniProductAppService = Resolve<IIniProductAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            // The pid, wid and costing parameters must each be present and hold an integer string,
            // otherwise parsing throws and the page does not initialise.
            PID = int.Parse(pageParams["pid"].ToString());
            WID = int.Parse(pageParams["wid"].ToString());
            Costing = int.Parse(pageParams["costing"].ToString());
            // Only 0 selects the moving-weighted title; every other value, including 3, which
            // ShowSerialPanel also handles, gets the full-month-average title.
            if (Costing == 0)//移动加权
            {
                Context["title"] = "产成品期初编辑【移动加权】";
            }
            else//全月平均
            {
                Context["title"] = "产成品期初编辑【全月平均】";
            }
            // The bill is loaded before the flags are set, so the template receives the data and
            // its edit options together.
            Context["BillDataSource"] = IniProductAppService.LoadBill(PID, WID);
            InitParams();
            FormEnable();
            Context["ptypeunitslist"] = GetPtypeUnitsList();
            Context["itemtypeid"] = GetPtypeItemTypeID();
            Context["iscombined"] = GetPtypeItemIsCombined();
            Context["lblSerialInfo"] = GetSerialInfo(PID, WID);
            Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);
            // The serial panel runs only when the serial relation setting is on and
            // ShowSerialPanel accepts this product under the current costing mode.
            Context["SerialPanelRun"] = UserConfigSetting.serialRelation && ShowSerialPanel(PID.ToString(), Costing);
            // Users without the cost-price check permission see the total column masked instead of
            // left blank.
            Context["Ptyptotal_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";

        }
        #region Private Method
        private void InitParams()
        {         
            // The goods-number column is shown only when the feature is on globally and this
            // product uses goods numbers; goodsNumProductEnable below carries the product-level
            // flag alone.
            Context["goodsNumber_v"] = UserConfigSetting.IfUseGoodsNumber && ServiceUtils.GoodsNumProduct(PID);
            Context["produceDate_v"] = UserConfigSetting.IfUseProduceDate;
            Context["validdate_v"] = UserConfigSetting.IfUseValidDate;
            Context["goodsNumProductEnable"] = ServiceUtils.GoodsNumProduct(PID);
            Context["cargoid_v"] = UserConfigSetting.mngcargospace;
            Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);
            // The item column likewise needs both the global free-item setting and item tracking
            // on the product.
            Context["itemid_v"] = UserConfigSetting.IsFreeItem && ServiceUtils.ItemProduct(PID);
            Context["floatnum_v"] = ServiceUtils.FloatNum(PID);
        }
        private void FormEnable()
        {
            // The form is editable only when the ini flag for this SID is false and the user may
            // check cost prices. For example, a false flag with the permission gives IsEnabled
            // true and IsReadOnly false; any other combination locks the form.
            bool sflag = !Convert.ToBoolean(ServiceUtils.GetIniSflag(UserInfoSetting.SID)) && LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["IsEnabled"] = sflag;
            Context["IsReadOnly"] = !sflag;
            // Serial entry is enabled only when the ifserial page parameter is exactly "0".
            Context["SerialEnable"] = pageParams["ifserial"].ToString() == "0" ? true : false;
        }
        /// <summary>
        /// 获取当前审核情况下的，当前商品的序列号使用情况
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <param name="ktypeid"></param>
        /// <returns></returns>
        private string GetSerialInfo(int ptypeid, int ktypeid)
        {
            if (UserConfigSetting.mngSerial)
            {
                // For a product without serials the batch returns -1 as a single row, so no count
                // text is built below.
                string sqlstr = $@" IF EXISTS(SELECT TOP 1 1 FROM dbo.bas_ptype WHERE PID = @PID AND IfSerial = '1')
                                BEGIN
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND WID=@WID AND State =50 AND SID=@SID
                                END
                                ELSE
                                BEGIN
	                                SELECT -1 AS 'count'
                                END";

                // The query is bound to the page's PID, WID and SID fields set in Initialize, and
                // it counts only serials in state 50.
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@SID", SID);
                    parameters.Add("@WID", WID);
                    parameters.Add("@PID", PID);
                    IHashObjectList list = db.Select(sqlstr, parameters);
                    // The text is built only from a single row with a count of zero or more; any
                    // other result gives an empty string.
                    if (list.Count == 1 && int.Parse(list[0]["count"].ToString()) >= 0)
                    {
                        return string.Format("该商品当前车间总序列号个数：{0}个", int.Parse(list[0]["count"].ToString()));
                    }
                    else
                        return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 获取商品的换算列表
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList list = new HashObjectList();
            // Only units with RateType 0 that are in use are returned. Ordering by IsBaseUnit
            // descending puts the base unit first, so the page can treat the first row as the base
            // unit.
            string sql = string.Format(@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc");
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                // The empty list created above is replaced by the query result.
                list = db.Select(sql, parameters);
            }
            return list;
        }
        /// <summary>
        /// 获取商品的项目类型ID
        /// </summary>
        /// <returns></returns>
        private string GetPtypeItemTypeID()
        {
            string itemtypeid = "";
            // The join to the item-type table does not change the selected column, so the value
            // comes straight from the product row.
            string sql = string.Format(@"
                    SELECT p.ItemTypeid
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                itemtypeid = db.ExecuteScalar<string>(sql, parameters);
            }
            return itemtypeid;
        }
        /// <summary>
        /// 产成品是否投入类
        /// </summary>
        /// <returns></returns>
        private int GetPtypeItemIsCombined()
        {
            int iscombined = 0;
            // ISNULL turns a product with no matching item type into 0, so the method returns 0 in
            // that case instead of a null.
            string sql = string.Format(@"
                    SELECT ISNULL(b.IsCombined,0)
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                iscombined = db.ExecuteScalar<int>(sql, parameters);
            }
            return iscombined;
        }
        #endregion

        #region xhr

        /// <summary>
        /// 异步校验 商品是否启用序列号
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ShowSerialPanel(string pid, int costting)
        {
            bool isSuccessSerial = false;//是否启用序列号管理
            bool isGoodsNumber = false;//产成品使用了货号
            bool isItemId = false;//是否启用项目跟踪
            // Each of the three lookups below runs only when its global setting is on; otherwise
            // its flag stays false. Each one checks only whether a matching product row exists.
            if (UserConfigSetting.mngSerial)
            {
                string productSql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (IDbContext idc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isSuccessSerial = idc.QueryFirstOrDefault(productSql, parameters) != null;
                }
            }
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                string productSql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (IDbContext idc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isGoodsNumber = idc.QueryFirstOrDefault(productSql, parameters) != null;
                }
            }
            if (UserConfigSetting.IsFreeItem)
            {
                string productSql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (IDbContext idc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isItemId = idc.QueryFirstOrDefault(productSql, parameters) != null;
                }
            }

            #region 判断条件，true：启用含序列号的panel，false：不启用panel（或启用不含序列号的panel）

            // When the serial number function is off, the answer is false whatever the lookups
            // found.
            if (!UserConfigSetting.SerialNumberFunction)
            {
                return false;
            }
            switch (costting)
            {
                // Moving-weighted mode needs serial management, a serial-tracked product and the
                // serial relation setting, plus at least one extra dimension: cargo space, produce
                // date, valid date, goods number or item. For example, a serial product whose only
                // extra dimension is produce date returns true.
                case 0:
                    if (!UserConfigSetting.mngSerial)
                    {
                        return false;
                    }
                    else if (isSuccessSerial)
                    {
                        if (!UserConfigSetting.serialRelation)
                        {
                            return false;
                        }
                        else if (!UserConfigSetting.mngcargospace && !UserConfigSetting.IfUseProduceDate && !UserConfigSetting.IfUseValidDate && !isGoodsNumber && !isItemId)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                // Full-month-average mode needs the same serial conditions, but only cargo space
                // or item tracking count as an extra dimension. For example, produce date alone
                // returns false here.
                case 1:
                    if (!UserConfigSetting.mngSerial)
                    {
                        return false;
                    }
                    else if (isSuccessSerial)
                    {
                        if (!UserConfigSetting.serialRelation)
                        {
                            return false;
                        }
                        else if (!UserConfigSetting.mngcargospace && !isItemId)
                        {
                            return false;
                        }
                        else
                        {
                           
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                // Mode 3 needs no extra dimension: a serial-tracked product under serial
                // management with the relation setting on is enough.
                case 3:
                    if (!UserConfigSetting.mngSerial)
                    {
                        return false;
                    }
                    else if (isSuccessSerial)
                    {
                        if (!UserConfigSetting.serialRelation)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                // Any costing value other than 0, 1 or 3 never shows the serial panel.
                default:
                    return false;
            }

            #endregion
        }

        [WebMethod]
        public bool AllowNegativeSubcontractMaterial(int WID)
        {
            // Returns the goods-number check from ServiceUtils for the id passed in.
            return ServiceUtils.GoodsNumProduct(WID);
        }
        /// <summary>
        /// 是否允许修改期初
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool isOpen = false;
            // Yields 1 when the user's value for config number 1 is null or '0' and 0 for any
            // other value. Save relies on this result to decide whether opening data may still be
            // entered.
            string st = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {                
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@SID", UserInfoSetting.SID);
                isOpen = db.QueryFirstOrDefault<bool>(st, parameters);
            }
            return isOpen;
        }
        /// <summary>
        /// 期初保存
        /// </summary>
        /// <param name="IniProduct"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority("save")]
        public BillResultOutput Save(IniProductInput IniProduct)
        {
            // The check runs again on the server, so the restriction holds even if the page
            // skipped it.
            if (!CanModifyIni())
            {
                return BillResultOutput.Failed("系统已开账，不能录入期初数据！");
            }
            try
            {
                // PtypeUnits must parse as a decimal; a parse failure is not caught here.
                return IniProductAppService.Save(IniProduct, decimal.Parse(IniProduct.PtypeUnits));
            }
            catch(TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException e)
            {
                // Validation errors from all failing objects are flattened into one list and
                // returned as a failed bill result instead of an exception.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 获取商品的辅助数量计算率（面、办公纸箱专用）
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal NqtyRate(int PID)
        {
            // Passes the request straight to ServiceUtils, as do AllowNegativeSubcontractMaterial
            // and FloatNum.
            return ServiceUtils.GetNqtyRate(PID);
        }

        /// <summary>
        /// 计量商品是否启用按无理数计算。
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool FloatNum(int PID)
        {
            return ServiceUtils.FloatNum(PID);
            
        }
        /// <summary>
        /// 校验序列号是否可使用
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string CheckSerial(string curserial, string delserials)
        {
            string serial="";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@curserial", curserial);
                string deleteserials = "";
                // delserials must not be null. It holds the serials removed on the page, separated
                // by the 'я' character, and each one is bound as its own parameter. For example,
                // "AяB" gives @del0 = "A" and @del1 = "B", and the clause "and serial not
                // in(@del0,@del1)".
                string[] s = delserials.Split('я');
                for (int i = 0; i < s.Length; i++)
                {
                    deleteserials += "@del" + i + ",";
                    parameters.Add("@del" + i, s[i]);
                }
                // Removes the trailing comma. Split always returns at least one element, so the
                // string is never empty at this point.
                deleteserials = deleteserials.Substring(0, deleteserials.Length - 1);
                string sqlstr = @"SELECT Serial FROM Main_InitPtypeSerial WHERE Serial=@curserial";
                // For an empty delserials, @del0 is still added as an empty string but the
                // exclusion clause is left out.
                if (!delserials.Equals(""))
                {
                    sqlstr += string.Format(" and serial not in({0})", deleteserials);
                }
                // Returns the serial when it is already recorded in opening serials and was not
                // removed on the page. Otherwise it returns whatever the query helper gives for no
                // row.
                serial = db.QueryFirstOrDefault<string>(sqlstr, parameters);
            }
            return serial;
        }
        #endregion
    }

}
