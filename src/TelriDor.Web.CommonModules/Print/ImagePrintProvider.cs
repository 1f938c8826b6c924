/*
 * Builds the image detail section for a printed bill. Execute first lets LoadImage decide, from
 * the bill type given to the constructor, whether images print at all. If so, it declares one
 * hidden detail field bound to img and fills the rows from GetImage. GetImage queries
 * bas_PType_Picture for the distinct positive pid values in the grid rows and adds a generated url
 * carrying the session account id; empty input, no usable pid, a null result or a failed query all
 * give an empty list.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace TelriDor.Web.CommonModules.Print
{
    public partial class ImagePrintProvider : IPrintDetailsProvider
    {
        private  IHashObjectList GridData { get; set; }
        private int BillTypes { get; set; }
        public ImagePrintProvider(int billtype, IHashObjectList list)
        {
            BillTypes = billtype;
            // A null list becomes an empty one, so later loops can enumerate GridData without a
            // null check.
            GridData = list ?? new HashObjectList();
        }

        private  IHashObjectList GetImage()
        {
            var accountid = SessionManager.AccountId();
            //bas_PType_Picture
            if (GridData == null || GridData.Count <= 0)
            {
                return new HashObjectList();
            }
            var builder = new StringBuilder();
            var hashObjectList = new HashObjectList();
            // The IN list starts with 0 so it is valid before any pid is added; grid pids 5, 7, 5
            // give IN(0 ,5,7).
            builder.Append("SELECT 'FxBasic/Base/Common/BaseImage.gspx?accountid=" + accountid + "&style=ptype&pid='+cast(pid as VARCHAR)+'&orderid='+CAST(_id AS VARCHAR)+'' as url, name,imgurl as onlyurl,_id,pid FROM dbo.bas_PType_Picture WHERE pid IN(0 ");
            bool hasRecord = false;
            IList<int> pidList = new List<int>();
            foreach (var item in GridData)
            {
                // Rows without a pid read as -1 and are skipped, as are zero and negative ids.
                var pid = item.GetValue<int>("pid", -1);
                if (pid > 0)
                {
                    hasRecord = true;
                    if (!pidList.Contains(pid))
                    {
                        pidList.Add(pid);
                        builder.Append(string.Format(",{0}", pid));
                    }
                }
            }
            builder.Append(")");
            // With no positive pid the database is never opened.
            if (!hasRecord)
            {
                return hashObjectList;
            }

            using (
                               
                    var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    IHashObjectList result = db.Select(builder.ToString(), null, null, null, CommandType.Text, true);
                    if (result == null)
                        result = new HashObjectList();
                    return result;
                }
                catch (Exception)
                {
                    return new HashObjectList();
                }
            }
        }
        public PrintDetailsDataResult Execute()
        {
            var result = new PrintDetailsDataResult();
            result.Fields= new PrintDetailFieldsList();
            result.Data = new HashObjectList();
            if (!LoadImage((BillType)BillTypes))
            {
                return result;
            }
            result.Fields.AddDetailField("商品图片", "img", false);
            result.Data = GetImage();
            return result;
        }
    }
}
