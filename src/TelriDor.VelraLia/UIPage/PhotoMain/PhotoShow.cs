/*
 * Loads the photos of one bill for display. Initialize reads BillID and ImageTypeID from the page
 * parameters and stores the result of GetPhotoShow as photolist. The same method is also a web
 * method for later calls.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Web.Core.Pages;
using System.Data.SqlClient;
using System;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{

    #region 页面控制器
    public class PhotoShow : ParamsPagerController<PhotoShowPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["photolist"] = GetPhotoShow(pageParams.BillID, pageParams.ImageTypeID);
        }

        #region 获取照片
        /// <summary>
        /// 获取照片
        /// </summary>
        /// <param name="BillID"></param>
        /// <param name="ImageTypeID"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetPhotoShow(string BillID, string ImageTypeID)
        {
           string strWhere = string.Empty;
            try
            {
                // The type filter is added only for a non-empty ImageTypeID; otherwise all photos
                // of the bill are returned. ImageTypeID is still sent as a parameter and goes
                // unused when the clause is absent.
                if (!string.IsNullOrEmpty(ImageTypeID))
                {
                    strWhere += " AND IBB.ImageTypeID=@ImageTypeID";
                }

                var param = new { BillID = BillID, ImageTypeID=ImageTypeID };
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Photos of a bill marked deleted are excluded, and rows come back in the
                    // body's SortNum order.
                    string sql = string.Format(@"    
                        SELECT IBB.SysID,IBB.BillID,IBB.ImageTypeID,IBB.ImageFile 
                        FROM dbo.Wlt_Main_ImageBillBody IBB
                        INNER JOIN Wlt_Main_ImageBillIndex IBI ON IBI.BillID = IBB.BillID
                        WHERE IBB.BillID=@BillID  AND IBI.Deleted=0 {0}
                        ORDER BY IBB.SortNum ",strWhere);
                    return context.QueryDataTable(sql, param);
                }
            }
            catch (Exception)
            {
                // Any failure yields an empty table, so the page shows no photos instead of an
                // error.
                return new DataTable();
            }
        }
        #endregion
    }
    #endregion

    #region 参数类
    [Serializable]
    public class PhotoShowPageParam : PageBaseParams
    {
        public string BillID { get; set; }
        public string ImageTypeID { get; set; }
    }
    #endregion
}
