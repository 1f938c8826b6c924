/*
 * Lists subcontract stock check bills one page at a time for a report. Query first builds a T-SQL
 * batch that fills a temp table with the products the operator may see, narrowed by category,
 * brand, product and stock-type filters. It then builds a bill-header select that keeps only bills
 * with a detail line in that temp table and applies the date, serial-check, partner and code/name
 * filters. The batch and the select are sent together twice: once to count rows for SetItemCount
 * and once to return the requested slice by row number.
 */
using System;
using System.Data;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core;
using JalviTec.ORM;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    /// <summary>
    /// Report source for stock check bills; SetQueryParams stores the filter object in queryParams,
    /// and Query reads it.
    /// </summary>
    [System.Serializable]
    public class SubStockCheckDataProvider :
        ReportSpDataSource<SubStockCheckParam>
    {  public SubStockCheckDataProvider(SubStockCheckParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {

        }

        public override string reportName()  
        {
            return "委外库存盘点单";
        }

        public override void SetQueryParams(SubStockCheckParam argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)  
        {
             
            #region Query实现
            var eid = SessionManager.EID;
            var parameters = new SqlDbParameters();

            StringBuilder sumSql = new StringBuilder() ;

            StringBuilder tableSql = new StringBuilder();
            // The batch creates #GetManPTypeId and #BrandPtype. It turns @PCID into @pcTypeId, a
            // comma list of every category whose typeid starts with a chosen category's typeid;
            // SUBSTRING drops the leading comma. It collects leaf products (sonnum=0) of the
            // chosen brands and their sub-brands. It then adds one INNER JOIN to @PTypeIdSQL for
            // each non-empty product or stock-type filter and runs it through sp_executesql. The
            // product join matches typeId prefixes in both directions, so it keeps both ancestors
            // and descendants of a picked product.
            tableSql.Append(@"CREATE TABLE #GetManPTypeId(PID	INT,typeid VARCHAR(500))
                        CREATE TABLE #BrandPtype(pid INT ,brandid INT)
                        DECLARE @PTypeIdSQL NVARCHAR(max)
                        DECLARE @pcTypeId NVARCHAR(max)=''
                        IF @PCID<>''
                        BEGIN	
                        	SELECT @pcTypeId=( SELECT ',' + a.typeid FROM Bas_PTypeCategory A INNER JOIN 
                         (SELECT c.typeid FROM Bas_PTypeCategory c INNER JOIN ( SELECT A FROM dbo.f_split(@PCID,','))b ON c.PCID = b.a) b ON a.typeid LIKE b.typeid+'%'
                                    FOR XML PATH('')  )  
                          SET @pcTypeId=SUBSTRING(@pcTypeId,2,LEN(@pcTypeId))
                        END     
                        IF(ISNULL(@brandid,'')<>'') 
                        BEGIN
                        	INSERT INTO #BrandPtype SELECT PID,BrandID FROM Bas_PType WHERE BrandID 
                        	IN (SELECT br.BrandID FROM dbo.Bas_Brand br INNER JOIN  
                        	(SELECT TypeID FROM dbo.Bas_Brand WHERE BrandID IN (SELECT a FROM dbo.f_split(@Brandid,',')))
                        	 temp ON br.TypeID LIKE  temp.TypeID+'%') AND sonnum=0	
                        
                        	SET @PTypeIdSQL ='INSERT #GetManPTypeId (PID,TypeId)
                        	SELECT DISTINCT C.PID,TypeId
                        	FROM dbo.F_ManPTypeInCategoryID(@OperatorId,'''',@pcTypeId)C
                        	INNER JOIN #BrandPtype bp ON bp.pid = c.PID'
                        	  
                        END 
                        ELSE BEGIN 
                        	SET @PTypeIdSQL ='INSERT #GetManPTypeId (PID,TypeId)
                        	SELECT DISTINCT C.PID,TypeId
                        	FROM dbo.F_ManPTypeInCategoryID(@OperatorId,'''',@pcTypeId)C'
                        END
                        IF @PId<>''
                        BEGIN
                        	SET @PTypeIdSQL = @PTypeIdSQL+' INNER JOIN (
                        	select a.PID from Bas_PType a inner join(
                        	select p.typeId from Bas_PType p
                        	inner join dbo.f_split(@PId,'','') b on p.PID=b.a)c on a.typeId like c.typeId+''%'' or c.typeId like a.typeId+''%'') P ON P.PID=C.PID'
                        END
                        IF @StockTypeID<>''
                        BEGIN
                        	SET @PTypeIdSQL = @PTypeIdSQL+' INNER JOIN (select a.PID from Bas_PType a inner join dbo.f_split(@StockTypeID,'','') b on a.stocktypeid=b.a) SP ON SP.PID=C.PID'
                        END
                        exec sp_executesql @PTypeIdSQL,N'@OperatorID NVARCHAR(MAX),@pcTypeId NVARCHAR(MAX),@PId NVARCHAR(MAX),@StockTypeID NVARCHAR(MAX)',@OperatorID,@pcTypeId,@PId,@StockTypeID");

            // ROW_NUMBER ordered by billcode gives column r, which the paging select below slices
            // on; serialcheck and npass turn the flags into display text.
            sumSql.AppendLine(@" SELECT i.*,b.usercode as wusercode,b.fullname as  bfullname,e.fullname as efullname,case i.IfSerialCheck when 1 then '是' else '否' end as serialcheck,CASE WHEN i.isdone=1 THEN '√' WHEN i.isdone = 0 THEN '' ELSE '' END AS npass,
ROW_NUMBER() over(order by i.billcode)r ");
            
                sumSql.AppendLine(@" FROM Bill_SubcontractStockCheckIndex i ");
                sumSql.AppendLine(@" INNER JOIN  Bas_Btype b ON i.DealBID=b.bid inner join dbo.F_GetManDetailBType(" + eid + @")fb on b.bid=fb.bid ");
                // The UNION ALL row (0, '') lets bills whose eid is 0 survive this inner join with
                // an empty employee name; any other bill needs an employee the operator may see.
                sumSql.AppendLine(@"  INNER JOIN (select ee.eid,ee.fullname from dbo.F_GetManDetailEType(" + eid + @") fe inner join bas_employee ee on fe.eid=ee.eid  UNION ALL SELECT 0,'') e ON e.eid=i.eid");
            if (!string.IsNullOrEmpty(queryParams.bids))
            {
                // Keeps bills whose partner sits under any chosen partner by typeid prefix, so
                // picking a parent partner also takes in its children.
                sumSql.AppendLine(" inner join (select distinct bb.bid from bas_btype bb inner join bas_btype ball on bb.typeid like ball.typeid+'%' inner join f_split(@bids,',')ffb on ball.bid=ffb.a) fbb on fbb.bid=b.bid ");                         
                parameters.Add("@bids", queryParams.bids);
            }

            sumSql.AppendLine(@" WHERE 1=1 ");
            #region 查询仓库  
             // Requires at least one detail line whose product is in #GetManPTypeId, so the
             // product filters built in tableSql reach the bills through this EXISTS.
             sumSql.AppendLine(@"  AND EXISTS(SELECT billnumberid FROM  Bill_SubcontractStockCheckBill c ");
             sumSql.AppendLine(@"               INNER JOIN #GetManPTypeId p ON c.pid = p.pid");
             sumSql.AppendLine(@"                   WHERE i.billnumberid = c.billnumberid and i.billtype = c.billtype");
             sumSql.AppendLine(@"  ) ");
            #endregion

            #region 开始日期、结束日期
            // Dates are bound as strings and compared with BillDate; an empty start or end leaves
            // that side open.
            if (!string.IsNullOrEmpty(queryParams.startdate))
            {
                sumSql.AppendLine(@" AND i.BillDate>=@startdate ");
                parameters.Add("@startdate", queryParams.startdate);
            }
            if (!string.IsNullOrEmpty(queryParams.enddate))
            {
                sumSql.AppendLine(@" AND i.BillDate<=@enddate ");
                parameters.Add("@enddate", queryParams.enddate);
            }
            #endregion

            #region 管理类型
           
                // -1 is the default set in the parameter class and means no filter; any other
                // value must equal IfSerialCheck.
                if (queryParams.GoodsType != -1)
                {
                    sumSql.AppendLine(@" AND i.ifserialcheck=@ifserialcheck");
                    parameters.Add("@ifserialcheck", queryParams.GoodsType);
                }
             
            #endregion

            #region 物料编码 物料名称 规格型号
            if (!string.IsNullOrEmpty(queryParams.usercode) || !string.IsNullOrEmpty(queryParams.fullname))
            {
                
                // Both text filters share one EXISTS, so a single detail line must match code and
                // name together; each value is wrapped in % for a contains match, e.g. usercode A1
                // becomes %A1%.
                sumSql.AppendLine(@"  AND EXISTS(SELECT billnumberid FROM  Bill_SubcontractStockCheckBill c ");
                sumSql.AppendLine(@"               INNER JOIN bas_ptype p ON c.pid = p.pid");
                sumSql.AppendLine(@"                   WHERE i.billnumberid = c.billnumberid and i.billtype = c.billtype");
                if (!string.IsNullOrEmpty(queryParams.fullname))
                {
                    sumSql.AppendLine(@"                            AND   p.fullname like  @fullname ");
                    parameters.Add("@fullname", "%" + queryParams.fullname + "%");
                }
                if (!string.IsNullOrEmpty(queryParams.usercode))
                {
                    sumSql.AppendLine(@"                             AND   p.usercode Like @usercode");
                    parameters.Add("@usercode", "%" + queryParams.usercode + "%");
                }
                sumSql.AppendLine(@"  ) ");
            }
            #endregion


            using (IDbContext db = DbContextFactory.Create())
            {


            // 根据条件查询单据中的品类
            parameters.Add("@PId", queryParams.PID.AsEmptyTrimIfNull());
            // These names are bound whether or not a filter is set, because the batch compares
            // @PCID, @PId, @StockTypeID and @brandid with '' in its IF tests, and @OperatorId
            // feeds F_ManPTypeInCategoryID.
            parameters.Add("@PCID", queryParams.PCID.AsEmptyTrimIfNull());
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyTrimIfNull());
            parameters.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyTrimIfNull());
            parameters.Add("@OperatorId", SessionManager.EID);

            #region 表结构相关
            // Paging bounds: with first=20 and count=10, the final select keeps r 21 through 30.
            parameters.Add("@first", first);
            parameters.Add("@count", count);

            
            //查询总条数放在主查询后最下面查询语句
            int itemcount = db.QueryFirstOrDefault<int>(string.Format("{0};select count(*) from ({1})t", tableSql.ToString(), sumSql.ToString()), parameters);
                // itemcount wraps the full select in count(*), so it is the total across all
                // pages, not the size of the slice returned below.
                this.SetItemCount(itemcount);

            // tableSql is sent again ahead of the paged select, so #GetManPTypeId is created and
            // filled in this batch too before the EXISTS reads it.
            return db.QueryDataTable(string.Format("{0};select * from ({1})t where t.r between @first+1 and @first+@count", tableSql.ToString(), sumSql.ToString()), parameters);

            #endregion
            }

            #endregion
        }
    }
}
