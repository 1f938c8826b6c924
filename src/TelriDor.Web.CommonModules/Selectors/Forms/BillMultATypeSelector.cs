/*
 * Backs the multi-category selector on a bill page. Initialize works out a PreType query mode from
 * the bill type and whether VIP ids are present. It then passes the page parameters to a data
 * provider and puts flags into Context that control totals, read-only mode, VIP buttons and adding
 * categories. The web methods are standalone lookups against the category, VIP card and limit
 * tables, and each opens and disposes its own database context.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using System;
using System.Collections;
using Galbenia.Web.Ajax;
using Galbenia;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 多属性类别选择器
    /// </summary>
    public class BillMultATypeSelector : ParamsPagerController<BillMultATypeSelectorPageParam>
    {
        /// <summary>
        /// Its ordinal values are what PreType receives through Convert.ToInt32: normal 0, arvip 1,
        /// apvip 2, ar 3, ap 4, cashaAcount 5.
        /// </summary>
        enum QueryType
        {
            /// <summary>
            /// 普通
            /// </summary>
            normal,
            /// <summary>
            /// 应收会员
            /// </summary>
            arvip,
            /// <summary>
            /// 应付会员
            /// </summary>
            apvip,
            /// <summary>
            /// 应收类别
            /// </summary>
            ar,
            /// <summary>
            /// 应付类别
            /// </summary>
            ap,
            /// <summary>
            /// This member has value 5 and is used for the bill types in data2.
            /// </summary>
            cashaAcount
        }
        public override void Initialize()
        {
            base.Initialize();
            string data = "'168','11','12','45','46','141','148','149','160','167','172','178','181','312','195','179','182','196','215','305'";//应收
            string data1 = "'6','34','145','150','151','161','36','170','93','805','804','806'";//应付
            string data2 = "'158','77','300','301','313'";//资金调拨单
            string data3 = "'93'"; //销售调整单
            string billtypeNoHavencash = "305,11";
            // PreType starts at 1, and the four independent ifs below may each overwrite it, so
            // the last matching list wins. For example, bill type 93 is in both data1 and data3:
            // it first becomes ap (4), or 2 when VipIds is set, and then ends as ar (3).
            this.pageParams.PreType = 1;
            // Wrapping the bill type in quotes makes the match whole-number only, so bill type 1
            // does not match '11'.
            if (data.Contains("'" + this.pageParams.BillType.ToString() + "'"))
            {
                // With no VipIds the receivable mode ar (3) is used. With VIP ids it uses 1, the
                // same value as arvip.
                this.pageParams.PreType = string.IsNullOrEmpty(this.pageParams.VipIds) ? Convert.ToInt32(QueryType.ar) : 1;
            }
            if (data1.Contains("'" + this.pageParams.BillType.ToString() + "'"))
            {
                this.pageParams.PreType = string.IsNullOrEmpty(this.pageParams.VipIds) ? Convert.ToInt32(QueryType.ap) : 2;
            }
            if (data2.Contains("'" + this.pageParams.BillType.ToString() + "'"))
            {
                this.pageParams.PreType = Convert.ToInt32(QueryType.cashaAcount);
            }
            if (data3.Contains("'" + this.pageParams.BillType.ToString() + "'"))
            {
                this.pageParams.PreType = Convert.ToInt32(QueryType.ar);
            }

            this.Context["atypeDataSource"] = new BillMultATypeSelectorDataProvider(this.pageParams);
            this.Context["MultAType"] = this.pageParams.ATypeInfo;

            var showInputVip = this.pageParams.ShowInputVip;

            //订单合同参照相关
            this.Context["isShowTotalMoney"] = !this.pageParams.isOrderBill;
            this.Context["OrderTotalMoney"] = this.pageParams.OrderTotalMoney;
            this.Context["GridReadOnly"] = this.pageParams.ReadOnly;
            var arApTypeStr = "45,11,34";
            var arApTypeList = new ArrayList();
            // After splitting, ArrayList.Contains compares whole strings, so billArAp is true only
            // for bill types 45, 11 and 34.
            arApTypeList.AddRange(arApTypeStr.Split(','));
            this.Context["billArAp"] = (arApTypeList.Contains(this.pageParams.BillType.ToString()));

            // Adding new categories is allowed only with the fixed add-all limit granted and the
            // Finance setting off.
            this.Context["addItems"] = LimitSetting.LIMIT_FIXED_ALL_ADD && !UserConfigSetting.Finance;//是否可以新增类别
            // The VIP button also requires BillState 1 or 16 and IsBaseCid, on top of VIP
            // management and the bill-type test.
            this.Context["vipbtnvisible"] = UserConfigSetting.UseVipManage && billtypeNoHavencash.Contains(this.pageParams.BillType.ToString()) && (this.pageParams.BillState == 1 || this.pageParams.BillState == 16) && this.pageParams.IsBaseCid;
            this.Context["isvisiblebalance"] = LimitSetting.LIMIT_GATHERING_PAY_BALANCE;
        }

        [WebMethod]
        public IHashObject GetVipInfo(int vipid, int sid)
        {
            string sql = "SELECT *,BalanceChargeMoney AS stypeczyemoney FROM dbo.Bas_VipCard where id=@vipid";
            // When VIP balances are stored per store and a store id is given, the balance comes
            // from the store-level row instead. ISNULL turns a missing store row into 0.
            if (UserConfigSetting.Vipbillstoredbystypeid && sid != 0)
            {
                sql =
                    "SELECT a.*,ISNULL(vs.BalanceChargeMoney,0) AS stypeczyemoney FROM dbo.Bas_VipCard a LEFT JOIN dbo.Bas_VipCard_Stype vs ON a.ID = vs.VipID AND vs.sid = @sid where a.id=@vipid ";
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@vipid", vipid);
                p.Add("@sid", sid);
                return db.SelectFirstRow(sql, p);
            }
        }
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // The result is the highest UserCode under the parent by the column's sort order. When
            // there are no children, the null scalar becomes an empty string.
            string sql = "select top 1 UserCode from Ac_Items where ParId=@partypeId order by UserCode desc";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@partypeId", partypeId);
            string typename = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                typename = db.ExecuteScalar<string>(sql, p);
            }
            if (typename != null)
                return typename;
            else
                return "";
        }
        [WebMethod]
        public string GetTypNameByParID(string typeid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@typeid", typeid);
                // The typeid argument is matched against ParId, so this returns the name of the
                // child with the largest AId under that parent, or an empty string when there is
                // none.
                var row = db.SelectFirstRow("SELECT typename FROM Ac_Items WHERE ParId=@typeid ORDER BY AId DESC", param);
                if (row != null)
                    return row.GetValue<string>("typename", "");
                return string.Empty;
            }
        }

        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@parid", parid);
                param.Add("@baseType", typeName);
                param.Add("@Type", 0);
                param.Add("@OperatorID", SessionManager.EID);
                // This method returns nothing, so its outcome depends entirely on what
                // Web_QueryConvertUnitPriceInfo's sibling procedure Web_CheckLimitAddCopyCategory
                // does or raises. It is called with Type 0 and the session's employee id.
                db.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", param);
            }
        }
    }
}
