/*
 * Feeds the VIP product sign report, a tree-shaped list of products with their card discounts and
 * prices. VipSpXxSetList registers a VipSpXxSetListDataSource and permission flags in the Context
 * and names the report through GetPageInfo. The data source calls Web_nVipGoodsSignList with the
 * current filters and then fills decimal copies of the discount and price columns. Unlike the line
 * page, the values stay numeric here, with -1 turned into DBNull so the cell is empty.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;
using TelriDor.DbConnection;

namespace TelriDor.Web.VipModules.UI.Report
{
    [Serializable]
    public class VipSpXxSetListPageParams : PageBaseParams
    {
        /// <summary>
        /// 栏目Pid
        /// </summary>
        public string PID { get; set; }
        public string Usercode { get; set; } = string.Empty;
        public string Fullname { get; set; } = string.Empty;
        /// <summary>
        /// PtypeId "00000" and PtypeInfo "0" are what Query sends when the page does not set them;
        /// with PtypeInfo "0", Query also records PtypeId in goPrevLayer.
        /// </summary>
        public string PtypeId { get; set; } = "00000";
        public string PtypeInfo { get; set; } = "0";
        /// <summary>
        /// 商品类别ID
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandID { get; set; }
    }

    [Serializable]
    public class VipSpXxSetListDataSource : MemoryDataProviderBase<VipSpXxSetListPageParams>
    {
        /// <summary>
        /// 编码上一级
        /// </summary>
        private string goPrevLayer { get; set; }
        /// <summary>
        /// Hands the session connection string accessor, the parameters and true to the base
        /// provider, whereas the line page's source passes false.
        /// </summary>
        public VipSpXxSetListDataSource(VipSpXxSetListPageParams param)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(VipSpXxSetListPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            // goPrevLayer is set only in the PtypeInfo "0" case; otherwise it keeps whatever an
            // earlier query stored.
            if (queryParams.PtypeInfo == "0")
            {
                goPrevLayer = queryParams.PtypeId;
            }

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@ptypeid", queryParams.PtypeId);
            parameters.Add("@PID", queryParams.PID);
            parameters.Add("@PCID", queryParams.PCID);
            parameters.Add("@BrandID", queryParams.BrandID);
            // PtypeInfo reaches the procedure under the name @PtypeStatus.
            parameters.Add("@PtypeStatus", queryParams.PtypeInfo);
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dt = db.QueryDataTable("Web_nVipGoodsSignList", parameters, null, null, CommandType.StoredProcedure);
                return GetResultDataTable(dt);
            }
        }
        /// <summary>
        /// Adds nine decimal display columns to the procedure's table and fills them row by row,
        /// returning the same table. A name clash with the procedure's own columns would make
        /// Columns.Add throw DuplicateNameException.
        /// </summary>
        public DataTable GetResultDataTable(DataTable dt)
        {
            //添加中间临时列用于显示数据
            dt.Columns.Add("nvipdiscount1", typeof(Decimal));
            dt.Columns.Add("nvipdiscount2", typeof(Decimal));
            dt.Columns.Add("nvipdiscount3", typeof(Decimal));
            dt.Columns.Add("nvipdiscount4", typeof(Decimal));

            dt.Columns.Add("nvipprice1", typeof(Decimal));
            dt.Columns.Add("nvipprice2", typeof(Decimal));
            dt.Columns.Add("nvipprice3", typeof(Decimal));
            dt.Columns.Add("nvipprice4", typeof(Decimal));
            dt.Columns.Add("nvipprice5", typeof(Decimal));


            foreach (DataRow row in dt.Rows)
            {
                // Convert.ToString turns DBNull into the empty string, so a null title counts as
                // empty. The 不积分 label is applied only when the row also has no children (sonnum
                // 0), so parent rows keep a blank title.
                if (Convert.ToString(row["title"]) == "" && Convert.ToInt32(row["sonnum"]) == 0)
                {
                    row["title"] = "不积分";
                }
                // A value of -1 becomes DBNull so the cell is empty; any other value is copied as
                // it is, e.g. 0.9 stays 0.9. Convert.ToDecimal throws on a DBNull source value, so
                // the procedure must return numbers in these columns.
                if (Convert.ToDecimal(row["vipdiscount1"]) == -1)
                    row["nvipdiscount1"] = DBNull.Value;
                else
                    row["nvipdiscount1"] = row["vipdiscount1"];

                if (Convert.ToDecimal(row["vipdiscount2"]) == -1)
                    row["nvipdiscount2"] = DBNull.Value;
                else
                    row["nvipdiscount2"] = row["vipdiscount2"];

                if (Convert.ToDecimal(row["vipdiscount3"]) == -1)
                    row["nvipdiscount3"] = DBNull.Value;
                else
                    row["nvipdiscount3"] = row["vipdiscount3"];

                if (Convert.ToDecimal(row["vipdiscount4"]) == -1)
                    row["nvipdiscount4"] = DBNull.Value;
                else
                    row["nvipdiscount4"] = row["vipdiscount4"];



                // Prices handle zero as a separate case and store it as zero; -1 becomes DBNull
                // and other values are copied.
                if (Convert.ToDecimal(row["vipprice1"]) == -1)
                    row["nvipprice1"] = DBNull.Value;
                else if (Convert.ToDecimal(row["vipprice1"]) == 0)
                    row["nvipprice1"] = "0";
                else
                    row["nvipprice1"] = row["vipprice1"];

                if (Convert.ToDecimal(row["vipprice2"]) == -1)
                    row["nvipprice2"] = DBNull.Value;
                else if (Convert.ToDecimal(row["vipprice2"]) == 0)
                    row["nvipprice2"] = 0;
                else
                    row["nvipprice2"] = row["vipprice2"];

                if (Convert.ToDecimal(row["vipprice3"]) == -1)
                    row["nvipprice3"] = DBNull.Value;
                else if (Convert.ToDecimal(row["vipprice3"]) == 0)
                    row["nvipprice3"] = 0;
                else
                    row["nvipprice3"] = row["vipprice3"];

                if (Convert.ToDecimal(row["vipprice4"]) == -1)
                    row["nvipprice4"] = DBNull.Value;
                else if (Convert.ToDecimal(row["vipprice4"]) == 0)
                    row["nvipprice4"] = 0;
                else
                    row["nvipprice4"] = row["vipprice4"];

                if (Convert.ToDecimal(row["vipprice5"]) == -1)
                    row["nvipprice5"] = DBNull.Value;
                else if (Convert.ToDecimal(row["vipprice5"]) == 0)
                    row["nvipprice5"] = 0;
                else
                    row["nvipprice5"] = row["vipprice5"];

            }
            return dt;
        }
    }
    public class VipSpXxSetList : ReportBaseController<VipSpXxSetListPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["VipSpXxSetListDataSource"] = new VipSpXxSetListDataSource(pageParams);
            // show is true only for PtypeInfo "1", the same rule the line page applies.
            Context["show"] = pageParams.PtypeInfo == "1";
            Context["showmod"] = LimitSetting.LIMIT_VIP_GOODS_MODIFY;
            Context["isPrint"] = LimitSetting.LIMIT_VIPGOODSSIGN_MANAGE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_VIPGOODSSIGN_MANAGE_EXPORT;
        }

        /// <summary>
        /// Gives the report base controller this report's page id and title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_VIPGOODSSIGN_MANAGE",
                PageTitle = "商品会员信息树形表",
            };
        }
    }
}
