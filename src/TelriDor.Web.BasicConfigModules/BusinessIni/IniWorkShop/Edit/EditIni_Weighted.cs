/*
 * Backs the workshop opening-balance entry page for one product (pid) in one workshop (wid).
 * Initialize must run first: it reads pid, wid and costing from the page parameters, loads the
 * bill through the app service and fills Context with the title, field-visibility flags, unit
 * list, item-type data and serial-number label the form reads. Several private helpers query the
 * database directly, each in its own context that is disposed after the query. The web methods
 * answer later calls from the page, and Save refuses to write when CanModifyIni reports the
 * opening-balance lock as closed.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    /// <summary>
    /// 车间期初录入
    /// </summary>
    public class EditIni_Weighted : Core.Operator.IocResolvePage<IniWorkShopPageAction>
    {
        /// <summary>
        /// Set only in Initialize from the pid and wid page parameters, and read by the private
        /// helpers, so those helpers give wrong results if called before Initialize.
        /// </summary>
        public int PID;
        public int WID;
        public int Costing;//仓位成本法，0移动加权，1先进先出，2个别计价，3全月平均法
        public int SID = UserInfoSetting.SID;//20210827新增：商业版要使用多账套

        public IIniWorkShopAppService IniWorkShopAppService { get; }
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Both services come from the page's resolver, so they exist before Initialize or any web
        /// method runs.
        /// </summary>
        public EditIni_Weighted()
        {
            IniWorkShopAppService = base.Resolve<IIniWorkShopAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary> 初始化页面 </summary>
        public override void Initialize()
        {
            base.Initialize();
            // int.Parse throws if a parameter is missing from the text or is not a whole number,
            // so the page never opens with a partial state.
            PID = int.Parse(this.pageParams["pid"].ToString());
            WID = int.Parse(this.pageParams["wid"].ToString());
            Costing = int.Parse(this.pageParams["costing"].ToString());
            // Only 0 gives the moving-weighted title; every other costing value, including 1 and
            // 2, gets the full-month-average title.
            if (Costing == 0)//移动加权
                base.Context["title"] = "车间物料期初编辑【移动加权】";
            else//全月平均
                base.Context["title"] = "车间物料期初编辑【全月平均】";
            base.Context["BillDataSource"] = IniWorkShopAppService.LoadBill(PID, WID);
            InitParams();
            FormEnable();
            base.Context["ptypeunitslist"] = GetPtypeUnitsList();
            base.Context["itemtypeid"] = GetPtypeItemTypeID();
            base.Context["iscombined"] = GetPtypeItemIsCombined();
            base.Context["lblSerialInfo"] = GetSerialInfo(this.PID, this.WID);
            base.Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);
            // The panel shows only when serial relation is required and ShowSerialPanel agrees for
            // this costing value; ShowSerialPanel itself returns true only when serialRelation is
            // set.
            base.Context["SerialPanelRun"] = UserConfigSetting.serialRelation && ShowSerialPanel(PID.ToString(), Costing);
            // Users without the cost-price permission get an empty string for the total, while
            // those with it get a mask.
            base.Context["Ptyptotal_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        private void InitParams()
        {
            // Goods-number fields show only when the setting is on and the product itself uses
            // goods numbers.
            base.Context["goodsNumber_v"] = UserConfigSetting.IfUseGoodsNumber && ServiceUtils.GoodsNumProduct(PID);
            base.Context["produceDate_v"] = UserConfigSetting.IfUseProduceDate;
            base.Context["validdate_v"] = UserConfigSetting.IfUseValidDate;
            base.Context["goodsNumProductEnable"] = ServiceUtils.GoodsNumProduct(PID);
            base.Context["cargoid_v"] = UserConfigSetting.mngcargospace;
            base.Context["itemProductEnable"] = ServiceUtils.ItemProduct(PID);
            base.Context["itemid_v"] = UserConfigSetting.IsFreeItem && ServiceUtils.ItemProduct(PID);
            base.Context["floatnum_v"] = ServiceUtils.FloatNum(PID);
        }

        private void FormEnable()
        {
            // The form is editable only when the opening flag for the current account set is false
            // and the user has the cost-price permission; IsReadOnly is always its inverse.
            bool IsEnabled = !Convert.ToBoolean(ServiceUtils.GetIniSflag(UserInfoSetting.SID)) && LimitSetting.LIMIT_CHECKCOSTPRICE;
            this.Context["IsEnabled"] = IsEnabled;
            this.Context["IsReadOnly"] = !IsEnabled;
            // Serial entry is enabled only when the ifserial page parameter is exactly "0".
            this.Context["SerialEnable"] = this.pageParams["ifserial"].ToString() == "0" ? true : false;
        }

        /// <summary>获取车间序列号，库调 7.8更新序列号条数统计范围 增加虚拟合并 20210303</summary>
        private string GetSerialInfo(int ptypeid, int ktypeid)
        {
            // With serial management off, no query runs and the label stays empty.
            if (UserConfigSetting.mngSerial)//序列号管理
            {
                // Returns one row: the count of serial rows in state 50 for this product, workshop
                // and account set when the product has IfSerial '1', otherwise -1.
                string sql = @" IF EXISTS(SELECT TOP 1 1 FROM dbo.bas_ptype WHERE PID = @PID AND IfSerial = '1')
                                BEGIN
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND WID=@WID AND State =50 AND SID=@SID
                                END
                                ELSE
                                BEGIN
	                                SELECT -1 AS 'count'
                                END";
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters CommandParameters = new SqlDbParameters();
                    CommandParameters.Add("@SID", SID);
                    CommandParameters.Add("@WID", WID);
                    CommandParameters.Add("@PID", PID);
                    IHashObjectList serialCount = context.Select(sql, CommandParameters);
                    // The label is built from the single count row; the -1 case yields an empty
                    // label.
                    if (serialCount.Count == 1 && int.Parse(serialCount[0]["count"].ToString()) >= 0)
                    {
                        // The row must carry a "count" column that parses as an int, or this
                        // throws.
                        return string.Format("该商品当前车间总序列号个数：{0}个", int.Parse(serialCount[0]["count"].ToString()));
                    }
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary> 获取商品先的单位列表 </summary>
        private IHashObjectList GetPtypeUnitsList()
        {
            // This empty list is replaced by the query result, so the method returns whatever
            // Select gives.
            IHashObjectList list = new HashObjectList();
            // Lists only units with RateType 0 that are in use, with the base unit first because
            // IsBaseUnit sorts descending.
            string sql = string.Format(@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc");
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters CommandParameters = new SqlDbParameters();
                CommandParameters.Add("@pid", PID);
                list = context.Select(sql, CommandParameters);
            }
            return list;
        }

        /// <summary> 获取商品类型id </summary>
        private string GetPtypeItemTypeID()
        {
            string itemtypeid = "";
            // The LEFT JOIN does not filter, so this returns the product's own ItemTypeid whether
            // or not a matching item-type row exists.
            string sql = string.Format(@"
                    SELECT p.ItemTypeid
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters CommandParameters = new SqlDbParameters();
                CommandParameters.Add("@pid", PID);
                itemtypeid = context.ExecuteScalar<string>(sql, CommandParameters);
            }
            return itemtypeid;
        }

        /// <summary> 获取商品类型是否组装 </summary>
        private int GetPtypeItemIsCombined()
        {
            int iscombined = 0;
            // When the product has no matching item-type row, ISNULL turns the missing IsCombined
            // into 0.
            string sql = string.Format(@"
                    SELECT ISNULL(b.IsCombined,0)
                    FROM Bas_PType p
                    LEFT JOIN Bas_PType_ItemType b
                    ON p.ItemTypeid=b.ItemTypeID
                    WHERE p.PID = @pid
                ");
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters CommandParameters = new SqlDbParameters();
                CommandParameters.Add("@pid", PID);
                iscombined = context.ExecuteScalar<int>(sql, CommandParameters);
            }
            return iscombined;
        }



        #region WebMethods

        /// <summary> 是否展示序列号面板，5.12新增串号管理方式判断（业务返回序列号需求标识） /// </summary>
        [WebMethod]
        public bool ShowSerialPanel(string pid, int costting)
        {
            // Every path that does not meet all conditions below leaves this false, including a
            // costing value outside 0 to 3.
            bool result = false;//标志
            bool hasValidate = false;
            bool hasProductDate = false;
            bool hasQuantityRemark = false;
            // Each of the three lookups runs only when its setting is on and sets its flag when
            // the EXISTS query returns a row; hasQuantityRemark comes from IfSerial, hasValidate
            // from IfUseGoodsNum, and hasProductDate from a positive item type.
            if (UserConfigSetting.mngSerial)//序列号管理
            {
                string ifserialsql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters CommandParameters = new SqlDbParameters();
                    CommandParameters.Add("@pId", pid);
                    hasQuantityRemark = context.QueryFirstOrDefault(ifserialsql, CommandParameters) != null;
                }
            }
            if (UserConfigSetting.IfUseGoodsNumber)//序列号
            {
                string sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters CommandParameters = new SqlDbParameters();
                    CommandParameters.Add("@pId", pid);
                    hasValidate = context.QueryFirstOrDefault(sql, CommandParameters) != null;
                }
            }
            if (UserConfigSetting.IsFreeItem)//是否启用自由项
            {
                string sql =
                    "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters CommandParameters = new SqlDbParameters();
                    CommandParameters.Add("@pId", pid);
                    hasProductDate = context.QueryFirstOrDefault(sql, CommandParameters) != null;
                }
            }
            // With the multi-serial function off, the switch is skipped and the result stays
            // false.
            if (UserConfigSetting.SerialNumberFunction)    //当前版本启用多序列号
            {
                switch (costting)
                {
                    case 0:
                    case 2:  //加权平均，个别计价
                        if (UserConfigSetting.mngSerial)//1.序列号启用
                        {
                            if (hasQuantityRemark)//2.商品档案启用序列号
                            {
                                if (UserConfigSetting.serialRelation)//3.要求序列号关联单据
                                {
                                    // For costing 0 or 2 the panel also needs at least one of
                                    // cargo space, produce date, valid date, hasValidate or
                                    // hasProductDate; with all five off the result is false.
                                    if (!UserConfigSetting.mngcargospace && !UserConfigSetting.IfUseProduceDate && !UserConfigSetting.IfUseValidDate && !hasValidate && !hasProductDate)//要求期初录入序列号
                                        result = false;
                                    else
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
                        else
                        {
                            result = false;
                        }
                        break;
                    case 1:    //先进先出
                        if (UserConfigSetting.mngSerial)//1.序列号启用
                        {
                            if (hasQuantityRemark)//2.商品档案启用序列号
                            {
                                if (UserConfigSetting.serialRelation)//3.要求序列号关联单据
                                {
                                    // For costing 1, mngSerial, hasQuantityRemark and
                                    // serialRelation all true, but with cargo space off and
                                    // hasProductDate false, the result is false; either one being
                                    // true makes it true.
                                    if (!UserConfigSetting.mngcargospace && !hasProductDate)//要求序列号录入批次
                                        result = false;
                                    else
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
                        else
                        {
                            result = false;
                        }
                        break;
                    // Costing 3 needs only the three base conditions, with no extra field
                    // requirement.
                    case 3://选择全月平均;满足下列条件，显示序列号面板
                        if (UserConfigSetting.mngSerial)//序列号启用
                        {
                            if (hasQuantityRemark)//2.商品档案启用序列号
                            {
                                if (UserConfigSetting.serialRelation)
                                    result = true;
                                else
                                    result = false;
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
                        break;
                }

            }
            return result;
        }

        [WebMethod]
        public bool AllowNegativeSubcontractMaterial(int WID)
        {
            return ServiceUtils.GoodsNumProduct(WID);
        }

        /// <summary>
        /// 是否修改期初锁
        /// </summary>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool result = false;
            // Yields IsOpen 1 when config 1 for the current account set has a null or '0' value,
            // and 0 otherwise.
            string sql = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters CommandParameters = new SqlDbParameters();
                CommandParameters.Add("@SID", UserInfoSetting.SID);
                result = context.QueryFirstOrDefault<bool>(sql, CommandParameters);
            }
            return result;
        }


        /// <summary>
        /// Save
        /// </summary>
        [WebMethod]
        [MethodAuthority("save")]
        public BillResultOutput Save(Application.BusinessIni.IniWorkShop.Dtos.IniWorkShopInput IniWorkShop)
        {
            // Checked before any parsing or service call, so a closed lock returns a failed result
            // without touching the data.
            if (!CanModifyIni())
            {
                return BillResultOutput.Failed("系统已开账，不能录入期初数据！");
            }
            try
            {
                // PtypeUnits arrives as text and is parsed to decimal here; only
                // ValidationException is caught below, so other exceptions leave this method.
                return IniWorkShopAppService.Save(IniWorkShop, decimal.Parse(IniWorkShop.PtypeUnits));
            }
            catch (ValidationException ve)
            {
                // Errors from all failing objects are merged into one list and turned into a
                // single result.
                return ve.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 根据商品ID获取累计计量
        /// </summary>
        [WebMethod]
        public decimal NqtyRate(int PID)
        {
            return ServiceUtils.GetNqtyRate(PID);
        }


        /// <summary>
        /// 根据商品ID获取小数位数
        /// </summary>
        [WebMethod]
        public bool FloatNum(int PID)
        {
            return ServiceUtils.FloatNum(PID);
        }

        /// <summary> 检查序列号是否已存在 /// </summary>
        /// <param name="curserial">当前录入的序列号</param>
        /// <param name="delserials">已删除的序列号</param>
        [WebMethod]
        public string CheckSerial(string curserial, string delserials)
        {
            string result = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters CommandParameters = new SqlDbParameters();
                // A null curserial is sent as an empty string.
                CommandParameters.Add("@curserial", curserial ?? "");
                string dels = "";
                // Deleted serials arrive as one string joined by the 'я' character; each piece
                // gets its own parameter, so "AяB" gives @del0 and @del1.
                string[] dlist = delserials.Split('я');
                for (int i = 0; i < dlist.Length; i++)
                {
                    dels += "@del" + i + ",";
                    CommandParameters.Add("@del" + i, dlist[i]);
                }
                // Drops the trailing comma; Split always gives at least one piece, so dels is
                // never empty here.
                dels = dels.Substring(0, dels.Length - 1);
                string sql = "SELECT Serial FROM Main_InitPtypeSerial WHERE Serial=@curserial";
                // An empty delserials splits to a single "" piece, which means no deleted serials,
                // so no exclusion clause is added even though @del0 was bound.
                if (!(dlist.Length == 1 && dlist[0] == ""))//新增时列表没有数据
                {
                    // With "AяB" the query becomes "... WHERE Serial=@curserial and serial not
                    // in(@del0,@del1)", so serials deleted on the page do not count as duplicates.
                    sql += string.Format(" and serial not in({0})", dels);
                }
                // The serial found is returned as the result, so a non-empty answer means the
                // entered serial already exists outside the deleted set.
                result = context.QueryFirstOrDefault<string>(sql, CommandParameters);
            }
            return result;
        }
        #endregion
    }
}
