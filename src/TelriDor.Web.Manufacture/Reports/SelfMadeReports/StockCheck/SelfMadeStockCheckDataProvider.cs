/*
 * A paged report of workshop stock-check bills. Query builds a T-SQL script that fills a temporary
 * table with the products the operator may see, narrowed by category, brand, product and stock
 * type. It then builds a SELECT over the bill index, joined with workshops and employees and
 * filtered by the remaining query parameters. The script plus the SELECT runs twice: first as a
 * count that feeds SetItemCount, then as a page cut by row number. SetQueryParams replaces the
 * filter object that Query reads.
 */
using System;
using System.Data;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockCheck
{
    [Serializable]
    public class SelfMadeStockCheckDataProvider : ReportSpDataSource<SelfMadeStockCheckParam>
    {
        public SelfMadeStockCheckDataProvider(SelfMadeStockCheckParam param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        // 纯SQL实现
        public override string reportName()
        {
            return "车间库存盘点";
        }

        /// <summary>
        /// The replaced filter object is what the next Query call reads, so it must be set before
        /// paging.
        /// </summary>
        public override void SetQueryParams(SelfMadeStockCheckParam arguemnt)
        {
            queryParams = arguemnt;
        }


        /// <summary>
        /// first is a zero-based offset. With first 20 and count 10, rows with r from 21 to 30 are
        /// returned.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            int eid = SessionManager.EID;
            var parameters = new SqlDbParameters();

            var sql = new StringBuilder();
            StringBuilder script = new StringBuilder();
            // The selected categories expand to every category whose typeid starts with a selected
            // one's typeid. These are joined with leading commas by FOR XML PATH, and SUBSTRING
            // from position 2 drops the first comma. The brand filter keeps only leaf products
            // (sonnum=0) of the chosen brands and their sub-brands. The product filter matches
            // typeids that are prefixes or extensions of the chosen products' typeids, which
            // admits both ancestors and descendants. The stock-type filter joins on stocktypeid.
            // The assembled text runs through sp_executesql with its values passed as parameters.
            script.Append(@"CREATE TABLE #GetManPTypeId(PID	INT,typeid VARCHAR(500))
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


            // ROW_NUMBER ordered by billcode produces r, the column the page filter cuts on. npass
            // shows a check mark only when isdone is 1 and is empty otherwise.
            sql.AppendLine(@" SELECT i.*,w.usercode as wusercode,w.fullname as  wfullname,e.fullname as efullname,case i.IfSerialCheck when 1 then '是' else '否' end as serialcheck,CASE WHEN i.isdone=1 THEN '√' WHEN i.isdone = 0 THEN '' ELSE '' END AS npass,
ROW_NUMBER() over(order by i.billcode)r");

           
            sql.AppendLine(@" FROM Bill_SelfMadeStockCheckIndex i ");

            sql.AppendLine(" INNER JOIN  Bas_Workshop w ON i.wid=w.wid");

            // The employee set is the operator's managed employees plus a synthetic row with eid 0
            // and an empty name, so bills whose eid is 0 still pass the inner join.
            sql.AppendLine(" INNER JOIN (select ee.eid,ee.fullname from dbo.F_GetManDetailEType("+ eid + ") fe inner join bas_employee ee on fe.eid=ee.eid  UNION ALL SELECT 0,'') e ON e.eid=i.eid");

            // The chosen workshops expand to all workshops whose typeid starts with theirs.
            // DISTINCT keeps a workshop from repeating when chosen workshops overlap.
            if (!string.IsNullOrEmpty(queryParams.wids))
            {
                sql.AppendLine(@" INNER JOIN (SELECT DISTINCT sw.wid FROM bas_workshop sw INNER JOIN bas_workshop bw ON sw.typeid like bw.typeId+'%' INNER JOIN dbo.f_split(@wids,',') f ON bw.wid=f.a ) b ON   w.wid=b.wid ");
                parameters.Add("@wids", queryParams.wids);
            }

            // The managed-workshop join restricts rows unless the user may see all workshops.
            if (!UserInfoSetting.IsWTypeLimitAll)
                sql.AppendLine(" INNER JOIN  F_GetManDetailWType(" + eid +@") fw ON w.wid=fw.wid");

            // "1=1" lets each following optional filter begin with AND.
            sql.AppendLine(@" WHERE 1=1 ");
            // A bill is listed only if at least one of its detail lines has a product in
            // #GetManPTypeId. This is how the script's category, brand, product and stock-type
            // filters reach the bill list.
            sql.AppendLine(@"  AND EXISTS(SELECT billnumberid FROM  Bill_SelfMadeStockCheckBill c ");
            sql.AppendLine(@"               INNER JOIN #GetManPTypeId p ON c.pid = p.pid");
            sql.AppendLine(@"                   WHERE i.billnumberid = c.billnumberid and i.billtype = c.billtype");
            sql.AppendLine(@"  ) ");
            if (!string.IsNullOrEmpty(queryParams.startdate))
            {
                sql.AppendLine(@" AND i.BillDate>=@startdate ");
                parameters.Add("@startdate", queryParams.startdate);
            }
            if (!string.IsNullOrEmpty(queryParams.enddate))
            {
                sql.AppendLine(@" AND i.BillDate<=@enddate ");
                parameters.Add("@enddate", queryParams.enddate);
            }
            // The default of -1 means no filter; any other value must equal the bill's
            // ifserialcheck.
            if (queryParams.GoodsType != -1)
            {
                sql.AppendLine(@" AND i.ifserialcheck=@ifserialcheck");
                parameters.Add("@ifserialcheck", queryParams.GoodsType);
            }
            // Name and code are substring matches wrapped in "%". When both are given, a single
            // detail line must satisfy both.
            if (!string.IsNullOrEmpty(queryParams.usercode)||!string.IsNullOrEmpty(queryParams.fullname))
            {
                sql.AppendLine(@"  AND EXISTS(SELECT billnumberid FROM  Bill_SelfMadeStockCheckBill c ");
                sql.AppendLine(@"               INNER JOIN bas_ptype p ON c.pid = p.pid");
                sql.AppendLine(@"                   WHERE i.billnumberid = c.billnumberid and i.billtype = c.billtype");
                if (!string.IsNullOrEmpty(queryParams.fullname))
                {
                    sql.AppendLine(@"                            AND   p.fullname like  @fullname ");
                    parameters.Add("@fullname", "%" + queryParams.fullname + "%");
                }
                if (!string.IsNullOrEmpty(queryParams.usercode))
                {
                    sql.AppendLine(@"                             AND   p.usercode Like @usercode");
                    parameters.Add("@usercode", "%" + queryParams.usercode + "%");
                }
                sql.AppendLine(@"  ) ");
            }



            using (var context = DbContextFactory.Create())
            {
                // These parameters are always added, because the script refers to @PId, @PCID,
                // @BrandID, @StockTypeID and @OperatorId whether or not a filter is set.
                parameters.Add("@PId", queryParams.PID.AsEmptyTrimIfNull());
                parameters.Add("@PCID", queryParams.PCID.AsEmptyTrimIfNull());
                parameters.Add("@BrandID", queryParams.BrandID.AsEmptyTrimIfNull());
                parameters.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyTrimIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@first", first);
                parameters.Add("@count", count);

                // The count query wraps the SELECT as a derived table after the script.
                // SetItemCount receives this total before the page itself is fetched.
                int cnt = context.QueryFirstOrDefault<int>(string.Format(@"{0};select count(*) from (",script.ToString()) + sql.ToString() + @")t",
                    parameters, commandType: CommandType.Text);
                SetItemCount(cnt);
                return context.QueryDataTable(string.Format(@"{0};select *  from (", script.ToString()) + sql.ToString() + @")t where t.r between @first+1 and @first+@count",
                    parameters, commandType: CommandType.Text);

            }


        }
    }

    /// <summary>
    /// Filter values for the stock-check list. GoodsType starts at -1, which Query treats as no
    /// serial-check filter.
    /// </summary>
    [Serializable]
    public class SelfMadeStockCheckParam : PageBaseParams
    {
        public int GoodsType { get; set; } = -1;

        /// <summary>
        /// 车间ID
        /// </summary>
        public string wids { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string startdate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string enddate { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 类别
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 库存类别
        /// </summary>
        public string StockTypeID { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string usercode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string fullname { get; set; }



    }
}
