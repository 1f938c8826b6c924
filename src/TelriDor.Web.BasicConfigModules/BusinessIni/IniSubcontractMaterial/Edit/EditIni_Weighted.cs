/*
 * Loads the opening balance of a subcontracted material for the product and unit given by the page
 * parameters, and fills the page Context with the bill, display flags taken from user
 * configuration, and product lookups. Initialize runs all of the page setup: it parses pid, bid
 * and costing, picks the title, loads the bill, then sets field visibility, editability, the unit
 * list, item type data and serial information. After load, the client calls the web methods. Save
 * first checks that opening data can still be entered and then passes the input to the app
 * service. CheckSerial, ShowSerialPanel and the small lookups answer field-level questions. Each
 * query opens and disposes its own database context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class EditIni_Weighted : IocResolvePage<IniSubcontractMaterialPageAction>
    {
        /// <summary>
        /// PID, BID and Costing stay zero until Initialize parses them from the page parameters, so
        /// the helpers that read them must run after that.
        /// </summary>
        public int PID;
        public int BID;
        public int Costing;

        public IIniSubcontractMaterialAppService IniSubcontractMaterialAppService { get; }

        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Read once when the page object is built and bound by GetSerialInfo; CanModifyIni and
        /// FormEnable read UserInfoSetting.SID directly instead.
        /// </summary>
        public int SID = UserInfoSetting.SID;

        public EditIni_Weighted()
        {
            IniSubcontractMaterialAppService = Resolve<IIniSubcontractMaterialAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // A missing parameter makes ToString throw, and a non-numeric one makes int.Parse
            // throw, so the page load fails before any Context value is set.
            PID = int.Parse(pageParams["pid"].ToString());
            BID = int.Parse(pageParams["bid"].ToString());
            Costing = int.Parse(pageParams["costing"].ToString());
            // Costing 0 selects the moving-weighted title and every other value selects the
            // full-month-average title; ShowSerialPanel gives separate rules for the values 0 to
            // 3.
            if (Costing == 0)
            {
                Context["title"] = "委外加工物料期初编辑【移动加权】";
            }
            else
            {
                Context["title"] = "委外加工物料期初编辑【全月平均】";
            }
            Context["BillDataSource"] = IniSubcontractMaterialAppService.LoadBill(PID, BID);
            InitParams();
            FormEnable();
            Context["ptypeunitslist"] = GetPtypeUnitsList();
            Context["itemtypeid"] = GetPtypeItemTypeID();
            Context["iscombined"] = GetPtypeItemIsCombined();
            Context["lblSerialInfo"] = GetSerialInfo(PID, BID);
            Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);
            // The && short-circuits, so ShowSerialPanel and its database queries run only when
            // serialRelation is on.
            Context["SerialPanelRun"] = UserConfigSetting.serialRelation && ShowSerialPanel(PID.ToString(), Costing);
            // Users without the cost-price permission get the masked text "****" in place of the
            // product total.
            Context["Ptyptotal_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        private void InitParams()
        {
            // The goods number field shows only when both the user setting and the per-product
            // check are true.
            Context["goodsNumber_v"] = UserConfigSetting.IfUseGoodsNumber && ServiceUtils.GoodsNumProduct(PID);
            Context["produceDate_v"] = UserConfigSetting.IfUseProduceDate;
            Context["validdate_v"] = UserConfigSetting.IfUseValidDate;
            Context["goodsNumProductEnable"] = ServiceUtils.GoodsNumProduct(PID);
            Context["cargoid_v"] = UserConfigSetting.mngcargospace;
            Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);
            Context["itemid_v"] = UserConfigSetting.IsFreeItem && ServiceUtils.ItemProduct(PID);
            Context["floatnum_v"] = ServiceUtils.FloatNum(PID);
        }

        private void FormEnable()
        {
            // The form is editable only while the opening flag for this SID converts to false and
            // the user may see cost prices; IsReadOnly is always its complement.
            bool enabled = !Convert.ToBoolean(ServiceUtils.GetIniSflag(UserInfoSetting.SID)) && LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["IsEnabled"] = enabled;
            Context["IsReadOnly"] = !enabled;
            // Serial entry is enabled only when the ifserial parameter is exactly "0"; a missing
            // parameter throws here.
            Context["SerialEnable"] = pageParams["ifserial"].ToString() == "0";
        }

        private string GetSerialInfo(int ptypeid, int ktypeid)
        {
            if (!UserConfigSetting.mngSerial)
            {
                return string.Empty;
            }
            // The query binds the PID, BID and SID fields. For a serial-managed product it counts
            // the stored serials in state 40 for this product and BID; for any other product it
            // returns the sentinel -1, which the caller turns into an empty label.
            string sql = @" IF EXISTS(SELECT TOP 1 1 FROM dbo.bas_ptype WHERE PID = @PID AND IfSerial = '1')
                                BEGIN
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND SubcontractBID=@BID AND State = 40 AND SID=@SID
                                END
                                ELSE
                                BEGIN
	                                SELECT -1 AS 'count'
                                END";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@SID", SID);
                parameters.Add("@BID", BID);
                parameters.Add("@PID", PID);
                IHashObjectList rows = db.Select(sql, parameters, null, null, CommandType.Text, true);
                // A label is built from the single "count" row when it holds a real count. A
                // non-serial product or no row gives an empty label.
                if (rows.Count == 1)
                {
                    int total = int.Parse(rows[0]["count"].ToString());
                    if (total >= 0)
                    {
                        // For example, a total of 3 yields a label that states the product's
                        // current serial count for the subcontract unit as 3.
                        return string.Format("该商品当前委外加工单位总序列号个数：{0}个", total);
                    }
                }
                return string.Empty;
            }
        }

        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList units = new HashObjectList();
            // Only units with RateType 0 and IsUse 1 are listed, and they are sorted by IsBaseUnit
            // descending, so the base unit comes first whenever the product has one.
            string sql = @"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                units = db.Select(sql, parameters, null, null, CommandType.Text, true);
            }
            return units;
        }

        private string GetPtypeItemTypeID()
        {
            string itemTypeId = "";
            // The LEFT JOIN keeps the product row even when no item type row matches, so the
            // product's own ItemTypeid is still returned.
            string sql = @"
                    SELECT p.ItemTypeid
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                itemTypeId = db.ExecuteScalar<string>(sql, parameters, null, null, null);
            }
            return itemTypeId;
        }

        private int GetPtypeItemIsCombined()
        {
            int isCombined = 0;
            // ISNULL maps a product with no matching item type row to 0, meaning not combined.
            string sql = @"
                    SELECT ISNULL(b.IsCombined,0)
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                isCombined = db.ExecuteScalar<int>(sql, parameters, null, null, null);
            }
            return isCombined;
        }

        [WebMethod]
        public bool CanModifyIni()
        {
            bool canModify = false;
            // Returns 1 when config number 1 for the current SID has a null or '0' value; Save
            // refuses to store opening data when this comes back false.
            string sql = "SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@SID", UserInfoSetting.SID);
                canModify = db.QueryFirstOrDefault<bool>(sql, parameters, null, null, null);
            }
            return canModify;
        }

        [WebMethod]
        public bool ShowSerialPanel(string pid, int costting)
        {
            bool result = false;
            bool isGoodsNum = false;
            bool isFreeItem = false;
            bool isSerial = false;
            // Each of the three existence checks runs only when its user setting is on; otherwise
            // its flag stays false.
            if (UserConfigSetting.mngSerial)
            {
                string sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isSerial = db.QueryFirstOrDefault(sql, parameters, null, null, null) != null;
                }
            }
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                string sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isGoodsNum = db.QueryFirstOrDefault(sql, parameters, null, null, null) != null;
                }
            }
            if (UserConfigSetting.IsFreeItem)
            {
                string sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isFreeItem = db.QueryFirstOrDefault(sql, parameters, null, null, null) != null;
                }
            }
            // When the serial number function is off, the panel is hidden whatever the product
            // checks found.
            if (!UserConfigSetting.SerialNumberFunction)
            {
                result = false;
            }
            else
            {
                // All three conditions must hold: serial management is on, the product is
                // serial-managed, and serial relation is on.
                bool serialManaged = UserConfigSetting.mngSerial && isSerial && UserConfigSetting.serialRelation;
                // Costing 0 or 2 also needs at least one extra attribute: cargo space, produce
                // date, valid date, a goods-number product or an item-type product. Costing 1
                // needs cargo space or an item-type product, and 3 needs nothing more. Any other
                // value leaves the result false. For example, costing 1 with cargo space off and
                // an item-type product gives true.
                switch (costting)
                {
                    case 0:
                    case 2:
                        result = serialManaged
                            && (UserConfigSetting.mngcargospace || UserConfigSetting.IfUseProduceDate || UserConfigSetting.IfUseValidDate || isGoodsNum || isFreeItem);
                        break;
                    case 1:
                        result = serialManaged && (UserConfigSetting.mngcargospace || isFreeItem);
                        break;
                    case 3:
                        result = serialManaged;
                        break;
                }
            }
            return result;
        }

        [WebMethod]
        public bool AllowNegativeSubcontractMaterial(int BID)
        {
            return ServiceUtils.GoodsNumProduct(BID);
        }

        [WebMethod]
        [MethodAuthority("save", null)]
        public BillResultOutput Save(IniSubcontractMaterialInput iniSubcontractMaterial)
        {
            // Once opening data can no longer be modified, the save is rejected with a failure
            // message before the app service is called.
            if (!CanModifyIni())
            {
                return BillResultOutput.Failed("系统已开账，不能录入期初数据！");
            }
            try
            {
                // PtypeUnits must parse as a decimal; a FormatException from this parse is not
                // caught here, because only ValidationException is handled.
                return IniSubcontractMaterialAppService.Save(iniSubcontractMaterial, decimal.Parse(iniSubcontractMaterial.PtypeUnits));
            }
            catch (ValidationException ex)
            {
                // The errors of all failing objects are flattened into one list, so the client
                // receives every validation message together.
                List<ValidationResult> errors = ex.Objects.SelectMany(o => o.Errors).ToList();
                return errors.AsResult();
            }
        }

        [WebMethod]
        public decimal NqtyRate(int PID)
        {
            return ServiceUtils.GetNqtyRate(PID);
        }

        [WebMethod]
        public bool FloatNum(int PID)
        {
            return ServiceUtils.FloatNum(PID);
        }

        [WebMethod]
        public string CheckSerial(string curserial, string delserials)
        {
            string serial = "";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // An empty delserials splits into a single empty element, which the check below
                // treats as no exclusions; a null value makes Split throw.
                string[] delSerialList = delserials.Split(new char[] { 'я' });
                SqlDbParameters parameters = new SqlDbParameters();
                // A null current serial is bound as an empty string.
                parameters.Add("@Serial", curserial ?? "");
                string sql = "SELECT Serial FROM Main_InitPtypeSerial WHERE Serial=@Serial";
                if (!(delSerialList.Length == 1 && delSerialList[0] == ""))
                {
                    List<string> names = new List<string>();
                    for (int k = 0; k < delSerialList.Length; k++)
                    {
                        // Each excluded serial gets its own parameter, so no value is put into the
                        // SQL text. For example, "AяB" appends " and serial not
                        // in(@DelSerial0,@DelSerial1)".
                        string name = "@DelSerial" + k;
                        names.Add(name);
                        parameters.Add(name, delSerialList[k]);
                    }
                    sql += string.Format(" and serial not in({0})", string.Join(",", names));
                }
                // A returned value means the serial is already stored and is not one of those
                // being removed, so the client can treat it as a duplicate.
                serial = db.QueryFirstOrDefault<string>(sql, parameters, null, null, null);
            }
            return serial;
        }
    }
}
