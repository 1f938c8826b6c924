/*
 * Shows the comments for one bill. Initialize loads them through GetImageTypeByImageTypeID, then
 * puts the sign-in and sign-out comment text into Context, along with a flag that marks the visit
 * detail report source. The same Type parameter picks the table: visit data for visitdetailreport,
 * and the image bill index otherwise, where the sign-out comment is always blank. Any failure in
 * the lookup comes back as an empty table, which the page shows as empty comments.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.VelraLia.UIPage.LegWorkMain
{
    /// <summary>
    /// 巡店点评页面.
    /// </summary>
    public class SeeComment : ParamsPagerController<SeeCommentParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            DataTable lo_DataTable = GetImageTypeByImageTypeID(pageParams.BillID);
            //签到点评
            if (lo_DataTable.Rows.Count>0)
            {
                // Only the first row is used. A missing bill leaves both comments as empty
                // strings.
                Context["locationcomment"] = lo_DataTable.Rows[0]["Comment"].ToString();
                Context["locationoutcomment"] = lo_DataTable.Rows[0]["SignOutComment"].ToString();
            }
            else
            {
                Context["locationcomment"] = "";
                Context["locationoutcomment"] = "";
            }
            // Type is lowercased before the comparison, so VisitDetailReport and visitdetailreport
            // both set the flag.
            if (pageParams.Type.ToLower() == "visitdetailreport")
            {
                Context["bool"] = true; ;
            }
            else
            {
                Context["bool"] = false;
            }
            
        }

        /// <summary>
        /// 获取当前单据的评论
        /// </summary>
        /// <param name="BillID"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetImageTypeByImageTypeID(string BillID)
        {
            try
            {
                // An empty BillID returns an empty table without a database call, so Initialize
                // takes the no-comment path.
                if (!string.IsNullOrEmpty(BillID))
                {
                    var data = new
                    {
                        BillID = BillID
                    };

                    string SqlQueryInfo = "";
                    if (pageParams.Type.ToLower() == "visitdetailreport")
                    {
                        // Visit records are read only with DataType 1. SignComment is aliased to
                        // Comment, so both branches return the same two columns.
                        SqlQueryInfo = string.Format(@"
                                        SELECT  SignOutComment, SignComment Comment
                                        FROM    dbo.Wlt_Main_LocationData
                                        WHERE   BillID =@BillID
                                                AND DataType = 1;");
                    }
                    else
                    {
                        // Image bills return a blank SignOutComment and turn a null Comment into
                        // empty text, skipping deleted rows.
                        SqlQueryInfo = string.Format(@"
                            SELECT '' SignOutComment,ISNULL(Comment,'') Comment 
                            FROM dbo.Wlt_Main_ImageBillIndex 
                            WHERE BillID=@BillID AND Deleted=0
                        ");
                    }

                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        return db.QueryDataTable(SqlQueryInfo, data);
                    }
                }
                else
                {
                    return new DataTable();
                }
            }
            catch (Exception)
            {
                // Any error is reported as an empty table instead of being thrown to the page.
                return new DataTable();
            }
        }

    }

    /// <summary>
    /// 页面参数.
    /// </summary>
    [Serializable]
    public class SeeCommentParams : PageBaseParams
    {
        public string Type { get; set; }


        public string BillID { get; set; } = "";
    }
}
