/*
 * Validates single cells of an Excel import against master-data tables. Each method returns null
 * when the check passes and a Chinese error message when it fails, and hands the matched ids back
 * through its ref parameters. The baseinfokey argument switches matching between user code and
 * full name. BtypeCheck also checks the current operator's access rights. CheckMinDisCount reads
 * the current operator's minimum discount value.
 */
using System;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.BtypeProcess;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public static class CheckHelper
    {
        /// <summary>
        /// 币种验证
        /// </summary>
        /// <param name="currencyUserCode"></param>
        /// <param name="dbContext"></param>
        /// <param name="baseinfokey"></param>
        /// <param name="cid"></param>
        /// <param name="currencyFullName"></param>
        public static string CurrencyCheck(string currencyUserCode,IDbContext dbContext, int baseinfokey , ref int cid,ref string currencyFullName)
        {
            //币种信息判断
            if (string.IsNullOrEmpty(currencyUserCode)) return "币种信息不能为空";
            //币种信息判断
            string selectCurrency = "SELECT cid,FullName FROM Ac_Currency WHERE 1=1";
            var parmsCurrency = new SqlDbParameters();
            // Any nonzero baseinfokey matches by full name, and the parameter keeps the name
            // @userCode in both cases.
            if (baseinfokey == 0) selectCurrency += "AND UserCode=@userCode";
            else selectCurrency += "AND FullName=@userCode";

            parmsCurrency.Add("@userCode", currencyUserCode);
            


            // The lookup always runs, but a missing currency fails only when foreign currency is
            // enabled, and only then are cid and currencyFullName filled. Otherwise null is
            // returned and both refs keep the caller's values.
            var rCurrency = dbContext.SelectFirstRow(selectCurrency, parmsCurrency);
            if (UserConfigSetting.IsForeignCurrency)
            {
                if (rCurrency == null)
                {
                    return string.Format("{0}不存在", currencyUserCode);
                }
                cid = rCurrency.GetValue<int>("cid", 0);
                currencyFullName = rCurrency.GetValue<string>("fullname", string.Empty);
            }
            return null;
        }

        /// <summary>
        /// 商品验证
        /// </summary>
        /// <param name="productUserCode"></param>
        /// <param name="dbContext"></param>
        /// <param name="baseinfokey"></param>
        /// <param name="productID"></param>
        /// <param name="ptypeRs"></param>
        public static string PtypeCheck(string productUserCode,bool ifCheckStopBuy,int baseinfokey, IDbContext dbContext, ref string productID, ref IHashObject ptypeRs)
        {
            // The same check runs whether baseinfokey selects code or name matching; stop-buy
            // products are rejected only when ifCheckStopBuy is true.
            if (string.IsNullOrEmpty(productUserCode)) return "商品信息不能为空!";
            var select = new StringBuilder(500);
            select.AppendFormat(" SELECT fullname, deleted, stopbuy, typeid, sonnum, ItemTypeid,BaseUnitId, saleunitid,isservice,PID");
            select.AppendFormat(" FROM dbo.Bas_PType ");
            var flag = "";
            if (baseinfokey == 0)
            {
                select.AppendFormat(" WHERE UserCode = @UserCode ");
                flag = "按编号匹配，";
            }
            else
            {
                select.AppendFormat(" WHERE fullname = @UserCode ");
                flag = "按名称匹配，";
            }
            var parms = new SqlDbParameters();
            parms.Add("@UserCode", productUserCode);
            var rs = dbContext.Select(select.ToString(), parms);
            // More than one match rejects the row outright instead of picking one of them.
            if (rs.Count()>1)
            {
                return "按商品名称匹配，商品名称存在重复情况，无法导入，请选择按编号匹配再导入。";
            }
            // ptypeRs is assigned before the parent and stop-buy checks, so on those failures the
            // caller still receives the matched row while productID stays unchanged.
            ptypeRs = rs.FirstOrDefault();
            if (ptypeRs == null) return flag+"商品不存在";
            // A nonzero sonnum marks a node that has children, and only such rows are rejected
            // here as parents.
            if (ptypeRs.GetValue<int>("sonnum") != 0) return "商品不能为父节点!";
            if (ifCheckStopBuy && ptypeRs.GetValue<bool>("stopbuy", false)) return "商品已停止采购!";
            //商品信息判断
            productID = ptypeRs.GetValue<string>("typeid",string.Empty);

            if(string.IsNullOrEmpty(productID)) return "商品信息不合法!";
            select.Length = 0; 
            return null;
        }

        /// <summary>
        /// 往来/结算单位验证
        /// </summary>
        /// <param name="btypeCode"></param>
        /// <param name="baseinfokey"></param>
        /// <param name="btypetype"></param>
        /// <param name="dbContext"></param>
        /// <param name="priceobj"></param>
        /// <param name="Bid"></param>
        public static string BtypeCheck(string btypeCode, int baseinfokey, bType btypetype, IDbContext dbContext, int priceobj, ref int Bid)
        {
            string title;
            // priceobj decides the label used in every later message. Any value other than the
            // sale or buy price kind fails at once, before any query runs.
            switch (priceobj)
            {
                case (int)ORMConst.PROPERTY_PRICE_TRACK.PriceTrackInfo.PriceObjType.SalePrice:
                    title = "结算单位";
                    break;
                case (int)ORMConst.PROPERTY_PRICE_TRACK.PriceTrackInfo.PriceObjType.BuyPrice:
                    title = "往来单位";
                    break;
                default:
                    return "往来/结算单位类型有误!";

            }
            // This message is returned only after priceobj has been accepted, so an invalid
            // priceobj is reported ahead of an empty code.
            if (string.IsNullOrEmpty(btypeCode)) return title + "单位信息不能为空";
            string btypeWhere = null;
            var parms = new SqlDbParameters();
            if (!string.IsNullOrEmpty(btypeCode))
            {
                if (baseinfokey == 0)
                {
                    btypeWhere = " AND UserCode = @UserCode";
                }
                else
                {
                    btypeWhere = " AND FullName = @UserCode";
                }
                parms.Add("@UserCode", btypeCode);
            }
            // When the BtypeAll setting is off, the search is narrowed by typeid prefix: '00001'
            // for Customer and '00002' for Supply. bType.All adds no filter.
            if (!UserConfigSetting.BtypeAll)
            {
                switch (btypetype)
                {
                    case bType.All:
                        break;
                    case bType.Customer:
                        btypeWhere = btypeWhere + " AND typeid LIKE '00001%'";
                        btypetype = bType.Customer;
                        break;
                    case bType.Supply:
                        btypeWhere = btypeWhere + " AND typeid LIKE '00002%'";
                        btypetype = bType.Supply;
                        break;
                }
            }
            var select = new StringBuilder(500);
            select.AppendFormat("SELECT typeid, sonnum,bid FROM Bas_BType WHERE 1=1 {0}", btypeWhere);
            var rs = dbContext.Select(select.ToString(), parms);
            // More than one row for the same code or name rejects the row instead of choosing one.
            if (rs.Count() > 1)
            {
                return "按" + title + "名称匹配时,存在重复的情况，无法导入，请选择编号匹配再导入";
            }
            var row = rs.FirstOrDefault();
            
            // An empty result covers both an unknown code and a unit excluded by the typeid prefix
            // filter.
            if (row == null)
            {
                string msg = string.Format("{0}不存在", title);
                if (!string.IsNullOrEmpty(btypeCode)) msg += "或为父节点，请确认后重试！";
                return msg;
            }
            if (row.GetValue<int>("sonnum") != 0) return string.Format("{0}不能为父节点!", title);
            // Bid must be positive, so a zero from the GetValue default is reported as invalid.
            Bid = row.GetValue<int>("bid", 0);
            if (Bid <= 0) return string.Format("{0}信息不合法!", title);
            //判断操作员是否具有该供货商权限
            if (SessionManager.EID != Convert.ToInt32(ORMConst.UserID.Boss))
            {
                row = null;
                // Operators other than the Boss user must find this BID in F_LineB for their own
                // id. The denial wording then follows btypetype, which a bType.All caller leaves
                // as All.
                string strSql = " SELECT TOP 1 1 FROM F_LineB(@userid) WHERE BID=@BID";
                var parametersAuth = new SqlDbParameters();
                parametersAuth.Add("@userid", SessionManager.EID);
                parametersAuth.Add("@BID", Bid);
                row = dbContext.SelectFirstRow(strSql, parametersAuth);
                if (row == null)
                {
                    if(btypetype==bType.All)
                    {
                        return string.Format("当前操作员不具备该{0}的权限!",title);
                    }
                    else if (btypetype == bType.Customer)
                    {
                        return string.Format("{0}: 当前操作员不具备该客户的权限!", title);
                    }
                    return string.Format("{0}: 当前操作员不具备该供货商的权限!",title);
                }
            }
            return null;
        }

        /// <summary>
        /// 计量单位验证
        /// </summary>
        /// <param name="isUnit"></param>
        /// <param name="unit"></param>
        /// <param name="pid"></param>
        /// <param name="dbContext"></param>
        /// <param name="baseinfokey"></param>
        /// <param name="unitsid"></param>
        public static string UnitCheck(bool isUnit,string unit,int pid, IDbContext dbContext, ref int unitsId,ref decimal unitrate, int baseinfokey)
        {
            //计量换算验证
            if (!isUnit && !string.IsNullOrEmpty(unit)) return "未启用按计量单位报价";
            // The guards cover the isUnit and unit combinations. A unit given while unit pricing
            // is off fails, and a missing unit while it is on fails. When pricing is off and no
            // unit is given, an empty string is returned rather than null.
            if (isUnit && string.IsNullOrEmpty(unit)) return "计量单位报价不能为空";
            if (!isUnit && string.IsNullOrEmpty(unit)) return "";
                
            //计量单位判断
            string strSql = string.Format("SELECT UId FROM Bas_PType_Unit WHERE {0}=@UserCode", baseinfokey == 1 ? "FullName" : "UserCode");
            var parm = new SqlDbParameters();
            parm.Add("@UserCode",unit);
            // Only baseinfokey 1 selects full name here, while every other value matches by user
            // code. So a value of 2 means name in the other checks but code in this one.
            var row = dbContext.SelectFirstRow(strSql, parm);
            if (row == null){
                return "计量单位不存在";
            }
            else
            {
                // unitsId is written before the assist lookup, so it changes even when the product
                // lacks that unit.
                unitsId = Convert.ToInt32(row["uid"]);
                strSql = " SELECT UnitRate,ratetype FROM Bas_PType_Unit_Assist WHERE PID =@pid AND UId=@unitsid";
                // The same parameter set is reused, so @UserCode stays in it next to @pid and
                // @unitsid.
                parm.Add("@pid", pid);
                parm.Add("@unitsid", unitsId);
                row = dbContext.SelectFirstRow(strSql, parm);
                if (row == null) return "该商品不存在此计量单位";
                // A ratetype of 1 is rejected before unitrate is set, so unitrate changes only
                // when every check passes.
                if (row.GetValue<int>("ratetype") == 1)
                {
                    return "计量单位不能是浮动单位";
                }
                unitrate = Convert.ToDecimal(row["unitrate"]);
            }
            return null;
        }

        public static decimal CheckMinDisCount(int type, IDbContext dbContext)
        {
            decimal minInvalue = 0;
            
            // Only the TransSale type reads the sale minimum, and every other type reads the buyer
            // minimum.
            string column = type == (int)ORMConst.PROPERTY_BASIC.TypeInfo.TransSale ? "saleminvalue" : "buyerminvalue";

            var strSql = "SELECT SaleMinvalue,BuyerMinvalue FROM dbo.Bas_Employee_Assist WHERE EID = @eid";
            var parm = new SqlDbParameters();
            parm.Add("@eid",SessionManager.EID);
            var row = dbContext.SelectFirstRow(strSql,parm);
            // When the current operator has no assist row, 0 is returned.
            if (row != null)
            {
                minInvalue = row.GetValue<decimal>(column, 0);
            }
            return minInvalue;
        }
    }
}
