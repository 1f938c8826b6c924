/*
 * Runs read-only queries for products, trading units and serial numbers. Invoke picks one handler
 * from the requested method name. Each handler deserializes Param into its own input model and
 * resolves IDbContextFactory through Manger. It then builds a context for the database named by
 * ZTDBName, runs SQL text or stored procedures, and wraps the rows in an ExecuteResult. Exceptions
 * raised inside each handler's try block are logged by message through Logger and turned into an
 * error result with a generic failure text. Exceptions raised before that block still reach the
 * caller, such as a deserialization failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Galbenia.Dependency;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Output.MainData;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.DbConnection;
using Newtonsoft.Json;
using TelriDor.VelraLia.Dto.Input.MainData;

namespace TelriDor.VelraLia.Invoker.MainData
{
    /// <summary>
    /// Holds no state of its own; MethodName, Param and Logger used below come from BasicInvoker.
    /// </summary>
    public class MainDataApiInvoker : TelriDor.VelraLia.Invoker.Basic.BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Hands the service type, method name and parameter object unchanged to the base
        /// constructor.
        /// </summary>
        public MainDataApiInvoker(Type serviceType, string methodName , object param)
          : base(serviceType, methodName, param)
        {
        }

        /// <summary>
        /// The match ignores case because the name is lower-cased first, so "GetBTypeApArTotal" and
        /// "getbtypeaprtotal"-style spellings of a listed name both route. A name that matches no
        /// case returns the preset error result.
        /// </summary>
        public ExecuteResult Invoke()
        {                                   
            // Preset outcome returned unchanged when no case matches, carrying an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            switch (this.MethodName.ToLower())
            {
                case "getptypepriceplan":
                    result = this.GetPTypePricePlan();//采购价格策略
                    break;
                case "getbatchptypecolligatedata":
                    result = this.GetBatchPTypeColligateData();//获取商品综合信息（批量）
                    break;
                case "getbtypeapartotal":
                    result = this.GetBTypeApArTotal();//获取往来单位应付预付应收预收（批量）            
                    break;
                case "getptypegoodsnumber":
                    result = this.GetPTypeGoodsNumber();//(货品序列号：获取某具体商品的序列号)
                    break;
                case "getptypebyserial":
                    result = this.GetPTypeBySerial();//(货品序列号：货品序列号查询)
                    break;
                case "getbatchptypebasedata":
                    result = this.GetBatchPTypeBaseData();//：货品基本信息批量获取
                    break;
            }

            return result;
        }

        #region wlt_Audit系统，获取采购价格策略

        /// <summary>
        /// 采购价格策略(wlt_Audit)
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetPTypePricePlan()
        {
            // Runs Wlt_Web_GetPTypePricePlan once per comma-separated PID, with the same filter
            // values each time. Every returned row's eight columns are copied as strings into one
            // flat list, stored under "UnitTrackData". Rows keep the input PID order, and a PID
            // with no rows adds nothing. For example, PIDs "10,11" makes two procedure calls and
            // concatenates their rows.
            var apiResult = new Dictionary<string, dynamic>();
            IList<GetPTypePricePlanBackModel> DataList = new List<GetPTypePricePlanBackModel>();
            GetPTypePricePlanBackModel getPTypePricePlanBackModel = null;
            // Deserialization sits before the try block, so malformed JSON in Param reaches the
            // caller as an exception instead of an error result.
            GetPTypePricePlanModel inputPara = JsonConvert.DeserializeObject<GetPTypePricePlanModel>(Param.ToString());

            //【1】参数检验基础处理
            if (inputPara.SID.IsNullOrWhiteSpace()) { inputPara.SID = "2"; }

            try
            {

                var dbContextFactory = Manger.Resolve<IDbContextFactory>();
                // Split keeps empty entries, so "5,,6" yields three PIDs with an empty middle one.
                // A null PIDs throws inside the try and is reported as a query failure.
                string[] pids = inputPara.PIDs.Split(',');
                // The context is disposed when the using block ends, including when a query
                // throws.
                using (var dbContext = dbContextFactory.CreateString(inputPara.ZTDBName))
                {
                    for (int i = 0; i < pids.Length; i++)
                    {
                        // Property names of this anonymous object bind to the @-named parameters
                        // in the statement below.
                        var param = new
                        {
                            SID = inputPara.SID,
                            CID = inputPara.CID,
                            PID = pids[i],

                            DealBID = inputPara.DealBID,//往来单位
                            BillType = inputPara.BillType,
                            GridType = inputPara.GridType,
                            TrackMode = inputPara.TrackMode,//价格浏览方式
                            BTypeFlag = inputPara.BTypeFlag,
                            BID = inputPara.BID
                        };
                        // string.Format with no arguments returns the text unchanged; every value
                        // reaches the procedure as a bound parameter.
                        string strSql = string.Format(" exec Wlt_Web_GetPTypePricePlan @SID=@SID,@CID=@CID,@PID=@PID,@DealBID=@DealBID,@BillType=@BillType,@GridType=@GridType,@TrackMode=@TrackMode,@BTypeFlag=@BTypeFlag,@BID=@BID");
                        var PricePlanList = dbContext.QueryDataTable(strSql.ToString(), param);
                        // Columns are read by name, and a missing column throws and is caught
                        // below. A DBNull value becomes an empty string through ToString.
                        if (PricePlanList.Rows.Count > 0)
                        {
                            for (int j = 0; j < PricePlanList.Rows.Count; j++)
                            {
                                // A new model per row keeps list entries from sharing one
                                // instance.
                                getPTypePricePlanBackModel = new GetPTypePricePlanBackModel();
                                getPTypePricePlanBackModel.PID = PricePlanList.Rows[j]["PID"].ToString();
                                getPTypePricePlanBackModel.UID = PricePlanList.Rows[j]["UID"].ToString();
                                getPTypePricePlanBackModel.UnitPrice = PricePlanList.Rows[j]["UnitPrice"].ToString();
                                getPTypePricePlanBackModel.Discount = PricePlanList.Rows[j]["Discount"].ToString();
                                getPTypePricePlanBackModel.DiscountPrice = PricePlanList.Rows[j]["DiscountPrice"].ToString();
                                getPTypePricePlanBackModel.TaxPrice = PricePlanList.Rows[j]["TaxPrice"].ToString();
                                getPTypePricePlanBackModel.TaxRate = PricePlanList.Rows[j]["TaxRate"].ToString();
                                getPTypePricePlanBackModel.TrackTime = PricePlanList.Rows[j]["TrackTime"].ToString();
                                DataList.Add(getPTypePricePlanBackModel);
                            }

                        }
                    }
                    // Added once after all PIDs, so the key is present with an empty list when
                    // nothing matched.
                    apiResult.Add("UnitTrackData", DataList);
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", apiResult);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack trace is dropped.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion
        #region wlt_Audit系统，获取商品综合信息（批量）

        /// <summary>
        /// 商品基础信息批量获取(wlt_Audit)
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBatchPTypeColligateData()
        {
            // Builds one dictionary per comma-separated PID and returns them in input order. Each
            // holds PID and PriceValue from the base query, CostPriceData, StockData and
            // ImageData, each filled only when its Has* flag asks for it. When the base query
            // returns no rows, the PID and PriceValue keys are absent. The other three keys are
            // always added.
            List<Dictionary<string, dynamic>> apiResultList = new List<Dictionary<string, dynamic>>();
            Dictionary<string, dynamic> apiResult = new Dictionary<string, dynamic>();
            GetBatchPTypeColligateDataModel inputPara = JsonConvert.DeserializeObject<GetBatchPTypeColligateDataModel>(Param.ToString());
            //【1】参数检验基础处理
            string strSql_Where = " 1=1 ";
            // Blank SID falls back to "2" before any statement is built.
            if (inputPara.SID.IsNullOrWhiteSpace())
            {
                inputPara.SID = "2";
            }
            // PriceType ends up inside the SQL text as a column expression, not as a bound value;
            // null or empty becomes "0".
            var PriceType = string.IsNullOrEmpty(inputPara.PriceType) ? "0" : inputPara.PriceType;//0是零售价(客户获取销售价) 1是采购价(供应商获取采购价)
            // Only one or more word characters, dots and square brackets are accepted. For
            // example, "bpp.UnitRate" passes, while anything containing a space, comma or operator
            // is replaced by "0".
            if (!Regex.IsMatch(PriceType, @"^[\w\.\[\]]+$"))
            {
                PriceType = "0";
            }
            // Binds the raw inputPara.PriceType; the checked local value reaches the SQL only
            // through priceValue.
            var param = new
            {
                LoginID = inputPara.LoginID,
                SID = inputPara.SID,
                KID = inputPara.KID,
                PIDs = inputPara.PIDs,
                PriceType = inputPara.PriceType
            };
            // Same split as elsewhere: empty entries are kept, and a null PIDs throws before the
            // try block.
            string[] pids = inputPara.PIDs.Split(',');
            string priceValue = "";//获取价格语句
            // Only the exact string "0" suppresses prices; null or any other value selects the
            // PriceType column.
            if (inputPara.HasPriceData == "0")
            {
                priceValue = " '0' as PriceValue ";//不获取价格
            }
            else
            {
                // With PriceType "bpp.UnitRate" this yields " CAST(bpp.UnitRate AS VARCHAR(500))
                // PriceValue ", so the price always comes back as text.
                priceValue = " CAST(" + PriceType + " AS VARCHAR(500)) PriceValue ";//获取价格
            }
            string strWhereSql = "";//条件语句

            // "0" joins only the base-unit price row. Otherwise every unit row joins, ORDER BY
            // UnitRate DESC puts the largest rate first, and only row 0 is read below.
            if (inputPara.BigUnitPrice == "0")//根据单位倍数获取价格
            {
                strWhereSql = " AND bpp.IsBaseUnitID=1 ";
            }

            //获取库存语句


            if (!string.IsNullOrEmpty(inputPara.KID))
            {
                // Starting from " 1=1 " lets this clause always begin with "and". The filter
                // applies only to the InstantStock subquery, whose stock table uses the gs alias.
                strSql_Where += " and gs.KID=@KID";
            }


            try
            {
                // Resolved inside the try block, so a failed resolve is reported as a query
                // failure.
                var dbContextFactory = Manger.Resolve<IDbContextFactory>();
                using (var dbContext = dbContextFactory.CreateString(inputPara.ZTDBName))
                {
                    for (int i = 0; i < pids.Length; i++)
                    {
                        // A fresh dictionary per PID is needed because Add throws on a key that is
                        // already present.
                        apiResult = new Dictionary<string, dynamic>();//每一个商品存储一个PID,PriceValue
                        // Shared values plus the current PID; this one object feeds the base,
                        // stock and image queries alike.
                        var pidParam = new
                        {
                            param.LoginID,
                            param.SID,
                            param.KID,
                            param.PIDs,
                            param.PriceType,
                            PID = pids[i]
                        };
                                                                      //商品信息
                        string strCommonSql = string.Format(@"SELECT TypeId as PTypeId,ParId,CAST( bp.PID AS VARCHAR(50)) AS PID, " + priceValue + @" FROM dbo.Bas_PType bp 
                                        LEFT JOIN Bas_PType_Price bpp ON bp.PID=bpp.PID
                                        WHERE bp.PID =@PID {0} ORDER BY bpp.UnitRate DESC ;", strWhereSql);
                        // {0} takes the base-unit filter chosen above, so the row order and row
                        // count depend on BigUnitPrice.
                        var result = dbContext.QueryDataTable(strCommonSql.ToString(), pidParam);
                        // Zero rows leaves these two keys out. The later ParId check also tests
                        // the row count, so an empty result does not throw there.
                        if (result.Rows.Count > 0)
                        {
                            apiResult.Add("PID", result.Rows[0]["PID"].ToString());
                            apiResult.Add("PriceValue", result.Rows[0]["PriceValue"].ToString());
                        }

                        // Stays an empty list unless HasCostPriceData is exactly "1", so the key
                        // is always present.
                        List<PriceKeyValueModel> CostPriceDataList = new List<PriceKeyValueModel>();//成本价格数组
                        if (inputPara.HasCostPriceData == "1")
                        {
                            // Three rows via UNION ALL. CostPrice is the stock costtotal sum
                            // divided by the qty sum, rounded by F_RoundPrice, and 0 when the qty
                            // sum is zero; for example, qty 4 and costtotal 10 give 2.5 before
                            // rounding. RecBuyPrice and ReferCostPrice come from the base-unit
                            // price row.
                            strCommonSql = @"SELECT PriceType = 'CostPrice',PriceValue =CAST(ISNULL(CASE WHEN SUM(gs.qty)=0 THEN 0 ELSE dbo.F_RoundPrice((sum(gs.costtotal) / SUM(gs.qty))) END,0) AS DECIMAL(28,8)) FROM dbo.Main_GoodsStocks gs WHERE PID = @PID AND KID = @KID
                                    UNION ALL
                                    SELECT PriceType = 'RecBuyPrice',PriceValue = CAST(pp.RecAmgSTypeBuyPrice AS VARCHAR(50)) FROM dbo.Bas_PType_Price pp WHERE pp.PID = @PID AND IsBaseUnitID = 1
                                    UNION ALL
                                    SELECT PriceType = 'ReferCostPrice',PriceValue = CAST(pp.ReferCostPrice AS VARCHAR(50)) FROM dbo.Bas_PType_Price pp WHERE pp.PID = @PID AND IsBaseUnitID = 1 ";
                            // A blank KID binds as "0" here. Rows map onto PriceKeyValueModel by
                            // the PriceType and PriceValue column names.
                            CostPriceDataList = dbContext.Query<PriceKeyValueModel>(strCommonSql, new { PID = pids[i], KID = inputPara.KID.IsNullOrWhiteSpace() ? "0" : inputPara.KID }).ToList();
                        }
                        apiResult.Add("CostPriceData", CostPriceDataList);


                        // An empty model is returned when stock is not requested or the query
                        // yields no rows.
                        StockDataBackModel StockDataModel = new StockDataBackModel();
                        //库存相关
                        if (inputPara.HasStockData == "1")
                        {
                            // Only the exact value "InstantStock" takes this branch, which sums
                            // stock per PID against the base unit. A negative quantity gets a '-'
                            // prefix on the Wlt_F_GetCustomAssist text. Any other value uses the
                            // virtual stock procedure.
                            if (inputPara.StockType == "InstantStock")
                            {
                                strCommonSql = string.Format(
                                @"                                   
                                    SELECT CAST(pu.UID as VARCHAR(50)) AS UID,CAST(pu.FullName as VARCHAR(50)) AS BaseUnitName, CAST(isnull(gs.Qty,0) as VARCHAR(50))as BaseQty,
                                    CASE WHEN GS.Qty<0 THEN '-'+CAST(dbo.Wlt_F_GetCustomAssist(GS.PID,GS.Qty) as varchar(100)) ELSE CAST(dbo.Wlt_F_GetCustomAssist(GS.PID,GS.Qty) as varchar(100)) END AuxUnitQty
                                    FROM dbo.Bas_PType_Unit_Assist pus
                                    LEFT JOIN
                                    (
                                    SELECT SUM(Qty) Qty,PID FROM Main_GoodsStocks gs where {0} GROUP BY PID
                                    )  gs ON gs.PID=pus.PID  
                                    LEFT JOIN Bas_PType_Unit pu ON pu.UId=pus.UId
                                    WHERE  pus.PID=@PID  AND pus.IsBaseUnit=1 ", strSql_Where);
                            }
                            else
                            {
                                // Default formula, with nulls counted as zero: qty 10, buyorderqty
                                // 5, saleorderqty 3, rqty 0 and cqty 2 give 10 + 5 − 3 + 0 − 2 =
                                // 10.
                                var statement = "isnull(qty,0)+isnull(buyorderqty,0)-isnull(saleorderqty,0)+isnull(rqty,0)-isnull(cqty,0)";
                                // A non-blank 'virtualqtysql' value in Sys_UserConfig replaces the
                                // default formula text.
                                var virtualqtyInfo = dbContext.SelectFirstRow("SELECT Value FROM Sys_UserConfig WHERE ConfigName='virtualqtysql'");
                                if (virtualqtyInfo.GetValue<string>("value").IsNotNullOrWhiteSpace())
                                {
                                    statement = virtualqtyInfo.GetValue<string>("value");
                                }
                                // ParId from the base query's first row is used when present;
                                // otherwise the literal '00000' is passed. Both statements embed
                                // the formula text inside N'...'.
                                if (result.Rows.Count > 0 && result.Rows[0]["ParId"].ToString().IsNotNullOrWhiteSpace())
                                {
                                    // @p20 is declared only to receive the StockColumnCount
                                    // output, which is not read back. Paging is fixed at page 1
                                    // with 10 rows.
                                    strCommonSql = string.Format(
                                    @"declare @p20 int
                                                      set @p20=1
                                                      exec Wlt_Web_VirtualStockStatus @OperatorID=@LoginID,@PID=@PID,@Parid=N'" + result.Rows[0]["ParId"].ToString() + "',@KID=@KID,@EntryCode=N'',@Standard=N'',@Type=N'',@Area=N'',@UserCode=N'',@FullName=N'',@SID=@SID,@virtualqtysql=N'" + statement + "',@unitconvert=N'3',@PCID=N'',@showstop=1,@showzeroqty=1,@BrandID=N'',@OrderBy=N'',@PageNo=1,@PageSize=10,@StockColumnCount=@p20 output\r\n                                                      ");
                                }
                                else
                                {
                                    strCommonSql = string.Format(
                                    @"declare @p20 int
                                                      set @p20=1
                                                      exec Wlt_Web_VirtualStockStatus @OperatorID=@LoginID,@PID=@PID,@Parid=N'00000',@KID=@KID,@EntryCode=N'',@Standard=N'',@Type=N'',@Area=N'',@UserCode=N'',@FullName=N'',@SID=@SID,@virtualqtysql=N'" + statement + "',@unitconvert=N'3',@PCID=N'',@showstop=1,@showzeroqty=1,@BrandID=N'',@OrderBy=N'',@PageNo=1,@PageSize=10,@StockColumnCount=@p20 output\r\n                                                      ");
                                }

                            }
                            // The same pidParam supplies LoginID, PID, KID and SID to whichever
                            // statement was built.
                            result = dbContext.QueryDataTable(strCommonSql.ToString(), pidParam);
                            if (result.Rows.Count > 0)
                            {
                                // The whole result table is handed to
                                // BasicInvoker.DataTableConverter to produce the stock model.
                                StockDataModel = Basic.BasicInvoker.DataTableConverter<StockDataBackModel>(result);
                            }
                        }
                        apiResult.Add("StockData", StockDataModel);

                        // Only "0" returns an empty DataTable; any other value, null included,
                        // runs the picture queries.
                        if (inputPara.HasImageData == "0")
                        {
                            apiResult.Add("ImageData", new DataTable());
                        }
                        else
                        {
                            //图片相关
                            string firstImageSql = "";
                            // "1" narrows the final query to pictures flagged IsDefault.
                            if (inputPara.FirstImage == "1")
                            {
                                firstImageSql = " and bpic.IsDefault=1 ";
                            }
                            // Lists the distinct storage table names that hold this PID's
                            // pictures; a picture without a table row yields a null name.
                            strCommonSql = string.Format(@"SELECT bpt.TableName FROM Bas_PType_Picture bbp
                                                LEFT JOIN Bas_Picture bp ON bbp.PicID = bp.PicID
                                                LEFT JOIN Bas_PictureTable bpt ON bp.TableID=bpt.TableId
                                                WHERE bbp.PID=@PID GROUP BY bpt.TableName");
                            result = dbContext.QueryDataTable(strCommonSql.ToString(), pidParam);
                            // Used when no table names come back.
                            string dynamicTable = "Dynamic_PictureWithDB";
                            if (result.Rows.Count > 0)
                            {
                                // One name is used directly. Several names become a derived table:
                                // names T1 and T2 give "( SELECT PicID,Pic,TableID,UpTime FROM T1
                                // UNION ALL  SELECT PicID,Pic,TableID,UpTime FROM T2 )".
                                if (result.Rows.Count == 1)
                                {
                                    dynamicTable = result.Rows[0]["TableName"].ToString();
                                }
                                else
                                {
                                    dynamicTable = "(";
                                    int addTable = 0;
                                    for (int j = 0; j < result.Rows.Count; j++)
                                    {
                                        // addTable counts the tables already appended, so only the
                                        // first one omits UNION ALL.
                                        if (addTable == 0)
                                        {
                                            dynamicTable = dynamicTable + " SELECT PicID,Pic,TableID,UpTime FROM " + result.Rows[j]["TableName"].ToString();
                                        }
                                        else
                                        {
                                            dynamicTable = dynamicTable + " UNION ALL  SELECT PicID,Pic,TableID,UpTime FROM " + result.Rows[j]["TableName"].ToString();
                                        }
                                        addTable++;
                                    }
                                    dynamicTable += " )";
                                }
                            }
                            // {1} is the table or derived table aliased bpDB, and supplies the
                            // picture bytes as PicData. {0} is the optional default-picture
                            // filter.
                            strCommonSql = string.Format(@"SELECT CAST( bpic.PicID as varchar(50)) PicID,CAST(bpic.IsDefault as varchar(50)) IsDefault,CAST(bp.Name as varchar(1000)) AS PicName,CAST(bp.[FileName] as VARCHAR(1000)) AS [FileName],CAST(bp.[FilePath] as varchar(1000)) AS [FilePath],bpDB.Pic AS PicData 
                                  FROM Bas_PType_Picture bpic
                                  LEFT JOIN Bas_Picture bp ON bp.PicID=bpic.PicID
                                  LEFT JOIN {1} bpDB ON bpDB.PicID=bp.PicID
                                  WHERE PID=@PID {0} ", firstImageSql, dynamicTable);

                            // This run only tests for rows.
                            result = dbContext.QueryDataTable(strCommonSql.ToString(), pidParam);
                            if (result.Rows.Count > 0)
                            {
                                // The same text and parameters run a second time through Select,
                                // with timeout 120, and that second result is what gets stored.
                                apiResult.Add("ImageData", dbContext.Select(strCommonSql, pidParam, commandType: CommandType.Text, timeout: 120));
                            }
                            else
                            {
                                apiResult.Add("ImageData", new DataTable());

                            }
                        }
                        // Every PID gets an entry, even one for which no query returned data.
                        apiResultList.Add(apiResult);

                    }

                }
                // Any exception in any PID discards all collected entries and returns only the
                // error.
                return new ExecuteResult(ApiCode.Success, "查询成功！", apiResultList);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion

        #region wlt_Audit系统，获取往来单位应付预付应收预收（批量）

        /// <summary>
        /// 获取往来单位应付预付应收预收（批量）(wlt_Audit)
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBTypeApArTotal()
        {
            // Fetches receivable and payable totals for every requested BID in one query. Only
            // BIDs that have a Main_BType_ARAPTotal row for the SID come back. A success result is
            // returned even when the list is empty.
            IList<GetBTypeApArTotalBackModel> result = new List<GetBTypeApArTotalBackModel>();
            GetBTypeApArTotalModel inputPara = JsonConvert.DeserializeObject<GetBTypeApArTotalModel>(Param.ToString());
            //【1】参数检验基础处理

            if (inputPara.SID.IsNullOrWhiteSpace())
            {
                inputPara.SID = "2";
            }

            var param = new
            {
                SID = inputPara.SID,
                CID = inputPara.CID,
                BIDs = (inputPara.BIDs ?? "").Split(',')
            };

            try
            {
                var dbContextFactory = Manger.Resolve<IDbContextFactory>();
                using (var dbContext = dbContextFactory.CreateString(inputPara.ZTDBName))
                {
                    // A credit of -1 comes back as an empty string, and other credits as text. The
                    // left join keeps BIDs that have no credit row, with a null Credit. Column
                    // aliases match the output model's property names.
                    var strSQL = string.Format(
                        @"   SELECT barap.BID,barap.PreARTotal as YRTotal,barap.PreAPTotal AS YPTotal,barap.ARTotal,barap.APTotal,		
                                                barap.nPreARTotal AS NYRTotal,barap.nPreAPTotal AS NYPTotal,barap.NARTotal,barap.NAPTotal,		
                                                CASE WHEN bbc.Credit='-1' THEN '' ELSE CAST(bbc.Credit as varchar(1000)) END as Credit FROM dbo.Main_BType_ARAPTotal barap
                                                LEFT JOIN Bas_Btype_Credit bbc ON barap.BID = bbc.BID AND barap.SID = bbc.SID
                                                WHERE barap.BID in @BIDs AND barap.SID=@SID");
                    result = dbContext.Query<GetBTypeApArTotalBackModel>(strSQL, param).ToList();
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion


        #region wlt_Audit系统，获取获取某具体商品的序列号(wlt_Audit)

        /// <summary>
        /// 获取某具体商品的序列号(wlt_Audit)
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetPTypeGoodsNumber()
        {
            // Picks one of two stored procedures depending on BillType. The returned sequence is
            // then either taken whole or cut into pages of 50.
            IList<GetPTypeGoodsNumberOutputDto> apiResult = new List<GetPTypeGoodsNumberOutputDto>();
            GetPTypeGoodsNumberInputDto inputPara = JsonConvert.DeserializeObject<GetPTypeGoodsNumberInputDto>(Param.ToString());
            //【1】参数检验基础处理

            if (inputPara.SID.IsNullOrWhiteSpace())
            {
                inputPara.SID = "2";
            }

            try
            {
                var dbContextFactory = Manger.Resolve<IDbContextFactory>();
                using (var dbContext = dbContextFactory.CreateString(inputPara.ZTDBName))
                {
                    IEnumerable<GetPTypeGoodsNumberOutputDto> query = new List<GetPTypeGoodsNumberOutputDto>();
                    // A blank BillType calls Wlt_Web_StockGoodsOrder with only login, stock,
                    // product and SID values.
                    if (inputPara.BillType.IsNullOrWhiteSpace())
                    {
                        query =
                            dbContext.Query<GetPTypeGoodsNumberOutputDto>("Wlt_Web_StockGoodsOrder"
                                , new
                                {
                                    LoginID = inputPara.LoginID,
                                    KID = inputPara.KID,
                                    PID = inputPara.PID,
                                    SID = inputPara.SID
                                }
                                , commandType: CommandType.StoredProcedure
                            );
                    }
                    else
                    {
                        // Enum.Parse is case-sensitive and also accepts numeric strings. An
                        // unknown name throws, which is caught and reported as a query failure.
                        BillTypeToId billTypeToId = (BillTypeToId)Enum.Parse(typeof(BillTypeToId), inputPara.BillType);
                        // CargoId and SubcontractBID are fixed at 0 and ItemId at an empty string;
                        // BillType passes the enum's integer value.
                        query =
                            dbContext.Query<GetPTypeGoodsNumberOutputDto>("Wlt_Web_StockGoodsNumber"
                                , new
                                {
                                    LoginID = inputPara.LoginID,
                                    KID = inputPara.KID,
                                    PID = inputPara.PID,
                                    CargoId = 0,
                                    BillType = (int)billTypeToId,
                                    SID = inputPara.SID,
                                    SubcontractBID = 0,
                                    ItemId = ""
                                }
                                , commandType: CommandType.StoredProcedure
                            );
                    }
                    // Pages are 1-based with 50 rows: Page "3" skips 100 rows and takes the next
                    // 50. Paging is applied to the returned sequence, not inside the procedure. A
                    // null or non-numeric Page makes int.Parse throw, which is caught below.
                    if (inputPara.Page != "0")
                    {
                        apiResult = query.Skip<GetPTypeGoodsNumberOutputDto>((int.Parse(inputPara.Page) - 1) * 50).Take(50).ToList();
                    }
                    else
                    {
                        // Page "0" returns every row.
                        apiResult = query.ToList();
                    }                  
                }
                // The message is "Success" even when the list is empty.
                return new ExecuteResult(ApiCode.Success, "Success", apiResult);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion

        #region wlt_Audit系统，获取序列号查询(wlt_Audit)

        /// <summary>
        /// 获取序列号查询(wlt_Audit)
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetPTypeBySerial()
        {
            // Looks up a serial number through Wlt_Web_GetPTypeSerial, one page of 50 rows at a
            // time. An empty result is reported with an error code.
            IList<GetPTypeBySerialOutputDto> apiResult = new List<GetPTypeBySerialOutputDto>();
            GetPTypeBySerialInputDto inputPara = JsonConvert.DeserializeObject<GetPTypeBySerialInputDto>(Param.ToString());
            //【1】参数检验基础处理

            if (inputPara.SID.IsNullOrWhiteSpace())
            {
                inputPara.SID = "2";
            }
            // A blank BillType becomes "NULL", which must then parse as a BillTypeToId member
            // name.
            if (inputPara.BillType.IsNullOrWhiteSpace())
            {
                inputPara.BillType = "NULL";
            }

            // Parsing happens before the try block, so a BillType that does not parse reaches the
            // caller as an exception.
            BillTypeToId billTypeToId = (BillTypeToId)Enum.Parse(typeof(BillTypeToId), inputPara.BillType);

            try
            {
                int inOrOut = 0;
                // Bill types whose integer value is in this set pass InOrOut 1; every other type
                // passes 0.
                if (new int[] { 34, 45, 46, 215, 403, 160 }.Contains((int)billTypeToId))
                {
                    inOrOut = 1;
                }
                // Parameters are named explicitly. Apart from login, KID, serial and page, the
                // values are fixed, such as PID "0", IsHeadSearch "1" and CostPrice "-1".
                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@OperatorID", inputPara.LoginID);
                parameter.Add("@InOrOut", inOrOut);
                parameter.Add("@BillType", (int)billTypeToId);
                parameter.Add("@PID", "0");
                parameter.Add("@IsHeadSearch", "1");
                parameter.Add("@KID", inputPara.KID);
                parameter.Add("@CargoId", "0");
                parameter.Add("@WID", 0);
                parameter.Add("@SubcontractBID", 0);
                parameter.Add("@ItemId", 0);
                parameter.Add("@WID", 0);
                parameter.Add("@GoodsNumber", "");
                parameter.Add("@ProduceDate", "");
                parameter.Add("@ValidDate", "");
                parameter.Add("@CostPrice", "-1");
                parameter.Add("@WxProperty", 0);
                parameter.Add("@LendToSaleOrBuy", 0);
                parameter.Add("@Serial", inputPara.Serial);
                // Parsed with no special case for "0", unlike GetPTypeGoodsNumber; a non-numeric
                // Page throws and is caught.
                parameter.Add("@PageNo", int.Parse(inputPara.Page));
                parameter.Add("@PageSize", 50);
                parameter.Add("@FilterRemarks", 0);
                // Output parameter required by the procedure; its value is not read after the
                // call.
                parameter.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);

                var dbContextFactory = Manger.Resolve<IDbContextFactory>();
                using (var dbContext = dbContextFactory.CreateString(inputPara.ZTDBName))
                {
                    ConnectionUtils.GetConnectionString(inputPara.ZTDBName);
                    apiResult = dbContext.Query<GetPTypeBySerialOutputDto>("Wlt_Web_GetPTypeSerial", parameter, commandType: CommandType.StoredProcedure).ToList();                  
                }
                // No rows produces an error code whose message names the requested serial, along
                // with the empty list.
                if (apiResult.Count > 0)
                {
                    return new ExecuteResult(ApiCode.Success, "", apiResult);
                }
                else
                {
                    return new ExecuteResult(ApiCode.Error, "序列号【" + inputPara.Serial + "】不存在", apiResult);
                }
            }
            catch (Exception ex)
            {
                // The log line names this method before the exception message.
                Logger.Error("wlt接口：GetPTypeBySerial ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion

        #region wlt_Audit系统，获取商品基本资料的批量获取(wlt_Audit)

        /// <summary>
        /// 获取商品基本资料的批量获取(wlt_Audit)
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBatchPTypeBaseData()
        {
            // Loads base data for all PIDs in one query. No SID default is applied here. The inner
            // join with Bas_PType_Assist drops any PID that has no assist row.
            IList<GetBatchPTypeBaseDataOutputDto> apiResult = new List<GetBatchPTypeBaseDataOutputDto>();
            GetBatchPTypeBaseDataInputDto inputPara = JsonConvert.DeserializeObject<GetBatchPTypeBaseDataInputDto>(Param.ToString());
            //【1】参数检验基础处理   
            try
            {
                // Split happens inside the try block, so a null PIDs is caught and reported as a
                // failure.
                string[] pids = inputPara.PIDs.Split(',');
                StringBuilder strCommonSql = new StringBuilder();
                strCommonSql.AppendLine(" SELECT p.PID,p.typeId AS PTypeID,p.UserCode AS PTypeCode,p.FullName AS PTypeName,p.[Name],p.PyCode, ");
                // PTypeType is '1' when IsService is 0 and '2' otherwise.
                strCommonSql.AppendLine(" CASE WHEN p.IsService=0 THEN '1' ELSE '2' end AS PTypeType,	p.[Standard],p.[Type],pa.ProducingArea AS Area, ");
                // The casts to int make these flags come back as numbers.
                strCommonSql.AppendLine(" Cast( p.deleted as int) as IsStop,p.CostingMethod,Cast( p.IfUseGoodsNum as int) as UseBatch,Cast(p.IfSerial as int) as IfSerial,p.SerialCount as SerialCount, ");
                strCommonSql.AppendLine(" p.ValidDays,p.UsefulLifeDay,p.TurnoverDays,p.BaseUnitId,p.SaleUnitId,p.BuyUnitId,p.StockUnitId, ");
                // A null BuyTax or SaleTax comes back as '0'.
                strCommonSql.AppendLine(" ISNULL(p.BuyTax,'0') AS BuyTax,ISNULL(p.SaleTax,'0') AS SaleTax,Cast(p.IfUseEntryCode as int) AS UseEntryCode,pa.Comment ");
                strCommonSql.AppendLine(" FROM dbo.Bas_PType p ");
                strCommonSql.AppendLine(" INNER JOIN dbo.Bas_PType_Assist pa ON pa.PID = p.PID ");
                strCommonSql.AppendLine(" WHERE p.PID IN @PIDs ");
                var dbContextFactory = Manger.Resolve<IDbContextFactory>();
                using (var dbContext = dbContextFactory.CreateString(inputPara.ZTDBName))
                {
                    // The PID array is bound to the IN @PIDs clause; empty entries from the split
                    // are sent as they are.
                    apiResult = dbContext.Query<GetBatchPTypeBaseDataOutputDto>(strCommonSql.ToString(), new { PIDs = pids }).ToList();
                }
                // Success with an empty message, even when no PID matched.
                return new ExecuteResult(ApiCode.Success, "", apiResult);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetBatchPTypeBaseData ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion




    }


}
