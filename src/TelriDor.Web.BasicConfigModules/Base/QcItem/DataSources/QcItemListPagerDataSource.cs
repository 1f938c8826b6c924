/*
 * A serializable report data source that lists the direct children of one parent in bas_pqitems.
 * It returns the same picture, purpose-label and user-defined columns as the line source. Query
 * filters on a.parid, leaves out the '00000' root type, can hide deleted rows, and sorts by
 * usercode. SetQueryParams clears the shared cache and copies only ParID and Deleted into the
 * stored parameters. The navigation helpers find neighbouring or end PQIDs and skip empty ones.
 */
using System;
using System.Text;
using System.Data;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem.DataSources
{
    /// <summary>
    /// QcItemListPagerDataSource
    /// </summary>
    [Serializable]
    public class QcItemListPagerDataSource : ReportMemoryDataSource<QcItemListPageParams>
    {
        /// <summary>
        /// The connection string comes from the current session, and queryParams is kept by the
        /// base class for Query to read.
        /// </summary>
        public QcItemListPagerDataSource(QcItemListPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters sqlParams = new SqlDbParameters();
            // A null, empty or whitespace ParID becomes "00000", so the default view lists the
            // items whose parid is the root type.
            sqlParams.Add("@ParId", string.IsNullOrWhiteSpace(queryParams.ParID) ? "00000" : queryParams.ParID);
            sqlParams.Add("@rootUrl", WebUtils.AppRootPath);//取项目路径
            sqlParams.Add("@AccountID", SessionManager.AccountId());
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sqlstr = new StringBuilder();
                // This is the line source's column list without vpath. Filtering uses exact parid
                // equality rather than a typeid prefix and has no SONNUM condition, so it returns
                // direct children only, leaves and groups alike. UD1–UD10 come back as code-value
                // text and the other UD columns come back raw.
                sqlstr.Append(@"select a.pqid,a.usercode,a.fullname,a.parid,a.typeid,a.level,a.sonnum,a.soncount,a.deleted,a.name,a.pycode,a.eid,
                    CASE WHEN ISNULL(a.withpic,0)=0 THEN '' ELSE  CASE BP.StorageType WHEN 0 THEN  @rootURL+'FxBasic/Base/Common/BaseImage.gspx?accountid='+CAST(@AccountID as  NVARCHAR)+'&style=qcitem&pqid='+convert(NVARCHAR,bpp.pqid) +'&_id='+convert(NVARCHAR,bpp._id) ELSE  BP.FilePath END END AS url,
                    BP.StorageType,
                    STUFF(
                            (case when isbuy = 1 then '、采购' else '' end + 
                            case when isselfmade = 1 then '、生产' else '' end + 
                            case when issubcontract = 1 then '、委外加工' else '' end )
                            , CHARINDEX('、', 
                            (case when isbuy = 1 then '、采购' else '' end + 
                            case when isselfmade = 1 then '、生产' else '' end + 
                            case when issubcontract = 1 then '、委外加工' else '' end )), 1, '') as pqradius
                    ,b.usercode eusercode,b.fullname as efullname,pqnorm,a.comment
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD1) AS UD1 
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD2) AS UD2
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD3) AS UD3 
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD4) AS UD4 
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD5) AS UD5 
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD6) AS UD6 
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD7) AS UD7 
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD8) AS UD8 
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD9) AS UD9 
                    ,( SELECT ISNULL(cv.CodeValue, '') FROM dbo.Bas_CodeType ct INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE  cv.CodeValueID = UD10) AS UD10 
                    ,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20
                    ,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30
			        ,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40 
                    ,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                    from bas_pqitems a left join Bas_Employee b on a.eid = b.EID
                    LEFT JOIN  Bas_PQ_Picture BPP ON BPP.PQID=A.PQID AND BPP.IsDefault=1 LEFT JOIN Bas_Picture BP ON BPP.PicID=BP.PicID
                    left join  Bas_PQItems_UserDefine bu on a.pqid = bu.pqid 
                    WHERE a.typeid <> '00000' AND a.parid = @parid");
                #region 查询字段判断
                // Only Deleted == 0 hides deleted rows; any other value keeps them.
                if (queryParams.Deleted == 0)
                {
                    sqlstr.Append(" and a.deleted = 0");
                }
                #endregion

                // The navigation helpers use row position, so their order follows usercode.
                sqlstr.Append(" order by a.usercode");
                return dbContext.QueryDataTable(sqlstr.ToString(), sqlParams);
            }
        }

        /// <summary>
        /// Values are copied from argument into the stored queryParams. Fields other than ParID and
        /// Deleted keep their earlier values. The shared cache is cleared first on every call.
        /// </summary>
        public override void SetQueryParams(QcItemListPageParams argument)
        {
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();

            queryParams.ParID = argument.ParID;
            queryParams.Deleted = argument.Deleted;
        }

        #region 获取当前记录的前后ID
        /// <summary>
        /// This returns the first PQID that is not empty after position now, or -1 when there is
        /// none. A non-numeric PQID makes int.Parse throw.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            while (now < rows.Count - 1)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["PQID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["PQID"].ToString());
                }
                now++;
            }
            return -1;
        }

        /// <summary>
        /// This returns the nearest PQID that is not empty before position now, or -1 when now is 0
        /// or less or none is found.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            while (now > 0)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["PQID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["PQID"].ToString());
                }
                now--;
            }
            return -1;
        }

        /// <summary>
        /// This returns the first PQID that is not empty, from the top, or -1 for an empty
        /// collection.
        /// </summary>
        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["PQID"].ToString()))
                {
                    return int.Parse(rows[i]["PQID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// This returns the last PQID that is not empty, scanning up from the bottom, or -1 when
        /// none exists.
        /// </summary>
        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["PQID"].ToString()))
                {
                    return int.Parse(rows[i]["PQID"].ToString());
                }
            }
            return -1;
        }

        #endregion

        /// <summary>
        /// The name and type are the same fixed values as in the line data source.
        /// </summary>
        public override string reportName()
        {
            return "100";
        }

        public override string GetReportType()
        {
            return "basics";
        }
    }
}
