/*
 * Drives the dialog that copies one btype's brand discounts to another btype. Initialize fills the
 * source fields from pageParams and leaves the target blank for the page to fill in. SaveCopyData
 * then sends both IDs to Gp_BtypeBrandDiscountCopy.
 */
using AutoMapper;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Common;
using Newtonsoft.Json;
using System.Web;
using TelriDor;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;


namespace TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount
{
    public class BtypeBrandDiscountCopy : ParamsPagerController<BtypeBrandDiscountDto>
    {
        public override void Initialize()
        {
            base.Initialize();
            HashObject bbs = new HashObject();
            bbs["frombfullname"] = pageParams.BFullName;
            bbs["frombusercode"] = pageParams.BUserCode;
            bbs["frombtypeid"] = pageParams.BTypeID;
            bbs["bid"] = "";
            bbs["bfullname"] = "";
            this.Context["bbs"] = bbs;
        }

        /// <summary>
        /// frombtypeid is the source and bid is the target, and the session EID is recorded as the
        /// operator. The stored procedure's return value is passed back to the page unchanged.
        /// </summary>
        [WebMethod]
        public int SaveCopyData(HashObject obj)
        {
            int result = 0;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var context = new SqlDbParameters();
                context.Add("@OperatorID", SessionManager.EID);
                context.Add("@BtypeId", obj["frombtypeid"].ToString());
                context.Add("@ABtypeID", obj["bid"].ToString());
                result = ctx.ExecuteReturnValueProcedure("Gp_BtypeBrandDiscountCopy", context);
            }
            return result;
        }
    }
}
