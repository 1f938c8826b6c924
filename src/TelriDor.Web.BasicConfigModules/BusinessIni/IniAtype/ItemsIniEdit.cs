/*
 * Drives the edit dialog for one item's opening balance (AID) under one unit (SID). Initialize
 * loads four things from the database: the item header from the first row of Web_QueryIniDtails,
 * the detail rows from the same procedure, the unit's full name and a currency list. It packs
 * these into the HashObject "obj" in Context and sets read-only flags from mstyle. Save receives
 * that object back and validates per-currency rows when foreign-currency accounting is on. It
 * refuses to save once the books are opened or when the item is missing or has children. It then
 * replaces the item's Main_atype_total rows inside a transaction through Gp_SaveItemsini. Save
 * returns an empty string on success or a message describing the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniAtype
{
    public class ItemsIniEdit : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            ContextFormDataSource();
        }


        /// <summary>
        /// 将数据库连接赋值给前台窗口
        /// </summary>
        private void ContextFormDataSource()
        {
            int AID = Convert.ToInt32(pageParams["AID"]);  //参数AID
            int SID = Convert.ToInt32(pageParams["SID"]);  //参数SID
            Context["TypeID"] = pageParams["TypeID"].ToString(); //参数Typeid
            var type = pageParams["type"].ToString();
            // When mstyle is missing it defaults to 0, which means editable. Value 1 means
            // read-only, and value 2 matters only together with foreign-currency accounting.
            int mstyle = Convert.ToInt32(pageParams["mstyle"] ?? "0");
            string pagemark = pageParams["type"].ToString();
            string usercode = string.Empty;
            string fullname = string.Empty;
            string aname = string.Empty;
            decimal total = 0;
            var dict = ItemStart(AID, SID); //根据参数返回单位的信息

            // Header fields are copied only when the first row has a usercode. Otherwise the
            // dialog shows empty strings and a total of 0. A DBNull total00 is also turned into 0.
            if (dict != null && dict.ContainsKey("usercode"))
            {
                usercode = dict["usercode"].ToString();
                fullname = dict["fullname"].ToString();
                aname = dict["name"].ToString();
                total = Convert.ToDecimal(dict["total00"] == DBNull.Value ? 0 : dict["total00"]);
            }

            HashObject obj = new HashObject();	 //定义hash变量
            obj["AID"] = AID;
            obj["type"] = type;
            obj["usercode"] = usercode;
            obj["fullname"] = fullname;
            obj["name"] = aname;
            obj["total00"] = total;
            obj["SID"] = SID;
            obj["sfullname"] = GetBaseFullName(SID)["fullname"];
            obj["details"] = Total00Details(AID, SID);
            Context["obj"] = obj;

            // Items with usercode 2181 or 2191 get only the currency whose CId is 1. All other
            // items get every currency that is not deleted.
            if (usercode.Equals("2181") || usercode.Equals("2191")) //根据usercode显示币种，已经汇率
            {
                Context["moneytype"] = GetCurrencyOnlyRMB();
            }
            else
            {
                Context["moneytype"] = GetCurrency();
            }

            if (mstyle == 1)
            {
                Context["IsReadOnly"] = true;
                Context["IsEnabled"] = false;
            }
            else
            {
                Context["IsReadOnly"] = false;
                Context["IsEnabled"] = true;
            }

            // Worked examples: mstyle 1 gives read-only, disabled and rTotal true. mstyle 2 with
            // foreign currency on gives editable, enabled and rTotal true. mstyle 0 gives
            // editable, enabled and rTotal false.
            if (mstyle == 1 || (mstyle == 2 && UserConfigSetting.IsForeignCurrency))
            {
                Context["rTotal"] = true;

            }
            else
            {
                Context["rTotal"] = false;
            }

            if (pagemark.Equals("others"))
            {
                Context["mtitle"] = "其他业务期初";
            }
            else if (pagemark.Equals("cashbank"))
            {
                Context["mtitle"] = "现金银行期初";
            }
            else
            {
                Context["mtitle"] = "";
            }
            Context["isforeigncurrency"] = UserConfigSetting.IsForeignCurrency;
        }

        /// <summary>
        /// 根据AID,SID从数据库中返回查找的结果，用于显示.number-new
        /// </summary>
        /// <param name="AID"></param>
        /// <param name="SID"></param>
        /// <returns></returns>
        public IHashObject ItemStart(int AID, int SID)
        {
            // SelectFirstRow can return null. That null is replaced by an empty HashObject, so
            // callers always get an object and test for keys such as usercode.
            IHashObject result = null;

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var cmd = new SqlDbParameters();
                cmd.Add("@AID", AID);
                cmd.Add("@SID", SID);
                var table = context.SelectFirstRow("Web_QueryIniDtails", cmd, commandType: CommandType.StoredProcedure);

                if (table == null)
                {
                    table = new HashObject();
                }

                result = table;
            }

            return result;
        }
        //根据AID,SID从数据库中返回查找的结果，用于显示
        public IHashObjectList Total00Details(int AID, int SID)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var cmd = new SqlDbParameters();
                cmd.Add("@SID", SID);
                cmd.Add("@AID", AID);
                // This calls the same procedure as ItemStart but returns every row. The rows
                // become the detail list that Save later reads back as "details".
                return context.Select("Web_QueryIniDtails", cmd, commandType: CommandType.StoredProcedure);
            }
        }
        //发到前台的币种
        public IHashObjectList GetCurrency()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns cid, FullName, Rate and BasisType for every currency that is not
                // deleted. The dialog uses it as the currency choice list.
                return context.Select("SELECT cid,FullName,Rate,BasisType FROM dbo.Ac_Currency WHERE Deleted=0");
            }
        }
        public IHashObject GetBaseFullName(int SID)
        {
            IHashObject result = null;

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var cmd = new SqlDbParameters();
                cmd.Add("@SID", SID);
                result = context.SelectFirstRow("SELECT fullname FROM dbo.Bas_SType WHERE SID = @SID AND Deleted=0", cmd);
            }

            return result;
        }

        //发到前台的币种(只要人民币)
        public IHashObjectList GetCurrencyOnlyRMB()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.Select("SELECT cid,FullName,Rate,BasisType FROM dbo.Ac_Currency WHERE Deleted=0 AND CId = 1");
            }
        }

        /// <summary>
        /// 保存AID,SID,total00在数据库中
        /// </summary>
        /// <param name="obj"></param>
        [WebMethod]
        public string Save(HashObject obj)
        {
            // currencys collects the cids already seen, joined by ';'. Example: rows with cid 1, 2
            // and 1. After two rows currencys is "1;2", so the third row (__rowIndex 2) is
            // rejected as row 3.
            var currencys = "";//币种不能重复
            var preiniDetails = obj.GetValue<System.Collections.IList>("details");
            if (UserConfigSetting.IsForeignCurrency==true)
            {
                foreach (IHashObject detailData in preiniDetails)
                {
                    var coinArr = currencys.Split(';');
                    // The check stops at the first detail row that has no __rowIndex. Later rows
                    // are not validated.
                    if (!detailData.ContainsKey("__rowIndex")) { break; }
                    if (Array.IndexOf(coinArr, detailData["cid"].ToString()) >= 0)
                    {
                        return string.Format("第{0}行的币种在上面的行已经存在，请修改！", Convert.ToInt32(detailData["__rowIndex"]) + 1);
                    }

                    if (!detailData.ContainsKey("ntotal00"))
                    {
                        return string.Format("第{0}行原币期初和本币期初不能为空！", Convert.ToInt32(detailData["__rowIndex"]) + 1);
                    }
                    currencys += currencys == "" ? detailData["cid"].ToString() : ";" + detailData["cid"].ToString();
                }
            }
            var Info = "";
            var AID = obj["AID"].ToString();
            // When the posted object has no SID, the current user's SID is used.
            var SID = obj.GetValue("SID", UserInfoSetting.SID.ToString());
            decimal total00 = obj.GetValue<decimal>("total00");


            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //如果已经开账，那么不能保存
                var configCmd = new SqlDbParameters();
                configCmd.Add("@SID", SID);
                // A non-zero ConfigNo 1 value for this SID means the books are opened, so saving
                // throws. The message names the branch or the whole system, depending on IfSType.
                if (context.ExecuteScalar<int?>(@"SELECT 1 FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID=@SID AND ISNULL(Value,'0')<>'0' ", configCmd).HasValue)
                {
                    throw new Exception(string.Format("{0}已经开账！请确认", UserConfigSetting.IfSType ? "当前分支机构" : "系统"));
                }

                //当前单位或者项目是否有下级
                var itemCmd = new SqlDbParameters();
                itemCmd.Add("@AID", AID);
                // The item must exist with SonNum 0, meaning it has no child items. Otherwise the
                // save is refused.
                var sonnum= context.ExecuteScalar<int?>("SELECT 1 FROM Ac_Items WHERE SonNum=0 AND AID=@AID", itemCmd);
                if (sonnum.HasValue==false)
                {
                    throw new Exception("当前项目不存在");
                }

                // The delete and the inserts run in one transaction, so the item's earlier totals
                // for this SID are replaced as a whole.
                IDbTransaction tran = context.BeginTransaction();
                try
                {
                    var deleteCmd = new SqlDbParameters();
                    deleteCmd.Add("@AID", AID);
                    deleteCmd.Add("@SID", SID);
                    context.Execute("delete from Main_atype_total where AID = @AID and SID = @SID", deleteCmd, transaction: tran);

                    // Without foreign currency, one row is written with total00 as both base and
                    // original amount and a null cid. With foreign currency, each detail row is
                    // written with its own cid and amounts.
                    if (!UserConfigSetting.IsForeignCurrency)//不启用外币核算
                    {
                        var cmd = new SqlDbParameters();
                        cmd.Add("@AID", AID);
                        cmd.Add("@SID", SID);
                        cmd.Add("@total00", total00);
                        cmd.Add("@ntotal00", total00);
                        cmd.Add("@cid", null);
                        context.ExecuteNonQueryProcedure("Gp_SaveItemsini", cmd, transaction: tran);
                    }
                    else
                    {
                        foreach (IHashObject preData in preiniDetails)
                        {
                            var cmd = new SqlDbParameters();
                            cmd.Add("@AID", AID);
                            cmd.Add("@SID", SID);
                            cmd.Add("@total00", preData["total00"]);
                            cmd.Add("@ntotal00", preData["ntotal00"]);
                            cmd.Add("@cid", preData["cid"]);
                            context.ExecuteNonQueryProcedure("Gp_SaveItemsini", cmd, transaction: tran);
                        }
                    }
                }
                catch
                {
                    // On any error the transaction is rolled back and the caller receives the
                    // "save failed" message instead of an exception.
                    if (context.HasBeginTransaction())
                    {
                        context.Rollback();
                    }

                    Info = "保存失败";
                }

                // The commit runs only when the context still reports an open transaction.
                if (context.HasBeginTransaction())
                {
                    context.Commit();
                }
            }
            return Info;

        }

        [WebMethod]
        public bool CanModifyIni()
        {
            bool open = false;

            // This is the same check as on the list page: true only while the current user's SID
            // still has ConfigNo 1 at null or '0'.
            string sql = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters cmd = new SqlDbParameters();
                cmd.Add("@SID", UserInfoSetting.SID);

                open = context.QueryFirstOrDefault<bool>(sql, cmd);
            }
            return open;
        }

        //判断是否为空或者0
        public bool IsNullOrZero(decimal? value)
        {
            // A null value and zero both count as empty.
            if (value == 0 || value == null)
            {
                return true;
            }
            return false;
        }
    }

}
