/*
 * Supplies item rows to the report item selector from SQL text over bas_ptype_item, joined through
 * item types to products. Query returns distinct items whose full name, with 'я' replaced by '/',
 * contains Filter, optionally narrowed to products related to PID. QueryExactly returns a table
 * only when exactly one item matches the filter and null otherwise. SetQueryParams refreshes only
 * Filter, so PID keeps the value the provider was constructed with.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportItemSelector
{
    [Serializable]
    public class ReportItemSelectorDataProvider : QueryExactlyDataProviderBase<ReportItemSelectorPageParams>
    {
        public ReportItemSelectorDataProvider(ReportItemSelectorPageParams argument)
            : base(argument)
        {
        }
        protected override DataTable Query()
        {
            // The batch first fills #PType. FOR XML PATH('') concatenates the typeid values of the
            // products whose PID is among the values dbo.f_split returns for @PID, each followed
            // by a comma. The batch then inserts every product whose typeId starts with one of
            // those typeids. For example, if the selected product has typeid '0001', products with
            // typeid '0001' and '00010002' both go into #PType. Each row is labelled combined
            // (组合项) or basic (基础项) according to iscombined.
            string sql=@"
                                    --商品
                                    CREATE TABLE #PType(PID INT)
                                    DECLARE @PtypeName VARCHAR(MAX)
                                    SELECT @PtypeName=(SELECT typeid+',' FROM dbo.Bas_PType WHERE PID IN (SELECT a FROM dbo.f_split(@PID,',')) FOR XML PATH(''))
                                    INSERT INTO #PType(PID) SELECT PID FROM dbo.Bas_PType P INNER JOIN (SELECT A FROM dbo.f_split(@PtypeName,',')) S ON P.typeId LIKE S.A+'%'
                                    select distinct i1.itemid,REPLACE(i1.FULLNAME,'я','/') as fullname ,case when i1.iscombined =1 then '组合项' else '基础项' end  as itemTypeName
                                    from bas_ptype_item i1
                                    INNER JOIN dbo.Bas_PType_ItemType I2 ON I1.itemtypeid=I2.itemtypeid
                                    INNER JOIN bas_ptype p ON i2.ItemTypeID=p.ItemTypeid
                                    where REPLACE(i1.FULLNAME,'я','/') like '%'+@Filter+'%'   ";

            // The #PType filter is appended only when PID is set. Without it the temp table is
            // still built but is not referenced, so matching items from all products are returned.
            if (!string.IsNullOrEmpty(queryParams.PID))
            {
                sql += " AND p.PID IN (SELECT PID FROM #PType)";
            }


            DataTable dataTable = null;
            using (IDbContext ctx = base.DbContextFactory.Create())
            {
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@PID", queryParams.PID);
                // With an empty filter the pattern becomes '%%', which matches every non-null
                // name, so the whole item list comes back unpaged.
                para.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
                dataTable = ctx.QueryDataTable(sql, para, commandType: CommandType.Text);
            }
            return dataTable;
        }

        /// <summary>
        /// Only Filter is copied from the incoming parameters; PID and IfMult stay as they were.
        /// </summary>
        public override void SetQueryParams(ReportItemSelectorPageParams queryParams)
        {
            this.queryParams.Filter = queryParams.Filter;
        }

        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
                    string sql = @"SELECT DISTINCT REPLACE(i1.FULLNAME,'я','/') as fullname,itemid FROM bas_ptype_item i1  
                             INNER JOIN dbo.Bas_PType_ItemType I2 ON I1.itemtypeid=I2.itemtypeid
                             INNER JOIN bas_ptype p ON i2.ItemTypeID=p.ItemTypeid  WHERE REPLACE(i1.FULLNAME,'я','/')  like '%'+@Filter+'%' ";
                    DataTable dataTable = null;
                    using (IDbContext ctx = base.DbContextFactory.Create())
                    {
                        dataTable = ctx.QueryDataTable(sql, parameters, commandType: CommandType.Text);
                    }
                        // DISTINCT on name and itemid makes an item reached through several
                        // products count once. Zero matches or several matches both fall through
                        // to null.
                        if (dataTable.Rows.Count == 1)
                        {
                            return dataTable;
                        }
                }
            }
            return null;
        }
    }
}
