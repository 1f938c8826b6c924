/*
 * Serves the page where photo types are put in order. Initialize loads every non-deleted type,
 * active and stopped alike, sorted by SortNum, into the context as imagetypelist.
 * SaveImageTypeSortNum writes the new order back one type at a time and answers with a serialized
 * WebResResult: ErrorCode 0 for success, 1 for failure.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.VelraLia.UIPage.Other;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;
using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    public class ImageTypeSort : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // GetImageTypeList is also exposed as a web method, so the client can reload the same
            // list later.
            Context["imagetypelist"] = GetImageTypeList();
        }

        /// <summary>
        /// 获取照片类型列表
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetImageTypeList()
        {
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    string sql = string.Format(@"
                        SELECT ImageTypeID,ImageTypeName,Comment
                        FROM dbo.Wlt_Bas_ImageType
                        WHERE Deleted=0
                        ORDER BY SortNum
                    ");
                    return context.QueryDataTable(sql);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #region 保存照片类型排序

        /// <summary>
        /// One entry per type. SortNum is the new position written to that type's row.
        /// </summary>
        public class SaveImageTypeSortNumEntity
        {
            /// <summary>
            /// 照片类型
            /// </summary>
            public string ImageTypeID { get; set; }
            /// <summary>
            /// 排序号
            /// </summary>
            public int SortNum { get; set; }
        }

        [WebMethod]
        public string SaveImageTypeSortNum(List<SaveImageTypeSortNumEntity> data)
        {
            WebResResult webres = new WebResResult();
            webres.ErrorCode = 1;
            try
            {
                string sql = " UPDATE dbo.Wlt_Bas_ImageType SET SortNum=@SortNum WHERE ImageTypeID=@ImageTypeID ";
                // An empty list skips the database and still reports success.
                if (data.Count > 0)
                {
                    using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        int affected = 0;
                        foreach (var item in data)
                        {
                            // Each item runs its own UPDATE and the affected counts are summed.
                            // For example, three items where one ID matches no row give
                            // affected=2, which still counts as success.
                            affected += context.Execute(sql, new { SortNum = item.SortNum, ImageTypeID = item.ImageTypeID });
                        }
                        // Failure is reported only when no item matched any row.
                        if (affected > 0)
                        {
                            webres.ErrorCode = 0;
                            webres.Data = "保存排序成功!";
                            return JsonConvert.SerializeObject(webres);
                        }
                        webres.Data = "保存排序失败!";
                        return JsonConvert.SerializeObject(webres);
                    }
                }
                webres.ErrorCode = 0;
                webres.Data = "保存排序成功!";
                return JsonConvert.SerializeObject(webres);
            }
            catch (Exception ex)
            {
                webres.Error = ex.Message;
                webres.Data = "保存排序失败!";
                return JsonConvert.SerializeObject(webres);
            }
        }
        #endregion
    }
}
