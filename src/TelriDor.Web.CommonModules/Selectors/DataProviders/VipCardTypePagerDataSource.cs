/*
 * Loads VIP card types that are not flagged deleted, either all of them or only the one whose ID
 * was given at construction. SQL CASE expressions turn the discount type and points flag into
 * display labels. DoQuery builds the statement, runs it on a fresh database context and returns
 * the table sorted by type name. SetQueryParams ignores its argument and only calls the base
 * InvalidateCache. GetResultDataTable is a separate helper that appends label columns for
 * discount, points and validity, computed from numeric code columns of a table passed to it.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Repository;
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [System.Serializable]
    public class VipCardTypePagerDataSource : DbPagerDataSource
    {
        /// <summary>
        /// Fixed at construction. -1 means no ID filter; any other value limits the query to that
        /// one card type.
        /// </summary>
        protected int VipCardTypeID { get; set; }
        public VipCardTypePagerDataSource(int vipCardTypeID)
        {
            this.VipCardTypeID = vipCardTypeID;
        }
        protected override DataTable DoQuery()
        {
            string sql = string.Empty;
            if (VipCardTypeID == -1)
            {
                // Neither CASE has an ELSE, so codes outside the listed values give NULL labels.
                // Rows whose deleted is NULL are also excluded, because NULL <> '1' is not true.
                sql = "SELECT VipCardTypeID ,\r\n               TypeName ,\r\n               CASE DiscountType\r\n               WHEN 0 THEN '无优惠' \r\n               WHEN 1 THEN '预设折扣1'\r\n               WHEN 2 THEN '预设折扣2'\r\n               WHEN 3 THEN '预设折扣3'\r\n               WHEN 4 THEN '预设折扣4'\r\n               WHEN 5 THEN '会员价1'\r\n               WHEN 6 THEN '会员价2'\r\n               WHEN 7 THEN '会员价3'\r\n               WHEN 8 THEN '会员价4'\r\n               WHEN 9 THEN '会员价5'\r\n               WHEN 10 THEN '按卡类型'\r\n               END AS DiscountType ,\r\n               CASE WHEN  ifPoint = 1 THEN '是'\r\n               WHEN ifPoint = 0 THEN '否'\r\n               END AS ifpoint,\r\n               deleted ,\r\n               Comment ,\r\n               VipCardnum ,\r\n               ValidDate ,\r\n               ValidType ,\r\n               CardTypeDiscount ,\r\n               PointRules ,\r\n               GiveCent ,\r\n               TypeLevel ,\r\n               StandardCent ,\r\n               DeductCent ,\r\n               IfBirthDay ,\r\n               BirthDayMultiple ,\r\n               IfDate ,\r\n               DateMultiple ,\r\n               StartDate ,\r\n               EndDate ,\r\n               IfSalesIntegral ,\r\n               CentToMoney FROM Bas_VipCardType WHERE deleted <> '1' ORDER BY TypeName";
            }
            else
            {
                sql = "SELECT VipCardTypeID ,\r\n               TypeName ,\r\n               CASE DiscountType\r\n               WHEN 0 THEN '无优惠'\r\n               WHEN 1 THEN '预设折扣1'\r\n               WHEN 2 THEN '预设折扣2'\r\n               WHEN 3 THEN '预设折扣3'\r\n               WHEN 4 THEN '预设折扣4'\r\n               WHEN 5 THEN '会员价1'\r\n               WHEN 6 THEN '会员价2'\r\n               WHEN 7 THEN '会员价3'\r\n               WHEN 8 THEN '会员价4'\r\n               WHEN 9 THEN '会员价5'\r\n               WHEN 10 THEN '按卡类型'\r\n               END AS DiscountType ,\r\n               CASE WHEN  ifPoint = 1 THEN '是'\r\n               WHEN ifPoint = 0 THEN '否'\r\n               END AS ifpoint,\r\n               deleted ,\r\n               Comment ,\r\n               VipCardnum ,\r\n               ValidDate ,\r\n               ValidType ,\r\n               CardTypeDiscount ,\r\n               PointRules ,\r\n               GiveCent ,\r\n               TypeLevel ,\r\n               StandardCent ,\r\n               DeductCent ,\r\n               IfBirthDay ,\r\n               BirthDayMultiple ,\r\n               IfDate ,\r\n               DateMultiple ,\r\n               StartDate ,\r\n               EndDate ,\r\n               IfSalesIntegral ,\r\n               CentToMoney FROM Bas_VipCardType WHERE deleted <> '1' AND VipCardTypeID = @VipCardTypeID ORDER BY TypeName";
            }
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // The parameter is added in both branches; when VipCardTypeID is -1 the SQL simply
                // does not reference it.
                param.Add("@VipCardTypeID", this.VipCardTypeID);
                return dbContext.QueryDataTable(sql, param);
            }
        }

        public override void SetQueryParams(Galbenia.Web.Script.IHashObject queryParams)
        {
            // The ID cannot change after construction, so the incoming parameters are not read.
            base.InvalidateCache();
        }


        /// <summary>
        /// Mutates and returns the same table. It adds string columns yh, jf and vd, then fills
        /// them for each row from the discounttype, ifPoint and ValidType codes. DataTable column
        /// lookup falls back to a case-insensitive match, so "discounttype" finds a DiscountType
        /// column. Calling this twice on one table throws, because the columns already exist.
        /// </summary>
        public DataTable GetResultDataTable(DataTable dt)
        {
            dt.Columns.Add("yh", typeof(string));
            dt.Columns.Add("jf", typeof(string));
            dt.Columns.Add("vd", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                // Each code is read with Convert.ToInt32, so a DBNull code throws, and a code with
                // no matching case leaves the new column DBNull.
                switch (System.Convert.ToInt32(dr["discounttype"]))
                {
                    case 0:
                        dr["yh"] = "无优惠";
                        break;
                    case 1:
                        dr["yh"] = "预设折扣1";
                        break;
                    case 2:
                        dr["yh"] = "预设折扣2";
                        break;
                    case 3:
                        dr["yh"] = "预设折扣3";
                        break;
                    case 4:
                        dr["yh"] = "预设折扣4";
                        break;
                    case 5:
                        dr["yh"] = "会员价1";
                        break;
                    case 6:
                        dr["yh"] = "会员价2";
                        break;
                    case 7:
                        dr["yh"] = "会员价3";
                        break;
                    case 8:
                        dr["yh"] = "会员价4";
                        break;
                    case 9:
                        dr["yh"] = "会员价5";
                        break;
                    case 10:
                        dr["yh"] = "按卡类型";
                        break;
                }
                switch (System.Convert.ToInt32(dr["ifPoint"]))
                {
                    case 0:
                        dr["jf"] = "不积分";
                        break;
                    case 1:
                        dr["jf"] = "参与积分";
                        break;
                }
                // The validity text appends a unit chosen by ValidType to the ValidDate value. For
                // example, ValidType 1 with ValidDate 6 gives "6月"; ValidType 0 and 2 use "年" and
                // "天".
                switch (System.Convert.ToInt32(dr["ValidType"]))
                {
                    case 0:
                        dr["vd"] = dr["ValidDate"].ToString() + "年";
                        break;
                    case 1:
                        dr["vd"] = dr["ValidDate"].ToString() + "月";
                        break;
                    case 2:
                        dr["vd"] = dr["ValidDate"].ToString() + "天";
                        break;
                }
            }
            return dt;
        }
    }
}
