/*
 * Supplies print master data made of attachment image links. GetAttachImage queries bill
 * attachments and base-data attachments of image type and turns each id into a BaseImage.gspx URL.
 * Exuecte then exposes a configured number of attachImg_N fields and fills them in result order.
 */
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CommonModules.Print
{
    //继承
    public class BillAttachPrintProvider : IPrintMasterProvider
    {
        private string BillType { get; set; }
        private string BillNumberID { get; set; }
        private string FileIdList { get; set; }
        /// <summary>
        /// Stores the bill number, bill type and file id list used as query parameters.
        /// </summary>
        public BillAttachPrintProvider(string billnumberid, string billtype, string fileidlist)
        {
            this.BillType = billtype;
            this.BillNumberID = billnumberid;
            FileIdList = fileidlist;
        }

        private IEnumerable<string> GetAttachImage()
        {
            var accountid = SessionManager.AccountId();
            StringBuilder sb = new StringBuilder();
            // Builds one image URL per row from the app root path, the account id and the row id.
            // When BillNumberID is "-1" or "0", rows are also filtered by BillGuid matching
            // FileIdList. Only the bill-attachment part is limited to BillIndexType=0.
            sb.Append($@"SELECT '{Galbenia.Web.Common.WebUtils.AppRootPath}FxBasic/Base/Common/BaseImage.gspx?accountid={accountid}&style=attachfile&pid='+cast(id as VARCHAR) from Bill_AttachFiles 
                WHERE BillType=@BillType AND BillNumberId=@BillNumberId {(this.BillNumberID == "-1" || this.BillNumberID == "0" ? "AND BillGuid=@FileIdList" : "")} AND BillIndexType=0 AND FileType like '%image%'");
            // UNION ALL adds base-data attachments with the same type, id and optional guid
            // filter, and keeps duplicates.
            sb.Append($@"UNION ALL
                          SELECT '{Galbenia.Web.Common.WebUtils.AppRootPath}FxBasic/Base/Common/BaseImage.gspx?accountid={accountid}&style=attachfilebas&pid='+cast(id as VARCHAR) from Bas_AttachFiles 
                WHERE BaseType=@BillType AND BaseId=@BillNumberId {(this.BillNumberID == "-1" || this.BillNumberID == "0" ? "AND BaseGuid=@FileIdList" : "")}  AND FileType like '%image%'");

            using (var wCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    // All three parameters are always supplied, even when the guid filter was not
                    // added to the text.
                    param.Add("@BillType", BillType);
                    param.Add("@BillNumberId", BillNumberID);
                    param.Add("@FileIdList", FileIdList);
                    // The query result is returned without materializing it; errors are passed on
                    // to the caller.
                    IEnumerable<string> dt = wCon.Query<string>(sb.ToString(), param);
                    return dt;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Declares BillFilePrint fields whether or not images exist, and fills only as many as
        /// were found. Example: with BillFilePrint 3 and two images, attachImg_1 to attachImg_3 are
        /// declared and only attachImg_1 and attachImg_2 get values. A value of 0 or less gives no
        /// fields.
        /// </summary>
        public PrintMasterDataResult Exuecte()
        {
            PrintMasterDataResult printMasterDataResult = new PrintMasterDataResult();
            var attachImage = GetAttachImage();
            var fieldList = new PrintMasterFieldsList();
            var masterData = new HashObject();
            var num = TelriDor.Web.Config.UserConfigSetting.BillFilePrint;
            for (int i = 1; i <= num; i++)
            {
                fieldList.AddField($"附件图片{i}", $"attachImg_{i}", true);
                // A failed query throws in GetAttachImage, so attachImage is never null here.
                if (attachImage.Count() >= i)
                    masterData[$"attachImg_{i}"] = attachImage.ElementAt(i - 1);
            }
            printMasterDataResult.Fields = fieldList;

            printMasterDataResult.Data = masterData;
            return printMasterDataResult;
        }
    }
}
