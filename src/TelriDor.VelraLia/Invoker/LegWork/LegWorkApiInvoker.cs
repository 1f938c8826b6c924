/*
 * Sign-in, sign-out and photo requests land here. Invoke picks one handler by method name, and
 * each handler parses the JSON in Param into its own input model, opens a database context for the
 * database named by ZTDBName, runs SQL text or stored procedures, and wraps the outcome in an
 * ExecuteResult. Sign-in, sign-out and photo top-up write a location row keyed by BillID, plus one
 * detail row per location fix. Sign-in and top-up then call SavePhotosData, which writes an image
 * bill header and its body rows in its own transaction on a separate connection. Read handlers
 * either flatten the first result row into a string dictionary or map rows to output models,
 * sometimes paged with GetPageTable. A sign-out only closes a row that the sign-in left at
 * SignStatus 1 under the same BillID.
 */
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum;
using TelriDor.VelraLia.Dto.Enum.LegWork;
using TelriDor.VelraLia.Dto.Input.LegWork;
using TelriDor.VelraLia.Dto.Output.LegWork;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.VelraLia.Invoker.LegWork
{
    /// <summary>
    /// 巡店管理接口
    /// </summary>
    public class LegWorkApiInvoker : BasicInvoker, IBasicInvoker
    {
        private readonly object lockObject = new object();
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="methodName"></param>
        /// <param name="param"></param>
        public LegWorkApiInvoker(Type serviceType, string methodName, object param) : base(serviceType, methodName, param) { }

        /// <summary>
        /// 接口调用
        /// </summary>
        /// <returns></returns>
        public ExecuteResult Invoke()
        {
            // Starts as an Error with an empty message, so a method name that matches no case
            // returns this unchanged.
            var result = new ExecuteResult(ApiCode.Error, "");
            // Matching ignores case because the name is lowercased first, so every case label must
            // stay all lowercase or it can never match.
            switch (MethodName.ToLower())
            {
                case "getlegworksignreport":// 获取巡店签到报表
                    result = GetLegWorkSignReport();
                    break;
                case "getimagebilldatadetail":// 获取拍照单详情
                    result = GetImageBillDataDetail();
                    break;
                case "getlegworksigndate":// 获取巡店签到日期
                    result = GetLegWorkSignDate();
                    break;
                case "getuserlastvisitdata":// 获取用户最后拜访数据
                    result = GetUserLastVisitData();
                    break;
                case "submitsignindata":// 提交签到数据
                    result = SubmitSignInData();
                    break;
                case "submitsignoutdata":// 提交签退数据
                    result = SubmitSignOutData();
                    break;
                case "getimagetypelist":// 获取照片类型
                    result = GetImageTypeList();
                    break;
                case "getlegworklocationdata":// 获取定位数据
                    result = GetLegWorkLocationData();
                    break;
                case "getlegworklocationdetail":// 获取巡店签到定位数据详情
                    result = GetLegWorkLocationDetail();
                    break;
                case "getbtypelastvisitdata":// 获取往来单位最后拜访数据
                    result = GetBTypeLastVisitData();
                    break;
                case "submittakephotos":// 补拍照
                    result = SubmitTakePhotos();
                    break;
                case "getimagereport":// 获取拍照报表
                    result = GetImageReport();
                    break;
            }

            return result;
        }

        /// <summary>
        /// 获取巡店签到报表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetLegWorkSignReport()
        {
            var data = new Dictionary<string, object>();
            IList<GetLegWorkSignReportBackModel> legWorkSignReportBackModels = new List<GetLegWorkSignReportBackModel>();
            // Param is turned into a string and parsed as JSON before the try block, so malformed
            // input, or a throw from GetTypeIDs just below, leaves this method as an exception
            // instead of an Error result.
            var model = JsonConvert.DeserializeObject<GetLegWorkSignReportModel>(Convert.ToString(Param));
            var dt = new DataTable();
            // The property names become the procedure's parameter names; UserIDs goes through
            // GetTypeIDs with Bas_Employee and is passed under the name UserID.
            var parameters = new
            {
                model.LoginID,
                model.BeginDate,
                model.EndDate,
                UserID = GetTypeIDs(model.ZTDBName, "Bas_Employee", model.UserIDs),
                model.BTypeIDs,
                model.RALVORIAMode
            };
            try
            {
                // The using block disposes the context when the handler ends; every handler opens
                // its own context the same way.
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    // The procedure returns several result sets: the first holds the report rows
                    // and the second a single cell with the sign count.
                    var table = dbContext.ExecuteProcedureEx("Wlt_Web_GetLegWorkSignReport", parameters);
                    // An empty list of result sets takes the else branch, which fills the same
                    // three keys with zero totals, so the response always has the same shape.
                    if (table.Count() > 0)
                    {
                        dt = table[0];
                        // The StayTime sum covers every row before paging, so it totals the whole
                        // query and not just the current page; if the first set has no rows,
                        // Compute gives DBNull and the value becomes an empty string.
                        data.Add("SumStayTime", dt.Compute("Sum(StayTime)", "true").ToString());
                        // Reads row 0, column 0 of the second result set, so the procedure must
                        // always return that set with at least one row, or this throws into the
                        // catch.
                        data.Add("SumSignCount", table[1].Rows[0][0].ToString());
                        // Page 0 means no paging and keeps every row; any other value is passed as
                        // Page - 1, so page 1 reaches GetPageTable as index 0.
                        if (model.Page != 0)
                        {
                            dt = GetPageTable(dt, model.Page - 1);
                        }
                        // Paging happens before the conversion, so only the current page is mapped
                        // to models.
                        legWorkSignReportBackModels = DataTableConverterList<GetLegWorkSignReportBackModel>(dt);
                        data.Add("BodyList", legWorkSignReportBackModels);
                    }
                    else
                    {
                        data.Add("SumStayTime", "0");
                        data.Add("SumSignCount", "0");
                        data.Add("BodyList", legWorkSignReportBackModels);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", data);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller gets a fixed failure text.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取拍照单详情
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetImageBillDataDetail()
        {
            var data = new Dictionary<string, object>();
            IList<GetImageBillDataDetailBackModel> legWorkSignReportBackModel = new List<GetImageBillDataDetailBackModel>();
            IList<ImageList> imageList = new List<ImageList>();
            var model = JsonConvert.DeserializeObject<GetImageBillDataDetailModel>(Convert.ToString(Param));
            var parameters = new
            {
                model.LoginID,
                model.BillID
            };
            try
            {
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    // The first result set is the bill header and the second its image rows; both
                    // are read whenever the header has any row.
                    var table = dbContext.ExecuteProcedureEx("Wlt_Web_GetImageBillDataDetail", parameters);
                    // If the header set is empty, the method still returns Success, with an empty
                    // dictionary.
                    if (table.Count() > 0 && table[0].Rows.Count > 0)
                    {
                        var dt = table[0];//拍照单头表
                        DataTable dt1 = table[1];//拍照单体表
                        // Both tables pass through their output model and back to a DataTable, so
                        // the keys and values sent out follow that round trip rather than the raw
                        // procedure columns.
                        dt = DataTableConverterList<GetImageBillDataDetailBackModel>(dt).ToDataTable();
                        dt1 = DataTableConverterList<ImageList>(dt1).ToDataTable();
                        // Only the first header row is used: each column becomes a dictionary key
                        // with its value as a string, so a DBNull value becomes an empty string.
                        foreach (DataColumn dataColumn in dt.Columns)
                        {
                            data.Add(dataColumn.ColumnName, dt.Rows[0][dataColumn.ColumnName].ToString());
                        }
                        // The image rows stay a DataTable under ImageList, unlike the typed lists
                        // the other handlers return.
                        data.Add("ImageList", dt1);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取巡店签到日期
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetLegWorkSignDate()
        {
            var data = new Dictionary<string, object>();
            IList<GetLegWorkSignDateBackModel> signDateListBackModels = new List<GetLegWorkSignDateBackModel>();
            var model = JsonConvert.DeserializeObject<GetLegWorkSignDateModel>(Convert.ToString(Param));
            var parameters = new
            {
                model.LoginID,
                model.BeginDate,
                model.EndDate
            };
            try
            {
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    // Style 120 formats as yyyy-mm-dd hh:mi:ss and VARCHAR(10) keeps only the date
                    // part, so BETWEEN compares text and matches correctly only when BeginDate and
                    // EndDate are given as yyyy-MM-dd. GROUP BY then yields one row per day that
                    // has a sign-in. Top-up rows from SubmitTakePhotos also carry DataType 1, so
                    // they count here too.
                    string sql = string.Format(
                                                $@"SELECT CONVERT(VARCHAR(10), SignTime, 120) SignDate
                                                FROM dbo.Wlt_Main_LocationData
                                                WHERE DataType = 1 AND CONVERT(VARCHAR(10), SignTime, 120) 
                                                BETWEEN @BeginDate AND @EndDate AND LoginID=@LoginID 
                                                GROUP BY CONVERT(VARCHAR(10), SignTime, 120);");
                    // The SignDate column is mapped onto the back model by name.
                    var signDate = dbContext.Query<GetLegWorkSignDateBackModel>(sql, parameters).ToList();
                    if (signDate.Count > 0)
                    {
                        signDateListBackModels = signDate;
                    }
                }
                // The list is returned directly; it is empty when no day matched.
                return new ExecuteResult(ApiCode.Success, "查询成功！", signDateListBackModels);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取用户最后拜访数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetUserLastVisitData()
        {
            var data = new Dictionary<string, object>();
            IList<GetUserLastVisitDataBackModel> signDateListBackModels = new List<GetUserLastVisitDataBackModel>();
            var model = JsonConvert.DeserializeObject<GetUserLastVisitDataModel>(Convert.ToString(Param));
            var parameters = new
            {
                model.LoginID,
                model.RALVORIAMode
            };
            try
            {
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    // The procedure runs through a text command, and its two named parameters are
                    // bound from the anonymous object.
                    string sql = string.Format(@" EXEC Wlt_Web_GetUserLastVisitData
                                                  @LoginID =@LoginID,
                                                  @RALVORIAMode=@RALVORIAMode");
                    var table = dbContext.QueryDataTable(sql, parameters);
                    #region    ToDataTable(要处理空值)
                    table = DataTableConverterList<GetUserLastVisitDataBackModel>(table).ToDataTable();
                    #endregion
                    // Only the first row is flattened into string values; with no rows the result
                    // is Success with an empty dictionary.
                    if (table.Rows.Count > 0)
                    {
                        foreach (DataColumn dataColumn in table.Columns)
                        {
                            data.Add(dataColumn.ColumnName, table.Rows[0][dataColumn.ColumnName].ToString());
                        }
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 提交签到数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitSignInData()
        {
            // This model stays empty unless an open sign-in is found, and it is returned on every
            // path, so a success and most failures carry an empty model.
            SubmitSignInDataBackModel getLocationDetailBackModel = new SubmitSignInDataBackModel();
            var model = JsonConvert.DeserializeObject<SubmitSignInDataModel>(Convert.ToString(Param));
            // SignStatus 1 marks a sign-in that is not yet signed out, and DataType 1 is the row
            // type that sign-out and the readers filter on. Both go as strings into columns the
            // SQL comments list as int.
            object parameters = new
            {
                SignStatus = "1",
                model.BillID,
                model.LoginID,
                model.BID,
                DataType = "1",
                SignAddress = model.Address,
                SignComment = model.Comment,
                model.ImageCount
            };
            try
            {
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    #region 校验是否进行签到中且未签退
                    // Looks for a sign-in by the same LoginID that is still open and dated today
                    // by the database clock; an open row from an earlier day does not block a new
                    // sign-in.
                    string getLocationDataSql = string.Format(
                        $@"SELECT BillID as UndoneBillID,BID as UndoneBID
                                        FROM  [Wlt_Main_LocationData] 
                                        WHERE LoginID=@LoginID AND DataType=1 AND SignStatus=1 AND CONVERT(VARCHAR(10),SignTime,120)= CONVERT(VARCHAR(10),GETDATE(),120)");
                    DataTable locationDataDt = dbContext.QueryDataTable(getLocationDataSql, parameters);
                    // If one is found, the first open row's BillID and BID come back as
                    // UndoneBillID and UndoneBID, so the client knows which bill to sign out
                    // first.
                    if (locationDataDt.Rows.Count > 0)
                    {
                        getLocationDetailBackModel = DataTableConverter<SubmitSignInDataBackModel>(locationDataDt);
                        return new ExecuteResult(ApiCode.Error, "签到失败:" + "存在有未签退的数据,请先签退", getLocationDetailBackModel);
                    }
                    #endregion
                    #region 插入签到数据
                    // SignTime comes from the database's GETDATE and not from the client; the
                    // sign-out fields start empty and StayTime starts at 0 until SubmitSignOutData
                    // fills them.
                    string locationDataSql = string.Format(
                        $@"                       
                                              INSERT INTO dbo.Wlt_Main_LocationData(DataType,BillID,LoginID,BID,SignStatus,SignTime,SignAddress,
                                              SignComment,ImageCount,SignOutTime,SignOutAddress,SignOutComment,StayTime,Comment)
                                              VALUES  ( @DataType , -- DataType - int
                                              @BillID , -- BillID - varchar(100)
                                              @LoginID , -- LoginID - int
                                              @BID , -- BID - bigint
                                              @SignStatus , -- SignStatus - int
                                              CONVERT(VARCHAR(20),GETDATE(),120) , -- SignTime - datetime
                                              @SignAddress , -- SignAddress - varchar(500)
                                              @SignComment , -- SignComment - varchar(1000)
                                              @ImageCount , -- ImageCount - int
                                              NULL , -- SignOutTime - datetime
                                              '' , -- SignOutAddress - varchar(500)
                                              '' , -- SignOutComment - varchar(1000)
                                              0 , -- StayTime - int
                                              ''  -- Comment - varchar(1000)
                                            )
                                            ");
                    #endregion
                    // The location insert, its detail rows and the photos share no transaction. A
                    // failure after this point leaves the location row in place, and a repeated
                    // call on the same day is then refused by the open sign-in check above.
                    if (dbContext.Execute(locationDataSql, parameters) > 0)
                    {
                        #region 插入定位明细

                        // Each fix becomes one detail row with SignType 1; the readers join
                        // SignType 1 as sign-in coordinates and SignType 2 as sign-out ones, each
                        // filtered by RALVORIAMode. A null LocationData throws here and ends in
                        // the generic sign-in failure.
                        if (model.LocationData.Count > 0)
                        {
                            for (int i = 0; i < model.LocationData.Count; i++)
                            {
                                // parameters is replaced for each fix; the location row has
                                // already been written with the earlier object.
                                parameters = new
                                {
                                    model.BillID,
                                    model.LocationData[i].RALVORIAMode,
                                    model.LocationData[i].LocationTag,
                                    model.LocationData[i].Longitude,
                                    model.LocationData[i].Latitude,
                                    model.LocationData[i].Accuracy,
                                    Comment = ""
                                };
                                string locationDetailSql = string.Format($@"
                                           INSERT INTO dbo.Wlt_Main_LocationDetail
                                           (BillID,SignType,RALVORIAMode,LocationTag,
                                           Longitude ,Latitude,Accuracy,Comment
										   )VALUES 
                                           (@BillID , -- BillID - varchar(100)
										   1 , -- SignType - int
										   @RALVORIAMode , -- RALVORIAMode - varchar(50)
										   @LocationTag , -- LocationTag - bit
										   @Longitude , -- Longitude - varchar(20)
										   @Latitude , -- Latitude - varchar(20)
										   @Accuracy , -- Accuracy - varchar(20)
										   @Comment  -- Comment - varchar(1000)
										)");
                                dbContext.Execute(locationDetailSql, parameters);
                            }
                        }
                        #endregion
                        #region 插入照片数据
                        // 签到
                        if (SavePhotosData(model, 2))
                        {
                            return new ExecuteResult(ApiCode.Success, "签到成功！", getLocationDetailBackModel);
                        }
                        // Reached when SavePhotosData returns false, which happens only when its
                        // header insert affected no rows; exceptions from it go to the catch below
                        // instead.
                        return new ExecuteResult(ApiCode.Error, "签到图片提交失败！", getLocationDetailBackModel);
                        #endregion
                    }
                    // Reached when the location insert affected no rows.
                    return new ExecuteResult(ApiCode.Error, "提交签到失败！", getLocationDetailBackModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "签到失败！", getLocationDetailBackModel);
            }
        }

        /// <summary>
        /// 插入拍照数据
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        private bool SavePhotosData(SubmitSignInDataModel Model, int DataType = 1)
        {
            bool ret = false;
            // Opens its own context, separate from the caller's, so its transaction never includes
            // rows the caller has written. DataType defaults to 1 and is stored on the header row.
            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(Model.ZTDBName))
            {
                #region  插入表头数据
                // Address and Comment here are the same model fields that SubmitSignInData stores
                // as SignAddress and SignComment.
                object parameters = new
                {
                    DataType,
                    Model.BillID,
                    Model.LoginID,
                    Model.BID,
                    Model.Address,
                    Model.ImageCount,
                    Model.Comment
                };
                // BillDate uses the database clock, StorageType is always 'HardDisk' and Deleted
                // is always 0.
                string sqlString = string.Format(
                        $@"                       
                                              INSERT INTO dbo.Wlt_Main_ImageBillIndex
                                                ( DataType ,BillID ,LoginID ,BID ,BillDate ,Address ,
                                                  StorageType ,ImageCount ,Deleted,Comment
                                                )VALUES  
                                                 (@DataType , -- DataType - int
                                                  @BillID , -- BillID - varchar(100)
                                                  @LoginID , -- LoginID - int
                                                  @BID , -- BID - bigint
                                                  CONVERT(VARCHAR(20),GETDATE(),120) , -- BillDate - datetime
                                                  @Address , -- Address - varchar(500)
                                                  'HardDisk' , -- StorageType - varchar(50)
                                                  @ImageCount , -- ImageCount - int
                                                  0 , -- Deleted - bit
                                                  @Comment  -- Comment - varchar(1000)
                                                )");
                #endregion
                try
                {
                    // The header and body inserts share this transaction, so a throw from any body
                    // insert also removes the header.
                    dbContext.BeginTransaction();
                    // If the header insert reports no affected rows, the bodies are skipped, ret
                    // stays false, and the transaction is still committed.
                    if (dbContext.Execute(sqlString, parameters, dbContext.Transaction) > 0)
                    {
                        #region 插入表体数据
                        // An empty ImageList still counts as success with only the header row; a
                        // null one throws, and the transaction is rolled back.
                        if (Model.ImageList.Count > 0)
                        {
                            for (int i = 0; i < Model.ImageList.Count; i++)
                            {
                                string fileName = "";
                                // The name is built as customer name, image type name, SortNum and
                                // ImageTime joined by underscores, with '-', ':' and spaces
                                // removed from the time, plus .jpg, and then stripped of invalid
                                // file-name characters. For example, names A and B, SortNum 3 and
                                // a time shaped yyyy-MM-dd HH:mm:ss give A_B_3_yyyyMMddHHmmss.jpg.
                                // Both lookups open a fresh connection for each image, outside
                                // this transaction.
                                string imageFile = FileNamePart(BtypeName(Model.ZTDBName, Model.BID) + "_" + ImageTypeName(Model.ZTDBName, Model.ImageList[i].ImageTypeID) + "_" + Model.ImageList[i].SortNum +
                                                        "_" + Model.ImageList[i].ImageTime.Replace("-", "").Replace(":", "").Trim().Replace(" ", "") + ".jpg");
                                // Base64StrToImage takes the Base64 text and the built name and
                                // fills fileName through ref; that value, not imageFile, is what
                                // the body row stores.
                                Base64StrToImage(Model.ImageList[i].ImageBase64, imageFile, ref fileName);

                                // Backslashes in the returned path become forward slashes before
                                // the path is stored.
                                parameters = new
                                {
                                    Model.BillID,
                                    Model.ImageList[i].ImageTypeID,
                                    Model.ImageList[i].ImageTime,
                                    Model.ImageList[i].SortNum,
                                    ImageFile = fileName.Replace("\\", @"/"),
                                    Model.ImageList[i].Comment
                                };
                                string sql = string.Format($@"
                                           INSERT INTO dbo.Wlt_Main_ImageBillBody
                                            ( BillID ,ImageTypeID ,ImageTime ,SortNum ,
                                              ImageFile,Comment
                                            )VALUES  
                                            ( @BillID , -- BillID - varchar(100)
                                              @ImageTypeID , -- ImageTypeID - varchar(50)
                                              @ImageTime , -- ImageTime - varchar(50)
                                              @SortNum , -- SortNum - int
                                              @ImageFile , -- ImageFile - varchar(300)
                                              @Comment  -- Comment - varchar(1000)
                                            )");
                                // Each body row is written in the same transaction as the header.
                                dbContext.Execute(sql, parameters, dbContext.Transaction);
                            }
                            // ret becomes true only after every body insert has run without
                            // throwing.
                            ret = true;
                        }
                        else
                        {
                            ret = true;
                        }
                        #endregion
                    }
                    dbContext.Commit();
                }
                catch (Exception)
                {
                    //出现异常,对事务进行回滚
                    if (dbContext.HasBeginTransaction())
                    {
                        // Rolls back only if a transaction was begun, then rethrows, so the
                        // caller's catch turns the failure into an error result.
                        dbContext.Rollback();
                    }
                    throw;
                }
                // Returns false only when the header insert affected no rows; every other failure
                // leaves through the rethrow.
                return ret;
            }
        }

        /// <summary>
        /// Fetches the customer's FullName by BID on its own connection and passes it through Name;
        /// an unknown BID gives an empty string, which leaves that part of the file name blank.
        /// </summary>
        private string BtypeName(string ZTDBName, string BID)
        {
            string fullName = "";
            var parameters = new
            {
                BID
            };
            string getBtypeSql = string.Format(
                                        $@"SELECT FullName FROM dbo.Bas_BType WHERE BID=@BID");
            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                var BtypeTable = dbContext.QueryDataTable(getBtypeSql, parameters);
                if (BtypeTable.Rows.Count > 0)
                {
                    fullName = BtypeTable.Rows[0]["FullName"].ToString();
                }
            }
            return Name(fullName);
        }

        /// <summary>
        /// Fetches the ImageTypeName by ImageTypeID on its own connection and passes it through
        /// Name; an unknown ID leaves that part of the file name blank.
        /// </summary>
        private string ImageTypeName(string ZTDBName, string ImageTypeID)
        {
            string typeName = "";
            var parameters = new
            {
                ImageTypeID
            };
            string getImageTypeSql = string.Format(
                                        $@"SELECT ImageTypeName FROM dbo.Wlt_Bas_ImageType WHERE ImageTypeID=@ImageTypeID");
            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                var imageTable = dbContext.QueryDataTable(getImageTypeSql, parameters);
                if (imageTable.Rows.Count > 0)
                {
                    typeName = imageTable.Rows[0]["ImageTypeName"].ToString();
                }
            }
            return Name(typeName);
        }

        /// <summary>
        /// Splitting on every invalid file-name character and joining the pieces removes those
        /// characters. The set comes from Path.GetInvalidFileNameChars and differs by platform:
        /// 'a:b' stays unchanged on Linux but becomes 'ab' on Windows.
        /// </summary>
        private static string FileNamePart(string name)
        {
            return string.Concat(name.Split(global::System.IO.Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Removes a fixed set of characters, and each '--' pair, from a name used in file names.
        /// The replacements run in order, so 'a---b' becomes 'a-b' and 'x(1)' becomes 'x1'.
        /// </summary>
        private string Name(string name)
        {
            name = name.Replace("'", "");
            name = name.Replace("--", "");
            name = name.Replace(";", "");
            name = name.Replace(",", "");
            name = name.Replace("?", "");
            name = name.Replace("(", "");
            name = name.Replace(")", "");
            name = name.Replace("@", "");
            name = name.Replace("=", "");
            name = name.Replace("+", "");
            name = name.Replace("*", "");
            name = name.Replace("#", "");
            name = name.Replace("%", "");
            name = name.Replace("$", "");
            name = name.Replace("&", "");
            name = name.Replace("<", "");
            name = name.Replace(">", "");
            return name;
        }

        /// <summary>
        /// 提交签退数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitSignOutData()
        {
            // Input is parsed before the try block, so malformed JSON throws to the caller instead
            // of producing an error result.
            var model = JsonConvert.DeserializeObject<SubmitSignOutDataModel>(Convert.ToString(Param));
            // SignStatus 2 is the value that marks the row as signed out.
            object parameters = new
            {
                SignStatus = "2",
                model.BillID,
                model.LoginID,
                model.BID,
                DataType = "2",
                SignOutAddress = model.Address,
                SignOutComment = model.Comment
            };
            try
            {
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    #region 提交签退
                    // Closes the row matching this BillID only while it is still open (SignStatus
                    // 1, DataType 1), so a second sign-out, or one for a top-up row already at
                    // status 2, updates nothing. StayTime counts minute boundaries crossed:
                    // signing in at 09:15:40 and out at 10:45:10 gives 90.
                    string locationDataSql = string.Format($@"                       
                    UPDATE Wlt_Main_LocationData set SignStatus=@SignStatus,SignOutTime=CONVERT(VARCHAR(20),GETDATE(),120),SignOutAddress=@SignOutAddress,SignOutComment=@SignOutComment,StayTime=DATEDIFF(Minute,SignTime,CONVERT(VARCHAR(20),GETDATE(),120))
                    WHERE BillID=@BillID AND SignStatus=1 AND DataType=1;
                    ");
                    #endregion
                    // Zero affected rows means there is no open sign-in for this BillID, which
                    // leads to the error below.
                    if (dbContext.Execute(locationDataSql, parameters) > 0)
                    {
                        #region 插入定位明细
                        // Sign-out fixes are stored with SignType 2, which the readers join as
                        // sign-out coordinates; these inserts are not in a transaction with the
                        // update.
                        if (model.LocationData.Count > 0)
                        {
                            for (int i = 0; i < model.LocationData.Count; i++)
                            {
                                parameters = new
                                {
                                    model.BillID,
                                    model.LocationData[i].RALVORIAMode,
                                    model.LocationData[i].LocationTag,
                                    model.LocationData[i].Longitude,
                                    model.LocationData[i].Latitude,
                                    model.LocationData[i].Accuracy,
                                    Comment = ""
                                };
                                string locationDetailSql = string.Format($@"
                                           INSERT INTO dbo.Wlt_Main_LocationDetail
                                           (BillID,SignType,RALVORIAMode,LocationTag,
                                           Longitude ,Latitude,Accuracy,Comment
										   )VALUES 
                                           (@BillID , -- BillID - varchar(100)
										   2 , -- SignType - int
										   @RALVORIAMode , -- RALVORIAMode - varchar(50)
										   @LocationTag , -- LocationTag - bit
										   @Longitude , -- Longitude - varchar(20)
										   @Latitude , -- Latitude - varchar(20)
										   @Accuracy , -- Accuracy - varchar(20)
										   @Comment  -- Comment - varchar(1000)
										)");
                                dbContext.Execute(locationDetailSql, parameters);
                            }
                        }
                        #endregion
                        // Sign-out stores no photos, and the data is an empty string on both
                        // outcomes.
                        return new ExecuteResult(ApiCode.Success, "签退成功！", "");
                    }
                    return new ExecuteResult(ApiCode.Error, "没有查询到签到数据,签退失败！", "");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "签退失败！");
            }
        }

        /// <summary>
        /// 获取照片类型
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetImageTypeList()
        {
            var model = JsonConvert.DeserializeObject<GetImageTypeListModel>(Convert.ToString(Param));
            IList<GetImageTypeListBackModel> imageTypeListBackModels = new List<GetImageTypeListBackModel>();
            // The search text is wrapped in % for a contains match and is used only when it is not
            // empty.
            var parameters = new
            {
                SearchValue = string.IsNullOrEmpty(model.SearchValue) ? "" : "%" + model.SearchValue + "%"
            };
            try
            {
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    // Only fixed SQL fragments go into whereStr; the search value itself stays a
                    // bound parameter.
                    string whereStr = string.Empty;
                    if (!string.IsNullOrEmpty(model.SearchValue))
                    {
                        whereStr += $@" AND ImageTypeName LIKE @SearchValue ";
                    }
                    // HasStop 0 keeps only enabled types, and any other value also includes
                    // stopped ones; deleted types are always left out by the base WHERE.
                    if (model.HasStop == 0)
                    {
                        whereStr += @" AND IsStop=0 ";  //仅包含启用
                    }
                    string sql = string.Format(@"
                        SELECT ImageTypeID,ImageTypeCode,ImageTypeName,Comment 
                        FROM dbo.Wlt_Bas_ImageType
                        WHERE Deleted=0 {0}
                        ORDER BY SortNum
                    ", whereStr);
                    // Results come in the order of the types' SortNum.
                    imageTypeListBackModels = dbContext.Query<GetImageTypeListBackModel>(sql, parameters).ToList();
                    return new ExecuteResult(ApiCode.Success, "查询成功！", imageTypeListBackModels);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "获取照片类型失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取定位数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetLegWorkLocationData()
        {
            var model = JsonConvert.DeserializeObject<GetLegWorkLocationDataModel>(Convert.ToString(Param));
            IList<GetLegWorkLocationDataBackModel> locationDataListBackModels = new List<GetLegWorkLocationDataBackModel>();
            // UserID is matched against the LoginID of the location rows.
            var parameters = new
            {
                UserID = model.UserID,
                model.BeginDate,
                model.EndDate,
                model.RALVORIAMode
            };
            try
            {
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    string whereStr = string.Empty;
                    // With no UserID, every user's rows come back.
                    if (!string.IsNullOrEmpty(model.UserID))
                    {
                        whereStr += $@" AND WML.LoginID=@UserID ";
                    }
                    // The date filter needs both bounds, and an empty one drops the date limit;
                    // the comparison is on yyyy-MM-dd text, as in GetLegWorkSignDate.
                    if (!string.IsNullOrEmpty(model.BeginDate) && !string.IsNullOrEmpty(model.EndDate))
                    {
                        whereStr += $@" AND CONVERT(VARCHAR(10),WML.SignTime,120) BETWEEN @BeginDate AND @EndDate ";
                    }
                    // Each bill is joined to its SignType 1 detail for sign-in coordinates and its
                    // SignType 2 detail for sign-out, both limited to the requested RALVORIAMode.
                    // Several details of one type and mode repeat the bill in the output, and a
                    // missing detail gives empty strings. ID numbers the rows newest first.
                    string sql = string.Format(@"
                        SELECT ROW_NUMBER()OVER(ORDER BY CONVERT(VARCHAR(19),WML.SignTime,120) DESC) ID,WML.BillID,WML.BID,B.typeId BTypeID,B.UserCode BTypeCode,B.FullName BTypeName,CONVERT(VARCHAR(19),WML.SignTime,120) SignTime,
		                    ISNULL(WMLD.Longitude,'') Longitude,ISNULL(WMLD.Latitude,'') Latitude,ISNULL(WMLD.Accuracy,'') Accuracy,WML.SignAddress Address,ISNULL(WML.SignComment,'') Comment,
		                    WML.ImageCount,CONVERT(VARCHAR(19),WML.SignOutTime,120) SignOutTime,ISNULL(WMLDT.Longitude,'') SignOutLongitude,ISNULL(WMLDT.Latitude,'') SignOutLatitude,ISNULL(WMLDT.Accuracy,'') SignOutAccuracy,
		                    WML.SignOutAddress,ISNULL(WML.SignOutComment,'') SignOutComment,WML.StayTime
	                    FROM dbo.Wlt_Main_LocationData WML
	                    LEFT JOIN Wlt_Main_LocationDetail WMLD ON WMLD.BillID = WML.BillID AND WMLD.RALVORIAMode=@RALVORIAMode AND WMLD.SignType=1
	                    LEFT JOIN Wlt_Main_LocationDetail WMLDT ON WMLDT.BillID = WML.BillID AND WMLDT.RALVORIAMode=@RALVORIAMode AND WMLDT.SignType=2
	                    LEFT JOIN dbo.Bas_BType B ON B.BID = WML.BID AND B.deleted='0'
	                    WHERE WML.DataType=1 {0}
                        ORDER BY SignTime DESC
                    ", whereStr);
                    var table = dbContext.QueryDataTable(sql, parameters);
                    if (table.Rows.Count > 0)
                    {
                        // Paging runs in memory after the full query, with the same Page
                        // convention as GetLegWorkSignReport.
                        if (model.Page != 0)
                        {
                            table = GetPageTable(table, model.Page - 1);
                        }
                        locationDataListBackModels = DataTableConverterList<GetLegWorkLocationDataBackModel>(table);
                    }
                    return new ExecuteResult(ApiCode.Success, "查询成功！", locationDataListBackModels);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "获取巡店签到定位数据失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取巡店签到定位数据详情
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetLegWorkLocationDetail()
        {
            var data = new Dictionary<string, object>();
            var model = JsonConvert.DeserializeObject<GetLegWorkLocationDetailModel>(Convert.ToString(Param));
            try
            {
                var parameters = new
                {
                    model.BillID,
                    model.RALVORIAMode
                };
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    // One batch holds three statements: the bill header, a SELECT INTO a temp
                    // table that returns no rows, and a list of image files per type. The two
                    // result sets that come back are therefore the header, tables[0], and the
                    // images, tables[1].
                    string sql = string.Format($@"
                        SELECT TOP 1 WML.BillID,WML.LoginID UserID,E.UserCode UserCode,E.FullName UserName,B.BID,B.typeId BTypeID,B.UserCode BTypeCode,B.FullName BTypeName,BA.TelAndAddress BTypeAddress,
	                        CONVERT(VARCHAR(19),WML.SignTime,120) SignTime,ISNULL(WMLD.Longitude,'') Longitude,ISNULL(WMLD.Latitude,'') Latitude,ISNULL(WMLD.Accuracy,'') Accuracy,WML.SignAddress Address,ISNULL(WML.SignComment,'') Comment,
	                        WML.ImageCount,CONVERT(VARCHAR(19),WML.SignOutTime,120) SignOutTime,ISNULL(WMLDT.Longitude,'') SignOutLongitude,ISNULL(WMLDT.Latitude,'') SignOutLatitude,ISNULL(WMLDT.Accuracy,'') SignOutAccuracy,
	                        WML.SignOutAddress,ISNULL(WML.SignOutComment,'') SignOutComment,WML.StayTime
                        FROM dbo.Wlt_Main_LocationData WML
                        LEFT JOIN Wlt_Main_LocationDetail WMLD ON WMLD.BillID = WML.BillID AND WMLD.RALVORIAMode=@RALVORIAMode AND WMLD.SignType=1
                        LEFT JOIN Wlt_Main_LocationDetail WMLDT ON WMLDT.BillID = WML.BillID AND WMLDT.RALVORIAMode=@RALVORIAMode AND WMLDT.SignType=2
                        LEFT JOIN dbo.Bas_Employee E ON WML.LoginID=E.EID AND E.Deleted=0
                        LEFT JOIN dbo.Bas_BType B ON B.BID = WML.BID AND B.deleted=0
                        LEFT JOIN dbo.Bas_BType_Assist BA ON BA.BID = B.BID
                        WHERE WML.BillID=@BillID;

                        SELECT IBB.ImageTypeID,IT.ImageTypeCode,IT.ImageTypeName,IBB.ImageFile,IBB.SortNum,IT.SortNum ITSortNum 
                        INTO #Wlt_Photo_ImageList
                        FROM dbo.Wlt_Main_ImageBillIndex IBI
                        INNER JOIN dbo.Wlt_Main_ImageBillBody IBB ON IBB.BillID = IBI.BillID
                        LEFT JOIN dbo.Wlt_Bas_ImageType IT ON IT.ImageTypeID = IBB.ImageTypeID AND IT.Deleted=0
                        WHERE IBI.BillID=@BillID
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
                        DROP TABLE #Wlt_Photo_ImageList;
                    ");
                    // Passing CommandType.Text runs the batch as plain SQL and returns each result
                    // set.
                    var tables = dbContext.ExecuteProcedureEx(sql, parameters, null, null, CommandType.Text);
                    // Without a header row the images are skipped, and the result is Success with
                    // an empty dictionary.
                    if (tables[0].Rows.Count > 0)
                    {
                        var dt = tables[0];
                        dt = DataTableConverterList<GetLegWorkLocationDetailBackModel>(dt).ToDataTable();
                        foreach (DataColumn dataColumn in dt.Columns)
                        {
                            data.Add(dataColumn.ColumnName, dt.Rows[0][dataColumn.ColumnName].ToString());
                        }
                        // Each image row holds one type and its files as a comma-joined string in
                        // SortNum order. FOR XML PATH('') builds 'a.jpg,b.jpg,', LEFT trims the
                        // last comma to 'a.jpg,b.jpg', and DISTINCT collapses the per-file rows to
                        // one per type. A type that is missing or deleted has NULL code and name,
                        // so the equality match fails and its files come back NULL.
                        data.Add("ImageList", DataTableConverterList<LegWorkImageModel>(tables[1]));
                    }
                    return new ExecuteResult(ApiCode.Success, "查询成功！", data);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "获取巡店签到定位数据详情失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取往来单位最后拜访数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBTypeLastVisitData()
        {
            // This model is returned on both success and failure.
            GetBTypeLastVisitDataBackModel getBTypeLastVisitDataBackModel = new GetBTypeLastVisitDataBackModel();
            var model = JsonConvert.DeserializeObject<GetBTypeLastVisitDataModel>(Convert.ToString(Param));
            try
            {
                var parameters = new
                {
                    model.BID,
                    model.RALVORIAMode
                };
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    // The query starts from the customer row, so a row comes back whenever BID
                    // names a non-deleted customer, and it left-joins that customer's latest
                    // sign-in with a SignType 1 detail in the given RALVORIAMode. The style 120
                    // text sorts in time order, so TOP 1 is the newest. IntervalDay is -1 when
                    // there is no such visit, otherwise whole days from the visit date to today: a
                    // visit yesterday gives 1. The other visit fields fall back to empty strings.
                    string sql = string.Format($@"
                        SELECT TOP 1 CASE WHEN ISNULL(S.BillID,'')='' THEN '-1' ELSE DATEDIFF(day,CONVERT(VARCHAR(10),S.SignTime,120),CONVERT(VARCHAR(10),GETDATE(),120)) END IntervalDay,
	                        ISNULL(S.BillID,'') BillID,ISNULL(S.UserID,'') UserID,ISNULL(S.UserCode,'') UserCode,ISNULL(S.UserName,'') UserName,B.BID,B.typeId BTypeID,B.UserCode BTypeCode,
	                        B.FullName BTypeName,BA.TelAndAddress BTypeAddress,ISNULL(S.SignTime,'') SignTime,ISNULL(S.Longitude,'') Longitude,ISNULL(S.Latitude,'') Latitude,
	                        ISNULL(S.Accuracy,'') Accuracy,ISNULL(S.Address,'') Address,ISNULL(S.Comment,'') Comment
                        FROM dbo.Bas_BType B
                        LEFT JOIN Bas_BType_Assist BA ON BA.BID = B.BID
                        LEFT JOIN (
	                        SELECT TOP 1 WML.BillID,WML.LoginID UserID,E.UserCode,E.FullName UserName,WML.BID,CONVERT(VARCHAR(19),WML.SignTime,120) SignTime,
		                        WMLD.Longitude,WMLD.Latitude,WMLD.Accuracy,WML.SignAddress Address,WMLD.Comment
	                        FROM dbo.Wlt_Main_LocationData WML
	                        INNER JOIN Wlt_Main_LocationDetail WMLD ON WMLD.BillID = WML.BillID AND WMLD.RALVORIAMode=@RALVORIAMode AND WMLD.SignType=1
	                        LEFT JOIN dbo.Bas_Employee E ON WML.LoginID=E.EID AND E.Deleted=0
	                        WHERE WML.BID=@BID
	                        ORDER BY CONVERT(VARCHAR(19),WML.SignTime,120) DESC
                        ) S ON S.BID = B.BID
                        WHERE B.BID=@BID AND B.deleted='0'
                    ");
                    // No row comes back when BID is unknown or the customer is deleted, and that
                    // outcome is still reported as success.
                    getBTypeLastVisitDataBackModel = dbContext.QueryFirstOrDefault<GetBTypeLastVisitDataBackModel>(sql, parameters);
                }
                return new ExecuteResult(ApiCode.Success, "获取数据成功!", getBTypeLastVisitDataBackModel);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "获取往来单位最后拜访的数据失败，请确认后重试！", getBTypeLastVisitDataBackModel);
            }
        }

        /// <summary>
        /// 补拍照
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitTakePhotos()
        {
            // Reuses the sign-in model, so a top-up carries the same BillID, location fixes and
            // images.
            var model = JsonConvert.DeserializeObject<SubmitSignInDataModel>(Convert.ToString(Param));
            try
            {
                // These stay at failure unless SavePhotosData returns true.
                var resultStatus = ApiCode.Error;
                var message = "提交失败，请确认后重试！";
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    #region 插入签到数据
                    // Unlike sign-in, the row is written already at SignStatus 2 and with no open
                    // sign-in check, so it never blocks a later sign-in, and SubmitSignOutData
                    // never updates it.
                    object parameters = new
                    {
                        SignStatus = "2",
                        model.BillID,
                        model.LoginID,
                        model.BID,
                        DataType = "1",
                        SignAddress = model.Address,
                        SignComment = model.Comment,
                        model.ImageCount
                    };
                    string locationDataSql = string.Format(
                        $@"                       
                                              INSERT INTO dbo.Wlt_Main_LocationData(DataType,BillID,LoginID,BID,SignStatus,SignTime,SignAddress,
                                              SignComment,ImageCount,SignOutTime,SignOutAddress,SignOutComment,StayTime,Comment)
                                              VALUES  ( @DataType , -- DataType - int
                                              @BillID , -- BillID - varchar(100)
                                              @LoginID , -- LoginID - int
                                              @BID , -- BID - bigint
                                              @SignStatus , -- SignStatus - int
                                              CONVERT(VARCHAR(20),GETDATE(),120) , -- SignTime - datetime
                                              @SignAddress , -- SignAddress - varchar(500)
                                              @SignComment , -- SignComment - varchar(1000)
                                              @ImageCount , -- ImageCount - int
                                              NULL , -- SignOutTime - datetime
                                              '' , -- SignOutAddress - varchar(500)
                                              '' , -- SignOutComment - varchar(1000)
                                              0 , -- StayTime - int
                                              ''  -- Comment - varchar(1000)
                                            )
                                            ");
                    #endregion
                    try
                    {
                        // The location row and its SignType 1 details share this transaction;
                        // SavePhotosData opens its own context and transaction, so the photos
                        // commit or roll back on their own.
                        dbContext.BeginTransaction();
                        if (dbContext.Execute(locationDataSql, parameters, dbContext.Transaction) > 0)
                        {
                            #region 插入定位明细

                            if (model.LocationData.Count > 0)
                            {
                                for (int i = 0; i < model.LocationData.Count; i++)
                                {
                                    parameters = new
                                    {
                                        model.BillID,
                                        model.LocationData[i].RALVORIAMode,
                                        model.LocationData[i].LocationTag,
                                        model.LocationData[i].Longitude,
                                        model.LocationData[i].Latitude,
                                        model.LocationData[i].Accuracy,
                                        Comment = ""
                                    };
                                    string locationDetailSql = string.Format($@"
                                           INSERT INTO dbo.Wlt_Main_LocationDetail
                                           (BillID,SignType,RALVORIAMode,LocationTag,
                                           Longitude ,Latitude,Accuracy,Comment
										   )VALUES 
                                           (@BillID , -- BillID - varchar(100)
										   1 , -- SignType - int
										   @RALVORIAMode , -- RALVORIAMode - varchar(50)
										   @LocationTag , -- LocationTag - bit
										   @Longitude , -- Longitude - varchar(20)
										   @Latitude , -- Latitude - varchar(20)
										   @Accuracy , -- Accuracy - varchar(20)
										   @Comment  -- Comment - varchar(1000)
										)");
                                    dbContext.Execute(locationDetailSql, parameters, dbContext.Transaction);
                                }
                            }
                            #endregion
                            #region 插入照片数据

                            // Image header rows get DataType 1 here, where sign-in uses 2.
                            if (SavePhotosData(model, 1))
                            {
                                resultStatus = ApiCode.Success;
                                message = "提交成功！";
                            }
                            #endregion
                        }
                        // Commit also runs when SavePhotosData returned false; the location rows
                        // are then kept and the default failure message is returned.
                        dbContext.Commit();
                    }
                    catch (Exception)
                    {
                        //出现异常,对事务进行回滚
                        if (dbContext.HasBeginTransaction())
                        {
                            // A throw from SavePhotosData, after its own rollback, also rolls back
                            // the location rows here before the outer catch logs it.
                            dbContext.Rollback();
                        }
                        throw;
                    }
                }
                return new ExecuteResult(resultStatus, message);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "提交数据异常，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取拍照报表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetImageReport()
        {
            try
            {
                var data = new Dictionary<string, object>();
                IList<GetImageReportBackModel> imageReportBackModels = new List<GetImageReportBackModel>();
                // Parsing happens inside the try here, so bad JSON becomes an error result rather
                // than an exception.
                var model = JsonConvert.DeserializeObject<GetImageReportModel>(Convert.ToString(Param));
                // Page goes to the procedure instead of to GetPageTable, so paging of this report,
                // if any, happens there.
                var parameters = new
                {
                    model.LoginID,
                    UserIDs = GetTypeIDs(model.ZTDBName, "Bas_Employee", model.UserIDs),
                    model.BTypeIDs,
                    model.BeginDate,
                    model.EndDate,
                    model.ImageTypeID,
                    model.Page
                };
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                {
                    string whereStr = string.Empty;
                    // The image type filter is a fixed fragment with its value kept as a bound
                    // parameter; it limits which photos count for each bill.
                    if (!string.IsNullOrEmpty(model.ImageTypeID))
                    {
                        whereStr += $@" AND IBB.ImageTypeID=@ImageTypeID";
                    }

                    // The procedure returns one row per bill, and each row then costs one more
                    // query for its photos.
                    DataTable legWorkTable = dbContext.QueryDataTable("Wlt_Web_ImageReport", parameters, null, null, CommandType.StoredProcedure, true);
                    if (legWorkTable.Rows.Count > 0)
                    {
                        foreach (DataRow legWorkRow in legWorkTable.Rows)
                        {
                            // Photos are first deduplicated per type and file by GROUP BY, then
                            // joined per type with FOR XML PATH(''), and the last comma is
                            // trimmed. No ORDER BY governs the join, so file order within the
                            // string is not fixed. REPLACE turns every space in the joined text
                            // into a comma, including a space inside a file name.
                            string sqlString = string.Format(@"  SELECT  IBB.ImageTypeID, IT.ImageTypeCode, IT.ImageTypeName,
                                                                    IBB.ImageFile
                                                            INTO    #Wlt_Photo_ImageList
                                                            FROM    dbo.Wlt_Main_ImageBillIndex IBI
                                                            INNER JOIN dbo.Wlt_Main_ImageBillBody IBB ON IBB.BillID = IBI.BillID
                                                            LEFT JOIN dbo.Wlt_Bas_ImageType IT ON IT.ImageTypeID = IBB.ImageTypeID
                                                                                                  AND IT.Deleted = 0
                                                            WHERE IBI.BillID=@BillID  {0}
                                                            GROUP BY IBB.ImageTypeID, IT.ImageTypeCode, IT.ImageTypeName,IBB.ImageFile;
                                                           
                                        SELECT DISTINCT T.ImageTypeID, T.ImageTypeCode, T.ImageTypeName, LEFT(T.ImageFiles,LEN(T.ImageFiles)-1) ImageFiles
                                        FROM (
                                            SELECT  WPI.ImageTypeID, WPI.ImageTypeCode, WPI.ImageTypeName,
                                                    ImageFiles = REPLACE(( SELECT   ISNULL(WP.ImageFile,'')+','
                                                                           FROM     #Wlt_Photo_ImageList WP
                                                                           WHERE    WP.ImageTypeID = WPI.ImageTypeID
                                                                                    AND WP.ImageTypeCode = WPI.ImageTypeCode
                                                                                    AND WP.ImageTypeName = WPI.ImageTypeName
                                                                        FOR XML PATH('') ), ' ', ',')
                                            FROM    #Wlt_Photo_ImageList WPI
                                        ) T GROUP BY T.ImageTypeID, T.ImageTypeCode, T.ImageTypeName,LEFT(T.ImageFiles,LEN(T.ImageFiles)-1);
                                        DROP TABLE #Wlt_Photo_ImageList", whereStr);
                            var photoParameters = new
                            {
                                BillID = legWorkRow["BillID"].ToString(),
                                model.ImageTypeID
                            };
                            var photoDt = dbContext.QueryDataTable(sqlString, photoParameters);
                            // Bills with no matching photos, for example none of the requested
                            // type, are left out of the report.
                            if (photoDt.Rows.Count > 0)
                            {
                                imageReportBackModels.Add(new GetImageReportBackModel
                                {
                                    BillID = legWorkRow["billid"].ToString(),
                                    BillDate = legWorkRow["billdate"].ToString(),
                                    DataType = legWorkRow["datatype"].ToString(),
                                    UserID = legWorkRow["userid"].ToString(),
                                    UserCode = legWorkRow["usercode"].ToString(),
                                    UserName = legWorkRow["username"].ToString(),
                                    BID = legWorkRow["bid"].ToString(),
                                    BTypeID = legWorkRow["btypeid"].ToString(),
                                    BTypeCode = legWorkRow["btypecode"].ToString(),
                                    BTypeName = legWorkRow["btypename"].ToString(),
                                    Address = legWorkRow["address"].ToString(),
                                    Comment = legWorkRow["comment"].ToString(),
                                    SignOutComment = legWorkRow["signoutcomment"].ToString(),
                                    ImageDataList = DataTableConverterList<ImageDataListModel>(photoDt)
                                });
                            }
                        }
                    }
                }
                // The list is returned even when no bill had photos.
                return new ExecuteResult(ApiCode.Success, "查询成功！", imageReportBackModels);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询数据失败，请确认后重试！");
            }
        }
    }
}
