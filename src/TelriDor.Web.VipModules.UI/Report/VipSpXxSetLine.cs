/*
 * Lists the VIP card discounts and prices of one product, or of its child products, for the
 * sign-line page. The controller puts a VipSpXxSetLineDataSource built from the page parameters
 * into the Context, together with permission flags. The data source runs Web_nVipGoodsSign in
 * Query, using the parameters SetQueryParams stored, and rewrites the result through
 * GetResultDataTable. That pass adds string columns of display text: empty for -1, "0" for zero
 * prices, and formatted numbers otherwise.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.VipModules.UI.Report
{
    [Serializable]
    public class VipSpXxSetLinePageParams : PageBaseParams
    {
        public string Usercode { get; set; } = string.Empty;
        public string Fullname { get; set; } = string.Empty;
        /// <summary>
        /// 商品id
        /// </summary>
        public string ParId { get; set; } = string.Empty;
        /// <summary>
        /// 1查当前商品 0查子商品
        /// </summary>
        public int QueryMode { get; set; } = 1;
        /// <summary>
        /// Only "1" makes the page's show flag true; any other value, including null, hides it.
        /// </summary>
        public string PtypeInfo{ get; set; }
        /// <summary>
        /// 商品类别
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
    }
    public class VipSpXxSetLine : ParamsPagerController<VipSpXxSetLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            var vipSpXxSetLineDataSource = new VipSpXxSetLineDataSource(pageParams);
            Context["VipSpXxSetLineDataSource"] = new VipSpXxSetLineDataSource(pageParams);

            Context["parid"] = pageParams.ParId;
            Context["show"] = pageParams.PtypeInfo == "1"? true:false;
            // Permission switches from LimitSetting for modifying, printing and exporting are
            // passed to the page as plain Context values.
            Context["showmod"] = LimitSetting.LIMIT_VIP_GOODS_MODIFY;
            Context["isPrint"] = LimitSetting.LIMIT_VIPGOODSSIGN_MANAGE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_VIPGOODSSIGN_MANAGE_EXPORT;
        }

    }

    [Serializable]
    public class VipSpXxSetLineDataSource : MemoryDataProviderBase<VipSpXxSetLinePageParams>
    {
        public VipSpXxSetLineDataSource(VipSpXxSetLinePageParams param)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param, false)
        {

        }

        /// <summary>
        /// Query reads queryParams, so this must run with the current filters before data is
        /// fetched; the argument object itself is kept, not a copy of it.
        /// </summary>
        public override void SetQueryParams(VipSpXxSetLinePageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The operator id comes from the session's EID, not from the page parameters.
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@ParId", queryParams.ParId);/*商品ID*/
                parameters.Add("@usercode", queryParams.Usercode);/*编号编码*/
                parameters.Add("@fullname", queryParams.Fullname);/*编号名称*/

                parameters.Add("@queryMode", queryParams.QueryMode);/*是否查当前商品 1为查当前商品 2为查子商品*/
                //如果是子商品查询,将条件传过去,且必须有子商品才查
                parameters.Add("@PCID", queryParams.PCID);
                parameters.Add("@BrandID", queryParams.BrandID);
                var dt = db.QueryDataTable("Web_nVipGoodsSign", parameters, null, null, CommandType.StoredProcedure);
                return GetResultDataTable(dt);
            }
        }

        /// <summary>
        /// Mutates and returns the same table. Columns.Add throws DuplicateNameException if the
        /// procedure already returns a column of the same name, so the n-prefixed names must stay
        /// distinct from its output.
        /// </summary>
        public DataTable GetResultDataTable(DataTable dt)
        {
            //添加中间临时列用于显示数据
            dt.Columns.Add("nvipdiscount1", typeof(string));
            dt.Columns.Add("nvipdiscount2", typeof(string));
            dt.Columns.Add("nvipdiscount3", typeof(string));
            dt.Columns.Add("nvipdiscount4", typeof(string));

            dt.Columns.Add("nvipprice1", typeof(string));
            dt.Columns.Add("nvipprice2", typeof(string));
            dt.Columns.Add("nvipprice3", typeof(string));
            dt.Columns.Add("nvipprice4", typeof(string));
            dt.Columns.Add("nvipprice5", typeof(string));

            foreach (DataRow row in dt.Rows)
            {
                // A row with an empty title gets the fixed 不积分 label, the same text the edit
                // dialog offers among its fixed choices.
                if (row["title"].ToString() == "")
                {
                    row["title"] = "不积分";
                }
                // Each raw value must be convertible by Convert.ToDecimal, which throws on DBNull.
                // A value of -1 becomes the empty string, and anything else is passed through
                // ToDiscountDisplay.
                if (Convert.ToDecimal(row["vipdiscount1"]) == -1)
                    row["nvipdiscount1"] = "";
                else
                    row["nvipdiscount1"] = Convert.ToDecimal(row["vipdiscount1"]).ToDiscountDisplay();

                if (Convert.ToDecimal(row["vipdiscount2"]) == -1)
                    row["nvipdiscount2"] = "";
                else
                    row["nvipdiscount2"] = Convert.ToDecimal(row["vipdiscount2"]).ToDiscountDisplay();

                if (Convert.ToDecimal(row["vipdiscount3"]) == -1)
                    row["nvipdiscount3"] = "";
                else
                    row["nvipdiscount3"] = Convert.ToDecimal(row["vipdiscount3"]).ToDiscountDisplay();

                if (Convert.ToDecimal(row["vipdiscount4"]) == -1)
                    row["nvipdiscount4"] = "";
                else
                    row["nvipdiscount4"] = Convert.ToDecimal(row["vipdiscount4"]).ToDiscountDisplay();


                // Prices check for zero ahead of the formatter, so a zero price always shows as
                // "0" whatever ToPriceDisplay would produce; -1 still gives the empty string.
                if (Convert.ToDecimal(row["vipprice1"]) == -1)
                    row["nvipprice1"] = "";
                else if (Convert.ToDecimal(row["vipprice1"]) == 0)
                    row["nvipprice1"] = "0";
                else
                    row["nvipprice1"] = Convert.ToDecimal(row["vipprice1"]).ToPriceDisplay();

                if (Convert.ToDecimal(row["vipprice2"]) == -1)
                    row["nvipprice2"] = "";
                else if (Convert.ToDecimal(row["vipprice2"]) == 0)
                    row["nvipprice2"] = "0";
                else
                    row["nvipprice2"] = Convert.ToDecimal(row["vipprice2"]).ToPriceDisplay();

                if (Convert.ToDecimal(row["vipprice3"]) == -1)
                    row["nvipprice3"] = "";
                else if (Convert.ToDecimal(row["vipprice3"]) == 0)
                    row["nvipprice3"] = "0";
                else
                    row["nvipprice3"] = Convert.ToDecimal(row["vipprice3"]).ToPriceDisplay();

                if (Convert.ToDecimal(row["vipprice4"]) == -1)
                    row["nvipprice4"] = "";
                else if (Convert.ToDecimal(row["vipprice4"]) == 0)
                    row["nvipprice4"] = "0";
                else
                    row["nvipprice4"] = Convert.ToDecimal(row["vipprice4"]).ToPriceDisplay();

                if (Convert.ToDecimal(row["vipprice5"]) == -1)
                    row["nvipprice5"] = "";
                else if (Convert.ToDecimal(row["vipprice5"]) == 0)
                    row["nvipprice5"] = "0";
                else
                    row["nvipprice5"] = Convert.ToDecimal(row["vipprice5"]).ToPriceDisplay();
            }
            return dt;
        }
    }
}
