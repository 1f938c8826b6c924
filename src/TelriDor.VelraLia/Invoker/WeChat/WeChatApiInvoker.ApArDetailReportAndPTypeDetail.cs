/*
 * Two WeChat query handlers on the shared invoker class, each following the same pattern. Each one
 * deserializes the JSON in Param into a request model and opens a database context for the account
 * database named by ZTDBName. It then runs its queries and packs the results into a string-keyed
 * dictionary returned inside an ExecuteResult. Exceptions inside the try blocks are logged and
 * turned into a fixed error result. The statement handler runs one stored procedure that yields a
 * prior balance and detail rows, which can be paged. The product handler chains several queries
 * that share one PID parameter: main record, optional pictures from a storage table chosen at run
 * time, then unit prices with a per-unit entry-code lookup.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 微信-往来对账单/往来账明细
        /// </summary>
        /// <returns></returns>
        public ExecuteResult WxGetBTypeApArDetailReport()
        {
            // AppendFormat treats braces as placeholders, so any literal { or } added to this SQL
            // text must be doubled.
            StringBuilder sbSql = new StringBuilder();
            Dictionary<string, object> resMap = new Dictionary<string, object>();
            // Deserialization runs before the try block, so a null Param or malformed JSON throws
            // out of this method instead of producing the error result.
            GetBTypeApArDetailReportModel model = JsonConvert.DeserializeObject<GetBTypeApArDetailReportModel>(Param.ToString());
            // The using block disposes the context on every exit, including the returns inside
            // both try and catch.
            using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
            {
                try
                {
                    // Each parameter name matches an @-name in the EXEC text below; model values
                    // are passed through unchanged.
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@OperatorId", model.UserID);
                    parameters.Add("@BeginDate", model.BeginDate);
                    parameters.Add("@EndDate", model.EndDate);
                    parameters.Add("@STypeID", model.STypeID);
                    parameters.Add("@CID", model.CID);
                    parameters.Add("@BTypeID", model.BTypeID);

                    // Each procedure argument is bound to the same-named command parameter; the
                    // trailing -- notes are SQL comments inside the string recording the
                    // procedure's declared types.
                    sbSql.AppendFormat(@" EXEC [dbo].[Wlt_Web_GetBTypeApArDetailReport] @OperatorId = @OperatorId, -- int
                                                    @BeginDate = @BeginDate, -- varchar(30)
                                                    @EndDate = @EndDate, -- varchar(30)
                                                    @STypeID = @STypeID, -- varchar(max)
                                                    @CID = @CID, -- int
                                                    @BTypeID = @BTypeID -- varchar(max) ");
                    // The code expects at least two result sets: index 0 holds the detail rows and
                    // index 1 the balance before the range; with fewer, the indexing below throws
                    // and the catch returns the error result.
                    DataTable[] res = context.ExecuteProcedureEx(sbSql.ToString(), parameters);

                    // BeforeTotal is the first cell of the first row of the second result set,
                    // passed as the raw cell value, so a database NULL arrives as DBNull.
                    DataTable resDataTable = res[1];
                    if (resDataTable.Rows.Count > 0)
                    {
                        resMap.Add("BeforeTotal", resDataTable.Rows[0][0]);
                    }
                    else
                    {
                        // An empty second result set yields a BeforeTotal of 0 rather than a
                        // missing key.
                        resMap.Add("BeforeTotal", 0);
                    }

                    DataTable resTable = res[0];
                    // int.Parse throws on a null or non-numeric Page, which the catch turns into
                    // the error result; "0" returns every row unpaged.
                    if (int.Parse(model.Page) == 0) // 第0页默认全返回
                    {
                        resMap.Add("BodyList", DataTableConverterList<GetBTypeApArDetailReportReturnModel>(resTable));
                    }
                    else // 指定某一页
                    {
                        // The request page is one-based and GetPageTable receives a zero-based
                        // index: Page "3" passes 2, and Page "-1" passes -2 unchanged.
                        DataTable pageTable = GetPageTable(resTable, int.Parse(model.Page) - 1);
                        resMap.Add("BodyList", DataTableConverterList<GetBTypeApArDetailReportReturnModel>(pageTable));
                    }

                    // On success the map holds exactly two keys, BeforeTotal and BodyList.
                    return new ExecuteResult(ApiCode.Success, "查询成功！", resMap);
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged; the caller always gets the same
                    // failure text whatever went wrong.
                    Logger.Error(ex.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }
        /// <summary>
        /// 微信-商品详情
        /// </summary>
        /// <returns></returns>
        public ExecuteResult WxGetPTypeDetailByID()
        {
            // One builder is reused for every query in this method and cleared before each new
            // statement.
            StringBuilder sql = new StringBuilder();
            // As in the statement handler, this deserialization sits outside the try, so bad input
            // throws to the caller.
            GetPTypeDetailByIDModel model = JsonConvert.DeserializeObject<GetPTypeDetailByIDModel>(Param.ToString());
             Dictionary<string, object> resMap = new Dictionary<string, object>();
            // Holds the fields of one unit/price row, not picture data; a fresh dictionary is
            // created for each row in the unit loop.
            Dictionary<string, object> imagesMap = null;
            // Collects the per-unit dictionaries and is returned under the UnitList key.
            List<Dictionary<string, object>> imageList = new List<Dictionary<string, object>>();
            // Here the try encloses the using, so a failure to create the context is also caught.
            try
            {
                using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
                {
                    //获取主要信息
                    sql.AppendFormat(@"SELECT bas.PID,bas.TypeID AS PTypeID,bas.ParID,bas_par.UserCode as ParCode,bas_par.FullName as ParName,bas.[Level],bas.UserCode AS PTypeCode,bas.FullName AS PTypeName,
                                        bas.Name,bas.PyCode,case when bas.IsService=0 then '1' else '2' end as PTypeType,bas.Standard,bas.Type,basas.ProducingArea AS Area,Cast(bas.deleted as int) AS IsStop,bas.CostingMethod,
                                        Cast(bas.IfUseGoodsNum as int) UseBatch,Cast(bas.IfSerial as int) IfSerial,bas.ValidDays,bas.UsefulLifeDay,bas.TurnoverDays,basas.Comment,bas.PCID,baspc.UserCode AS PCCode,baspc.FullName AS PCName,
                                        baspk.KID,bask.UserCode AS KTypeCode,bask.FullName AS KTypeName,bas.BID,basb.UserCode AS BTypeCode,basb.FullName AS BTypeName,bas.BaseUnitId,bas.SaleUnitId,
                                        bas.BuyUnitId,bas.StockUnitId,ISNULL(bas.BuyTax,'0')BuyTax,ISNULL(bas.SaleTax,'0')SaleTax,Cast(bas.IfUseEntryCode as int) AS UseEntryCode, '' EntryCodeList
                                        FROM dbo.Bas_PType bas
                                        LEFT JOIN Bas_PType_Assist basas ON bas.PID=basas.PID
                                        LEFT JOIN Bas_PTypeCategory baspc ON bas.PCID=baspc.PCID
                                        LEFT JOIN Bas_PType_DefaultStock baspk ON baspk.PID=bas.PID
                                        LEFT JOIN dbo.Bas_Stock bask ON bask.KID=baspk.KID
                                        LEFT JOIN dbo.Bas_BType basb ON basb.BID=bas.BID
                                        LEFT JOIN Bas_PType bas_par ON bas.ParId=bas_par.typeId
                                        WHERE bas.sonnum=0 AND bas.IsService=0 and bas.PID=@PID");
                    // This single PID parameter object serves the main query and both picture
                    // queries; the WHERE clause keeps only rows with sonnum 0 and IsService 0, so
                    // PTypeType always comes back as '1'.
                    var parameters = new {
                          PID = model.PID
                    };
                    // Column names are lowered, but DataRow lookups by name fall back to a
                    // case-insensitive match, so the mixed-case names read below still resolve.
                    var informationTable = context.QueryDataTable(sql.ToString(), parameters, commandType: CommandType.Text, columnNameToLower: true);
                    // When no product matches, resMap stays empty and the method still returns
                    // success, with no ImageList or UnitList keys.
                    if (informationTable.Rows.Count>0) 
                    {
                        // Only the first row is read, so extra rows produced by the joins are
                        // ignored; ToString turns a DBNull from any left join into an empty
                        // string.
                        resMap.Add("PID", informationTable.Rows[0]["PID"].ToString());
                        resMap.Add("PTypeID", informationTable.Rows[0]["PTypeID"].ToString());
                        resMap.Add("ParID", informationTable.Rows[0]["ParID"].ToString());
                        resMap.Add("ParCode", informationTable.Rows[0]["ParCode"].ToString());
                        resMap.Add("ParName", informationTable.Rows[0]["ParName"].ToString());
                        resMap.Add("Level", informationTable.Rows[0]["Level"].ToString());
                        resMap.Add("PTypeCode", informationTable.Rows[0]["PTypeCode"].ToString());
                        resMap.Add("PTypeName", informationTable.Rows[0]["PTypeName"].ToString());
                        resMap.Add("Name", informationTable.Rows[0]["Name"].ToString());
                        resMap.Add("PyCode", informationTable.Rows[0]["PyCode"].ToString());
                        resMap.Add("PTypeType", informationTable.Rows[0]["PTypeType"].ToString());
                        resMap.Add("Standard", informationTable.Rows[0]["Standard"].ToString());
                        resMap.Add("Type", informationTable.Rows[0]["Type"].ToString());
                        resMap.Add("Area", informationTable.Rows[0]["Area"].ToString());
                        resMap.Add("IsStop", informationTable.Rows[0]["IsStop"].ToString());
                        resMap.Add("CostingMethod", informationTable.Rows[0]["CostingMethod"].ToString());
                        resMap.Add("UseBatch", informationTable.Rows[0]["UseBatch"].ToString());
                        resMap.Add("IfSerial", informationTable.Rows[0]["IfSerial"].ToString());
                        resMap.Add("ValidDays", informationTable.Rows[0]["ValidDays"].ToString());
                        resMap.Add("UsefulLifeDay", informationTable.Rows[0]["UsefulLifeDay"].ToString());
                        resMap.Add("TurnoverDays", informationTable.Rows[0]["TurnoverDays"].ToString());
                        resMap.Add("Comment", informationTable.Rows[0]["Comment"].ToString());
                        resMap.Add("PCID", informationTable.Rows[0]["PCID"].ToString());
                        resMap.Add("PCCode", informationTable.Rows[0]["PCCode"].ToString());
                        resMap.Add("PCName", informationTable.Rows[0]["PCName"].ToString());
                        resMap.Add("KID", informationTable.Rows[0]["KID"].ToString());
                        resMap.Add("KTypeCode", informationTable.Rows[0]["KTypeCode"].ToString());
                        resMap.Add("KTypeName", informationTable.Rows[0]["KTypeName"].ToString());
                        resMap.Add("BID", informationTable.Rows[0]["BID"].ToString());
                        resMap.Add("BTypeCode", informationTable.Rows[0]["BTypeCode"].ToString());
                        resMap.Add("BTypeName", informationTable.Rows[0]["BTypeName"].ToString());
                        resMap.Add("BaseUnitId", informationTable.Rows[0]["BaseUnitId"].ToString());
                        resMap.Add("SaleUnitId", informationTable.Rows[0]["SaleUnitId"].ToString());
                        resMap.Add("BuyUnitId", informationTable.Rows[0]["BuyUnitId"].ToString());
                        resMap.Add("StockUnitId", informationTable.Rows[0]["StockUnitId"].ToString());
                        resMap.Add("BuyTax", informationTable.Rows[0]["BuyTax"].ToString());
                        resMap.Add("SaleTax", informationTable.Rows[0]["SaleTax"].ToString());
                        resMap.Add("UseEntryCode", informationTable.Rows[0]["UseEntryCode"].ToString());

                        //获取图片
                        if(model.HasImageData=="1")
                        {
                            // Pictures are loaded only when HasImageData is exactly the string
                            // "1"; any other value takes the else branch.
                            sql.Clear();
                            sql.AppendFormat(@"SELECT bpt.TableName FROM Bas_PType_Picture bbp
                                                LEFT JOIN Bas_Picture bp ON bbp.PicID = bp.PicID
                                                LEFT JOIN Bas_PictureTable bpt ON bp.TableID=bpt.TableId
                                                WHERE bbp.PID=@PID GROUP BY bpt.TableName");

                            // This query lists the distinct picture-storage tables that hold this
                            // product's pictures.
                            informationTable = context.QueryDataTable(sql.ToString(), parameters, commandType: CommandType.Text, columnNameToLower: true);
                            // Used when no storage table is found for the product.
                            string tableName = "Dynamic_PictureWithDB";
                            if (informationTable.Rows.Count > 0)
                            {
                                // One table name is used directly; several are combined into a
                                // derived table, e.g. names A and B give "( SELECT
                                // PicID,Pic,TableID,UpTime FROM A UNION ALL  SELECT
                                // PicID,Pic,TableID,UpTime FROM B )".
                                if(informationTable.Rows .Count==1)
                                {
                                    tableName = informationTable.Rows[0]["TableName"].ToString();
                                }
                                else
                                {
                                    tableName = "(";
                                    for (int k = 0; k < informationTable.Rows.Count; k++)
                                    {
                                        if (k == 0)
                                        {
                                            tableName += " SELECT PicID,Pic,TableID,UpTime FROM " + informationTable.Rows[k]["TableName"].ToString() + "";
                                        }
                                        else
                                        {
                                            tableName += " UNION ALL  SELECT PicID,Pic,TableID,UpTime FROM " + informationTable.Rows[k]["TableName"].ToString() + "";
                                        }
                                    }
                                    tableName += " )";
                                }
                            }
                            sql.Clear();
                            // A single row whose TableName is NULL from the left joins yields an
                            // empty string after ToString, and this resets it to the default table
                            // so the FROM clause is never empty.
                            if(string.IsNullOrWhiteSpace (tableName))
                            {
                                tableName = "Dynamic_PictureWithDB";
                            }
                            // The chosen name or derived table is spliced in at {0} and aliased
                            // bpDB; at most three pictures are returned, ordered by the link
                            // table's _id, with PicData taken from the storage table.
                            sql.AppendFormat(@"SELECT TOP 3 CAST( bpic.PicID as varchar(50)) PicID,CAST(bpic.IsDefault as varchar(50)) IsDefault,CAST(bp.Name as varchar(1000)) AS PicName,CAST(bp.[FileName] as VARCHAR(1000)) AS [FileName],CAST(bp.[FilePath] as varchar(1000)) AS [FilePath],bpDB.Pic AS PicData 
                                                    FROM Bas_PType_Picture bpic
                                                    LEFT JOIN Bas_Picture bp ON bp.PicID=bpic.PicID
                                                    LEFT JOIN {0} bpDB ON bpDB.PicID=bp.PicID
                                                    WHERE PID=@PID  ORDER BY bpic._id asc", tableName);
                            // Field names keep their case here, and the query is given a 120
                            // timeout.
                            resMap.Add("ImageList", context.Select(sql.ToString(), parameters, timeout: 120, commandType: CommandType.Text, fieldNameToLower: false));
                        }
                        else
                        {
                            // The ImageList key is always present for a found product; when
                            // pictures are not requested it holds an empty DataTable.
                            resMap.Add("ImageList", new DataTable());
                        }


                        //获取计量单位
                        sql.Clear();
                        // The inner join keeps only price rows whose unit has an assist row for
                        // the same product with RateType 0 and IsUse 1, ordered by the assist
                        // row's _ID; every value is cast to varchar.
                        sql.AppendFormat(@"SELECT CAST(pprice.UID as varchar(50)) UID,CAST(puass.RateType as varchar(50))as RateType,CAST(puass.UnitRate as varchar(50))as UnitRate,CAST(pu.FullName as varchar(50)) AS UnitName,CAST(puass.IsBaseUnit as varchar(50)) AS IsBaseUnitID,CAST(pprice.EntryCode as varchar(100)) AS EntryCode,		
                                            CAST(pprice.IsMultipleEntryCode as varchar(100)) as IsMultipleEntryCode,CAST(pprice.PreBuyPrice1 as varchar(50)) AS PreBuyPrice1,CAST(pprice.PreBuyPrice2 as varchar(50)) AS PreBuyPrice2,CAST(pprice.PreBuyPrice3 as varchar(50)) AS PreBuyPrice3,		
                                            CAST(pprice.PreBuyPrice4 as varchar(50)) AS PreBuyPrice4,CAST(pprice.PreBuyPrice5 as varchar(50)) AS PreBuyPrice5,CAST(pprice.TopBuyPrice as varchar(50)) AS TopBuyPrice,CAST(pprice.PreSalePrice1 as varchar(50)) AS PreSalePrice1,		
                                            CAST(pprice.PreSalePrice2 as varchar(50)) AS PreSalePrice2,CAST(pprice.PreSalePrice3 as varchar(50)) AS PreSalePrice3,CAST(pprice.PreSalePrice4 as varchar(50)) AS PreSalePrice4,CAST(pprice.PreSalePrice5 as varchar(50)) AS PreSalePrice5,		
                                            CAST(pprice.PreSalePrice6 as varchar(50)) AS PreSalePrice6,CAST(pprice.PreSalePrice7 as varchar(50)) AS PreSalePrice7,CAST(pprice.PreSalePrice8 as varchar(50)) AS PreSalePrice8,CAST(pprice.PreSalePrice9 as varchar(50)) AS PreSalePrice9,		
                                            CAST(pprice.PreSalePrice10 as varchar(50)) AS PreSalePrice10,CAST(pprice.RetailPrice as varchar(50)) AS RetailPrice,CAST(pprice.TopSalePrice as varchar(50)) AS TopSalePrice,CAST(pprice.LowSalePrice as varchar(50)) AS LowSalePrice 
                                            ,'' EntryCodeList FROM Bas_PType_Price pprice
                                            LEFT JOIN Bas_PType_Unit pu ON pprice.UID = pu.UId
                                            inner JOIN Bas_PType_Unit_Assist puass ON pu.UId=puass.UId and pprice.pid=puass.pid AND puass.RateType=0 AND puass.IsUse=1
                                            WHERE pprice.PID=@PID ORDER BY puass.[_ID]  ASC");
                        // The result replaces the picture-name table in the same variable; only
                        // the unit rows are read from here on.
                        informationTable = context.QueryDataTable(sql.ToString(), parameters, commandType: CommandType.Text, columnNameToLower: true);
                        if(informationTable.Rows.Count>0)
                        {
                            // Each unit row becomes one dictionary of string values plus its own
                            // entry-code list.
                            for(int i=0;i<informationTable.Rows.Count;i++)
                            {
                                imagesMap = new Dictionary<string, object>();
                                // Carries this row's UID together with the product PID for the
                                // entry-code query below.
                                var parameter = new
                                {
                                    UID = informationTable.Rows[i]["UID"].ToString(),
                                    PID = model.PID
                                };
                                imagesMap.Add("UID", informationTable.Rows[i]["UID"].ToString());
                                imagesMap.Add("RateType", informationTable.Rows[i]["RateType"].ToString());
                                imagesMap.Add("UnitRate", informationTable.Rows[i]["UnitRate"].ToString());
                                imagesMap.Add("UnitName", informationTable.Rows[i]["UnitName"].ToString());
                                imagesMap.Add("IsBaseUnitID", informationTable.Rows[i]["IsBaseUnitID"].ToString());
                                imagesMap.Add("EntryCode", informationTable.Rows[i]["EntryCode"].ToString());
                                imagesMap.Add("IsMultipleEntryCode", informationTable.Rows[i]["IsMultipleEntryCode"].ToString());
                                imagesMap.Add("PreBuyPrice1", informationTable.Rows[i]["PreBuyPrice1"].ToString());
                                imagesMap.Add("PreBuyPrice2", informationTable.Rows[i]["PreBuyPrice2"].ToString());
                                imagesMap.Add("PreBuyPrice3", informationTable.Rows[i]["PreBuyPrice3"].ToString());
                                imagesMap.Add("PreBuyPrice4", informationTable.Rows[i]["PreBuyPrice4"].ToString());
                                imagesMap.Add("PreBuyPrice5", informationTable.Rows[i]["PreBuyPrice5"].ToString());
                                imagesMap.Add("TopBuyPrice", informationTable.Rows[i]["TopBuyPrice"].ToString());
                                imagesMap.Add("PreSalePrice1", informationTable.Rows[i]["PreSalePrice1"].ToString());
                                imagesMap.Add("PreSalePrice2", informationTable.Rows[i]["PreSalePrice2"].ToString());
                                imagesMap.Add("PreSalePrice3", informationTable.Rows[i]["PreSalePrice3"].ToString());
                                imagesMap.Add("PreSalePrice4", informationTable.Rows[i]["PreSalePrice4"].ToString());
                                imagesMap.Add("PreSalePrice5", informationTable.Rows[i]["PreSalePrice5"].ToString());
                                imagesMap.Add("PreSalePrice6", informationTable.Rows[i]["PreSalePrice6"].ToString());
                                imagesMap.Add("PreSalePrice7", informationTable.Rows[i]["PreSalePrice7"].ToString());
                                imagesMap.Add("PreSalePrice8", informationTable.Rows[i]["PreSalePrice8"].ToString());
                                imagesMap.Add("PreSalePrice9", informationTable.Rows[i]["PreSalePrice9"].ToString());
                                imagesMap.Add("PreSalePrice10", informationTable.Rows[i]["PreSalePrice10"].ToString());
                                imagesMap.Add("RetailPrice", informationTable.Rows[i]["RetailPrice"].ToString());
                                imagesMap.Add("TopSalePrice", informationTable.Rows[i]["TopSalePrice"].ToString());
                                imagesMap.Add("LowSalePrice", informationTable.Rows[i]["LowSalePrice"].ToString());

                                sql.Clear();
                                // This runs once per unit row, so a product with n units costs n
                                // extra queries.
                                sql.AppendFormat(@"SELECT CAST(EntryCode as varchar(500)) as EntryCode,CAST(IsDefaultEntryCode as varchar(10))  as IsDefaultEntryCode FROM dbo.Bas_PType_EntryCode WHERE PID=@PID AND UId=@UId;");
                                // The entry codes for this unit and product replace the empty
                                // EntryCodeList column from the unit query.
                                imagesMap.Add("EntryCodeList", context.Select(sql.ToString(), parameter, timeout: 120, commandType: CommandType.Text, fieldNameToLower: false));
                                imageList.Add(imagesMap);
                            }
                        }
                        // UnitList is added even when no unit rows matched, as an empty list.
                        resMap.Add("UnitList", imageList);
                    }
                }
                // Reached both when the product was found and when it was not, so success does not
                // mean the map has data.
                return new ExecuteResult(ApiCode.Success, "查询成功！", resMap);
            }
            catch (Exception ex)
            {
                // As above, only the message is logged and the caller receives a fixed failure
                // text.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
    }

}
