/*
 * Lists the contact people of one trading unit for a selector page. LinkManSelector builds a
 * LinkManSelectorDataSource from the page parameters during Initialize and stores it in the page
 * context. The data source keeps those parameters in queryParams. Query turns them into one SELECT
 * on Bas_BType_LinkMan, restricted to BID and widened by an optional keyword, and returns the rows
 * as a DataTable.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using Galbenia;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors
{
    /// <summary>
    /// 往来单位联系人选择器
    /// </summary>
    public class LinkManSelector : PageController<LinkManSelectorParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // base.Initialize runs first, so pageParams is set before the data source captures it;
            // the page reads it back under the key "LinkManSource".
            Context["LinkManSource"] = new LinkManSelectorDataSource(pageParams);
        }
    }

    [Serializable]
    public class LinkManSelectorParams : IPageParams
    {
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// Free-text keyword; null, empty or whitespace switches the keyword conditions off, so
        /// every contact of BID is returned.
        /// </summary>
        public string Filter { get; set; }
    }

    [Serializable]
    public class LinkManSelectorDataSource : Web.Core.DataProviderQuery.ReportMemoryDataSource<LinkManSelectorParams>
    {
        public LinkManSelectorDataSource(string connectionString, LinkManSelectorParams argument, bool firstSkipQuery = false) : base(connectionString, argument, firstSkipQuery)
        {
        }
        /// <summary>
        /// Chains to the first constructor with the connection string from
        /// ConnectionUtils.GetSessionConnectionString.
        /// </summary>
        public LinkManSelectorDataSource(LinkManSelectorParams argument, bool firstSkipQuery = false) : this(ConnectionUtils.GetSessionConnectionString, argument, firstSkipQuery)
        {
        }
        public override string reportName()
        {
            return "往来单位联系人选择器";
        }

        public override void SetQueryParams(LinkManSelectorParams argument)
        {
            // Replaces the whole parameter object; the next Query reads BID and Filter from it.
            queryParams = argument;
        }

        protected override DataTable Query()
        {

            // Sex is stored as a number and shown as text: 0 becomes 女 and any other value 男.
            // Style 23 turns the birthday into a yyyy-mm-dd string.
            string sql = " SELECT       bl.[linkman]"
                                        +",case when [linksex]=0 then '女' else '男' end as  linksex"
                                        +",CONVERT(nvarchar(100),bl.linkbirthday,23) as  linkbirthday"
                                        +",bl.[linkjob]"
                                        +",bl.[linkcall]"
                                        +",bl.[linktel]"
                                        +",bl.[linkmobile]"
                                        +",bl.[linkpost]"
                                        +",bl.[linkaddress]"
                                        +",bl.[linkemail]"
                                        +",bl.[linkcomment]"
                                        +",bl.[showorder]"
                                        +",bl.[provincename]"
                                        +",bl.[cityname]"
                                        +",bl.[expareaname] "
                         +" FROM Bas_BType_LinkMan bl where bl.BID=@BID";
            if (!string.IsNullOrWhiteSpace(queryParams.Filter))
            {
                // The keyword is always sent as @Filter and wrapped in % on the server, so it
                // matches anywhere in a column without being spliced into the SQL text.
                sql +=    " AND (     bl.linkman like '%'+@Filter+'%'";
                // Only an exact 女 or 男 adds a sex condition. For 男 the CASE yields '1', which
                // f_split turns into the set matched against linksex, mirroring the 0/else mapping
                // in the SELECT.
                if (queryParams.Filter.ToLowerEquals("女") || queryParams.Filter.ToLowerEquals("男")) {
                    sql += "   OR  bl.linksex IN(SELECT  * FROM dbo.f_split((CASE WHEN  @Filter='女' THEN '0' ELSE '1' END),','))";
                }
                // Every further keyword condition is OR-ed inside the bracket opened above, so the
                // whole group is AND-ed with the BID condition.
                sql +=   "       OR  bl.linkbirthday  like '%'+@Filter+'%'"
                                +"OR  bl.linkjob  like '%'+@Filter+'%'"
                                +"OR  bl.linkcall  like '%'+@Filter+'%'"
                                +"OR  bl.linkpost  like '%'+@Filter+'%'"
                                +"OR  bl.linkemail  like '%'+@Filter+'%'"
                                +"OR  bl.linkcomment  like '%'+@Filter+'%'"
                                +"OR  bl.provincename  like '%'+@Filter+'%'"
                                +"OR  bl.cityname  like '%'+@Filter+'%'"
                                +"OR  bl.expareaname  like '%'+@Filter+'%'"
                                +"OR  bl.linktel like '%'+@Filter+'%'"
                                +"OR  bl.linkmobile like '%'+@Filter+'%'"
                                +"OR  bl.linkaddress like '%'+@Filter+'%')     ";
            }

            // The context comes from the application's IDbContextFactory and is disposed once the
            // DataTable has been filled.
            using (var dbContext = (Galbenia.Web.App.GetServiceDefault<IDbContextFactory>().Create()))
            {
                return dbContext.QueryDataTable(sql, new { BID = queryParams.BID, Filter= queryParams.Filter });
            }
        }
    }
}
