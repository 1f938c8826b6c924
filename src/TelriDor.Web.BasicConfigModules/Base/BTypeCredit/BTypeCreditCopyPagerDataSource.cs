/*
 * Pager data source for a copy dialog. DoQuery returns usercode and fullname from
 * dbo.F_GetManDetailSType for the session EID, joined to BAS_STYPE and filtered by code and name
 * substrings. SetQueryParams fills the queryParams that DoQuery reads.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit
{
    [Serializable]
    public class BTypeCreditCopyPagerDataSource : DbPagerDataSource<BTypeCreditCopyDto>
	{
        public BTypeCreditCopyPagerDataSource(BTypeCreditCopyDto qeryParams)
        {
        }

        protected override DataTable DoQuery()
        {
            // Each filter is wrapped in % on both sides, and a null or empty value becomes %%,
            // which matches every row. sonnum=0 keeps only rows whose value in that column is
            // zero.
            var strSql = @"select usercode,fullname from dbo.F_GetManDetailSType(@eid) a LEFT JOIN BAS_STYPE b ON a.SID = b.SID where usercode like @usercode and fullname like @fullname and sonnum=0 ";
            using (DbHelper db = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                db.AddParameter("@eid", SessionManager.EID.ToString());
                db.AddParameter("@usercode", "%" + queryParams.UserCode + "%");
                db.AddParameter("@fullname", "%" + queryParams.FullName + "%");
                if (queryParams.SID!=null)
                {
                    db.AddParameter("@sid", queryParams.SID);
                }
                strSql += " order by usercode";
                return db.ExecuteSQL(strSql);
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // A non-null empty set returns early and keeps the current parameters. Anything else,
            // null included, goes to the base class and is then converted to BTypeCreditCopyDto.
            if (queryParams != null && queryParams.Count <= 0)
            {
                return;
            }

            base.SetQueryParams(queryParams);

            this.queryParams = ConvertToType<BTypeCreditCopyDto>(queryParams);

        }
    }
}
