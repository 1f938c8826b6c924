/*
 * Backs the opening-stock tree list report page: Initialize fills the page Context with the data
 * provider and the user, config and limit switches the view reads, and the web methods answer
 * per-row questions while stock is entered. The product checks combine global UserConfigSetting
 * switches with small EXISTS queries on bas_ptype, and a query runs only when its global switch is
 * on. CanInputSerial and ShowSerialButton apply the same serial rules per costing method, one with
 * product data and one without. Every database helper resolves a new context from the IoC factory
 * and disposes it in a using block.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Script;



namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Tree
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class IniStock_TreeList : ReportBaseController<IniStock_TreeList_PageParam>
    {
        /// <summary>
        /// base.Initialize runs before pageParams is read. SID is overwritten from the logged-in
        /// user before the data provider is built, so the provider gets that SID and not one sent
        /// with the request.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            pageParams.SID = TelriDor.Web.Config.UserInfoSetting.SID;
            Context["ksonnum"] = pageParams.ksonnum;

            Context["IniStockTreeListDataSource"] = new IniStock_TreeList_DataProvider(pageParams);

            Context["costing"] = UserConfigSetting.Costing;

            Context["inicanmodify"] = UserConfigSetting.IniCanModify;
            Context["ifSType"] = UserConfigSetting.IfSType;
            Context["Import"] = LimitSetting.LIMIT_INI_GOODS_IMPORT;
            // Button visibility is worked out once, from the global costing setting, by the same
            // ShowSerialButton method the client can also call.
            Context["serialVisible"] =ShowSerialButton(UserConfigSetting.Costing);
            // The page is enabled only when GetIniSflag is false for the current SID.
            Context["IsEnabled"] = !ServiceUtils.GetIniSflag(Convert.ToInt32(pageParams.SID));
            Context["isPrint"] = LimitSetting.LIMIT_INI_GOODS_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_INI_GOODS_EXPORT;
            // Compared with true so the flag is a plain boolean that is true only when the setting
            // is exactly true.
            Context["useddoubleunit"] = UserConfigSetting.DoubleUnit == true;
        }

        /// <summary>
        /// Starts with the default page ID and title. Any nonzero IfLine blanks the page ID to "
        /// null" (with its leading space), but only IfLine 1 changes the title. For example, IfLine
        /// 2 gives page ID " null" and the default title, and IfLine 0 keeps both defaults.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo result = new ReportPageInfo()
            {
                PageID = "LIMIT_INI_GOODS",
                PageTitle = "库存期初"
            };
            if (pageParams.IfLine != 0)
            {
                result.PageID = " null";
            }
            if (pageParams.IfLine == 1)
            {
                result.PageTitle = "库存期初线性表";
            }
            return result;

        }

        //货品编号录入后 判断该货品是否启用批次 效期 或者商品档案里面的启用货位的需求
        [WebMethod]
        public bool GoodsNoCargoItemEnable(string pid,int costting)
        {
            // Each product flag stays false without a query unless its global switch is on, so a
            // closed switch never reaches the database.
            bool goodsnounm = false;
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                // EXISTS returns one row or none, so a non-null first row means this product has
                // goods numbers turned on.
                string goodsnumber = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    goodsnounm = db.QueryFirstOrDefault(goodsnumber, parameters) != null;
                }
            }
            bool yes1=false;
            if (UserConfigSetting.IsFreeItem)
            {
                // True when the product's ItemTypeid joins to an item type whose ID is above zero.
                string item = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    yes1 = db.QueryFirstOrDefault(item, parameters) != null;
                }
            }

            // Under costing 1 only cargo space and item type count, and the date and goods-number
            // switches are ignored. Example: mngcargospace false, IfUseValidDate true, no item
            // type gives false for costing 1 but true for any other value.
            if(costting==1)
            {                
                return UserConfigSetting.mngcargospace || yes1;
            }

            // For every other costing value, any one of cargo space, production date, valid date,
            // goods number or item type is enough.
            return UserConfigSetting.mngcargospace || UserConfigSetting.IfUseProduceDate || UserConfigSetting.IfUseValidDate || goodsnounm || yes1;
        }

        /// <summary>
        /// 判断当前商品是否开启序列号录入，开启序列号的且序列号规则为二期的需要弹出弹窗
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <param name="costting">成本核算</param>
        /// <returns></returns>
        [WebMethod]
        public bool CanInputSerial(string pid,int costting)
        {
            // Product-level flags start false, and each is filled only when its global switch is
            // on. isSerial is read only when mngSerial is on, and the branches below use it only
            // in that case.
            var ifSerial = false;
            var goodsnounm = false;
            var item = false;
            var isSerial = false;

            if (UserConfigSetting.mngSerial) {
                string sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfSerial=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    isSerial = db.QueryFirstOrDefault(sql, parameters) != null;
                }
            }



            if (UserConfigSetting.IfUseGoodsNumber)
            {
                string goodsnumber = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@pId AND IfUseGoodsNum=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    goodsnounm = db.QueryFirstOrDefault(goodsnumber, parameters) != null;
                }
            }
            if (UserConfigSetting.IsFreeItem)
            {
                string items = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype p inner join Bas_PType_ItemType i on p.ItemTypeid=i.ItemTypeID WHERE pid=@pid AND i.ItemTypeID IS NOT NULL AND i.ItemTypeID>0)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pId", pid);
                    item = db.QueryFirstOrDefault(items, parameters) != null;
                }
            }

            //是否开启序列号管理  没有序列号直接引入库存
            if (!UserConfigSetting.SerialNumberFunction)//序列号管理
            {
                // With the serial-number function off, the answer is false whatever the costing
                // method or product flags.
                ifSerial = false;
            }
            else
            {
                //成本核算 0 多货位移动平均法 2 单货位移动平均法
                if (costting == 0 || costting == 2)
                {
                    // Costing 0 and 2: if serial management is off the popup is needed. If it is
                    // on, the product must have IfSerial=1, and with serial relation on it is
                    // needed only when none of cargo space, production date, valid date, goods
                    // number or item type applies.
                    if (!UserConfigSetting.mngSerial)//序列号管理
                    {
                        ifSerial = true;//启用序列号管理为关闭
                    }
                    else
                    {
                        if (isSerial)
                        {
                            if (!UserConfigSetting.serialRelation)
                            {
                                ifSerial = true;//序列号关系
                            }
                            else
                            {
                                //开启批次
                                if (!UserConfigSetting.mngcargospace && !UserConfigSetting.IfUseProduceDate && !UserConfigSetting.IfUseValidDate && !goodsnounm && !item)
                                {
                                    ifSerial = true;//是否启用货位
                                }
                                else
                                {
                                    ifSerial = false;
                                }
                            }
                        }
                        else
                        {
                            ifSerial=false;
                        }
                    }
                }//成本核算  1 批次 3先进先出
                else if (costting == 1)
                {
                    // Costing 1 follows the same steps, but with relation on only cargo space and
                    // item type block it. Example: mngSerial on, product IfSerial=1, relation on,
                    // mngcargospace off, no item type gives true.
                    if (!UserConfigSetting.mngSerial)//序列号管理
                    {
                        ifSerial = true;//启用序列号管理为关闭
                    }
                    else
                    {
                        if (isSerial)
                        {
                            if (!UserConfigSetting.serialRelation)
                            {
                                //不开启关系
                                ifSerial = true;//序列号关系
                            }
                            else
                            {
                                //开启关系
                                if (!UserConfigSetting.mngcargospace && !item)
                                {
                                    ifSerial = true;//是否启用货位
                                }
                                else
                                {
                                    ifSerial =false;
                                }
                            }
                        }
                        else
                        {
                            ifSerial=false;
                        }
                    }

                }//批次管理
                else if (costting == 3 )
                {
                    // Costing 3 never needs the popup once serial relation is on, whatever the
                    // product flags.
                    if (!UserConfigSetting.mngSerial)//序列号管理
                    {
                        ifSerial = true;//启用序列号管理为关闭
                    }
                    else
                    {
                        if (isSerial)
                        {
                            if (!UserConfigSetting.serialRelation)
                            {
                                ifSerial = true;//序列号关系
                            }
                            else
                            {
                                ifSerial = false;
                            }
                        }
                        else
                        {
                            ifSerial = false;
                        }
                    }
                }
                else if(costting==4)//系列件
                {
                    // Costing 4, and any value not handled above, leaves the result false.
                    ifSerial = false;
                }
            }
            return ifSerial;

        }
        /// <summary>
        /// 判断是否需要显示序列号按钮
        /// </summary>
        /// <param name="costting"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ShowSerialButton(int costting)
        {
            // Uses the same steps as CanInputSerial but only global switches, since no product is
            // known. Under costing 0 and 2 only cargo space, production date and valid date are
            // checked. Costing 4 here behaves like costing 1 (cargo space only), whereas
            // CanInputSerial returns false for 4.
            bool tf = false;
            if (!UserConfigSetting.SerialNumberFunction)
            {
                tf = false;
            }
            else
            {
                // A costing value outside 0 to 4 reaches default and leaves tf false.
                switch (costting)
                {
                    //多货位或者单货位
                    case 0:
                    case 2:
                        {
                            if (!UserConfigSetting.mngSerial)//序列号管理
                            {
                                tf = true;//启用序列号管理为关闭
                            }
                            else
                            {
                                if (!UserConfigSetting.serialRelation)//序列号关系
                                {
                                    tf = true;//序列号关系
                                }
                                else
                                {
                                    if (!UserConfigSetting.mngcargospace && !UserConfigSetting.IfUseProduceDate && !UserConfigSetting.IfUseValidDate)//是否启用货位
                                    {
                                        tf = true;
                                    }
                                    else
                                    {
                                        tf = false;
                                    }
                                }
                            }
                        }
                        break;
                    //批次
                    case 1:
                        {
                            if (!UserConfigSetting.mngSerial)//序列号管理
                            {
                                tf = true;//启用序列号管理为关闭
                            }
                            else
                            {
                                if (!UserConfigSetting.serialRelation)//序列号关系
                                {
                                    tf = true;//序列号关系
                                }
                                else
                                {
                                    if (!UserConfigSetting.mngcargospace)//是否启用货位
                                    {
                                        tf = true;
                                    }
                                    else
                                    {
                                        tf = false;
                                    }
                                }
                            }

                        }
                        break;
                    //批次管理
                    case 3:
                         {
                            if (!UserConfigSetting.mngSerial)//序列号管理
                            {
                                tf = true;//启用序列号管理为关闭
                            }
                            else
                            {
                                if (!UserConfigSetting.serialRelation)//序列号关系
                                {
                                    tf = true;//序列号关系
                                }
                                else
                                {
                                    tf = false;
                                }
                            }

                        }
                        break;
                    //先进先出
                    case 4:
                        {
                            if (!UserConfigSetting.mngSerial)
                            {
                                tf = true;//启用序列号管理为关闭
                            }
                            else
                            {
                                if (!UserConfigSetting.serialRelation)
                                {//序列号关系
                                    tf = true;
                                }
                                else
                                {
                                    if (!UserConfigSetting.mngcargospace)
                                    {
                                        tf = true;
                                    }
                                    else
                                    {
                                        tf = false;
                                    }

                                }
                            }

                        }
                        break;
                    // Unknown costing methods hide the button.
                    default:
                        break;
                }

            } return tf;
        }

        [WebMethod]
        public HashObject GetSerial(HashObject obj)
        {
            // obj must carry kid and pid as numeric values; int.Parse throws on text that is not a
            // whole number. The two counts run as separate queries, each on its own context.
            HashObject ht = new HashObject();
            ht["serialCount"] = GetSerialCount(int.Parse((obj["kid"]).ToString()), int.Parse((obj["pid"]).ToString()));
            ht["serialDxCount"] = GetDxSerialCount(int.Parse((obj["kid"]).ToString()), int.Parse((obj["pid"]).ToString()));
            return ht;
        }

        /// <summary>
        /// 查询当前商品库存录入状态核对   状态在1（已录入）或 状态 7（导入验证成功）才可录入 否则 不可录入 
        /// </summary>
        /// <param name="kid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static int GetSerialCount(int kid, int pid)
        {
            // Counts this product's opening serial rows in this stock with state 1 or 7. Any
            // exception, including a failed connection, is swallowed and returns 0, so callers
            // cannot tell an error from no serials.
            int count = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters pars = new SqlDbParameters();
                    pars.Add("@kid", kid);
                    pars.Add("@pid", pid);
                    string sql = "SELECT isnull(COUNT(*),0) FROM main_InitPTypeSerial WHERE PID = @pid AND kid = @kid AND State IN (1,7) ";

                    // COUNT always yields one row, so the scalar read gets the count directly.
                    count = db.QueryFirstOrDefault<int>(sql, pars);
                }
                catch (Exception)
                {
                    count = 0;
                }
            }
            return count;
        }

        /// <summary>
        /// 判断库存期初能否编辑
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CanModifyIni()
        {
            // Reads user config number 1 for the current user's SID. The CASE turns a NULL or '0'
            // Value into 1 (editable) and anything else into 0. The inner join needs a user config
            // row for that SID.
            bool isEdit = false;

            #region
            string sql =
                    @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@SID", UserInfoSetting.SID);
                isEdit = db.QueryFirstOrDefault<bool>(sql, parameters);
            }
            #endregion

            return isEdit;
        }

        /// <summary>
        /// 查询当前商品库存录入状态核对   状态在7（导入验证成功）才可录入 否则 不可录入 
        /// </summary>
        /// <param name="kid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static int GetDxSerialCount(int kid, int pid)
        {
            // Counts only state 7 rows for the product and stock, read from the SerialCount column
            // of the returned row. A null row or any exception leaves 0.
            int count = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters pars = new SqlDbParameters();
                    pars.Add("@kid", kid);
                    pars.Add("@pid", pid);
                    string sql = "SELECT isnull(COUNT(*),0) AS SerialCount FROM main_InitPTypeSerial WHERE pid = @pid AND kid = @kid AND State IN (7) ";
                    var result=db.QueryFirstOrDefault(sql, pars);
                    if (result!=null)
                    {
                         count =Convert.ToInt32(result["serialcount"]);
                    }
                    
                }
                catch (Exception)
                {
                    count = 0;
                }
            }
            return count;
        }

        [WebMethod]
        public string GetStypeid(int kid)
        {
            // Looks up the sid of stock kid and returns it as a string.
            string sql;
            sql = "select sid from bas_stock where kid=@kid";

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@kid", kid);
                return db.QueryFirstOrDefault<string>(sql, parameters);
            }
        }

        [WebMethod]
        public int GetPTypeCostingMethod(int PID)
        {
            // Returns the product's CostingMethod column as an int, read through
            // QueryFirstOrDefault<int>.
            string sql = "SELECT CostingMethod FROM Bas_PType WHERE PID=@PID";

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", PID);
                return db.QueryFirstOrDefault<int>(sql, parameters);
            }
        }
    }
}
