/*
 * Lists non-deleted image types from Wlt_Bas_ImageType ordered by SortNum, optionally filtered by
 * a code or name substring. Initialize renders the unfiltered list into the UserList context
 * entry, and GetImageTypeList also answers searches as a web method.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Data;

namespace TelriDor.VelraLia.UIPage.Selector
{
    public class ImageTypeSelector : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var data = new ImageTypeSelectorEntity();

            Context["UserList"] = GetImageTypeList(data);
        }
        [WebMethod]
        public DataTable GetImageTypeList(ImageTypeSelectorEntity data)
        {
            
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var pars = new SqlDbParameters();
                    // The pattern is always bound but is only used when a non-blank search adds
                    // the LIKE clause. For example, "ab" becomes "%ab%" and matches codes or names
                    // containing ab. A null search gives "%%" and adds no filter.
                    pars.Add("@SearchValue", "%" + data.SearchValue + "%");
                    string WhereTerm = "";
                    if (!string.IsNullOrWhiteSpace(data.SearchValue))
                    {
                        WhereTerm += $@" AND (ImageTypeCode LIKE @SearchValue OR ImageTypeName LIKE @SearchValue) ";
                    }

                    var sql = $@"
                        SELECT ImageTypeID, ImageTypeCode, ImageTypeName
                        FROM dbo.Wlt_Bas_ImageType
                        WHERE Deleted=0 {WhereTerm}
                        ORDER BY SortNum 
                    ";

                    return db.QueryDataTable(sql, pars);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }
    }
    public class ImageTypeSelectorEntity
    {
        [JsonProperty("searchvalue")]
        public string SearchValue { set; get; }
    }
}
