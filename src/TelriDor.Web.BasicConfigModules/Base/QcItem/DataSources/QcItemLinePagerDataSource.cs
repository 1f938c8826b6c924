/*
 * A serializable report data source that lists leaf items from bas_pqitems for the item-line page.
 * Query builds one parameterized SELECT that joins employee, default picture and user-defined
 * field tables. It then appends a WHERE condition for each filter the query parameters actually
 * set, and sorts by usercode. SetQueryParams clears the shared cache and URL-decodes the code and
 * name before a query runs. The four navigation helpers walk a returned row collection to find
 * neighbouring or end PQIDs. They skip rows whose PQID is empty.
 */
using System;
using System.Text;
using System.Web;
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
    /// QcItemLinePagerDataSource
    /// </summary>
    [Serializable]
    public class QcItemLinePagerDataSource : ReportMemoryDataSource<QcItemLinePageQueryParams>
    {
        /// <summary>
        /// The connection string comes from the current session, so every instance queries the
        /// logged-in account's database.
        /// </summary>
        public QcItemLinePagerDataSource(QcItemLinePageQueryParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters sqlParams = new SqlDbParameters();
            // Every parameter is added whether or not its condition is appended below. The SQL
            // text alone decides which values take effect.
            sqlParams.Add("@parid", queryParams.ParID);
            sqlParams.Add("@usercode", HttpUtility.UrlDecode(queryParams.UserCode));
            sqlParams.Add("@fullname", HttpUtility.UrlDecode(queryParams.FullName));
            sqlParams.Add("@eid", queryParams.EID);
            sqlParams.Add("@isbuy", queryParams.IsBuy);
            sqlParams.Add("@isselfmade", queryParams.IsSelfMade);
            sqlParams.Add("@issubcontract", queryParams.IsSubContract);
            sqlParams.Add("@pqnorm", queryParams.PqNorm);
            sqlParams.Add("@operateid", SessionManager.EID);
            sqlParams.Add("@ShowPath", queryParams.ShowPath);
            sqlParams.Add("@AccountID", SessionManager.AccountId());
            // @rootUrl and @AccountID are used only to build the picture URL column.
            sqlParams.Add("@rootUrl", WebUtils.AppRootPath);//取项目路径
            sqlParams.Add("@Deleted", queryParams.Deleted);
            DataTable result=new DataTable();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The url column is '' when withpic is null or 0. When the default picture's
                // StorageType is 0, it is a BaseImage.gspx link built from the root path, account,
                // pqid and _id. Any other StorageType uses BP.FilePath.
                StringBuilder sqlStr = new StringBuilder();
                // pqradius joins the purchase, production and subcontract labels, each with a
                // leading '、', then STUFF removes the first '、'. For example, isbuy=1 and
                // issubcontract=1 give '、采购、委外加工', CHARINDEX returns 1, and the result is
                // '采购、委外加工'. With no flags set, CHARINDEX is 0 and STUFF returns NULL. UD1–UD10
                // are mapped to their Bas_CodeValue text, while UD11–UD50 are returned raw.
                sqlStr.Append(@"select a.pqid,a.usercode,a.fullname,a.parid,a.typeid,a.level,a.sonnum,a.soncount,a.deleted,a.name,a.pycode,a.eid,
                    CASE WHEN ISNULL(a.withpic,0)=0 THEN '' ELSE  CASE BP.StorageType WHEN 0 THEN  @rootURL+'FxBasic/Base/Common/BaseImage.gspx?accountid='+CAST(@AccountID as  NVARCHAR)+'&style=qcitem&pqid='+convert(NVARCHAR,bpp.pqid) +'&_id='+convert(NVARCHAR,bpp._id) ELSE  BP.FilePath END END AS url,
                    case when 1=1 then dbo.F_GetPTypePath(a.TypeID,29) else '' end as vpath,BP.StorageType,
                    STUFF(
                            (case when isbuy = 1 then '、采购' else '' end +
                            case when isselfmade = 1 then '、生产' else '' end +
                            case when issubcontract = 1 then '、委外加工' else '' end)
                            , CHARINDEX('、',
                            (case when isbuy = 1 then '、采购' else '' end +
                            case when isselfmade = 1 then '、生产' else '' end +
                            case when issubcontract = 1 then '、委外加工' else '' end)), 1, '') as pqradius
                    ,b.usercode eusercode, b.fullname as efullname,pqnorm,a.comment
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
                     WHERE a.ParID <> 'root' and  a.SONNUM=0 ");
                
                #region 查询字段判断
                // "00000" means no type filter. Any other ParID is a prefix match on typeid, so
                // items at any depth under that type are included: a ParID of '001' matches the
                // typeids '001', '00101' and '0010105'.
                if (queryParams.ParID != "00000")
                {
                    sqlStr.Append(" AND a.typeid like ''+ @parid+'%' ");//品项父类型ID
                }
                if (!String.IsNullOrEmpty(queryParams.UserCode))
                {
                    // Code, name and pqnorm filters are substring matches; an empty string adds no
                    // condition.
                    sqlStr.Append(" AND a.usercode like '%'+ @usercode+'%' ");
                }
                if (!String.IsNullOrEmpty(queryParams.FullName))
                {
                    sqlStr.Append(" AND a.fullname like '%'+ @fullname+'%' ");
                }
                if (!String.IsNullOrEmpty(queryParams.EID))
                {
                    // @eid is a comma list split by f_split. An item matches when its employee's
                    // typeid starts with any listed value, so whole employee subtrees are
                    // included.
                    sqlStr.Append("and a.eid in (select  eid from bas_employee e inner join f_split(@eid, ',')fe on e.typeid like fe.a+'%')");
                }
                // For IsBuy, IsSelfMade and IsSubContract, a negative value means no filter; 0 or
                // more must match exactly.
                if (queryParams.IsBuy >= 0)
                {
                    sqlStr.Append(" AND a.IsBuy = @isbuy ");
                }
                if (queryParams.IsSelfMade >= 0)
                {
                    sqlStr.Append(" AND a.isselfmade = @isselfmade ");
                }
                if (queryParams.IsSubContract >= 0)
                {
                    sqlStr.Append(" AND a.IsSubContract = @issubcontract ");
                }
                if (!String.IsNullOrEmpty(queryParams.PqNorm))
                {
                    sqlStr.Append(" AND a.pqnorm like '%'+ @pqnorm+'%' ");
                }
                // Only Deleted == 0 hides deleted rows; any other value returns deleted and live
                // items together.
                if (queryParams.Deleted == 0)
                {
                    sqlStr.Append(" and a.deleted = 0 ");
                }
                #endregion

                // The navigation helpers below work on row positions, so their notion of next or
                // previous follows this usercode order.
                sqlStr.Append(@" ORDER BY a.usercode ");
                result = dbContext.QueryDataTable(sqlStr.ToString(), sqlParams);
            }
            return result;
        }

        public override void SetQueryParams(QcItemLinePageQueryParams queryParams)
        {
            // This clears every entry in the shared script cache provider, not only entries for
            // this report, each time new parameters arrive.
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();

            queryParams.ParID = queryParams.ParID;
            // Only UserCode and FullName change here, by URL-decoding; the other lines assign each
            // property to itself.
            queryParams.UserCode = HttpUtility.UrlDecode(queryParams.UserCode);
            queryParams.FullName = HttpUtility.UrlDecode(queryParams.FullName);
            queryParams.EID = queryParams.EID;
            queryParams.IsBuy = queryParams.IsBuy;
            queryParams.IsSelfMade = queryParams.IsSelfMade;
            queryParams.IsSubContract = queryParams.IsSubContract;
            queryParams.PqNorm = queryParams.PqNorm;
            queryParams.ShowPath = queryParams.ShowPath;
            queryParams.Deleted = queryParams.Deleted;
        }

        #region 获取当前记录的前后ID
        /// <summary>
        /// The scan moves forward from now+1 and returns the first PQID that is not empty, parsed
        /// as an int. For example, with 3 rows, now 0, row 1 empty and row 2 "15", the result is
        /// 15. If now is the last index or later, it returns -1, and a non-numeric PQID throws from
        /// int.Parse.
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
        /// This scans backward from now-1, mirroring GetNextID. When now is 0 or less, it returns
        /// -1 at once.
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
        /// This returns the first PQID that is not empty, counting from row 0, or -1 for an empty
        /// collection or when all PQIDs are empty.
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
        /// Same as GetFirstID but scanning from the last row toward row 0.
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
        /// The report name "100" and type "basics" are the same fixed values the list data source
        /// returns.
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
