/*
 * Serves the workshop material opening-balance page. Initialize fills the page context with
 * configuration flags, permission values and a data provider built from the page parameters, and
 * GetPageInfo picks the page ID and title from IfLine. The web methods answer client calls about
 * one item: whether item-level tracking options apply, whether serial numbers may be entered or
 * shown, how many serials are stored, and the item's costing method. One web method instead reads
 * a setting for the current SID. Each query opens its own database context from the IoC-resolved
 * factory and disposes it when done. The methods share no fields, only global user and
 * configuration settings.
 */
using System;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using AutoMapper;
using TelriDor.Web.FrameWorks;
using JalviTec.Standard;
using NPOI.OpenXmlFormats.Dml.WordProcessing;
using JalviTec.ORM;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Tree {
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class IniWorkShop: ReportBaseController<IniWorkShopPageParam> {
        public override void Initialize() {
            base.Initialize();
            // SID is overwritten with the logged-in user's SID before the data provider is built,
            // so the provider receives pageParams with this value already set.
            pageParams.SID = UserInfoSetting.SID;
            Context["wsonnum"] = pageParams.wsonnum;
            Context["IniWorkShopDataSource"] = new IniWorkShopDataProvider(pageParams);
            Context["costing"] = UserConfigSetting.Costing;
            Context["inicanmodify"] = UserConfigSetting.IniCanModify;
            Context["ifSType"] = UserConfigSetting.IfSType;
            Context["Import"] = LimitSetting.LIMIT_INI_WORKSHOPGOODS_IMPORT;
            // ShowSerialButton is called directly here with the configured costing mode, so button
            // visibility is decided at load time from global settings alone.
            Context["serialVisible"] = ShowSerialButton(UserConfigSetting.Costing);
            // Editing is enabled only when GetIniSflag reports false for the current SID, which is
            // converted to int for that call.
            Context["IsEnabled"] = !ServiceUtils.GetIniSflag(Convert.ToInt32(pageParams.SID));
            Context["isPrint"] = LimitSetting.LIMIT_INI_WORKSHOPGOODS_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_INI_WORKSHOPGOODS_EXPORT;
            // The comparison yields false unless the setting equals true.
            Context["useddoubleunit"] = UserConfigSetting.DoubleUnit == true ? true : false;
        }

        /// <summary>
        /// Starts with the search permission ID and the opening-balance title, then adjusts both
        /// from IfLine.
        /// </summary>
        public override ReportPageInfo GetPageInfo() {
            ReportPageInfo reportPageInfo = new ReportPageInfo {
                PageID = "LIMIT_INI_WORKSHOPGOODS_SEARCH",
                PageTitle = "车间物料期初"
            };

            // Any IfLine other than 0 replaces the permission page ID with the literal string
            // below. Only IfLine 1 also changes the title, so for example IfLine 2 keeps the
            // opening-balance title but loses the search page ID.
            if (pageParams.IfLine != 0)
            {
                reportPageInfo.PageID = " null";
            }

            if (pageParams.IfLine == 1) {
                reportPageInfo.PageTitle = "车间物料线性表";
            }
            return reportPageInfo;
        }

        #region  获取是否商品编码项链是否启动
        /// <summary>
        /// 获取是否商品编码项链是否启动 
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GoodsNoCargoItemEnable(string pid, int costting) {
            // Each flag is queried only when its global switch is on, and otherwise stays false.
            bool goodsEnabled = false;
            bool freeItemEnalbed = false;
            string sqlcom;
            if (UserConfigSetting.IfUseGoodsNumber) {
                sqlcom = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                    var args = new SqlDbParameters();
                    args.Add("@pId", pid);
                    // The EXISTS query returns either one row or none, so a non-null first row
                    // means the item matches.
                    goodsEnabled = db.QueryFirstOrDefault(sqlcom, args) != null;
                }
            }
            if (UserConfigSetting.IsFreeItem) {
                sqlcom = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                    var args = new SqlDbParameters();
                    args.Add("@pId", pid);
                    freeItemEnalbed = db.QueryFirstOrDefault(sqlcom, args) != null;
                }
            }
            // For costing mode 1 only the item-type result counts. For example, costting 1 with
            // goods numbers enabled for the item but no item type returns false.
            if (costting == 1) {
                return freeItemEnalbed; 
            }
            // In all other modes any one of four sources enables the feature. The produce-date and
            // valid-date settings are global and do not depend on pid.
            return goodsEnabled || freeItemEnalbed || UserConfigSetting.IfUseProduceDate || UserConfigSetting.IfUseValidDate;
        }
        #endregion

        #region 期初是否可导入
        /// <summary>
        /// 期初是否可导入
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CanModifyIni() {
            bool mod = false;
            // The query returns 1 when config number 1 for the user's SID has a null or '0' value,
            // and 0 otherwise.
            string sql = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                var args = new SqlDbParameters();
                args.Add("@SID", TelriDor.Web.Config.UserInfoSetting.SID);
                mod = db.QueryFirstOrDefault<bool>(sql, args);
            }
            return mod;
        }
        #endregion

        #region 是否可录入序列号
        /// <summary>
        /// 是否启动序列号
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CanInputSerial(string pid, int costting) {
            // The goods-number and item-type lookups repeat those in GoodsNoCargoItemEnable, plus
            // a per-item serial flag that is looked up only when mngSerial is on.
            bool goodsEnabled = false;
            bool freeItemEnalbed = false;
            bool serialEnable = false;
            bool pidSerialEnable = false;
            if (UserConfigSetting.mngSerial) {
                var sqlcommand = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                    var args = new SqlDbParameters();
                    args.Add("@pId", pid);
                    pidSerialEnable = db.QueryFirstOrDefault(sqlcommand, args) != null;
                }
            }
            if (UserConfigSetting.IfUseGoodsNumber) {
                var sqlcommand = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                    var args = new SqlDbParameters();
                    args.Add("@pId", pid);
                    goodsEnabled = db.QueryFirstOrDefault(sqlcommand, args) != null;
                }
            }
            if (UserConfigSetting.IsFreeItem) {
                var sqlcommand = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                    var args = new SqlDbParameters();
                    args.Add("@pId", pid);
                    freeItemEnalbed = db.QueryFirstOrDefault(sqlcommand, args) != null;
                }
            }
            // The serial number function switch overrides everything else: when it is off, the
            // result is false.
            if (TelriDor.Web.Config.UserConfigSetting.SerialNumberFunction==false) {
                serialEnable = false;
            }
            else {
                // Only costing modes 0 and 2 can enable serial input. Any other mode, including 1
                // and 4, falls through and returns false.
                switch (costting) {
                    case 0:
                    case 2:
                        // Without per-item serial management, any item in these modes may take
                        // serials.
                        if (UserConfigSetting.mngSerial == false) {
                            serialEnable = true;
                        }
                        else {
                            // With management on, the item itself must be flagged for serials.
                            // After that, serialRelation decides whether other tracking blocks
                            // serial input.
                            if (pidSerialEnable) {
                                if (TelriDor.Web.Config.UserConfigSetting.serialRelation == false) {
                                    serialEnable = true;
                                }
                                else {
                                    // When serialRelation is on, serials are allowed only if no
                                    // produce date, valid date, goods number or item-type tracking
                                    // applies. For example, mode 0 with mngSerial and
                                    // serialRelation on, a flagged item and IfUseValidDate on
                                    // gives false.
                                    if (UserConfigSetting.IfUseProduceDate==false &&
                                        UserConfigSetting.IfUseValidDate==false &&
                                        goodsEnabled==false && freeItemEnalbed==false) {
                                        serialEnable = true;
                                    }
                                    else {
                                        serialEnable = false;
                                    }
                                }
                            }
                            else { serialEnable = false; }
                            
                            
                        }
                        break;
                }
            }

            return serialEnable;
        }

        #endregion

        #region 是否可显示序列号
        /// <summary>
        /// 是否启动序列号
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool ShowSerialButton(int costting) {
            // Follows the same decision tree as CanInputSerial but makes no item lookups, so the
            // result depends only on global settings and the costing mode.
            bool serialEnable = false;
            if (UserConfigSetting.SerialNumberFunction==false) {
                serialEnable = false;
            }
            else {
                switch (costting) {
                    case 0:
                    case 2:
                        if (UserConfigSetting.mngSerial == false) {
                            serialEnable = true;
                        }
                        else {
                            if (UserConfigSetting.serialRelation == false) {
                                serialEnable = true;
                            }
                            else {
                                // Only the global date settings are checked here, because
                                // item-specific goods-number and item-type tracking cannot be
                                // known without a pid.
                                if (UserConfigSetting.IfUseProduceDate==false && UserConfigSetting.IfUseValidDate==false) {
                                    serialEnable = true;
                                }
                                else {
                                    serialEnable = false;
                                }

                            }
                        }
                        break;
                    // In mode 4 the button is shown whenever the serial function is on, since both
                    // branches set true. Modes other than 0, 2 and 4 give false.
                    case 4:
                        if (UserConfigSetting.mngSerial == false) {
                            serialEnable = true;
                        }
                        else {
                            serialEnable = true;
                        }
                        break;
                }
            }

            return serialEnable;
        }
        #endregion

        #region 获取序列号信息
        [WebMethod]
        public HashObject GetSerial(HashObject obj) {
            HashObject hashData = new HashObject();
            // The wid and pid values are read from the posted object as strings and passed through
            // int.Parse, so a non-numeric value throws before any query runs.
            hashData["serialCount"]= GetSerialCount(int.Parse(obj["wid"].ToString()), int.Parse(obj["pid"].ToString()));
            return hashData;
        }
        #endregion

        #region 获取序列号
        /// <summary>
        /// Counts the serial rows in state 50 for the given wid and pid. Any exception during the
        /// query is caught and the method returns 0, so an error and an empty result look the same
        /// to the caller.
        /// </summary>
        public static int GetSerialCount(int wid,int pid) {
            int serialCount = 0;
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                try {
                    var args = new SqlDbParameters();
                    args.Add("@wid", wid);
                    args.Add("@pid", pid);
                    serialCount = db.QueryFirstOrDefault<int>("SELECT isnull(COUNT(*),0) FROM main_InitPTypeSerial WHERE PID = @pid AND wid = @wid AND State=50 ", args);
                }
                catch (Exception ex) { serialCount = 0; };
            }
            return serialCount;
        }

        #endregion
        #region 获取sid获取sType
        [WebMethod]
        /// <summary>
        /// 获取sid获取sType
        /// </summary>
        /// <returns></returns>
        public string GetStypeid(int wid) {
            // Returns the current user's SID converted to a string.
            return UserInfoSetting.SID.ToString();
        }
        #endregion

        #region 获取商品成本核算方法
        [WebMethod]
        public int GetPTypeCostingMethod(int PID) {
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                var args = new SqlDbParameters();
                args.Add("@PID", PID);
                var query = "SELECT CostingMethod FROM Bas_PType WHERE PID=@PID";
                // Reads the CostingMethod column of the item row with this PID.
                return db.QueryFirstOrDefault<int>(query, args);
            }
        }
        #endregion
    }
}
