/*
 * Serves API calls that read and save product records and customer/supplier records in the SQL
 * Server database named by the request's ZTDBName. Invoke lowercases the method name and
 * dispatches to one handler. Each handler deserializes Param as JSON into its request model, runs
 * queries through a context from Manger's IDbContextFactory, and wraps either data or an error
 * text in an ExecuteResult. Add and modify share one method per record kind, selected by an mType
 * flag (1 add, 3 modify). That method writes a log row, registers login info with SessionManager,
 * builds the save input, calls the application service, then stores pictures through AddImages and
 * refreshes the base-info cache.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.Config.BaseInfoCache;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Enum.BaseInfo;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Input.BaseInfo;
using TelriDor.VelraLia.Dto.Output;
using TelriDor.VelraLia.Dto.Output.BaseInfo;
using TelriDor.VelraLia.Dto.Output.LegWork;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace TelriDor.VelraLia.Invoker.BaseInfo
{
    /// <summary>
    /// The class holds no fields of its own. The service type, method name and JSON parameter come
    /// from BasicInvoker, and every handler reads MethodName or Param from there. Each handler
    /// opens database contexts in using blocks, so no connection outlives a single group of
    /// queries.
    /// </summary>
    public class BaseInfoApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Passes all three values straight to BasicInvoker; nothing else is set up, so Invoke can
        /// be called right after construction.
        /// </summary>
        public BaseInfoApiInvoker(Type serviceType, string methodName, object param) : base(serviceType, methodName, param)
        {

        }

        /// <summary>
        /// Returns the chosen handler's result. A name that matches no case yields the Error result
        /// created below, with an empty message. Handlers catch most of their own exceptions, but
        /// some deserialize or parse before their try block, and those exceptions leave Invoke
        /// unhandled.
        /// </summary>
        public ExecuteResult Invoke()
        {
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Matching is done on the lowercase name, so "GetPTypeByBarCode", "getptypebybarcode"
            // and "GETPTYPEBYBARCODE" all reach the same handler.
            switch (MethodName.ToLower())
            {
                case "getbaseinfoautocode":
                    result = GetBaseInfoAutoCode();
                    break;
                case "getptypebybarcode":
                    result = GetPTypeByBarCode();
                    break;
                case "getptypedetailbyid":
                    result = GetPTypeDetailByID();
                    break;
                case "getbtypedetailbyid":
                    result = GetBTypeDetailByID();
                    break;
                case "addptypeinfo":
                    // The add cases pass mType 1. The modify cases go through ModifyPType and
                    // ModifyBType, which call these same methods with 3, so one method body serves
                    // both operations.
                    result = AddPTypeInfo(1);
                    break;
                case "modifyptype":
                    result = ModifyPType();
                    break;
                case "addbtypeinfo":
                    result = AddBTypeInfo(1);
                    break;
                case "modifybtype":
                    result = ModifyBType();
                    break;
                case "getbtypevisitdatalist":
                    result = GetBTypeVisitDataList();
                    break;
            }
            return result;
        }

        /// <summary>
        /// 根据系统预留配置生成编码，按客户、供货商、商品分别取前缀和流水号，返回生成的基础资料编码
        /// </summary>
        public ExecuteResult GetBaseInfoAutoCode()
        {
            try
            {
                // Deserialization sits inside the try, so malformed JSON produces the generic
                // failure result rather than an exception.
                GetBaseInfoAutoCodeModel reqModel = JsonConvert.DeserializeObject<GetBaseInfoAutoCodeModel>(Param.ToString());
                Dictionary<string, string> dic = new Dictionary<string, string>();
                string SqlText = string.Empty;
                var SqlParams = new
                {
                    UserCode = reqModel.LoginID
                };
                string SeedName = "";
                //获取基础资料的前缀和流水号
                switch (reqModel.BaseInfo)
                {
                    // Each query fetches the prefix row and the seed row by CfgName and sorts them
                    // by SysType. The code below takes row 0 as the prefix and row 1 as the last
                    // number used, so SysType must order the prefix first. A BaseInfo value other
                    // than Customer, Supplier or PType leaves SqlText and SeedName empty.
                    case "Customer":
                        SqlText = $"SELECT CfgValue FROM dbo.Wlt_Sys_SysData WHERE CfgName IN('AddCustomerAutoCodeByHead','AddCustomerAutoCodeOfSeed') ORDER BY SysType";
                        SeedName = "AddCustomerAutoCodeOfSeed";
                        break;
                    case "Supplier":
                        SqlText = $"SELECT CfgValue FROM dbo.Wlt_Sys_SysData WHERE CfgName IN('AddSupplierAutoCodeByHead','AddSupplierAutoCodeOfSeed') ORDER BY SysType";
                        SeedName = "AddSupplierAutoCodeOfSeed";
                        break;
                    case "PType":
                        SqlText = $"SELECT CfgValue FROM dbo.Wlt_Sys_SysData WHERE CfgName IN('AddPTypeAutoCodeByHead','AddPTypeAutoCodeOfSeed') ORDER BY SysType";
                        SeedName = "AddPTypeAutoCodeOfSeed";
                        break;
                }
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    DataTable dt = db.QueryDataTable(SqlText, SqlParams);
                    if (dt.Rows.Count > 0)
                    {
                        //更新已使用基础资料的前缀和流水号
                        string cfgValue = dt.Rows[0]["CfgValue"].ToString();
                        // The next number is the stored seed plus one, appended to the prefix with
                        // no padding. For example, prefix "KH" and seed "41" give BaseCode "KH42",
                        // and 42 is written back. A non-numeric seed makes int.Parse throw, and
                        // the catch turns that into the failure result.
                        int cfgValueNum = int.Parse(dt.Rows[1]["CfgValue"].ToString()) + 1;
                        dic.Add("BaseCode", cfgValue + cfgValueNum.ToString());
                        //更新已使用基础资料的流水号
                        SqlText = $"UPDATE Wlt_Sys_SysData set CfgValue='{cfgValueNum}' WHERE CfgName IN('{SeedName}');";
                        // Writing the incremented seed back reserves the code, so the next call
                        // returns the following number. This happens on every successful call,
                        // whether or not the caller later saves a record with the code.
                        db.Execute(SqlText, null);
                    }
                }
                // When the query finds no rows, the dictionary is empty but the result is still
                // Success. Callers must therefore check for the BaseCode key instead of relying on
                // the status.
                return new ExecuteResult(ApiCode.Success, "查询成功！", dic);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller receives a fixed failure text
                // without the exception detail.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 根据商品条码获取商品资料信息 Wlt_Web_GetPTypeByBarCode
        /// </summary>
        public ExecuteResult GetPTypeByBarCode()
        {
            try
            {
                IList<GetPTypeByBarCodeResModel> BodyList = new List<GetPTypeByBarCodeResModel>();
                GetPTypeByBarCodeModel reqModel = JsonConvert.DeserializeObject<GetPTypeByBarCodeModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    // The stored procedure receives the login ID as @EID, plus the caller's search
                    // mode and entry code. @OrderLimit and @Deleted are always sent as zero from
                    // here.
                    var SqlParams = new SqlDbParameters();
                    SqlParams.Add("@EID", reqModel.LoginID);
                    SqlParams.Add("@SearchMode", reqModel.SearchMode);
                    SqlParams.Add("@EntryCode", reqModel.EntryCode);
                    SqlParams.Add("@OrderLimit", 0);
                    SqlParams.Add("@Deleted", 0);
                    // The procedure's rows are materialised into a list of
                    // GetPTypeByBarCodeResModel, so its result columns must line up with that
                    // model's properties.
                    var dt = db.Query<GetPTypeByBarCodeResModel>("Wlt_Web_GetPTypeByBarCode", SqlParams, null, true, null, CommandType.StoredProcedure).ToList();
                    // When nothing matches, BodyList stays the empty list, so an unknown barcode
                    // returns Success with no rows rather than an error.
                    if (dt.Count > 0)
                    {
                        BodyList = dt;
                    }
                }
                return new ExecuteResult(ApiCode.Success, "", BodyList);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 根据商品PID获取商品详细资料信息
        /// </summary>
        public ExecuteResult GetPTypeDetailByID()
        {
            // This deserialization runs before the try, so invalid JSON throws out of the method
            // instead of returning the failure result.
            GetPTypeDetailByIDModel reqModel = JsonConvert.DeserializeObject<GetPTypeDetailByIDModel>(Param.ToString());
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // UnitValueItem is rebuilt for each unit row further down. Each rebuilt dictionary
            // becomes one element of UnitList, which is added to the response as a whole.
            Dictionary<string, object> UnitValueItem = null;
            //定义一个单位列表
            List<Dictionary<string, object>> UnitList = new List<Dictionary<string, object>>();
            /*-----------------商品基本信息 start-----------------*/
            string SqlText = "";
            var SqlParams = new
            {
                PID = reqModel.PID
            };
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    // Only leaf rows (sonnum=0) that are not services match, so the PTypeType case
                    // yields '1' for any row returned. The left joins still return a product that
                    // lacks its category, default stock, supplier or parent, with those columns
                    // null. A product with several default-stock rows yields several rows, and
                    // only the first is read below.
                    SqlText = $@"SELECT bas.PID,bas.TypeID AS PTypeID,bas.ParID,bas_par.UserCode as ParCode,bas_par.FullName as ParName,bas.[Level],bas.UserCode AS PTypeCode,bas.FullName AS PTypeName,
                                        bas.Name,bas.PyCode,case when bas.IsService=0 then '1' else '2' end as PTypeType,bas.Standard,bas.Type,basas.ProducingArea AS Area,Cast( bas.deleted as int) AS IsStop,bas.CostingMethod,
                                        cast(bas.IfUseGoodsNum AS INT) UseBatch,cast(bas.IfSerial AS INT) as IfSerial,bas.SerialCount as SerialCount,bas.ValidDays,bas.UsefulLifeDay,bas.TurnoverDays,basas.Comment,bas.PCID,baspc.UserCode AS PCCode,baspc.FullName AS PCName,
                                        baspk.KID,bask.UserCode AS KTypeCode,bask.FullName AS KTypeName,bas.BID,basb.UserCode AS BTypeCode,basb.FullName AS BTypeName,bas.BaseUnitId,bas.SaleUnitId,
                                        bas.BuyUnitId,bas.StockUnitId,ISNULL(bas.BuyTax,'0')BuyTax,ISNULL(bas.SaleTax,'0')SaleTax,Cast(bas.IfUseEntryCode as int) AS UseEntryCode, '' EntryCodeList
                                        FROM dbo.Bas_PType bas
                                        LEFT JOIN Bas_PType_Assist basas ON bas.PID=basas.PID
                                        LEFT JOIN Bas_PTypeCategory baspc ON bas.PCID=baspc.PCID
                                        LEFT JOIN Bas_PType_DefaultStock baspk ON baspk.PID=bas.PID
                                        LEFT JOIN dbo.Bas_Stock bask ON bask.KID=baspk.KID
                                        LEFT JOIN dbo.Bas_BType basb ON basb.BID=bas.BID
                                        LEFT JOIN Bas_PType bas_par ON bas.ParId=bas_par.typeId
                                        WHERE bas.sonnum=0 AND bas.IsService=0 and bas.PID=@PID";
                    DataTable dt_Basic = db.QueryDataTable(SqlText, SqlParams);
                    // If the PID matches nothing, dic stays empty and the method still reports
                    // Success, with no ImageList or UnitList keys.
                    if (dt_Basic.Rows.Count > 0)
                    {
                        // Each value goes through ToString(), so database nulls arrive as empty
                        // strings and numbers as their text. The keys mirror the SQL aliases one
                        // for one.
                        dic.Add("PID", dt_Basic.Rows[0]["PID"].ToString());
                        dic.Add("PTypeID", dt_Basic.Rows[0]["PTypeID"].ToString());
                        dic.Add("ParID", dt_Basic.Rows[0]["ParID"].ToString());
                        dic.Add("ParCode", dt_Basic.Rows[0]["ParCode"].ToString());
                        dic.Add("ParName", dt_Basic.Rows[0]["ParName"].ToString());
                        dic.Add("Level", dt_Basic.Rows[0]["Level"].ToString());
                        dic.Add("PTypeCode", dt_Basic.Rows[0]["PTypeCode"].ToString());
                        dic.Add("PTypeName", dt_Basic.Rows[0]["PTypeName"].ToString());
                        dic.Add("Name", dt_Basic.Rows[0]["Name"].ToString());
                        dic.Add("PyCode", dt_Basic.Rows[0]["PyCode"].ToString());
                        dic.Add("PTypeType", dt_Basic.Rows[0]["PTypeType"].ToString());
                        dic.Add("Standard", dt_Basic.Rows[0]["Standard"].ToString());
                        dic.Add("Type", dt_Basic.Rows[0]["Type"].ToString());
                        dic.Add("Area", dt_Basic.Rows[0]["Area"].ToString());
                        dic.Add("IsStop", dt_Basic.Rows[0]["IsStop"].ToString());
                        dic.Add("CostingMethod", dt_Basic.Rows[0]["CostingMethod"].ToString());
                        dic.Add("UseBatch", dt_Basic.Rows[0]["UseBatch"].ToString());
                        dic.Add("IfSerial", dt_Basic.Rows[0]["IfSerial"].ToString());
                        dic.Add("SerialCount", dt_Basic.Rows[0]["SerialCount"].ToString());
                        dic.Add("ValidDays", dt_Basic.Rows[0]["ValidDays"].ToString());
                        dic.Add("UsefulLifeDay", dt_Basic.Rows[0]["UsefulLifeDay"].ToString());
                        dic.Add("TurnoverDays", dt_Basic.Rows[0]["TurnoverDays"].ToString());
                        dic.Add("Comment", dt_Basic.Rows[0]["Comment"].ToString());
                        dic.Add("PCID", dt_Basic.Rows[0]["PCID"].ToString());
                        dic.Add("PCCode", dt_Basic.Rows[0]["PCCode"].ToString());
                        dic.Add("PCName", dt_Basic.Rows[0]["PCName"].ToString());
                        dic.Add("KID", dt_Basic.Rows[0]["KID"].ToString());
                        dic.Add("KTypeCode", dt_Basic.Rows[0]["KTypeCode"].ToString());
                        dic.Add("KTypeName", dt_Basic.Rows[0]["KTypeName"].ToString());
                        dic.Add("BID", dt_Basic.Rows[0]["BID"].ToString());
                        dic.Add("BTypeCode", dt_Basic.Rows[0]["BTypeCode"].ToString());
                        dic.Add("BTypeName", dt_Basic.Rows[0]["BTypeName"].ToString());
                        dic.Add("BaseUnitId", dt_Basic.Rows[0]["BaseUnitId"].ToString());
                        dic.Add("SaleUnitId", dt_Basic.Rows[0]["SaleUnitId"].ToString());
                        dic.Add("BuyUnitId", dt_Basic.Rows[0]["BuyUnitId"].ToString());
                        dic.Add("StockUnitId", dt_Basic.Rows[0]["StockUnitId"].ToString());
                        dic.Add("BuyTax", dt_Basic.Rows[0]["BuyTax"].ToString());
                        dic.Add("SaleTax", dt_Basic.Rows[0]["SaleTax"].ToString());
                        dic.Add("UseEntryCode", dt_Basic.Rows[0]["UseEntryCode"].ToString());
                        /*-----------------商品基本信息 end-----------------*/
                        /*-----------------商品图片信息 start-----------------*/
                        if (reqModel.HasImageData == "1")
                        {
                            //判断是否有离线图片，表名是否要取动态表名
                            SqlText = $@"SELECT bpt.TableName FROM Bas_PType_Picture bbp
                                                LEFT JOIN Bas_Picture bp ON bbp.PicID = bp.PicID
                                                LEFT JOIN Bas_PictureTable bpt ON bp.TableID=bpt.TableId
                                                WHERE bbp.PID=@PID GROUP BY bpt.TableName";
                            // This query lists the distinct picture storage tables that hold this
                            // product's images, so the image bytes can be read from whichever
                            // table they live in.
                            dt_Basic = db.QueryDataTable(SqlText, SqlParams);
                            // If the product has no pictures, the default storage table name
                            // stays, and the later join simply finds nothing.
                            string tablename = "Dynamic_PictureWithDB";
                            if (dt_Basic.Rows.Count > 0)
                            {
                                // A single table is joined directly by name. Several tables are
                                // combined into a derived table. For tables T1 and T2 the text
                                // becomes "( SELECT PicID,Pic,TableID,UpTime FROM T1 UNION ALL
                                // SELECT PicID,Pic,TableID,UpTime FROM T2 )", which the picture
                                // query below uses as its join source. The names come from
                                // Bas_PictureTable and are spliced into the SQL text rather than
                                // bound as parameters.
                                if (dt_Basic.Rows.Count == 1)
                                {
                                    tablename = dt_Basic.Rows[0]["TableName"].ToString();
                                }
                                else
                                {
                                    tablename = "(";
                                    for (int i = 0; i < dt_Basic.Rows.Count; i++)
                                    {
                                        if (i == 0)
                                        {
                                            tablename = tablename + " SELECT PicID,Pic,TableID,UpTime FROM " + dt_Basic.Rows[i]["TableName"].ToString();
                                        }
                                        else
                                        {
                                            tablename = tablename + " UNION ALL  SELECT PicID,Pic,TableID,UpTime FROM " + dt_Basic.Rows[i]["TableName"].ToString();
                                        }
                                    }
                                    tablename = tablename + " )";
                                }
                            }
                            // A single row whose TableName is null, because the left join found no
                            // Bas_PictureTable row, yields an empty string. This step puts back
                            // the default table so the FROM clause stays valid.
                            if (string.IsNullOrWhiteSpace(tablename))
                            {
                                tablename = "Dynamic_PictureWithDB";
                            }
                            // At most three pictures are returned, the lowest _id first. After
                            // AddImages replaces pictures on a modify, the newly sent ones come
                            // first in that order. PicData is the raw image column from whichever
                            // storage table matched, and it is null when none did.
                            SqlText = $@"SELECT TOP 3 CAST( bpic.PicID as varchar(50)) PicID,CAST(bpic.IsDefault as varchar(50)) IsDefault,CAST(bp.Name as varchar(1000)) AS PicName,CAST(bp.[FileName] as VARCHAR(1000)) AS [FileName],CAST(bp.[FilePath] as varchar(1000)) AS [FilePath],bpDB.Pic AS PicData 
                                                    FROM Bas_PType_Picture bpic
                                                    LEFT JOIN Bas_Picture bp ON bp.PicID=bpic.PicID
                                                    LEFT JOIN {tablename} bpDB ON bpDB.PicID=bp.PicID
                                                    WHERE PID=@PID  ORDER BY bpic._id asc";
                            // The picture rows go into the response as the object db.Select
                            // returns, under the ImageList key.
                            dic.Add("ImageList", db.Select(SqlText, SqlParams, null, 120, CommandType.Text, false));
                        }
                        else
                        {
                            // An empty table keeps the ImageList key present when the caller did
                            // not ask for images, so the response shape does not depend on
                            // HasImageData.
                            dic.Add("ImageList", new DataTable());
                        }
                        /*-----------------商品图片信息 end-----------------*/
                        /*-----------------商品单位信息 start-----------------*/
                        SqlText =  $@"SELECT CAST(pprice.UID as varchar(50)) UID,CAST(puass.RateType as varchar(50))as RateType,CAST(puass.UnitRate as varchar(50))as UnitRate,CAST(pu.FullName as varchar(50)) AS UnitName,CAST(puass.IsBaseUnit as varchar(50)) AS IsBaseUnitID,CAST(pprice.EntryCode as varchar(100)) AS EntryCode,		
                                            CAST(pprice.IsMultipleEntryCode as varchar(100)) as IsMultipleEntryCode,CAST(pprice.PreBuyPrice1 as varchar(50)) AS PreBuyPrice1,CAST(pprice.PreBuyPrice2 as varchar(50)) AS PreBuyPrice2,CAST(pprice.PreBuyPrice3 as varchar(50)) AS PreBuyPrice3,		
                                            CAST(pprice.PreBuyPrice4 as varchar(50)) AS PreBuyPrice4,CAST(pprice.PreBuyPrice5 as varchar(50)) AS PreBuyPrice5,CAST(pprice.TopBuyPrice as varchar(50)) AS TopBuyPrice,CAST(pprice.PreSalePrice1 as varchar(50)) AS PreSalePrice1,		
                                            CAST(pprice.PreSalePrice2 as varchar(50)) AS PreSalePrice2,CAST(pprice.PreSalePrice3 as varchar(50)) AS PreSalePrice3,CAST(pprice.PreSalePrice4 as varchar(50)) AS PreSalePrice4,CAST(pprice.PreSalePrice5 as varchar(50)) AS PreSalePrice5,		
                                            CAST(pprice.PreSalePrice6 as varchar(50)) AS PreSalePrice6,CAST(pprice.PreSalePrice7 as varchar(50)) AS PreSalePrice7,CAST(pprice.PreSalePrice8 as varchar(50)) AS PreSalePrice8,CAST(pprice.PreSalePrice9 as varchar(50)) AS PreSalePrice9,		
                                            CAST(pprice.PreSalePrice10 as varchar(50)) AS PreSalePrice10,CAST(pprice.RetailPrice as varchar(50)) AS RetailPrice,CAST(pprice.TopSalePrice as varchar(50)) AS TopSalePrice,CAST(pprice.LowSalePrice as varchar(50)) AS LowSalePrice 
                                            ,'' EntryCodeList FROM Bas_PType_Price pprice
                                            LEFT JOIN Bas_PType_Unit pu ON pprice.UID = pu.UId
                                            LEFT JOIN Bas_PType_Unit_Assist puass ON pu.UId=puass.UId and pprice.pid=puass.pid AND puass.IsUse=1
                                            WHERE pprice.PID=@PID ORDER BY puass.[_ID]  ASC";
                        // Returns one row per price record of the product. The assist join keeps
                        // only units marked IsUse=1; price rows without such a match still appear,
                        // with null rate fields. Every column is cast to text, so the unit list
                        // carries strings throughout.
                        dt_Basic = db.QueryDataTable(SqlText, SqlParams);
                        if (dt_Basic.Rows.Count > 0)
                        {
                            // For each unit row a second query reads that unit's barcodes. A
                            // product with n units therefore costs n extra queries on the same
                            // context.
                            for (int i = 0; i < dt_Basic.Rows.Count; i++)
                            {
                                UnitValueItem = new Dictionary<string, object>();
                                // UID is taken as text from the unit row and paired with the
                                // request's PID, because the barcode query filters on both.
                                var SubQueryParams = new
                                {
                                    UID = dt_Basic.Rows[i]["UID"].ToString(),
                                    PID = reqModel.PID
                                };
                                UnitValueItem.Add("UID", dt_Basic.Rows[i]["UID"].ToString());
                                UnitValueItem.Add("RateType", dt_Basic.Rows[i]["RateType"].ToString());
                                UnitValueItem.Add("UnitRate", dt_Basic.Rows[i]["UnitRate"].ToString());
                                UnitValueItem.Add("UnitName", dt_Basic.Rows[i]["UnitName"].ToString());
                                UnitValueItem.Add("IsBaseUnitID", dt_Basic.Rows[i]["IsBaseUnitID"].ToString());
                                UnitValueItem.Add("EntryCode", dt_Basic.Rows[i]["EntryCode"].ToString());
                                UnitValueItem.Add("IsMultipleEntryCode", dt_Basic.Rows[i]["IsMultipleEntryCode"].ToString());
                                UnitValueItem.Add("PreBuyPrice1", dt_Basic.Rows[i]["PreBuyPrice1"].ToString());
                                UnitValueItem.Add("PreBuyPrice2", dt_Basic.Rows[i]["PreBuyPrice2"].ToString());
                                UnitValueItem.Add("PreBuyPrice3", dt_Basic.Rows[i]["PreBuyPrice3"].ToString());
                                UnitValueItem.Add("PreBuyPrice4", dt_Basic.Rows[i]["PreBuyPrice4"].ToString());
                                UnitValueItem.Add("PreBuyPrice5", dt_Basic.Rows[i]["PreBuyPrice5"].ToString());
                                UnitValueItem.Add("TopBuyPrice", dt_Basic.Rows[i]["TopBuyPrice"].ToString());
                                UnitValueItem.Add("PreSalePrice1", dt_Basic.Rows[i]["PreSalePrice1"].ToString());
                                UnitValueItem.Add("PreSalePrice2", dt_Basic.Rows[i]["PreSalePrice2"].ToString());
                                UnitValueItem.Add("PreSalePrice3", dt_Basic.Rows[i]["PreSalePrice3"].ToString());
                                UnitValueItem.Add("PreSalePrice4", dt_Basic.Rows[i]["PreSalePrice4"].ToString());
                                UnitValueItem.Add("PreSalePrice5", dt_Basic.Rows[i]["PreSalePrice5"].ToString());
                                UnitValueItem.Add("PreSalePrice6", dt_Basic.Rows[i]["PreSalePrice6"].ToString());
                                UnitValueItem.Add("PreSalePrice7", dt_Basic.Rows[i]["PreSalePrice7"].ToString());
                                UnitValueItem.Add("PreSalePrice8", dt_Basic.Rows[i]["PreSalePrice8"].ToString());
                                UnitValueItem.Add("PreSalePrice9", dt_Basic.Rows[i]["PreSalePrice9"].ToString());
                                UnitValueItem.Add("PreSalePrice10", dt_Basic.Rows[i]["PreSalePrice10"].ToString());
                                UnitValueItem.Add("RetailPrice", dt_Basic.Rows[i]["RetailPrice"].ToString());
                                UnitValueItem.Add("TopSalePrice", dt_Basic.Rows[i]["TopSalePrice"].ToString());
                                UnitValueItem.Add("LowSalePrice", dt_Basic.Rows[i]["LowSalePrice"].ToString());
                                /*-----------------商品单位条码信息 start-----------------*/
                                SqlText = $"SELECT CAST(EntryCode as varchar(500)) as EntryCode,CAST(IsDefaultEntryCode as varchar(10))  as IsDefaultEntryCode FROM dbo.Bas_PType_EntryCode WHERE PID=@PID AND UId=@UId;";
                                // EntryCodeList holds every barcode of this unit, each with its
                                // default flag, nested under the unit. EntryCode above is the
                                // price row's single code.
                                UnitValueItem.Add("EntryCodeList", db.Select(SqlText, SubQueryParams, null, 120, CommandType.Text, false));
                                /*-----------------商品单位条码信息 end-----------------*/
                                UnitList.Add(UnitValueItem);
                            }
                        }
                        /*-----------------商品单位信息 end-----------------*/
                        dic.Add("UnitList", UnitList);
                    }
                }
                // The Success result carries dic whether or not the product was found; an empty
                // dic is the only sign of a miss.
                return new ExecuteResult(ApiCode.Success, "查询成功！", dic);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 根据客户ID,供货商ID获取客户,供货商详细资料信息
        /// </summary>
        public ExecuteResult GetBTypeDetailByID()
        {
            // As in the product detail, JSON is parsed outside the try, so a malformed body throws
            // instead of returning the failure text.
            GetBTypeDetailByIDModel reqModel = JsonConvert.DeserializeObject<GetBTypeDetailByIDModel>(Param.ToString());
            Dictionary<string, object> dic = new Dictionary<string, object>();
            string WhereStr = string.Empty;
            // An empty or whitespace SID becomes "2". The SID filter is therefore always
            // available, and the totals query below always binds an SID value.
            if (reqModel.SID.IsNullOrWhiteSpace())
            {
                reqModel.SID = "2";
            }
            
            var SqlParams = new
            {
                SID = reqModel.SID,
                CID = reqModel.CID,
                BID = reqModel.BID
            };
            // Each later match replaces WhereStr rather than appending to it, so only one filter
            // applies: BID takes precedence over CID, and CID over SID. For example, SID "2", CID
            // "5" and BID "17" leave " and bbt.BID=@BID". Because SID is filled above, the query
            // is never unfiltered.
            if (!string.IsNullOrEmpty(reqModel.SID))
            {
                WhereStr = " and bbt.SID=@SID";
            }
            if (!string.IsNullOrEmpty(reqModel.CID))
            {
                WhereStr = " and bbt.CID=@CID";
            }
            if (!string.IsNullOrEmpty(reqModel.BID))
            {
                WhereStr = " and bbt.BID=@BID";
            }
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    // WhereStr is always one of three fixed fragments, and the values themselves
                    // are bound as parameters. With only an SID or CID filter many rows can match,
                    // and just row 0 is used below. The deal join supplies the pricing partner's
                    // code and name, blanked by ISNULL when there is none.
                    var SqlText = $@"
                                        SELECT bbt.BID,bbt.typeId AS BTypeID,bbt.ParID,bas_par.UserCode as ParCode,bas_par.FullName as ParName,bbt.SonNum,bbt.Level,bbt.IsClient AS CustomerType,bbt.UserCode AS BTypeCode,bbt.FullName AS BTypeName,bbt.DenominateDID as DenominateBID,ISNULL(deal.UserCode,'') AS DenominateBTypeCode,ISNULL(deal.FullName,'') AS DenominateBTypeName,bbt.Name,bbt.PyCode,	
                                        bbt.EID,be.UserCode AS ETypeCode,be.FullName AS ETypeName,bbtass.ARID,bat.UserCode AS AreaCode,bat.FullName AS AreaName,bbt.BuyPriceType,bbt.BuyDiscount,		
                                        bbt.SalePriceType,bbt.SaleDiscount,bbt.CID,bbt.PriceTrackEnable AS PriceTrack,bbtass.Tel1,bbtass.Tel2,bbtass.Tel3,bbtass.TelAndAddress AS [Address],bbtass.Fax,bbtass.Email,	
                                        bbtass.WWW AS WebSite,bbtass.PostCode,bbtass.TaxNumber,bbtass.BankName,bbtass.Bank,bbtass.BankAndAcount AS BankAcount,bbtass.skmonthday AS GatheringMonthDay,		
                                        bbtass.fkmonthday AS PaymentMonthDay,bbtass.dzdays AS GatheringDzMonthDay,bbtass.fkdzdays AS PaymentDzMonthDay,bbtass.ARLimitTime AS GatheringLimitDay,		
                                        bbtass.paymentLTime AS PaymentLimitDay,
                                        CONVERT(VARCHAR(10),bbtass.ltsaleoutsday,120) AS LastSaleDate,CONVERT(VARCHAR(10),bbtass.ltsaleorderday,120) AS LastSaleOrderDate,CONVERT(VARCHAR(10),bbtass.ltsalertday,120) AS LastSaleBackDate,		 
                                        CONVERT(VARCHAR(10),bbtass.ltbuyinsday,120) AS LastBuyDate,CONVERT(VARCHAR(10),bbtass.ltbuyorderday,120) AS LastBuyOrderDate,CONVERT(VARCHAR(10),bbtass.ltbuyrtday,120) AS LastBuyBackDate,
                                        Cast( bbt.deleted as int) AS IsStop,bbtass.Comment 
                                        FROM dbo.Bas_BType bbt
                                        LEFT JOIN Bas_Btype c on bbt.denominatedid=c.BID
                                        LEFT JOIN dbo.Bas_BType_Assist bbtass ON bbt.BID = bbtass.BID
                                        LEFT JOIN dbo.Bas_Employee be ON be.EID=bbt.EID
                                        LEFT JOIN dbo.Bas_AreaType bat ON bbtass.ArID=bat.ARID 
                                        LEFT JOIN dbo.Bas_BType deal ON deal.BID=bbt.DenominateDID
                                        LEFT JOIN Bas_BType bas_par ON bbt.ParId=bas_par.typeId
                                        where 1=1 {WhereStr}";
                    DataTable dt_Basic = db.QueryDataTable(SqlText.ToString(), SqlParams);
                    // No match leaves dic empty and still returns Success, without the
                    // ApArTotalData, LinkManList or ImageList keys.
                    if (dt_Basic.Rows.Count > 0)
                    {

                        //处理采购方式和销售方式不传回前端
                        string SalePriceType = Enum.GetName(typeof(SalePriceTypeEnum), Convert.ToInt32(dt_Basic.Rows[0]["SalePriceType"].ToString()));
                        // Enum.GetName returns null for a number the enum does not define, and the
                        // checks below replace that with "Nothing". A null price-type column gives
                        // an empty string, which makes Convert.ToInt32 throw; the catch then
                        // returns the failure text.
                        string BuyPriceType = Enum.GetName(typeof(BuyPriceTypeEnum), Convert.ToInt32(dt_Basic.Rows[0]["BuyPriceType"].ToString()));
                        if (BuyPriceType.IsNullOrWhiteSpace())
                        {
                            BuyPriceType = "Nothing";
                        }
                        if (SalePriceType.IsNullOrWhiteSpace())
                        {
                            SalePriceType = "Nothing";
                        }
                        // The values are copied column by column. The six last-activity dates were
                        // already cut in SQL to the first ten characters of style 120, which is
                        // the date without the time.
                        dic.Add("BID", dt_Basic.Rows[0]["BID"].ToString());
                        dic.Add("BTypeID", dt_Basic.Rows[0]["BTypeID"].ToString());
                        dic.Add("ParID", dt_Basic.Rows[0]["ParID"].ToString());
                        dic.Add("ParCode", dt_Basic.Rows[0]["ParCode"].ToString());
                        dic.Add("ParName", dt_Basic.Rows[0]["ParName"].ToString());
                        dic.Add("SonNum", dt_Basic.Rows[0]["SonNum"].ToString());
                        dic.Add("Level", dt_Basic.Rows[0]["Level"].ToString());
                        dic.Add("CustomerType", dt_Basic.Rows[0]["CustomerType"].ToString());
                        dic.Add("BTypeCode", dt_Basic.Rows[0]["BTypeCode"].ToString());
                        dic.Add("BTypeName", dt_Basic.Rows[0]["BTypeName"].ToString());
                        dic.Add("Name", dt_Basic.Rows[0]["Name"].ToString());
                        dic.Add("DenominateBID", dt_Basic.Rows[0]["DenominateBID"].ToString());
                        dic.Add("DenominateBTypeCode", dt_Basic.Rows[0]["DenominateBTypeCode"].ToString());
                        dic.Add("DenominateBTypeName", dt_Basic.Rows[0]["DenominateBTypeName"].ToString());
                        dic.Add("PyCode", dt_Basic.Rows[0]["PyCode"].ToString());
                        dic.Add("EID", dt_Basic.Rows[0]["EID"].ToString());
                        dic.Add("ETypeCode", dt_Basic.Rows[0]["ETypeCode"].ToString());
                        dic.Add("ETypeName", dt_Basic.Rows[0]["ETypeName"].ToString());
                        dic.Add("ARID", dt_Basic.Rows[0]["ARID"].ToString());
                        dic.Add("AreaCode", dt_Basic.Rows[0]["AreaCode"].ToString());
                        dic.Add("AreaName", dt_Basic.Rows[0]["AreaName"].ToString());
                        dic.Add("BuyPriceType", BuyPriceType);
                        dic.Add("BuyDiscount", dt_Basic.Rows[0]["BuyDiscount"].ToString());
                        dic.Add("SalePriceType", SalePriceType);
                        dic.Add("SaleDiscount", dt_Basic.Rows[0]["SaleDiscount"].ToString());
                        dic.Add("CID", dt_Basic.Rows[0]["CID"].ToString());
                        dic.Add("PriceTrack", dt_Basic.Rows[0]["PriceTrack"].ToString());
                        dic.Add("Tel1", dt_Basic.Rows[0]["Tel1"].ToString());
                        dic.Add("Tel2", dt_Basic.Rows[0]["Tel2"].ToString());
                        dic.Add("Tel3", dt_Basic.Rows[0]["Tel3"].ToString());
                        dic.Add("Address", dt_Basic.Rows[0]["Address"].ToString());
                        dic.Add("Fax", dt_Basic.Rows[0]["Fax"].ToString());
                        dic.Add("Email", dt_Basic.Rows[0]["Email"].ToString());
                        dic.Add("WebSite", dt_Basic.Rows[0]["WebSite"].ToString());
                        dic.Add("PostCode", dt_Basic.Rows[0]["PostCode"].ToString());
                        dic.Add("TaxNumber", dt_Basic.Rows[0]["TaxNumber"].ToString());
                        dic.Add("BankName", dt_Basic.Rows[0]["BankName"].ToString());
                        dic.Add("Bank", dt_Basic.Rows[0]["Bank"].ToString());
                        dic.Add("BankAcount", dt_Basic.Rows[0]["BankAcount"].ToString());
                        dic.Add("GatheringMonthDay", dt_Basic.Rows[0]["GatheringMonthDay"].ToString());
                        dic.Add("PaymentMonthDay", dt_Basic.Rows[0]["PaymentMonthDay"].ToString());
                        dic.Add("GatheringDzMonthDay", dt_Basic.Rows[0]["GatheringDzMonthDay"].ToString());
                        dic.Add("PaymentDzMonthDay", dt_Basic.Rows[0]["PaymentDzMonthDay"].ToString());
                        dic.Add("GatheringLimitDay", dt_Basic.Rows[0]["GatheringLimitDay"].ToString());
                        dic.Add("PaymentLimitDay", dt_Basic.Rows[0]["PaymentLimitDay"].ToString());
                        dic.Add("LastSaleDate", dt_Basic.Rows[0]["LastSaleDate"].ToString());
                        dic.Add("LastSaleOrderDate", dt_Basic.Rows[0]["LastSaleOrderDate"].ToString());
                        dic.Add("LastSaleBackDate", dt_Basic.Rows[0]["LastSaleBackDate"].ToString());
                        dic.Add("LastBuyDate", dt_Basic.Rows[0]["LastBuyDate"].ToString());
                        dic.Add("LastBuyOrderDate", dt_Basic.Rows[0]["LastBuyOrderDate"].ToString());
                        dic.Add("LastBuyBackDate", dt_Basic.Rows[0]["LastBuyBackDate"].ToString());
                        dic.Add("IsStop", dt_Basic.Rows[0]["IsStop"].ToString());
                        dic.Add("Comment", dt_Basic.Rows[0]["Comment"].ToString());
                        /*-----------------客户/供货商往来金额 start-----------------*/
                        ApArTotalDataBackModel apArTotalModel = new ApArTotalDataBackModel();
                        // Totals are read only when HasApArTotalData is "1". Otherwise an empty
                        // model is still added under the same key, so the client always finds
                        // ApArTotalData.
                        if (reqModel.HasApArTotalData == "1")
                        {
                            // Both joins match on BID and on the SID chosen above. A Credit of -1
                            // comes back as an empty string and any other value as its text, so
                            // 5000 becomes "5000".
                            SqlText = $@"SELECT barap.PreARTotal as YRTotal,barap.PreAPTotal AS YPTotal,barap.ARTotal,barap.APTotal,		
                                                barap.nPreARTotal AS NYRTotal,barap.nPreAPTotal AS NYPTotal,barap.NARTotal,barap.NAPTotal,		
                                                CASE WHEN bbc.Credit='-1' THEN '' ELSE CAST(bbc.Credit as varchar(1000)) END Credit 
                                                FROM dbo.Bas_BType bb                                                
                                                LEFT JOIN dbo.Main_BType_ARAPTotal barap ON bb.BID=barap.BID AND barap.SID=@SID
                                                LEFT JOIN Bas_Btype_Credit bbc ON bb.BID = bbc.BID  AND bbc.SID=@SID
                                                WHERE bb.BID=@BID ";
                            dt_Basic = db.QueryDataTable(SqlText, SqlParams);
                            if (dt_Basic.Rows.Count > 0)
                            {
                                // The model converted from the table replaces the empty default
                                // only when the query returned a row.
                                apArTotalModel = DataTableConverter<ApArTotalDataBackModel>(dt_Basic);
                            }
                            dic.Add("ApArTotalData", apArTotalModel);
                        }
                        else
                        {
                            dic.Add("ApArTotalData", apArTotalModel);
                        }
                        /*-----------------客户/供货商往来金额 end-----------------*/
                        List<LinkManListBackModel> LinkManList = new List<LinkManListBackModel>();
                        /*-----------------客户/供货商联系人信息 start-----------------*/
                        if (reqModel.HasLinkManData == "1")
                        {
                            // RowNum is ShowOrder plus one, so the first contact in stored order
                            // is shown as 1. The query binds @BID from the request, so the
                            // contacts listed belong to the requested BID.
                            SqlText = $@"SELECT ID,ShowOrder+1 AS RowNum,LinkMan,LinkSex AS  Sex,isnull(LinkBirthDay,'') AS BirthDay,		
                                                LinkJob AS Job, LinkCall AS Call,LinkTel AS Tel,LinkMobile AS Mobile,LinkPost AS PostCode,		
                                                LinkAddress AS  [Address], LinkEmail AS Email,LinkComment AS Comment FROM dbo.Bas_BType_LinkMan WHERE BID=@BID ";
                            var dt_LinkMan = db.Query<LinkManListBackModel>(SqlText.ToString(), SqlParams).ToList();
                            if (dt_LinkMan.Count > 0)
                            {
                                LinkManList = dt_LinkMan;
                            }
                        }
                        // The contact list is added even when empty or not requested, so the key
                        // is always present once the record was found.
                        dic.Add("LinkManList", LinkManList);
                        /*-----------------客户/供货商联系人信息 end-----------------*/
                        /*-----------------客户/供货商图片信息 start-----------------*/
                        if (reqModel.HasImageData == "1")
                        {
                            //判断是否有离线图片，表名是否要取动态表名
                            SqlText = $@"SELECT bpt.TableName FROM Bas_BType_Picture bbp
                                                LEFT JOIN Bas_Picture bp ON bbp.PicID = bp.PicID
                                                LEFT JOIN Bas_PictureTable bpt ON bp.TableID=bpt.TableId
                                                WHERE bbp.BID=@BID GROUP BY bpt.TableName";
                            // Picture storage tables are discovered the same way as for products,
                            // here through the BType picture links keyed by BID.
                            dt_Basic = db.QueryDataTable(SqlText, SqlParams);
                            string tablename = "Dynamic_PictureWithDB";
                            if (dt_Basic.Rows.Count > 0)
                            {
                                if (dt_Basic.Rows.Count == 1)
                                {
                                    tablename = dt_Basic.Rows[0]["TableName"].ToString();
                                }
                                else
                                {
                                    tablename = "(";
                                    for (int i = 0; i < dt_Basic.Rows.Count; i++)
                                    {
                                        if (i == 0)
                                        {
                                            tablename = tablename + " SELECT PicID,Pic,TableID,UpTime FROM " + dt_Basic.Rows[i]["TableName"].ToString();
                                        }
                                        else
                                        {
                                            tablename = tablename + " UNION ALL  SELECT PicID,Pic,TableID,UpTime FROM " + dt_Basic.Rows[i]["TableName"].ToString();
                                        }
                                    }
                                    tablename = tablename + " )";
                                }
                            }
                            // As with products, at most three pictures are returned in _id order.
                            // The join source is the single table or the UNION ALL derived table
                            // built above.
                            SqlText = $@"SELECT TOP 3 CAST(bbpic.PicID as varchar(100)) PicID,CAST(bbpic.IsDefault as varchar(100)) IsDefault,CAST(bp.Name as varchar(1000))  AS PicName,CAST(bp.[FileName] as varchar(1000)) [FileName],CAST(bp.[FilePath] as varchar(1000)) [FilePath],bpDB.Pic AS PicData	 
                                                FROM dbo.Bas_BType_Picture bbpic
                                                LEFT JOIN Bas_Picture bp ON bp.PicID=bbpic.PicID
                                                LEFT JOIN {tablename} bpDB ON bpDB.PicID=bp.PicID
                                                WHERE bbpic.BID=@BID  ORDER BY bbpic._id asc ";
                            dic.Add("ImageList", db.Select(SqlText, SqlParams, null, 120, CommandType.Text, false));
                        }
                        else
                        {
                            // An empty table keeps ImageList present when images were not
                            // requested.
                            dic.Add("ImageList", new DataTable());
                        }
                        /*-----------------客户/供货商图片信息 end-----------------*/
                    }
                }
                // As with the product detail, a record that was not found is reported as Success
                // with an empty dictionary.
                return new ExecuteResult(ApiCode.Success, "查询成功！", dic);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        public ExecuteResult GetBTypeBusiness()
        {
            return null;
        }

        /// <summary>
        /// 修改商品资料
        /// </summary>
        public ExecuteResult ModifyPType()
        {
            // A modify is the add path with mType 3. The existing product is reloaded, the log
            // captures its old code and name, units keep their IDs, and the sent pictures replace
            // the first three stored ones.
            return AddPTypeInfo(3);
        }

        /// <summary>
        /// 商品资料信息新增/修改
        /// </summary>
        public ExecuteResult AddPTypeInfo(int mType)
        {
            // These locals are captured and filled inside the unit ForEach lambda below. They are
            // declared at method scope so the save input can read them afterwards.
            string BaseUnitId;
            int FloatUID;
            Dictionary<string, MultCodeDto> dataEntryCodes;
            List<PTypeUnitEntity> Listpu;
            List<PTypeAssistUnitEntity> Listpuass;
            string info = "";
            // info is only the verb ("add" or "modify") inserted into the messages returned to the
            // caller.
            if (mType == 1)
            {
                info = "新增";
            }
            else
            {
                info = "修改";
            }
            try
            {
                // Parsing happens inside the try here, so malformed JSON returns the exception
                // result with the logged error ID.
                ModifyPTypeModel reqModel = JsonConvert.DeserializeObject<ModifyPTypeModel>(Param.ToString());
                /*-----------------获取数据-----------------*/
                dataEntryCodes = new Dictionary<string, MultCodeDto>();
                Listpu = new List<PTypeUnitEntity>();
                Listpuass = new List<PTypeAssistUnitEntity>();
                /*-----------------获参数-----------------*/
                TelriDor.Web.LoginUserInfo loginInfo = new TelriDor.Web.LoginUserInfo
                {
                    CompanyID = long.Parse(reqModel.CompanyID),
                    UserID = int.Parse(reqModel.LoginID),
                    AccountID = int.Parse(GetAccountID(reqModel.ZTCode)),
                    AccountCode = reqModel.ZTCode,
                    DataBase = reqModel.ZTDBName.Trim(),
                    ConnectionString = ConnectionUtils.GetConnectionString(reqModel.ZTDBName),
                    IsLoginOpManage = false
                };
                // Login info is built from the request, with AccountID looked up from ZTCode
                // through GetAccountID, and is registered with SessionManager before the log write
                // and the service call. A non-numeric CompanyID, LoginID or account ID makes a
                // Parse call throw into the catch.
                SessionManager.SetLoginInfo(loginInfo);
                // On an add, Ptype stays a fresh entity. The fields copied from it into the save
                // input (IsOutBuy, BuyPeriod, WID, PresetpriceTable and the like) therefore carry
                // that entity's defaults.
                TB_Bas_Ptype Ptype = new TB_Bas_Ptype();
                // These are the values used when the unit list flags no base unit or no floating
                // unit. FloatUID -1 is passed through to the save input as is.
                BaseUnitId = "1";
                FloatUID = -1;
                // For a modify ("3") this builds the INSERT...SELECT form that copies the old code
                // and name. For an add it builds the plain VALUES form.
                string BaseLogSql = Bas_BaseInfoLog("PType", mType.ToString());
                //mType为2的操作保留为后边的启用，禁用，打印标签等功能添加使用
                var BaseLogParam = new
                {
                    BaseType = "PType",//类型 
                    DataMode = (mType == 3) ? 2 : mType,//操作类型
                    LoginID = reqModel.LoginID,//记录操作用户ID
                    BillID = reqModel.BillID,//传过来的单据ID[如果没有，就自已添加]
                    BaseID = reqModel.PID,//记录修改的ID
                    BaseTypeID = reqModel.PTypeID,//typeid
                    BaseCode = reqModel.PTypeCode,//修改日志--》修改后的用户ID
                    BaseName = reqModel.PTypeName,//修改日志--》修改后的描述
                    Comment = reqModel.Comment//备注
                };
                // Default stocks stay empty on add; on modify they are replaced by the stored
                // product's list, so the save keeps them unchanged.
                List<PTypeDefaultStockEntity> Stocks = new List<PTypeDefaultStockEntity>();
                /*-----------------操作日志-----------------*/
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    // The log row is written in its own context before anything is saved, so it
                    // exists even if the save later fails. On a modify it must run first so the
                    // INSERT...SELECT reads the product's code and name before they change.
                    db.Execute(BaseLogSql, BaseLogParam);
                }
                if (mType == 3)
                {
                    // GetPTypeInfoById throws when the product is missing or outside the user's
                    // tree. That ends the modify in the catch before any unit is parsed. A
                    // non-numeric PID throws the same way.
                    Ptype = GetPTypeInfoById(reqModel.ZTDBName, reqModel.LoginID, int.Parse(reqModel.PID));
                    Stocks = Ptype.Stocks;
                }
                //循环商品单位列表，解析单位数据
                if (reqModel.UnitList.Count > 0)
                {
                    // Each unit sets BaseUnitId or FloatUID when flagged, and if several are
                    // flagged the last one in the list wins. Example: UID 1 with IsBaseUnitID "1"
                    // and UID 2 with RateType "1" leave BaseUnitId "1" and FloatUID 2.
                    reqModel.UnitList.ForEach(x =>
                    {
                        //匹配基本单位
                        if (x.IsBaseUnitID.Equals("1"))
                        {
                            BaseUnitId = x.UID;
                        }
                        //匹配浮动单位
                        if (x.RateType == "1")
                        {
                            FloatUID = int.Parse(x.UID);
                        }
                        //封装条码至单位条码集合
                        List<string> Codes = new List<string>();
                        if (x.EntryCodeList.Count > 0)
                        {
                            x.EntryCodeList.ForEach(e =>
                            {
                                Codes.Add(e.EntryCode);
                            });
                        }
                        // A unit gets an entry in dataEntryCodes when it has a default code or any
                        // listed code. The entry is keyed by UID, so the same UID twice makes
                        // Dictionary.Add throw. The number of entries later decides
                        // IfUseEntryCode.
                        if (x.EntryCodeList.Count > 0 || !string.IsNullOrEmpty(x.EntryCode))
                        {
                            dataEntryCodes.Add(x.UID, new MultCodeDto
                            {
                                DefaultCode = x.EntryCode,
                                Codes = Codes,
                                UId = int.Parse(x.UID)
                            });
                        }
                        //封装至单位信息集合
                        var unit = new PTypeUnitEntity()
                        {
                            TopSalePrice = decimal.Parse(x.TopSalePrice),
                            TopBuyPrice = decimal.Parse(x.TopBuyPrice),
                            RetailPrice = decimal.Parse(x.RetailPrice),
                            PreSalePrice10 = decimal.Parse(x.PreSalePrice10),
                            PreSalePrice9 = decimal.Parse(x.PreSalePrice9),
                            PreSalePrice8 = decimal.Parse(x.PreSalePrice8),
                            PreSalePrice7 = decimal.Parse(x.PreSalePrice7),
                            PreSalePrice6 = decimal.Parse(x.PreSalePrice6),
                            PreSalePrice5 = decimal.Parse(x.PreSalePrice5),
                            PreSalePrice4 = decimal.Parse(x.PreSalePrice4),
                            PreSalePrice3 = decimal.Parse(x.PreSalePrice3),
                            PreSalePrice2 = decimal.Parse(x.PreSalePrice2),
                            PreSalePrice1 = decimal.Parse(x.PreSalePrice1),
                            LowSalePrice = decimal.Parse(x.LowSalePrice),
                            PreBuyPrice5 = decimal.Parse(x.PreBuyPrice5),
                            PreBuyPrice4 = decimal.Parse(x.PreBuyPrice4),
                            PreBuyPrice3 = decimal.Parse(x.PreBuyPrice3),
                            PreBuyPrice2 = decimal.Parse(x.PreBuyPrice2),
                            PreBuyPrice1 = decimal.Parse(x.PreBuyPrice1),
                            EntryCode = x.EntryCode,
                            IsBaseUnitId = x.IsBaseUnitID.Equals("1"),
                            UnitRateSecond = null,
                            UnitRate = decimal.Parse(x.UnitRate),
                            RateType = int.Parse(x.RateType),
                            UId = int.Parse(x.UID),
                            FullName = x.UnitName,
                            UserCode = x.UnitName,
                            OldUnitid = mType == 1 ? null : new int?(int.Parse(x.UID)),
                            __rowIndex = int.Parse(x.UnitNum),
                            IsUse = true
                        };
                        // Each price string in the unit above goes through decimal.Parse with the
                        // current culture. An empty price or one in another number format throws
                        // and aborts the whole save. OldUnitid is null on add and the unit's own
                        // UID on modify, and __rowIndex comes from UnitNum.
                        Listpu.Add(unit);
                        /*-----------------完成对单位数据解析-----------------*/
                        /*-----------------封装商品辅助单位列表对象-----------------*/
                        var assit = new PTypeAssistUnitEntity()
                        {
                            UId = int.Parse(x.UID),//单位Id
                            UnitRate = decimal.Parse(x.UnitRate),//商品转换率
                            IsBaseUnitID = x.IsBaseUnitID.Equals("1"),//是基本单位
                            RateType = int.Parse(x.RateType)//商品转换方式
                        };
                        // The assist entry repeats the unit's ID, rate, base flag and rate type,
                        // so the units and the assist units stay one-to-one and in the same order.
                        Listpuass.Add(assit);
                    });

                }
                // The product application service does the actual save. This method only
                // translates the request into SavePtypeInput.
                IPTypeAppService pTypeAppService = Manger.Resolve<IPTypeAppService>();
                //封装逻辑层需要的对象
                var reqAPI = new SavePtypeInput()
                {
                    mType = mType,//操作标识(1：新增，2：复制,3：修改)
                    ImportType = 1000,//有时候会用到标签，暂处理为门店自定义
                    ITID = 0,//要跟属性表关联
                    Id = int.Parse(!reqModel.PID.IsNullOrWhiteSpace() ? reqModel.PID : "0"),//PID
                    ParId = reqModel.ParID,//父节点的编号
                    PCID = mType == 1 ? int.Parse(reqModel.PCID) : Ptype.PCID,//商品类型主键
                    Bid = int.Parse(!reqModel.BID.IsNullOrWhiteSpace() ? reqModel.BID : "0"),//只有供应商
                    PyCode = reqModel.PyCode,//助记码
                    UserCode = reqModel.PTypeCode,//商品编码
                    FullName = reqModel.PTypeName,//商品名称
                    Standard = reqModel.Standard,//规格型号
                    Type = reqModel.Type,//系列
                    Name = reqModel.Name,//别名
                    TurnoverDays = mType == 1 ? 0 : Ptype.TurnoverDays,//周转周期
                    Validdays = mType == 1 ? 0 : Ptype.Validdays,//有限天数:标准的为int类型
                    Usefullifeday = mType == 1 ? 0 : Ptype.Usefullifeday,//使用周期:标准的为int类型
                    Integral = mType == 1 ? 0 : Ptype.Integral,//积分倍数(百分比)
                    ProducingArea = reqModel.Area,//产地
                    IfUseEntryCode = dataEntryCodes.Count > 0,//使用条码
                    IfUseGoodsNum = !reqModel.UseBatch.Equals("0"),//使用批次号
                    IsService = mType == 1 ? false : Ptype.IsService,//用于区分是服务还货品
                    CostingMethod = int.Parse(reqModel.CostingMethod),//核算方法
                    IsCombinationProduct = false,//是否组装品
                    IsScaleweight = false,//副单位允许联动
                    ScaleWeightType = 0,//2014.11.27增加为计重单位，采购金额根据采购数量自动相乘副单位换算系数
                    Comment = reqModel.Comment,//备注
                    FloatUID = FloatUID,//保存浮动单位需要的，当为-1时，系统内部会生成单位

                    BaseUnitId = (mType == 1) ? int.Parse(BaseUnitId) : Ptype.BaseUnitId,//基本单位
                    SaleUnitId = (mType == 1) ? int.Parse(BaseUnitId) : Ptype.SaleUnitId,//销售固定单位
                    BuyUnitId = (mType == 1) ? int.Parse(BaseUnitId) : Ptype.BuyUnitId,//采购固定单位
                    StockUnitId = (mType == 1) ? int.Parse(BaseUnitId) : Ptype.StockUnitId,//库存固定单位
                    SaleAuxiliaryUnitId = "",//不需要
                    IsOutBuy = Ptype.IsOutBuy,
                    IsSelfMade = Ptype.IsSelfMade,
                    IsSubcontract = Ptype.IsSubcontract,
                    BuyPeriod = Ptype.BuyPeriod,
                    ProductionPeriod = Ptype.ProductionPeriod,
                    SubcontractPeriod = Ptype.SubcontractPeriod,
                    SubcontractTax = Ptype.SubcontractTax,
                    WorkBID = Ptype.WorkBID,
                    WID = Ptype.WID,
                    FixedCostPrice = Ptype.FixedCostPrice,
                    ItemTypeId = Ptype.ItemTypeId,
                    SubcontractPrice = Ptype.SubcontractPrice,
                    WithPic = reqModel.ImageList.Count > 0
                };
                // On modify the stored purchase and sales tax carry over; on add they keep
                // SavePtypeInput's defaults. Likewise PCID, the period and day fields, Integral,
                // IsService and the four unit IDs come from the stored product on modify, and from
                // the request or the chosen base unit on add.
                if (mType != 1)
                {
                    reqAPI.BuyTax = Ptype.buytax;
                    reqAPI.SaleTax = Ptype.saletax;
                }
                reqAPI.EntryCodes = dataEntryCodes;
                reqAPI.Units = Listpu;
                reqAPI.BrandID = (mType == 1) ? 0 : Ptype.BrandID;
                reqAPI.Stocks = Stocks;
                reqAPI.AssistUnits = Listpuass;
                // PresetpriceTable is the price-name table with merged profit columns that
                // GetPTypeInfoById built; on add it is whatever a fresh entity holds.
                reqAPI.PresetpriceTable = Ptype.PresetpriceTable;
                // A failure reported through result.Message is returned to the caller below. An
                // exception thrown by the service goes to the catch instead.
                var result = pTypeAppService.SavePtype(reqAPI);
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // A positive Id means the save succeeded. On add the new row is reloaded to return
                // its generated type ID. A modify returns an empty dictionary.
                if (result.Id > 0)
                {
                    if (mType == 1)
                    {
                        Ptype = GetPTypeInfoById(reqModel.ZTDBName, reqModel.LoginID, result.Id);
                        dic.Add("PID", result.Id.ToString());
                        dic.Add("PTypeID", Ptype.Typeid);
                        dic.Add("CodeStatus", "0");//1.新增失败，是因为编码生成失败
                        dic.Add("ChangeCode", "");//1.自动改变编码后编码变为xxx
                    }
                    //保存商品图片
                    AddImages(reqModel.ZTDBName, PictureType.Goods, mType, result.Id.ToString(), reqModel.ImageList);
                    //缓存基础信息
                    BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", mType.Equals(1) ? result.Id.ToString() : reqModel.PID);
                    // The picture save and the cache refresh above run only after a successful
                    // save. On add they use the new Id as the key, and on modify the request's
                    // PID.
                    return new ExecuteResult(ApiCode.Success, "商品" + info + "成功！", dic);
                }
                // The failure is logged with a millisecond timestamp, and the service's own
                // message is passed back to the caller.
                Logger.Error("商品" + info + "失败！" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                return new ExecuteResult(ApiCode.Error, "商品" + info + "失败," + result.Message, dic);
            }
            catch (Exception e)
            {
                // Logger.Error returns an ID, which is appended to the caller's message when it is
                // non-empty, so the reported failure can be matched to its log entry.
                var errorId = Logger.Error("wlt接口：AddPTypeInfo/ModifyPType ,新增修改商品异常", e);
                return new ExecuteResult(ApiCode.Error, "商品" + info + "调用异常，请确认后重试!" + (errorId.IsNotNullOrWhiteSpace() ? "异常ID：" + errorId : ""));
            }
        }

        /// <summary>
        /// Loads the stored product with its default stocks, plus the price-name table merged with
        /// gross-profit rates. A modify copies many of these fields into the save input, and an add
        /// uses this method to return the new type ID.
        /// </summary>
        private TB_Bas_Ptype GetPTypeInfoById(string ZTDBName, string LoginID, int PID)
        {
            TB_Bas_Ptype Ptype = new TB_Bas_Ptype();
            StringBuilder SqlText = new StringBuilder();
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                SqlText.AppendLine(" SELECT a.PID AS ID,a.typeId,a.ParId,a.BID,a.PyCode,a.UserCode,a.FullName,a.Standard,a.Type,assit.ProducingArea, ");
                SqlText.AppendLine("        a.IfUseEntryCode,a.IfUseGoodsNum,a.IsService,a.CostingMethod,assit.Comment,a.BaseUnitId,a.SaleUnitId, ");
                SqlText.AppendLine("        a.IsOutBuy,a.IsSelfMade,a.IsSubcontract,a.BuyPeriod,a.ProductionPeriod,a.SubcontractPeriod, ");
                SqlText.AppendLine("        a.SubcontractTax,a.WorkBID,a.WID,a.FixedCostPrice,a.ItemTypeId,a.SubcontractPrice,");
                SqlText.AppendLine("        a.BuyUnitId,a.StockUnitId,a.Name,a.WithPic,a.BrandID,a.PCID,a.TurnoverDays,a.ValidDays,a.UsefulLifeDay, ");
                SqlText.AppendLine(" 	   a.BuyTax,a.SaleTax,CAST(assit.Integral AS FLOAT) Integral ");
                SqlText.AppendLine(" FROM dbo.Bas_PType a ");
                SqlText.AppendLine(" LEFT JOIN dbo.Bas_PType_Assist assit ON assit.PID = a.PID ");
                SqlText.AppendLine(" WHERE a.PID = @PID ");
                // The EXISTS clause keeps the product only if its typeId appears in F_TreeP for
                // this user ID. A product outside that set therefore reads as missing and triggers
                // the exception below.
                SqlText.AppendLine("       AND EXISTS(SELECT 1 FROM dbo.F_TreeP(@EID) WHERE TypeId = a.typeId); ");
                var param = new { EID = LoginID, PID = PID };
                Ptype = db.QueryFirstOrDefault<TB_Bas_Ptype>(SqlText.ToString(), param);
                if (Ptype == null) throw new Exception("商品已被删除或不在管辖范围内!");
                //==========查询默认仓库信息 start==========
                SqlText.Clear();
                // The inner join on Bas_Stock drops default-stock rows whose store has no
                // Bas_Stock row, while a missing cargo name falls back to an empty string.
                SqlText.AppendLine(" SELECT pds.SID,pds.KID,pds.CargoID,st.FullName AS KFullName,ISNULL(ct.FullName,'') AS CargoFullName FROM dbo.Bas_PType_DefaultStock pds ");
                SqlText.AppendLine(" INNER JOIN dbo.Bas_Stock st ON st.KID = pds.KID ");
                SqlText.AppendLine(" LEFT JOIN dbo.Bas_CargoType ct ON ct.CargoID = pds.CargoID ");
                SqlText.AppendLine(" WHERE pds.PID =@PID ");
                Ptype.Stocks = db.Query<PTypeDefaultStockEntity>(SqlText.ToString(), new { PID = PID }).ToList();
                //==========查询默认仓库信息 end==========

                //==========查询价格名称 start==========
                var list = db.Select("select ID,FiledName as field,SetName as text,LimitValue from Bas_PriceNameSet ps  where ps.Id between 7 and 19");
                // list1 holds the product's gross-profit rows, one per unit as keyed by its uid
                // column.
                var list1 = db.Select(@"select * from Bas_PType_GrossProfitRate where pid=@PID", new { PID = PID });
                if (list1 != null || list1.Count > 0)
                {
                    // Every price-name row gains one column per gross-profit row. The column is
                    // named by that row's uid plus "profit" and holds that row's value for the
                    // price field. Example: a row with field "PreSalePrice1" and a profit row with
                    // uid 3 gets item["3profit"] set to that profit row's PreSalePrice1.
                    foreach (var item in list)
                    {
                        var valuename = item["field"].ToString();
                        foreach (var item1 in list1)
                        {
                            var valueuid = Convert.ToInt32(item1["uid"]);
                            item[valueuid + "profit"] = item1[valuename];
                        }
                    }
                }
                // The merged rows are converted into PresetpriceTable, which AddPTypeInfo passes
                // back unchanged to the save service.
                Ptype.PresetpriceTable = list.ToHashObjectList(false);
            }

            return Ptype;
        }

        /// <summary>
        /// 修改客户/供货商
        /// </summary>
        public ExecuteResult ModifyBType()
        {
            // Modify reuses the add path with mType 3, which reads the stored assist settings and
            // writes the old code and name into the log.
            return AddBTypeInfo(3);
        }

        /// <summary>
        /// 客户/供货商信息新增/修改
        /// </summary>
        public ExecuteResult AddBTypeInfo(int mType)
        {
            // JSON is parsed outside the try, so malformed input throws out of the method instead
            // of producing the failure result.
            ModifyBTypeModel reqModel = JsonConvert.DeserializeObject<ModifyBTypeModel>(Param.ToString());
            TB_Bas_BType_Assist_Entity Apartotal = new TB_Bas_BType_Assist_Entity();
            string info = "";
            if (mType == 1)
            {
                info = "新增";
                /*-----------------检查类别是否合法-----------------*/
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    try
                    {
                        // On add, Gp_BaseInfoCategoryCheck checks the parent ParID with type "b".
                        // Any exception from it is returned with its message as the error text,
                        // before a log row is written.
                        db.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", new { where = reqModel.ParID, type = "b" });
                    }
                    catch (Exception ex)
                    {
                        return new ExecuteResult(ApiCode.Error, ex.Message.ToString(), new Dictionary<string, string>());
                    }
                }
                /*-----------------检查类别是否合法-----------------*/
            }
            else
            {
                info = "修改"; ;
                // Modify reads the existing assist row so that the collection days, limit settings
                // and reminder days, which the request does not carry, are sent back unchanged. On
                // add Apartotal stays a fresh entity with default values. The BID parse here runs
                // outside the try, so a non-numeric BID throws.
                Apartotal = GetBas_BType_AssistById(int.Parse(reqModel.BID), reqModel.ZTDBName);
            }
            try
            {
                /*-----------------获取数据-----------------*/
                List<ContactsDto> contactsDtos = new List<ContactsDto>();
                ContactsDto item = null;
                /*-----------------获参数-----------------*/
                TelriDor.Web.LoginUserInfo loginInfo = new TelriDor.Web.LoginUserInfo
                {
                    CompanyID = long.Parse(reqModel.CompanyID),
                    UserID = int.Parse(reqModel.LoginID),
                    AccountID = int.Parse(GetAccountID(reqModel.ZTCode)),
                    AccountCode = reqModel.ZTCode,
                    DataBase = reqModel.ZTDBName.Trim(),
                    ConnectionString = ConnectionUtils.GetConnectionString(reqModel.ZTDBName),
                    IsLoginOpManage = false
                };
                // As in the product path, login info is registered through SessionManager before
                // the log write and the service call, and Parse failures land in the catch.
                SessionManager.SetLoginInfo(loginInfo);
                /*-----------------操作日志-----------------*/
                var BaseLogParam = new
                {
                    BaseType = "BType",//类型 
                    DataMode = mType == 3 ? 2 : mType,//操作类型
                    LoginID = reqModel.LoginID,//记录操作用户ID
                    BillID = reqModel.BillID,//传过来的单据ID[如果没有，就自已添加]
                    BaseID = reqModel.BID,//记录修改的ID
                    BaseTypeID = reqModel.BTypeID,//typeid
                    BaseCode = reqModel.BTypeCode,//修改日志
                    BaseName = reqModel.BTypeName,//修改日志
                    Comment = reqModel.Comment//备注
                };
                string BaseLogSql = Bas_BaseInfoLog("BType", mType.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    // The log row goes in before the save, so on modify the INSERT...SELECT still
                    // sees the old code and name.
                    db.Execute(BaseLogSql, BaseLogParam);
                }
                /*-----------------操作日志-----------------*/
                //循环联系人列表，封装联系人数据
                if (reqModel.LinkManList.Count > 0)
                {
                    // Each contact maps as follows: Sex "0" becomes false and any other value
                    // true, and an empty birthday becomes 2000-01-01 so DateTime.Parse always gets
                    // a date. RowNum is parsed into ShowOrder, and a non-numeric RowNum or
                    // birthday throws into the catch. Every contact carries the request BID, which
                    // is empty on add.
                    for (int i = 0; i < reqModel.LinkManList.Count; i++)
                    {
                        item = new ContactsDto();
                        item.ID = reqModel.BID;
                        item.Linkman = reqModel.LinkManList[i].LinkMan;
                        item.LinkSex = reqModel.LinkManList[i].Sex == "0" ? false : true;
                        item.LinkBirthday = DateTime.Parse(string.IsNullOrEmpty(reqModel.LinkManList[i].BirthDay) ? "2000-01-01" : reqModel.LinkManList[i].BirthDay);
                        item.LinkJob = reqModel.LinkManList[i].Job;
                        item.LinkCall = reqModel.LinkManList[i].Call;
                        item.LinkEmail = reqModel.LinkManList[i].Email;
                        item.LinkTel = reqModel.LinkManList[i].Tel;
                        item.LinkMobile = reqModel.LinkManList[i].Mobile;
                        item.LinkPost = reqModel.LinkManList[i].PostCode;
                        item.LinkAddress = reqModel.LinkManList[i].Address;
                        item.LinkComment = reqModel.LinkManList[i].Comment;
                        item.ShowOrder = int.Parse(reqModel.LinkManList[i].RowNum);
                        contactsDtos.Add(item);
                    }
                }


                // The customer/supplier application service performs the save. This method only
                // assembles SaveBtypeInput.
                IBtypeAppService bTypeAppService = Manger.Resolve<IBtypeAppService>();

                //封装逻辑层需要的对象
                var reqAPI = new SaveBtypeInput()
                {
                    BID = int.Parse(string.IsNullOrEmpty(reqModel.BID) ? "0" : reqModel.BID), //客户编码
                    Typeid = reqModel.BTypeID,                      //新增时不传，传空字符串
                    Level = reqModel.Level,                       //新增时不传　由系统生成，传空字符串,
                    IsClient = reqModel.BTypeType == "Customer" ? "1" : "2",                 //客户1 供应商2
                    Usercode = reqModel.BTypeCode,                  //客户编号
                    Fullname = reqModel.BTypeName,                  //客户名称
                    Pycode = reqModel.PyCode,                      //助记符
                    PriceTrackEnable = reqModel.PriceTrack.Equals("1"),             //启政零售价
                    ParId = reqModel.ParID,                  //新增时不传，传空字符串
                    Createdate = DateTime.Now,                    //新增时不传
                    BuyPrice = (int)(BuyPriceTypeEnum)Enum.Parse(typeof(BuyPriceTypeEnum), reqModel.BuyPriceType),//采购价格体系
                    SalePriceType = (int)(SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), reqModel.SalePriceType),//销售价格体系
                    areaid = reqModel.ARID,                        //新增时不传，传空字符串
                    EID = reqModel.EID,                          //专属业务员
                    StopDate = null,                           //不用传 
                    ArLimit = reqModel.Credit.IsNullOrWhiteSpace() ? "-1" : reqModel.Credit,                          //不用传 
                    SaleDiscount = decimal.Parse(string.IsNullOrEmpty(reqModel.SaleDiscount) ? "1" : reqModel.SaleDiscount),  //新增时不传 
                    BuyDiscount = decimal.Parse(string.IsNullOrEmpty(reqModel.BuyDiscount) ? "1" : reqModel.BuyDiscount), //新增时不传 
                    DenominatedID = string.IsNullOrEmpty(reqModel.BID) ? "0" : reqModel.BID, //计价ID目前等于客户ID，如果修改则必须传
                    CID = reqModel.CID,                        //客户类别  新增时不传，传空字符串
                    Tel1 = reqModel.Tel1,
                    Tel2 = reqModel.Tel2,
                    Tel3 = reqModel.Tel3,
                    Fax = reqModel.Fax,
                    Email = reqModel.Email,
                    WebUrl = reqModel.WebSite,
                    PostCode = reqModel.PostCode,
                    WithPic = reqModel.ImageList.Count > 0,
                    Address = (mType == 1) ? reqModel.Address : reqModel.NewAddress,
                    BankAndAcount = reqModel.BankAcount,
                    Bank = reqModel.Bank,
                    BankName = reqModel.BankName,
                    TaxNumber = reqModel.TaxNumber,
                    Comment = reqModel.Comment, //备注
                    Chkfkmonthday = Apartotal.Fkmonthday > 0 ? 1 : 0, //启用收款日期
                    FKMonthday = Apartotal.Fkmonthday, //客户的启用收款日期
                    Chkskmonthday = Apartotal.Skmonthday > 0 ? 1 : 0,//启用付款日期
                    skmonthday = Apartotal.Skmonthday, //客户的启用付款日期
                    CkarlimitTime = Apartotal.Ckarlimittime, //启用限期应收
                    ArlimitTime = Apartotal.ARLimitTime, //客户的限期应收
                    Ckpaymentltime = Apartotal.Ckpaymentltime, //启用限期应付
                    paymentltime = Apartotal.PaymentLTime, //客户的限期应收
                    DZdays = Apartotal.Dzdays, //应收账款短信提醒，客户的应收提醒短信必填字段
                    FKDZdays = Apartotal.Fkdzdays, //供应商的付款短信提醒，修改供应商的时候才添加
                    LtSaleoutsday = null, //客户/供应商的最近一次销售出库日期
                    LtBuyinsday = null, //客户的最近一次采购入库日期
                    LtSaleorderday = null, //客户的最近一次销售订单日期
                    LtBuyorderday = null, //客户的最近一次采购订单日期
                    LtSalertday = null, //客户的最近一次销售退货日期
                    LtBuyrtday = null,//供应商的最近一次采购退货日期
                    LinkManDetails = contactsDtos,  //客户/供应商联系人的集合
                    Name = reqModel.Name,
                    ImportType= 1000
                };
                // The input above maps BTypeType "Customer" to IsClient "1" and anything else to
                // "2". Price-type names go through Enum.Parse, so an unknown name throws. Empty
                // discounts default to 1, an empty Credit becomes "-1", and modify sends
                // NewAddress in place of Address.
                var result = bTypeAppService.Save(reqAPI);
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // This service signals success with the Code text "SUCCESS" rather than a positive
                // Id as the product service does.
                if (result.Code == "SUCCESS")
                {
                    if (mType == 1)
                    {
                        // On add the new record is reloaded only to return its generated TypeId to
                        // the caller.
                        TB_Bas_BType_Entity bas_BType_Entity = GetBas_BTypeById(result.Id, reqModel.ZTDBName);
                        dic.Add("BID", result.Id.ToString());
                        dic.Add("BTypeID", bas_BType_Entity.TypeId);
                        dic.Add("CodeStatus", "0");//1.新增失败，是因为编码生成失败
                        dic.Add("ChangeCode", "");//1.自动改变编码后编码变为xxx
                        // AuditStatus is always "0" from this method, on both add and modify.
                        dic.Add("AuditStatus", "0");//待审核注释：0,1.审核失败（暂无这个属性，返回一个）  
                    }
                    else
                    {
                        dic.Add("AuditStatus", "0");//待审核注释：0,1.审核失败（暂无这个属性，返回一个） 
                    }
                    //保存客户图片
                    AddImages(reqModel.ZTDBName, PictureType.Customer, mType, result.Id.ToString(), reqModel.ImageList);
                    //缓存基础信息
                    BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", mType.Equals(1) ? result.Id.ToString() : reqModel.BID);
                    // Pictures go in as PictureType.Customer for suppliers too, and the cache is
                    // refreshed under "bas_btype" with the new Id on add or the request BID on
                    // modify.
                    return new ExecuteResult(ApiCode.Success, "客户/供货商" + info + "成功！", dic);
                }
                else
                {
                    // A failed save still writes no pictures and refreshes no cache; the service
                    // message is passed through.
                    return new ExecuteResult(ApiCode.Error, "客户/供货商" + info + "失败," + result.Message, dic);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                // Unlike the product path, the full exception text, including the stack trace, is
                // returned in the message.
                return new ExecuteResult(ApiCode.Error, "客户/供货商" + info + "调用异常，请确认后重试," + e.ToString());
            }
        }

        /// <summary>
        /// 获取往来单位基本信息
        /// </summary>
        /// <returns></returns>
        private TB_Bas_BType_Entity GetBas_BTypeById(int bid, string ZTDBName)
        {
            // Returns null when no row has the BID; the caller reads TypeId from the result.
            string sql = "SELECT typeId,parid,[level],soncount,sonnum,UserCode,FullName,[Name],deleted,IsClient,SaleDiscount,BuyDiscount,PyCode,CID,PriceTrackEnable,EID,"
                        + "SalePriceType,BuyPriceType,CanNotModifyPrice,DenominateDID,IsCarrier,WithPic,ARAPExplain,ImportType,IsOutsourcing FROM dbo.Bas_BType WHERE BID =@bid ";
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                return db.QueryFirstOrDefault<TB_Bas_BType_Entity>(sql, new { bid });
            }
        }

        /// <summary>
        /// 获取往来单位辅助信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="ZTDBName"></param>
        /// <returns></returns>
        private TB_Bas_BType_Assist_Entity GetBas_BType_AssistById(int bid, string ZTDBName)
        {
            // Returns null when the BID has no assist row. Only BID-keyed settings are read,
            // including the day and limit fields that a modify copies back.
            string sql = "SELECT BID,ArID,TelAndAddress,PostCode,TaxNumber,BankAndAcount,Comment,CreateDate,Tel1,Tel2,Tel3,Fax,WWW,Bank,BankName,Email,ARLimitTime,paymentLTime,cqdays,chkskmonthday,"
                        + "skmonthday,chkfkmonthday,fkmonthday,dzdays,dzwarningdays,ckarlimittime,ckpaymentltime,fkcqdays,fkdzdays,fkdzwarningdays,stopdate,ltbuyinsday,ltbuyorderday,ltbuyrtday,"
                        + "ltsaleoutsday,ltsaleorderday,ltsalertday,ConsigneeAddress,Consignee,ConsigneeTel,BackLimitDay,BackPercent FROM dbo.Bas_BType_Assist WHERE BID = @bid ";
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                return db.QueryFirstOrDefault<TB_Bas_BType_Assist_Entity>(sql, new { bid });
            }
        }

        /// <summary>
        /// 获取往来单位信控信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="ZTDBName"></param>
        /// <returns></returns>
        private TB_Bas_Btype_Credit_Entity GetBas_Btype_CreditById(int bid, string ZTDBName)
        {
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // Returns the first credit row for the BID, whatever its SID.
                return db.QueryFirstOrDefault<TB_Bas_Btype_Credit_Entity>("SELECT ID,BID,[SID],Credit FROM dbo.Bas_Btype_Credit b WHERE b.BID=@bid", new { bid });
            }
        }

        /// <summary>
        /// 基础资料操作日志(添加，修改)
        /// </summary>
        private string Bas_BaseInfoLog(string BaseType, string DataMode)
        {
            string Sql = "";
            string Table = "";
            // Any BaseType other than "BType" logs against Bas_PType.
            if (BaseType == "BType")
            {
                Table = "Bas_BType";
            }
            else
            {
                Table = "Bas_PType";
            }
            // For a modify ("3") the row copies the current UserCode and FullName of the record
            // matched by typeId as the old values, so it must run before the save. If no record
            // has that typeId, nothing is inserted. Any other mode inserts exactly one row with
            // empty old values.
            if (DataMode == "3")
            {
                Sql = string.Format(@"INSERT INTO dbo.Wlt_Bas_BaseInfoLog
                                            ( BaseType ,DataMode ,LoginID ,BillID ,BaseID ,BaseTypeID ,OldBaseCode ,
                                              OldBaseName ,BaseCode ,BaseName ,CreateTime,Comment
                                            )
                                            SELECT 
                                              @BaseType , -- BaseType - varchar(100)
                                              @DataMode , -- DataMode - int
                                              @LoginID, -- LoginID - int
                                              @BillID , -- BillID - varchar(100)
                                              @BaseID , -- BaseID - bigint
                                              @BaseTypeID , -- BaseTypeID - varchar(100)
                                              UserCode , -- OldBaseCode - varchar(100)
                                              FullName , -- OldBaseName - varchar(200)
                                              @BaseCode , -- BaseCode - varchar(100)
                                              @BaseName , -- BaseName - varchar(200)
                                              CONVERT(VARCHAR(20),GETDATE(),120) , -- CreateTime - varchar(50)
                                              @Comment  -- Comment - varchar(1000)
                                            FROM {0} WHERE typeId=@BaseTypeID;
                                            ", Table);
            }
            else
            {
                Sql = string.Format(@"INSERT INTO dbo.Wlt_Bas_BaseInfoLog
                                            ( BaseType ,DataMode ,LoginID ,BillID ,BaseID ,BaseTypeID ,OldBaseCode ,
                                              OldBaseName ,BaseCode ,BaseName ,CreateTime,Comment
                                            )
                                           VALUES ( 
                                              @BaseType , -- BaseType - varchar(100)
                                              @DataMode , -- DataMode - int
                                              @LoginID, -- LoginID - int
                                              @BillID , -- BillID - varchar(100)
                                              @BaseID , -- BaseID - bigint
                                              @BaseTypeID , -- BaseTypeID - varchar(100)
                                              '' , -- OldBaseCode - varchar(100)
                                              '' , -- OldBaseName - varchar(200)
                                              @BaseCode , -- BaseCode - varchar(100)
                                              @BaseName , -- BaseName - varchar(200)
                                              CONVERT(VARCHAR(20),GETDATE(),120) , -- CreateTime - varchar(50)
                                              @Comment  -- Comment - varchar(1000)
                                             )");

            }
            // The returned text binds @BaseType, @DataMode, @LoginID, @BillID, @BaseID,
            // @BaseTypeID, @BaseCode, @BaseName and @Comment, which both callers supply in their
            // anonymous log parameter.
            return Sql;
        }


        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="pictureType"></param>
        /// <param name="mType"></param>
        /// <param name="ID"></param>
        /// <param name="ImagesList"></param>
        /// <returns></returns>
        public List<string> AddImages(string ZTDBName, PictureType pictureType, int mType, string ID, List<ImageListModel> ImagesList)
        {
            // Returns the new PicIDs in ImagesList order. An empty list does nothing and returns
            // an empty list, so a modify that sends no images leaves the existing pictures
            // untouched.
            List<string> PictureIDs = new List<string>();
            StringBuilder sql = new StringBuilder();
            // Each call builds its own holding-table name with a random suffix, so separate calls
            // normally use different tables.
            string tempTable = "Wlt_Bas_PictureTemp" + GenerateRandomCode(4);

            if (ImagesList.Count > 0)
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                {
                    // The holding table is created even on add, where it stays empty and is
                    // dropped at the end.
                    sql.AppendLine(" IF NOT EXISTS(SELECT 1 FROM sysobjects WHERE type='U' AND id=object_id('" + tempTable + "')) ");
                    sql.AppendLine(" BEGIN ");
                    sql.AppendLine("     CREATE TABLE [dbo].[" + tempTable + "]([Id] [NVARCHAR](400),[IsDefault] [NVARCHAR](400),[PicId] [NVARCHAR](400),[DataVersion] [TIMESTAMP],typetab VARCHAR(10)); ");
                    sql.AppendLine(" END; ");
                    db.Execute(sql.ToString());
                }
                // A modify replaces the first three stored pictures and keeps the rest behind the
                // new ones. Example: five linked pictures; the first three are removed, the other
                // two are copied to the holding table and unlinked, the new images are linked, and
                // the two are relinked. The order becomes new, new, old four, old five.
                if (mType == 3)
                {
                    sql.Clear();
                    if (pictureType == PictureType.Goods)
                    {
                        // If any of this record's pictures is also linked to another product, only
                        // the links of the first three are removed. Otherwise those three pictures
                        // are also deleted from Bas_Picture and Dynamic_PictureWithDB.
                        sql.AppendLine(" IF EXISTS(SELECT 1 FROM dbo.Bas_PType_Picture bpp WHERE EXISTS(SELECT 1 FROM dbo.Bas_PType_Picture WHERE PID = @Id AND PicID = bpp.PicID) AND bpp.PID <> @Id) ");
                        sql.AppendLine(" BEGIN ");
                        sql.AppendLine("     DELETE FROM dbo.Bas_PType_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" END; ");
                        sql.AppendLine(" ELSE ");
                        sql.AppendLine(" BEGIN ");
                        sql.AppendLine(" 	DELETE FROM dbo.Bas_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" 	DELETE FROM dbo.Dynamic_PictureWithDB WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" 	DELETE FROM dbo.Bas_PType_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" END; ");
                        sql.AppendLine(" --将超出三张的图片记录到临时表中 ");
                        // Links remaining after the first three are copied aside, tagged with the
                        // table kind, and then all links for the record are removed.
                        sql.AppendLine(" INSERT INTO dbo." + tempTable + "(Id,IsDefault,PicId,typetab) SELECT PID,IsDefault,PicID,'bas_ptype' FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC; ");
                        sql.AppendLine(" --记录数据到临时表后，删除管家婆的图片信息 ");
                        sql.AppendLine(" DELETE FROM dbo.Bas_PType_Picture WHERE PID = @Id; ");
                    }
                    else
                    {
                        // The customer/supplier branch repeats the same steps on
                        // Bas_BType_Picture, keyed by BID and tagged 'bas_btype'.
                        sql.AppendLine(" IF EXISTS(SELECT 1 FROM dbo.Bas_BType_Picture bpp WHERE EXISTS(SELECT 1 FROM dbo.Bas_BType_Picture WHERE BID = @Id AND PicID = bpp.PicID) AND bpp.BID <> @Id) ");
                        sql.AppendLine(" BEGIN ");
                        sql.AppendLine("     DELETE FROM dbo.Bas_BType_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" END; ");
                        sql.AppendLine(" ELSE ");
                        sql.AppendLine(" BEGIN ");
                        sql.AppendLine(" 	DELETE FROM dbo.Bas_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" 	DELETE FROM dbo.Dynamic_PictureWithDB WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" 	DELETE FROM dbo.Bas_BType_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" END; ");
                        sql.AppendLine(" --将超出三张的图片记录到临时表中 ");
                        sql.AppendLine(" INSERT INTO dbo." + tempTable + "(Id,IsDefault,PicId,typetab) SELECT BID,IsDefault,PicID,'bas_btype' FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC; ");
                        sql.AppendLine(" --记录数据到临时表后，删除管家婆的图片信息 ");
                        sql.AppendLine(" DELETE FROM dbo.Bas_BType_Picture WHERE BID = @Id; ");
                    }
                    using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                    {
                        // The same text ID is bound as @Id in every statement of the batch.
                        db.Execute(sql.ToString(), new { Id = ID });
                    }
                }

                //图片信息
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                {
                    byte[] imgBytes = null;
                    string tablename = "1";
                    string tablename1 = "Dynamic_PictureWithDB";
                    // New image bytes go to the picture table with the highest TableId. With no
                    // Bas_PictureTable rows, TableId "1" and Dynamic_PictureWithDB are used.
                    var DynamicTable = db.SelectFirstRow("SELECT TOP 1 TableId,TableName FROM Bas_PictureTable ORDER BY TableId DESC", null, null, null, CommandType.Text, false);
                    if (DynamicTable != null)
                    {
                        tablename = DynamicTable.GetValue<string>("TableId");
                        tablename1 = DynamicTable.GetValue<string>("TableName");
                    }
                    foreach (var item in ImagesList)
                    {
                        // Invalid Base64 throws a FormatException here. This happens after the
                        // record save has already returned, so the caller's catch reports an error
                        // for a record that was in fact saved.
                        imgBytes = Convert.FromBase64String(item.PicData);
                        MemoryStream stream = new MemoryStream(imgBytes);
                        imgBytes = new BinaryReader(stream).ReadBytes((int)stream.Length);
                        // Length records the Base64 text length, not the byte count: 3 bytes
                        // arrive as 4 characters and give Length 4. PID and BID both hold ID, so
                        // one parameter object serves either link insert. Each file is named by
                        // record kind plus a new GUID.
                        var dic = new
                        {
                            IsDefault = item.IsDefault,
                            Name = item.PicName,
                            FileName = string.Format("{0}_{1}.jpeg", pictureType.Equals(PictureType.Goods) ? "PType" : "BType", Guid.NewGuid()),
                            FilePath = "",
                            ImgType = "jpeg",
                            Length = item.PicData.Length,
                            FolderID = (int)pictureType,
                            Image = imgBytes,
                            TableId = tablename,
                            PID = ID,
                            BID = ID
                        };
                        sql.Clear();
                        sql.AppendLine(" DECLARE @PicID INT; ");
                        sql.AppendLine(" DECLARE @UpdateTime DATETIME = CONVERT(VARCHAR(20),GETDATE(),120); ");
                        sql.AppendLine("  ");
                        sql.AppendLine(" INSERT INTO dbo.Bas_Picture([Name],[FileName],FilePath,ImgType,[Length],FolderID,UpTime,Comment,StorageType,TableID,UpBasID) VALUES  ( @Name ,@FileName ,@FilePath ,@ImgType ,@Length,@FolderID ,@UpdateTime,N'',0 ,@TableId,0); ");
                        // SCOPE_IDENTITY gives the Bas_Picture row just inserted in this batch, so
                        // the blob row and the link below share its PicID.
                        sql.AppendLine(" SET @PicID=SCOPE_IDENTITY(); ");
                        sql.AppendLine("  ");
                        // The blob goes into the chosen storage table, whose name is spliced into
                        // the text. The final SELECT returns the PicID collected into PictureIDs.
                        sql.AppendLine(" INSERT INTO dbo." + tablename1 + " (PicID,Pic,TableID,UpTime) VALUES ( @PicID,@Image,1,@UpdateTime); ");
                        sql.AppendLine("  ");
                        if (pictureType.Equals(PictureType.Goods))
                        {
                            sql.AppendLine(" INSERT INTO dbo.Bas_PType_Picture (PID,IsDefault,PicID) VALUES ( @PID,@IsDefault,@PicID); ");
                        }
                        else
                        {
                            sql.AppendLine(" INSERT INTO dbo.Bas_BType_Picture (BID,IsDefault,PicID) VALUES ( @BID,@IsDefault,@PicID); ");
                        }
                        sql.AppendLine(" SELECT @PicID AS PicID; ");
                        // Each image is a separate batch on one context, so an exception partway
                        // leaves the earlier images stored.
                        int picId = db.QueryFirstOrDefault<int>(sql.ToString(), dic);
                        PictureIDs.Add(picId.ToString());
                    }
                }

                //恢复原有图片信息并删除临时表
                sql.Clear();
                // On modify the links held aside are restored after the new ones, which puts the
                // new pictures first by _ID.
                if (pictureType.Equals(PictureType.Goods))
                {
                    if (mType == 3)
                    {
                        sql.AppendLine(" INSERT INTO dbo.Bas_PType_Picture( PID, IsDefault, PicID ) ");
                        sql.AppendLine(" SELECT id,IsDefault,PicID FROM dbo." + tempTable + " WHERE typetab='bas_ptype'; ");
                    }
                }
                else
                {
                    if (mType == 3)
                    {
                        sql.AppendLine(" INSERT INTO dbo.Bas_BType_Picture(BID, IsDefault, PicID ) ");
                        sql.AppendLine(" SELECT id,IsDefault,PicID FROM dbo." + tempTable + " WHERE typetab='bas_btype'; ");
                    }
                }
                // The holding table is dropped only if it exists, so the batch also runs cleanly
                // on add, where nothing was restored.
                sql.AppendLine(" IF EXISTS(SELECT 1 FROM sysobjects WHERE type='U' AND id=object_id('" + tempTable + "')) ");
                sql.AppendLine(" BEGIN ");
                sql.AppendLine(" DROP TABLE dbo." + tempTable + "; ");
                sql.AppendLine(" END; ");
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                {
                    db.Execute(sql.ToString());
                }
            }
            return PictureIDs;
        }

        /// <summary>
        /// 获取客户签到日志列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBTypeVisitDataList()
        {
            try
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                /*----Body列表----*/
                IList<GetBTypeVisitDataBodyList> BodyList = new List<GetBTypeVisitDataBodyList>();
                GetBTypeVisitDataListReqModel reqModel = JsonConvert.DeserializeObject<GetBTypeVisitDataListReqModel>(Param.ToString());
                // The query binds only @BID and @RALVORIAMode; paging happens in memory
                // afterwards.
                var SqlParams = new
                {
                    BID = reqModel.BID,
                    RALVORIAMode = reqModel.RALVORIAMode,
                    Page = reqModel.Page
                };
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    // Returns one row per sign-in record (DataType=1) of the BID. Sign-in and
                    // sign-out coordinates come from detail rows with SignType 1 and 2 in the
                    // requested mode, and missing sign-out values become empty strings. The
                    // employee is joined only when not deleted.
                    var SqlText = $@"
                                SELECT WML.BillID,WML.LoginID UserID,E.UserCode,E.FullName UserName,CONVERT(VARCHAR(20),WML.SignTime,120) SignTime,
                                WMLD.Longitude,WMLD.Latitude,WMLD.Accuracy,WML.SignAddress Address,WML.SignComment as Comment,WML.ImageCount,WML.SignOutTime,
                                ISNULL(WMLDT.Longitude,'') SignOutLongitude,ISNULL(WMLDT.Latitude,'') SignOutLatitude,ISNULL(WMLDT.Accuracy,'') SignOutAccuracy,
                                WML.SignOutAddress,WML.SignOutComment,WML.StayTime
                                FROM dbo.Wlt_Main_LocationData WML
                                LEFT JOIN Wlt_Main_LocationDetail WMLD ON WMLD.BillID = WML.BillID AND WMLD.RALVORIAMode=@RALVORIAMode AND WMLD.SignType=1
                                LEFT JOIN Wlt_Main_LocationDetail WMLDT ON WMLDT.BillID = WML.BillID AND WMLDT.RALVORIAMode=@RALVORIAMode AND WMLDT.SignType=2
                                LEFT JOIN dbo.Bas_Employee E ON WML.LoginID=E.EID AND E.Deleted=0
                                WHERE WML.DataType=1 AND WML.BID=@BID ";
                    DataTable dt = db.QueryDataTable(SqlText, SqlParams);
                    if (dt.Rows.Count > 0)
                    {
                        // VisitCount is the total before paging, so the client can size its pages.
                        string Count = dt.Rows.Count.ToString();
                        if (!string.IsNullOrEmpty(reqModel.Page) && reqModel.Page != "0")
                        {
                            // GetPageTable takes a zero-based page index, so Page "1" asks for
                            // index 0. Page "0" or empty returns every row.
                            dt = GetPageTable(dt, int.Parse(reqModel.Page) - 1);
                        }
                        foreach (DataRow row in dt.Rows)
                        {
                            // For each visit row, the second query below gathers the images of
                            // that visit's BillID.
                            var SqlParams2 = new { billid = row["BillID"].ToString() };
                            //图片列表
                            SqlText = $@"
                                            SELECT IBB.ImageTypeID,IT.ImageTypeCode,IT.ImageTypeName,IBB.ImageFile,IBB.SortNum,IT.SortNum ITSortNum 
                                            INTO #Wlt_Photo_ImageList
                                            FROM dbo.Wlt_Main_ImageBillIndex IBI
                                            INNER JOIN dbo.Wlt_Main_ImageBillBody IBB ON IBB.BillID = IBI.BillID
                                            LEFT JOIN dbo.Wlt_Bas_ImageType IT ON IT.ImageTypeID = IBB.ImageTypeID AND IT.Deleted=0
                                            WHERE IBI.BillID=@billid
                                            ORDER BY IBB.SortNum;
                                            
                                            SELECT DISTINCT T.ImageTypeID, T.ImageTypeCode, T.ImageTypeName, LEFT(T.ImageFiles,LEN(T.ImageFiles)-1) ImageFiles
                                            FROM (
                                                SELECT	WPI.ImageTypeID, WPI.ImageTypeCode, WPI.ImageTypeName,
                                                        ImageFiles = (  SELECT	ISNULL(WP.ImageFile,'')+','
                                            		                            FROM	#Wlt_Photo_ImageList WP
                                            		                            WHERE	WP.ImageTypeID = WPI.ImageTypeID AND WP.ImageTypeCode = WPI.ImageTypeCode AND WP.ImageTypeName = WPI.ImageTypeName
                                            		                            ORDER BY WP.SortNum	
                                            		                            FOR XML	PATH('') )
                                                FROM	#Wlt_Photo_ImageList WPI
                                            ) T;
                                            DROP TABLE #Wlt_Photo_ImageList; ";
                            List<LegWorkImageModel> data_list = db.Query<LegWorkImageModel>(SqlText, SqlParams2).ToList();

                            if (dt.Rows.Count > 0)
                            {
                                // DataRow lookups ignore case when the names are unambiguous, so
                                // "billid" and "usercode" read the BillID and UserCode columns.
                                BodyList.Add(new GetBTypeVisitDataBodyList()
                                {
                                    BillID = row["billid"].ToString(),
                                    UserID = row["userid"].ToString(),
                                    UserCode = row["usercode"].ToString(),
                                    UserName = row["username"].ToString(),
                                    SignTime = row["SignTime"].ToString(),
                                    Longitude = row["Longitude"].ToString(),
                                    Latitude = row["Latitude"].ToString(),
                                    Accuracy = row["Accuracy"].ToString(),
                                    Address = row["Address"].ToString(),
                                    Comment = row["comment"].ToString(),
                                    ImageCount = row["ImageCount"].ToString(),
                                    SignOutTime = row["SignOutTime"].ToString(),
                                    SignOutLongitude = row["SignOutLongitude"].ToString(),
                                    SignOutLatitude = row["SignOutLatitude"].ToString(),
                                    SignOutAccuracy = row["SignOutAccuracy"].ToString(),
                                    SignOutAddress = row["SignOutAddress"].ToString(),
                                    SignOutComment = row["signoutcomment"].ToString(),
                                    StayTime = row["StayTime"].ToString(),
                                    ImageDataList = data_list
                                });
                            }
                        }
                        // When no visits match, neither VisitCount nor BodyList is added, and
                        // Success carries an empty dictionary.
                        dic.Add("VisitCount", Count);
                        dic.Add("BodyList", BodyList);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", dic);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询数据失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 通过Pid获取多张商品批量获取图片
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBatchPTypeImage()
        {
            List<Dictionary<string, object>> BodyListImage = new List<Dictionary<string, object>>();
            Dictionary<string, object> BodyImage = new Dictionary<string, object>();
            GetBatchPTypeImageModel reqModel = JsonConvert.DeserializeObject<GetBatchPTypeImageModel>(Param.ToString());
            // The PIDs arrive as one comma-separated string. Each piece becomes one entry in the
            // response, empty pieces included.
            string[] PIDs = reqModel.PIDs.Split(',');
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(reqModel.ZTDBName))
                {
                    for (int i = 0; i < PIDs.Length; i++)
                    {
                        BodyImage = new Dictionary<string, object>();
                        BodyImage.Add("PID", PIDs[i].ToString());
                        string IfFirstImage = "";
                        // FirstImage "1" limits each product to pictures flagged IsDefault=1;
                        // otherwise all its pictures are returned, with no TOP limit.
                        if (reqModel.FirstImage == "1")
                        {
                            IfFirstImage = " and bpic.IsDefault=1 ";
                        }
                        var SqlParams = new { PID = PIDs[i].ToString() };
                        string SqlText = $@"SELECT CAST( bpic.PicID as varchar(50)) PicID,CAST(bpic.IsDefault as varchar(50)) IsDefault,CAST(bp.Name as varchar(1000)) AS PicName,CAST(bp.[FileName] as VARCHAR(1000)) AS [FileName],CAST(bp.[FilePath] as varchar(1000)) AS [FilePath],bpDB.Pic AS PicData 
                                  FROM Bas_PType_Picture bpic
                                  LEFT JOIN Bas_Picture bp ON bp.PicID=bpic.PicID
                                  LEFT JOIN Dynamic_PictureWithDB bpDB ON bpDB.PicID=bp.PicID
                                  WHERE PID=@PID {IfFirstImage} ";
                        // This first query only decides whether the product has pictures. The same
                        // text then runs again through db.Select to build the returned data.
                        DataTable dt = db.QueryDataTable(SqlText.ToString(), SqlParams);
                        if (dt.Rows.Count > 0)
                        {
                            BodyImage.Add("ImageData", db.Select(SqlText, SqlParams, null, 120, CommandType.Text, false));
                        }
                        else
                        {
                            BodyImage.Add("ImageData", new DataTable());
                        }
                        BodyListImage.Add(BodyImage);
                    }
                }
                // The list holds one dictionary per requested PID, in request order, each with PID
                // and ImageData keys.
                return new ExecuteResult(ApiCode.Success, "查询成功！", BodyListImage);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }


        }
    }
}
