/*
 * Serves the page for entering opening balances of materials held at subcontractors. Initialize
 * fills the page Context with a data provider built from the page parameters, along with
 * permission limits and configuration flags. The web methods answer the browser's checks: whether
 * a business type is an outsourcing partner, whether opening quantities may be edited, and whether
 * serial or goods-number inputs apply to a product. Each database check opens its own context from
 * the IoC factory, runs one parameterized query and disposes the context. Button rules combine
 * product flags from bas_ptype with user configuration switches, and the costing argument selects
 * which rule applies.
 */
using System;
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.ServiceUtils;
using Galbenia;
using Galbenia.Web.Ajax;
using TelriDor.Web.DataValidate;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Logger;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial.Tree
{   
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class IniSubcontractMaterial : ReportBaseController<IniSubcontractMaterialPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // SID is assigned before the data provider is constructed and before IsEnabled is
            // computed from it, so both work with the current user's SID.
            pageParams.SID = UserInfoSetting.SID;
            Context["bsonnum"] = pageParams.bsonnum;
            Context["IniSubcontractMaterialDataSource"] = new IniSubcontractMaterialDataProvider(pageParams);
            Context["costing"] = UserConfigSetting.Costing;
            Context["inicanmodify"] = UserConfigSetting.IniCanModify;
            Context["ifSType"] = UserConfigSetting.IfSType;
            Context["Import"] = LimitSetting.LIMIT_INI_SUBCONTRACTMATERIAL_IMPORT;
            // The initial button state reuses the same ShowSerialButton rules the browser can call
            // later, fed with the configured costing value.
            Context["serialVisible"] = this.ShowSerialButton(UserConfigSetting.Costing);
            // Editing is enabled only when GetIniSflag reports false for this SID, which is
            // converted to int for the call.
            Context["IsEnabled"] = !ServiceUtils.GetIniSflag(Convert.ToInt32(pageParams.SID));
            Context["isPrint"] = LimitSetting.LIMIT_INI_SUBCONTRACTMATERIAL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_INI_SUBCONTRACTMATERIAL_EXPORT;
            //是否双单位
            Context["useddoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        /// <summary>
        /// 页面标识
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            var pageInfo = new ReportPageInfo
            {
                PageID="LIMIT_INI_SUBCONTRACTMATERIAL_SEARCH",
                PageTitle = "委外加工物料期初"
            };
            // Any nonzero IfLine replaces the default page ID with " null", leading space
            // included. Only IfLine 1 also changes the title, so IfLine 2 keeps the default title
            // but loses the page ID.
            if (pageParams.IfLine != 0)
            {
                pageInfo.PageID = " null";
            }
            if (pageParams.IfLine ==1)
            {
                pageInfo.PageTitle = "委外加工物料线性表";
            }
            return pageInfo;
        }

        /// <summary>
        /// 判断是否委外商
        /// </summary>
        [WebMethod]
        public bool IfSubContractBID(string bid)
        {
            bool bl = false;
            // A partner qualifies only when the row exists, IsOutsourcing is 1 and it is not
            // deleted. Any returned row gives true, and no row gives false.
            string sql = "SELECT BID FROM Bas_BType WHERE BID = @BID AND IsOutsourcing=1 AND deleted = 0 ";


            // The context is disposed when the using block ends, after the single query.
            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@BID", bid);

                bl = (bool)(dc.QueryFirstOrDefault(sql, ps) != null);
            }

            return bl;
        }

        /// <summary>
        /// 修改录入期初数量
        /// </summary>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool isOpen = false;

            // Returns 1 when the user's value for ConfigNo 1 is null or '0', and 0 otherwise. With
            // no matching user row, the result is whatever default the query helper yields for
            // bool.
            String sSQL = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@SID", UserInfoSetting.SID);
                isOpen = dc.QueryFirstOrDefault<bool>(sSQL, ps);
            }
            return isOpen;
        }

        /// <summary>
        /// 判断商品编号、自由项、生产日期、保质期--true可用，反之不能
        /// </summary>
        [WebMethod]
        public bool GoodsNoCargoItemEnable(string pid, int costting)
        {
            bool bl = false;
            bool bl1 = false;
            string sql;

            #region 启用商品编号

            // bl stays false unless goods-number tracking is on in the configuration and the
            // product itself opts in.
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                // The EXISTS wrapper returns either one row of 1 or no row at all, so the null
                // test below becomes the answer.
                sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters ps = new SqlDbParameters();
                    ps.Add("@pId", pid);
                    bl = (bool)(dc.QueryFirstOrDefault(sql, ps) != null);
                }
            }

            #endregion

            #region 启用自由项

            if (UserConfigSetting.IsFreeItem)
            {
                // A free item needs the product's ItemTypeid to join to a Bas_PType_ItemType row
                // with a positive id.
                sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters ps = new SqlDbParameters();
                    ps.Add("@pId", pid);
                    bl1 = (bool)(dc.QueryFirstOrDefault(sql, ps) != null);
                }
            }

            #endregion
            // Costing 1 considers only free items. Every other value returns true if any of goods
            // number, free item, production date or expiry date applies. For example, costing 0
            // with only IfUseProduceDate switched on gives true.
            if (costting == 1)
                return bl1;
            else
                return (bl || bl1 || UserConfigSetting.IfUseProduceDate || UserConfigSetting.IfUseValidDate); 

        }

        /// <summary>
        /// 判断序列号按钮--true可用，反之不能
        /// </summary>
        [WebMethod]
        public bool CanInputSerial(string pid, int costting)
        {
            // bl2 holds the product's serial flag, bl0 its goods-number flag and bl1 its free-item
            // flag. All three queries run before SerialNumberFunction is checked.
            bool bl = false;
            bool bl0 = false;
            bool bl1 = false;
            bool bl2 = false;
            #region 序列号
            if (UserConfigSetting.mngSerial)
            {
                string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters ps = new SqlDbParameters();
                    ps.Add("@pId", pid);
                    bl2 = (bool)(dc.QueryFirstOrDefault(sql, ps) != null);
                }
            }
            #endregion

            #region 启用商品编号

            if (UserConfigSetting.IfUseGoodsNumber)
            {
                string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters ps = new SqlDbParameters();
                    ps.Add("@pId", pid);
                    bl0 = (bool)(dc.QueryFirstOrDefault(sql, ps) != null);
                }
            }

            #endregion

            #region 启用自由项

            if (UserConfigSetting.IsFreeItem)
            {
                string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters ps = new SqlDbParameters();
                    ps.Add("@pId", pid);
                    bl1 = (bool)(dc.QueryFirstOrDefault(sql, ps) != null);
                }
            }

            #endregion
            // With the serial number function switched off, the answer is false whatever the
            // queries found.
            if (!UserConfigSetting.SerialNumberFunction)
            {
                return false;
            }
            // Only costing 0 and 2 can produce true; any other value falls through and returns
            // false.
            switch (costting)
            {
                case 0:
                case 2:
                    // Unmanaged serials always allow input. Managed serials allow it only for
                    // products flagged IfSerial.
                    if (!UserConfigSetting.mngSerial)//序列号不管理
                    {
                        bl = true;
                    }
                    else if (bl2)//物料序列号管理
                    {
                        if (!UserConfigSetting.serialRelation)//序列号单据关联关系
                        {
                            bl = true;
                        }
                        else if (!UserConfigSetting.IfUseProduceDate && !UserConfigSetting.IfUseValidDate && !bl0 && !bl1)
                        {
                            bl = true;
                        }
                        else
                            bl = false;

                    }
                    else
                        bl = false;
                    break;
                default: break;
            }
            return bl;
        }

        /// <summary>
        /// 序列号按钮是否显示
        /// </summary>
        [WebMethod]
        public bool ShowSerialButton(int costting)
        {
            // Follows the same shape as CanInputSerial but checks no product flags, because it
            // takes no product and decides visibility for the page as a whole.
            bool bl = false;
            if (!UserConfigSetting.SerialNumberFunction)
            {
                return false;
            }
            switch (costting)
            {
                case 0:
                case 2:
                    if (!UserConfigSetting.mngSerial)//序列号不管理
                    {
                        bl = true;
                        break;
                    }
                    if (!UserConfigSetting.serialRelation)//序列号单据关联关系
                    {
                        bl = true;
                        break;
                    }
                    // For costing 0 or 2 with managed, linked serials, the button shows only when
                    // neither production date nor expiry date is in use.
                    if (!UserConfigSetting.IfUseProduceDate && !UserConfigSetting.IfUseValidDate)
                    {
                        bl = true;
                        break;
                    }
                    else
                        bl = false;
                    break;
                // Every branch here sets true, so whenever the serial function is on, costing 4
                // always shows the button.
                case 4:
                    if (!UserConfigSetting.mngSerial)//序列号不管理
                    {
                        bl = true;//可录入期初
                    }
                    else if (!UserConfigSetting.serialRelation)//序列号单据关联关系
                    {
                        bl = true;//可录入期初
                    }
                    else//管序列号的话可同时录入期初与序列号
                    {
                        bl = true;
                    }
                    break;
                default: break;
            }

            return bl;
        }

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public HashObject GetSerial(HashObject obj)
        {
            HashObject ho = new HashObject();
            // obj must carry bid and pid values whose string forms parse as integers; otherwise
            // int.Parse throws before any query runs.
            ho["serialCount"] = GetSerialCount(int.Parse(obj["bid"].ToString()), int.Parse(obj["pid"].ToString()));
            return ho;
        }

        /// <summary>
        /// 获取序列号显示
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static int GetSerialCount(int bid, int pid)
        {
            // Counts only rows in state 40 for this product and subcontractor.
            int cnt = 0;
            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // Any exception from the query is caught and reported as zero, so a failed lookup
                // looks the same as having no serials.
                try
                {
                    var ps = new SqlDbParameters();
                    ps.Add("@bid", bid);
                    ps.Add("@pid", pid);

                    cnt = dc.QueryFirstOrDefault<int>(@"SELECT isnull(COUNT(*),0) FROM main_InitPTypeSerial WHERE PID = @pid AND SubcontractBID = @bid AND State =40  ", ps);
                }
                catch (Exception)
                {
                    cnt = 0;
                }
            }
            return cnt;
        }

        /// <summary>
        /// 获取系统参数
        /// </summary>
        [WebMethod]
        public string GetStypeid(int bid)
        {
            // bid is ignored; the result is always the current user's SID as a string.
            return UserInfoSetting.SID.ToString();
        }

        /// <summary>
        /// 获取PTypeCostingMethod
        /// </summary>
        [WebMethod]
        public int GetPTypeCostingMethod(int PID)
        {
            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@PID", PID);
                string sql = "SELECT CostingMethod FROM Bas_PType WHERE PID=@PID";
                // An unknown PID returns the query helper's default for int instead of raising an
                // error.
                return dc.QueryFirstOrDefault<int>(sql, ps);
            }
        }
    }
}
