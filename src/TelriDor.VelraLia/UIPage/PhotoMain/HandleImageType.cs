/*
 * Edit form and save endpoint for one photo type row in dbo.Wlt_Bas_ImageType. Initialize loads
 * the row named by the page's ImageTypeID through GetImageTypeByImageTypeID and puts its fields in
 * Context. When no live row matches, it puts in empty strings instead, so the same page serves new
 * and existing types. SaveImageType takes the posted entity and rejects an empty or duplicate
 * name. It then updates the row when an ID is given or inserts one otherwise, and always answers
 * with a JSON WebResResult whose ErrorCode is 0 only on success.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    public class HandleImageType : ParamsPagerController<HandleImageTypePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            DataTable dt = GetImageTypeByImageTypeID(this.pageParams.ImageTypeID);
            // Zero rows covers an empty ID, a deleted or unknown type and a failed query, and all
            // of these show an empty form.
            if (dt.Rows.Count > 0)
            {
                Context["imagetypeid"] = dt.Rows[0]["ImageTypeID"].ToString();
                Context["imagetypename"] = dt.Rows[0]["ImageTypeName"].ToString();
                Context["comment"] = dt.Rows[0]["Comment"].ToString();
            }
            else
            {
                Context["imagetypeid"] = "";
                Context["imagetypename"] = "";
                Context["comment"] = "";
            }
        }

        /// <summary>
        /// Returns only non-deleted rows; an empty ID or any exception yields a new DataTable with
        /// no columns or rows instead of throwing.
        /// </summary>
        [WebMethod]
        public DataTable GetImageTypeByImageTypeID(string ImageTypeID)
        {
            try
            {
                if (!string.IsNullOrEmpty(ImageTypeID))
                {
                    var p = new { ImageTypeID = ImageTypeID};
                    string strSql = $@"
                        SELECT ImageTypeID, ImageTypeCode, ImageTypeName, Comment 
                        FROM dbo.Wlt_Bas_ImageType 
                        WHERE ImageTypeID=@ImageTypeID AND Deleted=0
                    ";
                    using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        return db.QueryDataTable(strSql, p);
                    }
                }
                else
                {
                    return new DataTable();
                }
            }
            catch (Exception ex)
            {
                return new DataTable();
            }
        }

        [WebMethod]
        public string SaveImageType(SaveImageTypeEntity data)
        {
            WebResResult result = new WebResResult();
            // ErrorCode stays 1 on every early return and is cleared only after a write affects at
            // least one row.
            result.ErrorCode = 1;
            try
            {
                if (string.IsNullOrEmpty(data.ImageTypeName))
                {
                    result.Data = "请输入名称!";
                    return JsonConvert.SerializeObject(result);
                }

                GetChineseSpell pinyin = new GetChineseSpell();
                // The stored code is derived from the name with GetChineseSpell.GetFirst, so
                // renaming a type also rewrites its code.
                var p = new { ImageTypeID = data.ImageTypeID,
                    ImageTypeCode = GetChineseSpell.GetFirst(data.ImageTypeName),
                    ImageTypeName = data.ImageTypeName,
                    Comment=data.Comment
                };

                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    string condition = "";
                    string strSql = "";
                    // When editing, the row's own ID is excluded, so saving an unchanged name does
                    // not count as a duplicate.
                    if (!string.IsNullOrEmpty(data.ImageTypeID))
                    {
                        condition = " AND ImageTypeID!=@ImageTypeID ";
                    }
                    strSql = $@" SELECT COUNT(*) FROM dbo.Wlt_Bas_ImageType WHERE deleted=0 AND ImageTypeName=@ImageTypeName {condition} ";
                    var count = (int)db.QueryDataTable(strSql, p).Rows[0][0];
                    if (count > 0)
                    {
                        result.Data = "该照片类型已存在!";
                        return JsonConvert.SerializeObject(result);
                    }
                    strSql = "";
                    if (!string.IsNullOrEmpty(data.ImageTypeID))
                    {
                        strSql = $@" UPDATE dbo.Wlt_Bas_ImageType SET ImageTypeName=@ImageTypeName,ImageTypeCode=@ImageTypeCode,Comment=@Comment WHERE ImageTypeID=@ImageTypeID ";
                    }
                    else
                    {
                        // The new ID is the first 10 characters of a NEWID string. SortNum is one
                        // past the current maximum over all rows, deleted ones included; on an
                        // empty table ISNULL makes it 1.
                        strSql = $@"   INSERT INTO dbo.Wlt_Bas_ImageType ( ImageTypeID, ImageTypeCode, ImageTypeName, SortNum, IsStop, Deleted, Comment )
                                                    SELECT  LEFT(CAST(NEWID() AS VARCHAR(100)),10),@ImageTypeCode,@ImageTypeName,ISNULL(MAX(SortNum),0)+1,0,0,@Comment
                                                    FROM Wlt_Bas_ImageType ";
                    }
                    if (db.Execute(strSql, p) > 0)
                     {
                        result.ErrorCode = 0;
                        result.Data = string.IsNullOrEmpty(data.ImageTypeID) ? "新增成功!" : "修改成功!";
                        return JsonConvert.SerializeObject(result);
                    }
                    else
                    {
                        // An update whose ID matches no row affects zero rows and lands here.
                        result.Data = string.IsNullOrEmpty(data.ImageTypeID) ? "新增失败!" : "修改失败!";
                        return JsonConvert.SerializeObject(result);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Error = ex.Message;
                result.Data = "保存失败!";
                return JsonConvert.SerializeObject(result);
            }
        }

        /// <summary>
        /// Posted form fields; each defaults to an empty string, so a missing imagetypeid makes
        /// SaveImageType insert a new type.
        /// </summary>
        public class SaveImageTypeEntity
        {
            /// <summary>
            /// 类型ID
            /// </summary>
            [JsonProperty("imagetypeid")]
            public string ImageTypeID { get; set; } = "";

            /// <summary>
            /// 类型名称
            /// </summary>
            [JsonProperty("imagetypename")]
            public string ImageTypeName { get; set; } = "";

            /// <summary>
            /// 备注
            /// </summary>
            [JsonProperty("comment")]
            public string Comment { get; set; } = "";
        }
    }
}
