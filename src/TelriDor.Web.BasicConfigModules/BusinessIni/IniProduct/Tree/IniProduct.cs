/*
 * Runs the initial-products report page and the Ajax web methods behind it. Initialize first puts
 * the session's SID into pageParams, then builds an IniProductDataProvider from that same object,
 * then fills Context with configuration and permission flags. GetPageInfo chooses the page ID and
 * title from IfLine. The web methods that use the database each open their own context from the
 * IoC-resolved factory and dispose it in a using block. They answer per-product questions: whether
 * batch attributes apply, whether opening balances may be changed, whether serials may be entered,
 * how many serials exist and which costing method applies.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.IO;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.Tree
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class IniProduct : TelriDor.Web.Core.Pages.ReportBaseController<IniProductPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Any SID that came with the request is replaced by the logged-in SID. This must
            // happen before the provider below is built from pageParams, so that the provider gets
            // the filled value.
            this.pageParams.SID = TelriDor.Web.Config.UserInfoSetting.SID;
            this.Context["wsonnum"] = pageParams.wsonnum;
            this.Context["IniProductDataSource"] = new IniProductDataProvider(pageParams);
            this.Context["costing"] = TelriDor.Web.Config.UserConfigSetting.Costing;
            this.Context["inicanmodify"] = TelriDor.Web.Config.UserConfigSetting.IniCanModify; 
            this.Context["ifSType"] = TelriDor.Web.Config.UserConfigSetting.IfSType;//是否有影子账套 
            this.Context["Import"] = LimitSetting.LIMIT_INIPRODUCT_EXPORT;//导入
            // Initial button visibility uses the same rules as the ShowSerialButton web method,
            // with the global Costing setting as its argument.
            this.Context["serialVisible"] = ShowSerialButton(TelriDor.Web.Config.UserConfigSetting.Costing);
            // Editing is enabled only when GetIniSflag returns false for this SID.
            this.Context["IsEnabled"] = !ServiceUtils.GetIniSflag(Convert.ToInt32(pageParams.SID ));
            this.Context["isPrint"] = LimitSetting.LIMIT_INIPRODUCT_PRINT;              
            this.Context["isExport"] = LimitSetting.LIMIT_INIPRODUCT_EXPORT;
            this.Context["useddoubleunit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;

            // Only an IfLine of 0 gives false. Every other value, including negatives, gives true.
            if (this.pageParams.IfLine == 0)
            {
                this.Context["ifline"] = false;
            }
            else
            {
                this.Context["ifline"] = true;
            }
        }
        /// <summary>
        /// A non-zero IfLine replaces the page ID with " null" (note the leading space). Only
        /// IfLine 1 changes the title. For example, IfLine 2 gives ID " null" and keeps the default
        /// title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo setting = new ReportPageInfo
            {
                PageID = "LIMIT_INIPRODUCT_SEARCH",
                PageTitle = "期初在产品"
            };
            if (this.pageParams.IfLine != 0)
            { setting.PageID = " null"; }
            if (this.pageParams.IfLine == 1)
            { setting.PageTitle = "产成品线性表"; }
            return setting;
        }

        /// <summary>
        /// Each product lookup runs only when its global switch is on. A switch that is off leaves
        /// its flag false without touching the database. For example, with costting 0, both lookup
        /// switches off and IfUseProduceDate on, the method returns true without running a query.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public bool GoodsNoCargoItemEnable(string pid, int costting)
        {
            bool ifUseGoodsNumber = false;
            bool isFreeItem = false;
            if (TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber)
            {
                string SQL = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";

                using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@pId", pid);
                    // The query returns a row only when the product has IfUseGoodsNum=1. An
                    // unknown pid therefore gives false.
                    ifUseGoodsNumber = dbContext.QueryFirstOrDefault(SQL, parameter) != null;
                }
            }
            if (TelriDor.Web.Config.UserConfigSetting.IsFreeItem)
            {
                // The product counts as a free item only when its ItemTypeid joins to an item type
                // whose ID is above 0.
                string SQL = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";

                using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@pId", pid);
                    isFreeItem = dbContext.QueryFirstOrDefault(SQL, parameter) != null;
                }
            }
            // For costting 1 only the free-item flag decides. The goods-number flag and the date
            // switches are ignored.
            if (costting == 1)
            {
                return isFreeItem;
            }
            return ifUseGoodsNumber || isFreeItem || TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate || TelriDor.Web.Config.UserConfigSetting.IfUseValidDate;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public bool CanModifyIni()
        {
            bool result = false;
            // The query yields 1 (open) when config number 1 for this SID is NULL or '0', and 0
            // for any other stored value.
            string SQL = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";

            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@SID", TelriDor.Web.Config.UserInfoSetting.SID);

                result = dbContext.QueryFirstOrDefault<bool>(SQL, parameter);
            }
            return result;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public bool CanInputSerial(string pid, int costting)// costing=1 是月末结转 ，0，2是周期结转
        {
            bool ifUseGoodsNumber = false;
            bool isFreeItem = false;
            var ifMngSerial = false;//产品的序列号资料管理
            if (TelriDor.Web.Config.UserConfigSetting.mngSerial)
            {
                string SQL = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";

                using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@pId", pid);
                    ifMngSerial = dbContext.QueryFirstOrDefault(SQL, parameter) != null;
                }
            }

            if (TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber)
            {
                string SQL = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";

                using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@pId", pid);
                    ifUseGoodsNumber = dbContext.QueryFirstOrDefault(SQL, parameter) != null;
                }
            }
            if (TelriDor.Web.Config.UserConfigSetting.IsFreeItem)
            {
                string SQL = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";

                using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@pId", pid);
                    isFreeItem = dbContext.QueryFirstOrDefault(SQL, parameter) != null;
                }
            }
            // All three product lookups above have already run by the time this global switch is
            // checked.
            if (!TelriDor.Web.Config.UserConfigSetting.SerialNumberFunction)
                return false;

            // Only costting 0 and 2 can return true. A costting of 1, or any other value, falls
            // through to false.
            switch (costting)
            {
                case 0://试算表导入状态
                case 2://回算表导入状态
                    {
                        // With serial management off, the product's own settings are not
                        // considered.
                        if (!TelriDor.Web.Config.UserConfigSetting.mngSerial)//没有启用管理序列号功能
                            return true;
                        else 
                        {
                            // With serial management on, a product without IfSerial=1 is refused.
                            if (ifMngSerial) 
                            {
                                if (!TelriDor.Web.Config.UserConfigSetting.serialRelation)
                                    return true;
                                else {
                                    // True only if none of these apply: production date, valid
                                    // date, goods number or free item. For example, a serial
                                    // product with serialRelation on and IfUseValidDate on gives
                                    // false.
                                    if (!TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate && !TelriDor.Web.Config.UserConfigSetting.IfUseValidDate && !ifUseGoodsNumber && !isFreeItem)
                                        return true;
                                    else
                                        return false;
                                }
                            }
                            else
                                return false;
                        }
                             
                    }
            }
            return false;
        }

        /// <summary>
        /// This method uses global switches only and never looks at a product, unlike
        /// CanInputSerial.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public bool ShowSerialButton(int costting)//costing=1 是月末结转 ，0，2是周期结转
        {
            if (!TelriDor.Web.Config.UserConfigSetting.SerialNumberFunction)
                return false;

            switch (costting)
            {
                case 0://试算表导入状态
                case 2://回算表导入状态
                    {
                        if (!TelriDor.Web.Config.UserConfigSetting.mngSerial)//没有启用管理序列号功能
                            return true;
                        if (!TelriDor.Web.Config.UserConfigSetting.serialRelation)//序列号参照销售入库单没有办法启用
                            return true;
                        // For 0 and 2 the result is false only when mngSerial and serialRelation
                        // are both on and at least one date switch is on.
                        if (!TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate && !TelriDor.Web.Config.UserConfigSetting.IfUseValidDate)//已启用生产日期或有效日期 系统不启用录入序列号功能
                            return true;
                        return false;
                    }
                // Every branch for 4 returns true, so the button shows whenever
                // SerialNumberFunction is on.
                case 4:
                    {                                              
                        if (!TelriDor.Web.Config.UserConfigSetting.mngSerial)//没有启用管理序列号功能
                            return true;
                        if (!TelriDor.Web.Config.UserConfigSetting.serialRelation)//序列号参照销售入库单没有办法启用
                            return true;
                        return true;
                    }
            }
            return false;
        }



        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.HashObject GetSerial(Galbenia.Web.Script.HashObject obj)
        {
            Galbenia.Web.Script.HashObject serialInfo = new Galbenia.Web.Script.HashObject();
            // wid and pid are read from the incoming object and parsed with int.Parse. A
            // non-numeric value throws before any query runs.
            serialInfo["serialCount"] = GetSerialCount(int.Parse(obj["wid"].ToString()), int.Parse(obj["pid"].ToString()));
            return serialInfo;
        }

        /// <summary>
        /// 获取序列号数量
        /// </summary>
        /// <returns></returns>
        public static int GetSerialCount(int wid,int pid)
        {
            var count = 0;
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters parameter = new SqlDbParameters();
                    parameter.Add("@wid", wid);
                    parameter.Add("@pid", pid);
                    count = dbContext.QueryFirstOrDefault<int>($"SELECT isnull(COUNT(*),0) FROM main_InitPTypeSerial WHERE PID = @pid AND wid = @wid AND State=50 ", parameter);

                }
                catch (Exception)
                {
                    count = 0;
                }
            }

            return count;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public string GetStypeid(int wid)
        {
            // The wid argument is ignored. The session SID is returned as a string.
            return TelriDor.Web.Config.UserInfoSetting.SID.ToString();
        }

        /// <summary>
        /// 获取当前账套的产品计价方法
        /// </summary>
        /// <param name="PID">产品ID</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public int GetPTypeCostingMethod(int PID)
        {
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@PID", PID);

                // The costing method is read from the product row alone, with no SID filter.
                string SQL = "SELECT CostingMethod FROM Bas_PType WHERE PID=@PID";

                return dbContext.QueryFirstOrDefault<int>(SQL, parameter);
            }
        }
    }
}
