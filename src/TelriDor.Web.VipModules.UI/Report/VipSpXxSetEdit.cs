/*
 * Drives the edit dialog for one product's VIP card prices and discounts. Initialize copies the
 * incoming page parameters into the Context, blanking -1 values through ReplaceValue. It also adds
 * two option lists in comma-joined "id=text" form: the product's units from GetUnitsName and the
 * points-rule choices from GetVipCardYhLx. The web methods serve the open dialog: unit lookup by
 * name, the sign row for one unit, an employee's minimum sale discount, and Edit, which passes the
 * entered values to the Gp_nVipPriceUpdateMore procedure. Each method opens and disposes its own
 * IDbContext, so no database state is shared between calls.
 */
using System;
using System.Data;
using System.Linq;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System.Web.SessionState;
using System.Data.SqlClient;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.VipModules.UI.Report
{
    public class VipSpXxSetEdit : ParamsPagerController<VipSpXxSetEditPageParams>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["usercode"] = pageParams.UserCode;
            Context["fullname"] = pageParams.FullName;

            // Each value arrives as a string; ReplaceValue turns -1 into null and leaves any other
            // number as it was, e.g. "-1" gives null and "0.85" stays "0.85".
            Context["vipdiscount1"] = ReplaceValue(pageParams.VipDiscount1);
            Context["vipdiscount2"] = ReplaceValue(pageParams.VipDiscount2);
            Context["vipdiscount3"] = ReplaceValue(pageParams.VipDiscount3);
            Context["vipdiscount4"] = ReplaceValue(pageParams.VipDiscount4);

            Context["vipprice1"] = ReplaceValue(pageParams.VipPrice1);
            Context["vipprice2"] = ReplaceValue(pageParams.VipPrice2);
            Context["vipprice3"] = ReplaceValue(pageParams.VipPrice3);
            Context["vipprice4"] = ReplaceValue(pageParams.VipPrice4);
            Context["vipprice5"] = ReplaceValue(pageParams.VipPrice5);

            Context["rmptypeid"] = GetUnitsName(pageParams.TypeId);
            Context["isdefaultunit"] = pageParams.IsBaseUnit;
            Context["isson"] = pageParams.Sonnum == 0 ? true : false;

            //返回值
            if (GetVipCardYhLx("0")[1].ToString() == "")
            {
                // When Bas_VipPointRuleSet has no rows, the list holds only the two fixed choices.
                Context["returnString"] = "9999=不积分,0=按卡类型";

            }
            else
            {
                // Otherwise the table's "id=title" pairs follow the fixed choices after a single
                // comma.
                Context["returnString"] = "9999=不积分,0=按卡类型," + GetVipCardYhLx("0")[1];
            }
            Context["typeid"] = pageParams.TypeId;
        }

        /// <summary>
        /// Convert.ToDecimal treats a null string as 0, so null passes through unchanged, while a
        /// non-numeric string throws FormatException. Only a value equal to -1 is swapped for null;
        /// any other input is returned as the original text, so "1.50" is not normalised.
        /// </summary>
        public string ReplaceValue(string value)
        {
            if (Convert.ToDecimal(value) == -1)
                return null;
            return value;
        }

        /// <summary>
        /// Builds comma-joined "UId=fullname" pairs for the units of the product whose typeid
        /// matches, taking only ratetype 0 links and putting the base unit first through the
        /// IsBaseUnit descending order. Units 3/"Box" (base) and 7/"Each" give "3=Box,7=Each"; no
        /// matching units give the empty string.
        /// </summary>
        public string GetUnitsName(string ptypeid)
        {
            var returnStr = string.Empty;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                
                var sql = @"select u.UId, u.fullname from Bas_PType_Unit u INNER JOIN Bas_PType_Unit_Assist e on
            u.UId = e.UId  INNER JOIN dbo.Bas_PType p on p.PID = e.PID  where ratetype = 0 and p.typeid = @ptypeid order by e.IsBaseUnit desc ";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ptypeid", ptypeid);
                var result = db.Select(sql, parameters);
                foreach (var item in result)
                {
                    // A comma is added only once the string already holds a pair, so the first
                    // pair has no leading comma.
                    if (!string.IsNullOrEmpty(returnStr))
                    {
                        returnStr = returnStr + ",";
                    }
                    returnStr = returnStr + item.GetValue<string>("UId") + "=" + item.GetValue<string>("fullname");
                }
                return returnStr;
            }
        }

        /// <summary>
        /// 根据计量名称得到计量单位
        /// </summary>
        [WebMethodAttribute]
        public DataRow GetUnitIdByfullname(string fullname)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //计量名称
                var StrUnitName = fullname;

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@fullname", StrUnitName);
                // Returns the first Bas_PType_Unit row, with all its columns, whose FullName
                // equals the given name exactly.
                return db.ExecuteFirstRowSQL("select * from Bas_PType_Unit u where u.FullName=@fullname", parameters);
            }

        }

        /// <summary>
        /// 根据计量Id和商品Id得到会员信息
        /// </summary>
        /// <returns></returns>
        [WebMethodAttribute]
        public DataRow getVipSignInfoByUId(string ptypeid, string uid)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@ParId", ptypeid);

                // Runs the same Web_nVipGoodsSign procedure as VipSpXxSetLineDataSource, but with
                // only the operator and product id. It then scans the rows for the first whose uid
                // column, compared as text, equals uid. Null is returned when there is no table,
                // no rows or no match.
                DataTable dt = db.QueryDataTable("Web_nVipGoodsSign", parameters, null, null, CommandType.StoredProcedure);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["uid"].ToString() == uid)
                        {
                            return row;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Lists every Bas_VipPointRuleSet row ordered by Title as comma-joined "id=title" pairs.
        /// Element 0 of the result is the first row's id (1 when the table is empty), and element 1
        /// is the joined text (empty when the table is empty). Rows (4,"Gold") and (2,"Silver")
        /// give { 4, "4=Gold,2=Silver" }.
        /// </summary>
        public object[] GetVipCardYhLx(string tid)
        {
            int iBackValue = 1;
            string strYhLxName = "";
            string strYhLx = "";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "SELECT * FROM Bas_VipPointRuleSet ORDER BY Title";
                DataTable tblYhlx = db.QueryDataTable(strSql, null, null, null, CommandType.Text);
                foreach (DataRow row in tblYhlx.Rows)
                {
                    // strYhLx is still empty only while the first row is handled, so iBackValue
                    // comes from that row and is never overwritten.
                    if (strYhLx == "")
                    {
                        iBackValue = Convert.ToInt32(row["id"]);
                    }
                    strYhLx = strYhLx + row["id"].ToString() + "=" + row["title"].ToString() + ",";

                }
                if (strYhLx != "")
                {

                    // Every row appended a trailing comma, so the length passed is one short of
                    // the whole string, leaving that last comma out.
                    strYhLxName = ApplicationUtil.Left(strYhLx, strYhLx.Length - 1);
                }

                return new object[] { iBackValue, strYhLxName };
            }
        }

        /// <summary>
        /// 得到职员的销售最低折扣
        /// </summary>
        /// <returns></returns>
        [WebMethodAttribute]
        [NeedSyncProxy()]
        public decimal GetMinDiscountByEmployee(int eid)
        {
            var sql = @"SELECT SaleMinvalue FROM dbo.Bas_Employee_Assist WHERE EID = @EID";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@EID", eid);
                // SaleMinvalue is read from the first column and parsed through its text form;
                // when no Bas_Employee_Assist row matches eid, 0 is returned.
                var row = db.ExecuteFirstRowSQL(sql, parameters);
                if (row != null)
                {
                    
                    return decimal.Parse(row[0].ToString());
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 保存算法设置保存方法
        /// </summary>
        [WebMethodAttribute]
        public int Edit(HashObject obj)
        {
            int iBackValue = 0;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameterList = new SqlDbParameters();
                parameterList.Add("@operatorid", SessionManager.EID);
                // The client object uses short keys: y1 to y4 are the four card-type discounts and
                // hy1 to hy5 the five card-type prices, all read as decimal, while typeid
                // identifies the product.
                parameterList.Add("@ptypeid", obj.GetValue<string>("typeid"));
                parameterList.Add("@vipdiscount1", obj.GetValue<decimal>("y1"));
                parameterList.Add("@vipdiscount2", obj.GetValue<decimal>("y2"));
                parameterList.Add("@vipdiscount3", obj.GetValue<decimal>("y3"));
                parameterList.Add("@vipdiscount4", obj.GetValue<decimal>("y4"));

                parameterList.Add("@vipprice1", obj.GetValue<decimal>("hy1"));
                parameterList.Add("@vipprice2", obj.GetValue<decimal>("hy2"));
                parameterList.Add("@vipprice3", obj.GetValue<decimal>("hy3"));
                parameterList.Add("@vipprice4", obj.GetValue<decimal>("hy4"));
                parameterList.Add("@vipprice5", obj.GetValue<decimal>("hy5"));
                // jf, isedit and uid are optional and fall back to the empty string, the empty
                // string and 0 respectively.
                parameterList.Add("@jfid", obj.GetValue<string>("jf", ""));
                parameterList.Add("@isedit", obj.GetValue<string>("isedit", ""));
                parameterList.Add("@uid", obj.GetValue<int>("uid", 0));
                try
                {
                    // The procedure's return value goes back to the client unchanged; the 0 set
                    // above is only the starting value.
                    iBackValue = db.ExecuteReturnValueProcedure("Gp_nVipPriceUpdateMore", parameterList);
                }
                catch (Exception ex)
                {
                    // Any failure reaches the caller as an exception with a fixed message, so the
                    // client sees that text rather than the database error.
                    throw new Exception("执行保存算法出错！");
                }

                return iBackValue;
            }
        }
    }

    /// <summary>
    /// Parameters the edit dialog is opened with. The price and discount fields are strings that
    /// may hold -1, which Initialize blanks through ReplaceValue.
    /// </summary>
    [Serializable]
    public class VipSpXxSetEditPageParams : PageBaseParams
    {
        /// <summary>
        /// 编号编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 编号名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 卡类型1折扣
        /// </summary>
        public string VipDiscount1 { get; set; }
        /// <summary>
        /// 卡类型2折扣
        /// </summary>
        public string VipDiscount2 { get; set; }
        /// <summary>
        /// 卡类型3折扣
        /// </summary>
        public string VipDiscount3 { get; set; }
        /// <summary>
        /// 卡类型4折扣
        /// </summary>
        public string VipDiscount4 { get; set; }
        /// <summary>
        /// @卡类型1价格
        /// </summary>
        public string VipPrice1 { get; set; }
        /// <summary>
        /// @卡类型2价格
        /// </summary>
        public string VipPrice2 { get; set; }
        /// <summary>
        /// @卡类型3价格
        /// </summary>
        public string VipPrice3 { get; set; }
        /// <summary>
        /// @卡类型4价格
        /// </summary>
        public string VipPrice4 { get; set; }
        /// <summary>
        /// @卡类型5价格
        /// </summary>
        public string VipPrice5 { get; set; }
        /// <summary>
        /// Product id, used to look up the unit list and also copied to the Context as typeid.
        /// </summary>
        public string TypeId { get; set; }
        public bool IsBaseUnit { get; set; }
        /// <summary>
        /// Zero makes Initialize set isson to true.
        /// </summary>
        public int Sonnum { get; set; }
        public string Title { get; set; }
        public string UnitName { get; set; } = "";

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IsEdit { get; set; }

        public int Uid { get; set; }
    }

}
