/*
 * Backs the photo-type maintenance page. The controller puts a memory data provider in the page
 * context as imagetypelist. Two web methods change one type each and answer with a serialized
 * WebResResult whose ErrorCode is 0 on success, 1 on failure and 2 when a delete is refused. The
 * provider lists non-deleted types in SortNum order and hides stopped ones unless ShowStop is 1.
 * Deleting only sets Deleted, so the row stays in Wlt_Bas_ImageType, and enabling or stopping only
 * changes IsStop.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Core;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using Newtonsoft.Json;
using System;
using System.Data;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{

    #region 页面控制器
    public class ImageTypeManage : ParamsPagerController<ImageTypeManagePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The provider is built from the current pageParams, and their ShowStop value decides
            // whether stopped types appear in the list.
            Context["imagetypelist"] = new ImageTypeManageDataProvider(this.pageParams);
        }

        #region 操作照片类型
        /// <summary>
        /// Request body shared by both web methods. DelImageType reads only ImageTypeID, while
        /// HandleImageType also reads Type.
        /// </summary>
        public class HandleImageTypeEntity
        {
            /// <summary>
            /// 操作类型
            /// </summary>
            public string Type { get; set; }
            /// <summary>
            /// 照片类型ID
            /// </summary>
            public string ImageTypeID { get; set; }
        }
        /// <summary>
        /// 删除照片类型
        /// </summary>
        /// <param name="data">照片类型</param>
        /// <returns></returns>
        [WebMethod]
        public string DelImageType(HandleImageTypeEntity data)
        {
            WebResResult webres = new WebResResult();
            // Starts as failure, so every path that does not reach a successful update reports
            // ErrorCode 1.
            webres.ErrorCode = 1;
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var dyParam = new { ImageTypeID = data.ImageTypeID };
                    string sql = "";
                    #region 是否被已建的照片使用
                    // Counts body rows of bills not marked deleted that use this type. Bodies of
                    // deleted bills are ignored, so a type used only by deleted bills can still be
                    // removed.
                    sql = $@"
                        SELECT COUNT(*) 
	                    FROM dbo.Wlt_Main_ImageBillBody IBB
	                    INNER JOIN Wlt_Main_ImageBillIndex IBI ON IBI.BillID = IBB.BillID
	                    WHERE IBI.Deleted='0' AND IBB.ImageTypeID=@ImageTypeID
                    ";
                    int rowCount = context.QueryDataTable(sql, dyParam).Rows[0][0].GetValue<int>();
                    // Any use, even a single row, refuses the delete with ErrorCode 2 and leaves
                    // the type untouched.
                    if (rowCount > 0)
                    {
                        webres.ErrorCode = 2;
                        webres.Data = "该照片类型已被使用，不能删除";
                        return JsonConvert.SerializeObject(webres);
                    }
                    #endregion
                    // Soft delete: the row is kept with Deleted=1, which the provider's list query
                    // filters out.
                    sql = $@" UPDATE dbo.Wlt_Bas_ImageType SET Deleted=1 WHERE ImageTypeID=@ImageTypeID ";
                    if (context.Execute(sql, dyParam) > 0)
                    {
                        webres.ErrorCode = 0;
                        webres.Data = "删除成功!";
                        return JsonConvert.SerializeObject(webres);
                    }
                    // No row matched the ID, so ErrorCode stays 1.
                    webres.Data = "删除失败!";
                    return JsonConvert.SerializeObject(webres);
                }
            }
            catch (Exception ex)
            {
                // The exception text goes to Error, while Data keeps the generic failure message.
                webres.Error = ex.Message;
                webres.Data = "删除失败!";
                return JsonConvert.SerializeObject(webres);
            }
        }
        /// <summary>
        /// 启用、停用照片类型
        /// </summary>
        /// <param name="data">照片类型及操作类型：stop/start</param>
        /// <returns></returns>
        [WebMethod]
        public string HandleImageType(HandleImageTypeEntity data)
        {
            WebResResult webres = new WebResResult();
            webres.ErrorCode = 1;
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Only the exact string "stop" stops the type (IsStop=1). Any other Type,
                    // including "start" or null, enables it (IsStop=0). The same test picks the
                    // reply text below.
                    var dyParam = new { IsStop = data.Type == "stop" ? 1 : 0, ImageTypeID = data.ImageTypeID };
                    string sql = $@" UPDATE Wlt_Bas_ImageType SET IsStop=@IsStop WHERE ImageTypeID=@ImageTypeID ";
                    if (context.Execute(sql, dyParam) > 0)
                    {
                        webres.ErrorCode = 0;
                        webres.Data = (data.Type == "stop" ? "停用成功!" : "启用成功!");
                        return JsonConvert.SerializeObject(webres);
                    }
                    webres.Data = (data.Type == "stop" ? "停用失败!" : "启用失败!");
                    return JsonConvert.SerializeObject(webres);
                }
            }
            catch (Exception ex)
            {
                webres.Error = ex.Message;
                webres.Data = (data.Type == "stop" ? "停用失败!" : "启用失败!");
                return JsonConvert.SerializeObject(webres);
            }
        }
        #endregion
    }
    #endregion

    #region 参数类
    [Serializable]
    public class ImageTypeManagePageParam : PageBaseParams
    {
        /// <summary>
        /// A value of 1 includes stopped types in the list. 0 or any other value shows only types
        /// with IsStop=0.
        /// </summary>
        public int ShowStop { get; set; }
    }
    #endregion

    #region 数据源

    /// <summary>
    /// 照片类型数据源
    /// </summary>
    [Serializable]
    public class ImageTypeManageDataProvider : MemoryDataProviderBase<ImageTypeManagePageParam>
    {
        public ImageTypeManageDataProvider(ImageTypeManagePageParam pageParams) : base(ConnectionUtils.GetSessionConnectionString, pageParams) { }


        public override void SetQueryParams(ImageTypeManagePageParam argument)
        {
            // Copies the filter into queryParams, which Query reads.
            queryParams.ShowStop = argument.ShowStop;
        }

        protected override DataTable Query()
        {
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    string strWhere = "";
                    // Example: ShowStop=0 appends AND IsStop=0 to the WHERE clause, while
                    // ShowStop=1 leaves strWhere empty so stopped and active types both appear.
                    if (queryParams.ShowStop != 1)
                    {
                        strWhere += " AND IsStop=0 ";
                    }
                    string sql = string.Format(@"
                        SELECT ImageTypeID,ImageTypeName,Comment,IsStop 
                        FROM dbo.Wlt_Bas_ImageType
                        WHERE Deleted=0 {0}
                        ORDER BY SortNum
                    ", strWhere);
                    return context.QueryDataTable(sql);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so the original exception type and stack trace
                // are not passed on.
                throw new Exception(ex.Message);
            }
        }
    }
    #endregion
}
