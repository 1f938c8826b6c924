/*
 * Two WeChat-facing query endpoints read a JSON request from Param, open a database context for
 * the account set named by ZTDBName, and return an ExecuteResult. WxGetBTypeDetailByID builds one
 * dictionary of trading-partner fields from a single row, then adds AR/AP totals and contact rows
 * when their request flags are "1". WxGetBatchPTypeColligateData loops over a comma-separated PID
 * list and builds one dictionary per product, holding price, stock and picture data, each section
 * switched by its own flag. Both methods default an empty SID to "2". Both turn any exception
 * inside their try block into a logged message and a generic error result.
 */
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using DateTime = System.DateTime;
using TelriDor.Web.ReportModules.Service;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {

        /// <summary>
        /// 查询往来单位详细资料
        /// </summary>
        /// <returns></returns>
        public ExecuteResult WxGetBTypeDetailByID()
        {
            StringBuilder sb = new StringBuilder();
            // Param is deserialized into the request model, which carries the filter ids, the
            // database name and the optional-section flags.
            var data = JsonConvert.DeserializeObject<GetBTypeDetailByIDModel>(Param.ToString());
            Dictionary<string, object> dic = new Dictionary<string, object>();
            string str = string.Empty;
            // An empty or whitespace SID becomes "2", so SID is never empty from here on.
            if (data.SID.IsNullOrWhiteSpace())
                data.SID = "2";
            var para = new { SID = data.SID, CID = data.CID, BID = data.BID };
            // Each branch replaces str rather than appending to it, so only one filter is used:
            // BID if given, else CID, else SID. For example, SID "2" with CID "7" gives " and
            // bbt.CID=@CID".
            if (!string.IsNullOrEmpty(data.SID))
                str = $" and bbt.SID=@SID";
            if (!string.IsNullOrEmpty(data.CID))
                str = $" and bbt.CID=@CID";
            if (!string.IsNullOrEmpty(data.BID))
                str = $" and bbt.BID=@BID";
            try
            {
                // The connection string is resolved from ZTDBName. The context is disposed when
                // the using block ends, after both follow-up queries have run.
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(data.ZTDBName)))
                {
                    // Trading partners are joined to their assist row, employee, area, the
                    // denominated partner (deal) and the parent. The parent is matched on typeId,
                    // not BID. CONVERT with style 120 into VARCHAR(10) keeps only the yyyy-mm-dd
                    // part of each last-activity date. The chosen filter from str is appended
                    // after "where 1=1".
                    sb.AppendFormat(@"
                                        SELECT bbt.BID,bbt.typeId AS BTypeID,bbt.ParID,bas_par.UserCode as ParCode,bas_par.FullName as ParName,bbt.SonNum,bbt.Level,bbt.IsClient AS CustomerType,bbt.UserCode AS BTypeCode,bbt.FullName AS BTypeName,bbt.DenominateDID as DenominateBID,ISNULL(deal.UserCode,'') AS DenominateBTypeCode,ISNULL(deal.FullName,'') AS DenominateBTypeName,bbt.Name,bbt.PyCode,	
                                        bbt.EID,be.UserCode AS ETypeCode,be.FullName AS ETypeName,bbtass.ARID,bat.UserCode AS AreaCode,bat.FullName AS AreaName,bbt.BuyPriceType,bbt.BuyDiscount,		
                                        bbt.SalePriceType,bbt.SaleDiscount,bbt.CID,bbt.PriceTrackEnable AS PriceTrack,bbtass.Tel1,bbtass.Tel2,bbtass.Tel3,bbtass.TelAndAddress AS [Address],bbtass.Fax,bbtass.Email,	
                                        bbtass.WWW AS WebSite,bbtass.PostCode,bbtass.TaxNumber,bbtass.BankName,bbtass.Bank,bbtass.BankAndAcount AS BankAcount,bbtass.skmonthday AS GatheringMonthDay,		
                                        bbtass.fkmonthday AS PaymentMonthDay,bbtass.dzdays AS GatheringDzMonthDay,bbtass.fkdzdays AS PaymentDzMonthDay,bbtass.ARLimitTime AS GatheringLimitDay,		
                                        bbtass.paymentLTime AS PaymentLimitDay,
                                        CONVERT(VARCHAR(10),bbtass.ltsaleoutsday,120) AS LastSaleDate,CONVERT(VARCHAR(10),bbtass.ltsaleorderday,120) AS LastSaleOrderDate,CONVERT(VARCHAR(10),bbtass.ltsalertday,120) AS LastSaleBackDate,		 
                                        CONVERT(VARCHAR(10),bbtass.ltbuyinsday,120) AS LastBuyDate,CONVERT(VARCHAR(10),bbtass.ltbuyorderday,120) AS LastBuyOrderDate,CONVERT(VARCHAR(10),bbtass.ltbuyrtday,120) AS LastBuyBackDate,
                                        bbt.deleted AS IsStop,bbtass.Comment 
                                        FROM dbo.Bas_BType bbt
                                        LEFT JOIN Bas_Btype c on bbt.denominatedid=c.BID
                                        LEFT JOIN dbo.Bas_BType_Assist bbtass ON bbt.BID = bbtass.BID
                                        LEFT JOIN dbo.Bas_Employee be ON be.EID=bbt.EID
                                        LEFT JOIN dbo.Bas_AreaType bat ON bbtass.ArID=bat.ARID 
                                        LEFT JOIN dbo.Bas_BType deal ON deal.BID=bbt.DenominateDID
                                        LEFT JOIN Bas_BType bas_par ON bbt.ParId=bas_par.typeId
                                        where 1=1 {0}", str);
                    // The anonymous object supplies the @SID, @CID and @BID values by property
                    // name.
                    DataTable dt = dbContext.QueryDataTable(sb.ToString(), para);
                    // When no row matches, dic stays empty and the method still returns a success
                    // result holding that empty dictionary.
                    if (dt.Rows.Count > 0)
                    {
                        // The stored price-type integers are mapped to enum member names. A null
                        // column gives "" and Convert.ToInt32 then throws, which the catch below
                        // turns into the error result. A number with no matching member gives
                        // null, which becomes "Nothing" on the next lines.
                        var BuyPriceType = Enum.GetName(typeof(BuyPriceTypeEnum), Convert.ToInt32(dt.Rows[0]["BuyPriceType"].ToString())); //采购价格策略
                        var SalePriceType = Enum.GetName(typeof(SalePriceTypeEnum), Convert.ToInt32(dt.Rows[0]["SalePriceType"].ToString()));
                        if (BuyPriceType.IsNullOrWhiteSpace()) BuyPriceType = "Nothing";
                        if (SalePriceType.IsNullOrWhiteSpace()) SalePriceType = "Nothing";
                        // Only the first row is read, even if the filter matched several partners.
                        dic.Add("BID", dt.Rows[0]["BID"].ToString());
                        // para is rebound to the BID of the row just found, so the AR/AP and
                        // contact queries target that partner even when the lookup was by CID or
                        // SID.
                        para = new { SID = data.SID, CID = data.CID, BID = (dynamic)dt.Rows[0]["BID"].ToString() };
                        dic.Add("BTypeID", dt.Rows[0]["BTypeID"].ToString());
                        dic.Add("ParID", dt.Rows[0]["ParID"].ToString());
                        dic.Add("ParCode", dt.Rows[0]["ParCode"].ToString());
                        dic.Add("ParName", dt.Rows[0]["ParName"].ToString());

                        dic.Add("SonNum", dt.Rows[0]["SonNum"].ToString());
                        dic.Add("Level", dt.Rows[0]["Level"].ToString());
                        dic.Add("CustomerType", dt.Rows[0]["CustomerType"].ToString());
                        dic.Add("BTypeCode", dt.Rows[0]["BTypeCode"].ToString());
                        dic.Add("BTypeName", dt.Rows[0]["BTypeName"].ToString());
                        dic.Add("Name", dt.Rows[0]["Name"].ToString());
                        dic.Add("DenominateBID", dt.Rows[0]["DenominateBID"].ToString());
                        dic.Add("DenominateBTypeCode", dt.Rows[0]["DenominateBTypeCode"].ToString());
                        dic.Add("DenominateBTypeName", dt.Rows[0]["DenominateBTypeName"].ToString());
                        dic.Add("PyCode", dt.Rows[0]["PyCode"].ToString());
                        dic.Add("EID", dt.Rows[0]["EID"].ToString());
                        dic.Add("ETypeCode", dt.Rows[0]["ETypeCode"].ToString());
                        dic.Add("ETypeName", dt.Rows[0]["ETypeName"].ToString());
                        dic.Add("ARID", dt.Rows[0]["ARID"].ToString());
                        dic.Add("AreaCode", dt.Rows[0]["AreaCode"].ToString());
                        dic.Add("AreaName", dt.Rows[0]["AreaName"].ToString());
                        dic.Add("BuyPriceType", BuyPriceType);
                        dic.Add("BuyDiscount", dt.Rows[0]["BuyDiscount"].ToString());
                        dic.Add("SalePriceType", SalePriceType);
                        dic.Add("SaleDiscount", dt.Rows[0]["SaleDiscount"].ToString());
                        dic.Add("CID", dt.Rows[0]["CID"].ToString());
                        dic.Add("PriceTrack", dt.Rows[0]["PriceTrack"].ToString());
                        dic.Add("Tel1", dt.Rows[0]["Tel1"].ToString());
                        dic.Add("Tel2", dt.Rows[0]["Tel2"].ToString());
                        dic.Add("Tel3", dt.Rows[0]["Tel3"].ToString());
                        dic.Add("Address", dt.Rows[0]["Address"].ToString());
                        dic.Add("Fax", dt.Rows[0]["Fax"].ToString());
                        dic.Add("Email", dt.Rows[0]["Email"].ToString());
                        dic.Add("WebSite", dt.Rows[0]["WebSite"].ToString());
                        dic.Add("PostCode", dt.Rows[0]["PostCode"].ToString());
                        dic.Add("TaxNumber", dt.Rows[0]["TaxNumber"].ToString());
                        dic.Add("BankName", dt.Rows[0]["BankName"].ToString());
                        dic.Add("Bank", dt.Rows[0]["Bank"].ToString());
                        dic.Add("BankAcount", dt.Rows[0]["BankAcount"].ToString());
                        dic.Add("GatheringMonthDay", dt.Rows[0]["GatheringMonthDay"].ToString());
                        dic.Add("PaymentMonthDay", dt.Rows[0]["PaymentMonthDay"].ToString());
                        dic.Add("GatheringDzMonthDay", dt.Rows[0]["GatheringDzMonthDay"].ToString());
                        dic.Add("PaymentDzMonthDay", dt.Rows[0]["PaymentDzMonthDay"].ToString());
                        dic.Add("GatheringLimitDay", dt.Rows[0]["GatheringLimitDay"].ToString());
                        dic.Add("PaymentLimitDay", dt.Rows[0]["PaymentLimitDay"].ToString());
                        dic.Add("LastSaleDate", dt.Rows[0]["LastSaleDate"].ToString());
                        dic.Add("LastSaleOrderDate", dt.Rows[0]["LastSaleOrderDate"].ToString());
                        dic.Add("LastSaleBackDate", dt.Rows[0]["LastSaleBackDate"].ToString());
                        dic.Add("LastBuyDate", dt.Rows[0]["LastBuyDate"].ToString());
                        dic.Add("LastBuyOrderDate", dt.Rows[0]["LastBuyOrderDate"].ToString());
                        dic.Add("LastBuyBackDate", dt.Rows[0]["LastBuyBackDate"].ToString());
                        dic.Add("IsStop", dt.Rows[0]["IsStop"].ToString());
                        dic.Add("Comment", dt.Rows[0]["Comment"].ToString());
                        // A default ApArTotalDataBackModel is created first, so the ApArTotalData
                        // key is present whether or not totals were requested or found.
                        var ApArData = new ApArTotalDataBackModel();
                        if (data.HasApArTotalData == "1")
                        {
                            sb.Clear();
                            // The LEFT JOINs put the SID condition in the ON clause, so the
                            // partner row is still returned when no totals or credit row exists
                            // for that SID. A Credit of -1 is returned as an empty string.
                            sb.AppendFormat(@"SELECT barap.PreARTotal as YRTotal,barap.PreAPTotal AS YPTotal,barap.ARTotal,barap.APTotal,		
                                                barap.nPreARTotal AS NYRTotal,barap.nPreAPTotal AS NYPTotal,barap.NARTotal,barap.NAPTotal,		
                                                CASE WHEN bbc.Credit='-1' THEN '' ELSE CAST(bbc.Credit as varchar(1000)) END Credit 
                                                FROM dbo.Bas_BType bb                                                
                                                LEFT JOIN dbo.Main_BType_ARAPTotal barap ON bb.BID=barap.BID AND barap.SID=@SID
                                                LEFT JOIN Bas_Btype_Credit bbc ON bb.BID = bbc.BID  AND bbc.SID=@SID
                                                WHERE bb.BID=@BID ");
                            dt = dbContext.QueryDataTable(sb.ToString(), para);
                            if (dt.Rows.Count > 0)
                            {
                                // The first result table is converted into the model; when no row
                                // exists the default instance from above is kept.
                                ApArData = DataTableConverter<ApArTotalDataBackModel>(dt);
                            }
                            dic.Add("ApArTotalData", ApArData);
                        }
                        else
                        {
                            dic.Add("ApArTotalData", ApArData);
                        }
                        // LinkManList is always added, as an empty list unless HasLinkManData is
                        // "1".
                        IList<LinkManListBackModel> li = new List<LinkManListBackModel>();
                        if (data.HasLinkManData == "1")
                        {
                            sb.Clear();
                            // RowNum is the zero-based ShowOrder plus one, so ShowOrder 0 is shown
                            // as row 1.
                            sb.AppendFormat(@"SELECT ID,ShowOrder+1 AS RowNum,LinkMan,LinkSex AS  Sex,isnull(LinkBirthDay,'') AS BirthDay,		
                                                LinkJob AS Job, LinkCall AS Call,LinkTel AS Tel,LinkMobile AS Mobile,LinkPost AS PostCode,		
                                                LinkAddress AS  [Address], LinkEmail AS Email,LinkComment AS Comment FROM dbo.Bas_BType_LinkMan WHERE BID=@BID ");
                            li = dbContext.Query<LinkManListBackModel>(sb.ToString(), para).ToList();
                        }
                        dic.Add("LinkManList", li);
                    }
                }
                // A success result is returned even when dic is empty because nothing matched.
                return new ExecuteResult(ApiCode.Success, "查询成功！", dic);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller gets a fixed error text with no
                // data.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, $"查询失败，请确认后重试！");
            }
        }


        /// <summary>
        /// 查询一组商品的资料
        /// </summary>
        /// <returns></returns>
        public ExecuteResult WxGetBatchPTypeColligateData()
        {
            StringBuilder sb = new StringBuilder();
            // li collects one dictionary per requested PID, in the order the PIDs are listed.
            List<Dictionary<string, object>> li = new List<Dictionary<string, object>>();
            Dictionary<string, object> dic = new Dictionary<string, object>();
            var data = JsonConvert.DeserializeObject<GetBatchPTypeColligateDataModel>(Param.ToString());
            // str is a WHERE condition for the Main_GoodsStocks subquery in the instant-stock SQL,
            // starting from " 1=1 " so extra conditions can be appended with "and".
            string str = $" 1=1 ";
            if (data.SID.IsNullOrWhiteSpace())
                data.SID = "2";
            // PriceType is accepted only if it contains nothing but word characters and dots;
            // otherwise it becomes "0". For example, an empty value or "a b" gives "0", which
            // makes the price the constant 0.
            var priceType = string.IsNullOrEmpty(data.PriceType) || !Regex.IsMatch(data.PriceType, @"^[\w\.]+$") ? "0" : data.PriceType;
            var para = new { UserID = data.UserID, SID = data.SID, KID = data.KID, PIDs = data.PIDs, priceType = data.PriceType };
            // A null PIDs throws here, before the try block, so the catch below does not handle
            // it. "12,34" gives two iterations. "12,,34" gives three, and the empty entry queries
            // PID "".
            string[] PIDSArray = data.PIDs.Split(',');
            string priceSql = "";
            // With HasPriceData "0", the price column is the literal '0'. For any other value it
            // is the validated priceType expression, cast to text.
            if (data.HasPriceData == "0")
            {
                //不需要价格就置为0
                priceSql = $" '0' as PriceValue ";
            }
            else
            {
                // priceType is placed directly into the SELECT list as an expression. This is why
                // the regex above limits it to word characters and dots.
                priceSql = " CAST(" + priceType + " AS VARCHAR(500)) PriceValue ";
               
            }
            string bigPriceSql = "";
            // BigUnitPrice "0" restricts the join to base-unit price rows. For any other value,
            // all unit rows are kept, and ORDER BY UnitRate DESC puts the largest unit rate first,
            // which is the row read below.
            if (data.BigUnitPrice == "0")
            {
                bigPriceSql = $" AND bpp.IsBaseUnitID=1 "; //主单位才有价格
            }
            // When a KID is given, stock is summed for that warehouse only; otherwise stock is
            // summed over every warehouse row.
            if (!string.IsNullOrEmpty(data.KID))
                str += $" and gs.KID=@KID"; //按仓库
            try
            {
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(data.ZTDBName)))
                {
                    for (int i = 0; i < PIDSArray.Length; i++)
                    {
                        // A new dictionary is created per PID, so each product's sections are
                        // independent entries in li.
                        dic = new Dictionary<string, object>();
                        sb.Clear();
                        // itemPara carries the shared request values plus this iteration's PID,
                        // and binds @PID in every per-product query.
                        var itemPara = new { para.UserID, para.SID, para.KID, PID = PIDSArray[i].ToString(), para.priceType };

                        #region 1.0 查商品PID
                        // Only the first row is used. Its position depends on the UnitRate
                        // ordering and on whether bigPriceSql limited the rows to the base unit.
                        sb.AppendFormat(@"SELECT CAST( bp.PID AS VARCHAR(50)) AS PID, " + priceSql + @" FROM dbo.Bas_PType bp 
                                        LEFT JOIN Bas_PType_Price bpp ON bp.PID=bpp.PID
                                        WHERE bp.PID =@PID {0} ORDER BY bpp.UnitRate DESC ",
                            bigPriceSql);
                        var dt = dbContext.QueryDataTable(sb.ToString(), itemPara);
                        // If the PID does not exist, the dictionary gets no PID or PriceValue keys
                        // but still receives the stock and image sections.
                        if (dt.Rows.Count > 0)
                        {
                            dic.Add("PID", dt.Rows[0]["PID"].ToString());
                            dic.Add("PriceValue", dt.Rows[0]["PriceValue"].ToString());
                        }
                        #endregion

                        #region 2.0 库存查询
                        // With HasStockData "0", StockData is a conversion of an empty table, so
                        // the key is present in every case.
                        if (data.HasStockData == "0")
                        {
                            dic.Add("StockData", DataTableConverter<StockDataBackModel>(new DataTable()));
                        }
                        else
                        {
                            // The instant-stock query binds itemPara directly. The virtual branch
                            // replaces stockPara with an object that has the extra procedure
                            // parameters.
                            object stockPara = itemPara;
                            if (data.StockType == "InstantStock")
                            {
                                //即时数量查询
                                sb.Clear();
                                // Stock is summed per PID from Main_GoodsStocks under the str
                                // condition and joined to the product's base unit; a missing stock
                                // row gives a BaseQty of 0. When the summed quantity is negative,
                                // a "-" is put in front of the auxiliary-unit text returned by
                                // Wlt_F_GetCustomAssist.
                                sb.AppendFormat(@"                                   
                                    --DECLARE @sqlman VARCHAR(MAX)=''
                                    --CREATE TABLE #Ktype (KID INT,TypeId VARCHAR(50))
                                    --SELECT @sqlman=dbo.F_BaseGetAllByID("",4,4,'#Ktype')
                                    --EXEC(@sqlman);
                                    --
                                    SELECT CAST(pu.UID as VARCHAR(50)) AS UID,CAST(pu.FullName as VARCHAR(50)) AS BaseUnitName, CAST(isnull(gs.Qty,0) as VARCHAR(50))as BaseQty,CASE WHEN GS.Qty<0 THEN '-'+CAST(dbo.Wlt_F_GetCustomAssist(GS.PID,GS.Qty) as varchar(100)) ELSE CAST(dbo.Wlt_F_GetCustomAssist(GS.PID,GS.Qty) as varchar(100)) END AuxUnitQty
                                    FROM dbo.Bas_PType_Unit_Assist pus
                                    LEFT JOIN
                                    (
                                    SELECT SUM(Qty) Qty,PID FROM Main_GoodsStocks gs where {0} GROUP BY PID
                                    )  gs ON gs.PID=pus.PID  
                                    LEFT JOIN Bas_PType_Unit pu ON pu.UId=pus.UId
                                    WHERE  pus.PID=@PID  AND pus.IsBaseUnit=1 ", str);
                               
                             
                            }
                            else
                            {
                                //调用虚拟库存查询存储过程   wlt_web_virtualstockstatus
                                var virtualqtysql = "isnull(qty,0)+isnull(buyorderqty,0)-isnull(saleorderqty,0)+isnull(rqty,0)-isnull(cqty,0)";

                                sb.Clear();
                                // The default virtual-quantity expression is overridden by the
                                // Value of a Sys_UserConfig row named 'virtualqtysql' when one
                                // exists. When several exist, the first returned is used.
                                sb.AppendFormat($@"SELECT Value FROM Sys_UserConfig WHERE ConfigName='virtualqtysql'");
                                dt = dbContext.QueryDataTable(sb.ToString(), null);
                                if (dt.Rows.Count > 0)
                                {
                                    virtualqtysql = dt.Rows[0]["Value"].ToString();
                                }
                                // "00000" is the parent id passed to the procedure when the
                                // product row is not found.
                                string parid = "00000";
                                sb.Clear();
                                sb.AppendFormat(@"SELECT ParId FROM dbo.Bas_PType WHERE PID IN(@PID)");
                                dt = dbContext.QueryDataTable(sb.ToString(), itemPara);
                                if (dt.Rows.Count > 0)
                                {
                                    parid = dt.Rows[0]["ParId"].ToString();
                                }
                                // LoginID repeats UserID so the procedure's @OperatorID is bound
                                // to the requesting user. ParentTypeID and VirtualQtySql come from
                                // the two lookups above.
                                stockPara = new { itemPara.UserID, LoginID = itemPara.UserID, itemPara.SID, itemPara.KID, itemPara.PID, itemPara.priceType, ParentTypeID = parid, VirtualQtySql = virtualqtysql };
                                sb.Clear();
                                // The virtual-stock procedure is run for this one PID with fixed
                                // arguments: page 1, page size 10, stopped items shown and zero
                                // quantities shown. @p20 is declared locally to receive the
                                // StockColumnCount output.
                                sb.AppendFormat($@"declare @p20 int
                                                      set @p20=1
                                                      exec Wlt_Web_VirtualStockStatus @OperatorID=@LoginID,@PID=@PID,@Parid=@ParentTypeID,@KID=@KID,@EntryCode=N'',@Standard=N'',@Type=N'',@Area=N'',@UserCode=N'',@FullName=N'',@SID=@SID,@virtualqtysql=@VirtualQtySql,@unitconvert=N'3',@PCID=N'',@showstop=1,@showzeroqty=1,@BrandID=N'',@OrderBy=N'',@PageNo=1,@PageSize=10,@StockColumnCount=@p20 output
                                                      ");



                            }
                            // Both stock branches run through this call with the SQL and
                            // parameters set above.
                            dt = dbContext.QueryDataTable(sb.ToString(), stockPara);
                            if (dt.Rows.Count > 0)
                            {
                                
                                // An empty result is still converted from an empty DataTable, so
                                // StockData has the same shape whether or not rows came back.
                                dic.Add("StockData", DataTableConverter<StockDataBackModel>(dt));
                            }
                            else
                            {
                                dic.Add("StockData", DataTableConverter<StockDataBackModel>(new DataTable()));
                            }
                            #endregion
                        }
                        #region 3.0 图片查询
                        // With HasImageData "0", ImageData is an empty DataTable rather than being
                        // omitted.
                        if (data.HasImageData == "0")
                        {
                            dic.Add("ImageData", new DataTable());
                        }
                        else
                        {
                            //FirstImage	否	string	是否查询第一张图片,"1"表示查询默认图片，否则查询所有.
                            string firststr = "";
                            // FirstImage "1" keeps only the default picture; any other value
                            // returns all of the product's pictures.
                            if (data.FirstImage == "1")
                            {
                                firststr = " and bpic.IsDefault=1 ";
                            }

                            sb.Clear();
                            // Picture metadata comes from Bas_Picture and the stored bytes come
                            // from Dynamic_PictureWithDB through LEFT JOINs, so PicData can be
                            // null when no stored row exists.
                            sb.AppendFormat(@"SELECT CAST( bpic.PicID as varchar(50)) PicID,CAST(bpic.IsDefault as varchar(50)) IsDefault,CAST(bp.Name as varchar(1000)) AS PicName,CAST(bp.[FileName] as VARCHAR(1000)) AS [FileName],CAST(bp.[FilePath] as varchar(1000)) AS [FilePath],bpDB.Pic AS PicData 
                                  FROM Bas_PType_Picture bpic
                                  LEFT JOIN Bas_Picture bp ON bp.PicID=bpic.PicID
                                  LEFT JOIN Dynamic_PictureWithDB bpDB ON bpDB.PicID=bp.PicID
                                  WHERE PID=@PID {0} ", firststr);
                            // The query runs once here only to test for rows. When rows exist, the
                            // same SQL is run again through Select, and that result is the value
                            // stored.
                            dt = dbContext.QueryDataTable(sb.ToString(), itemPara);
                            if (dt.Rows.Count > 0)
                            {
                                dic.Add("ImageData", dbContext.Select(sb.ToString(), itemPara, null, 120, CommandType.Text, false));
                            }
                            else
                            {
                                dic.Add("ImageData", new DataTable());
                            }
                        }
                        #endregion
                        // The dictionary is added even when the PID was not found, so li has
                        // exactly one entry per split PID entry.
                        li.Add(dic);
                    }
                }
                // Success is returned with one entry per requested PID, including entries for PIDs
                // that matched nothing.
                return new ExecuteResult(ApiCode.Success, "查询成功！", li);
            }
            catch (Exception ex)
            {
                // As in the first method, only the message is logged and partial results from
                // earlier PIDs are discarded.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, $"查询失败，请确认后重试！");
            }
        }
    }
}
