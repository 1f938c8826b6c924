/*
 * Builds a read-only voucher view for one bill and answers its page calls. Initialize first runs
 * WEB_VIEWACCOUNTINDEX through GetAccountCredenceIndex. That call copies the header names and the
 * formatted date into pageParams, and only afterwards are those fields pushed into the page
 * Context, so the two steps must stay in that order. The voucher lines come from GDataSource,
 * which runs SPNames.ViewAccount with the same bill number and type. ReadIndex adds the linked
 * voucher header when finance mode is on. Delete removes a voucher that has no booker, and
 * GetBillAssist forwards print requests to the shared public service.
 */
using Galbenia.Web;
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using System.Linq;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI.Credence.PageParam;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.CoreModules.UI.Credence
{
    public class AccountCredence : ParamsPagerController<AccountCredenceParam>
    {
        public ILogger Logger { get; set; } = IocInstance.Log;
        public override void Initialize()
        {
            base.Initialize();
            // This must run before the Context assignments below, because it fills BillDate, the
            // FullName fields and Comment on pageParams. When no row is found, those fields keep
            // whatever the request carried.
            DataTable indexDataSource = GetAccountCredenceIndex();
            Context["billdata"] = pageParams.BillDate;
            Context["dfullname"] = pageParams.DFullName;
            Context["cfullname"] = pageParams.CFullName;
            Context["bfullname"] = pageParams.BFullName;
            Context["efullname"] = pageParams.EFullName;
            Context["billcode"] = pageParams.BillCode;
            Context["printcount"] = pageParams.PrintCount;
            Context["billnumberid"] = pageParams.BillNumberId;
            Context["billtype"] = pageParams.BillType;
            Context["LIMIT_Bacth_PRINT"] = LimitSetting.LIMIT_LICENCE_BILL_PRINT;
            Context["LIMIT_Bacth_EXPORT"] = LimitSetting.LIMIT_LICENCE_BILL_EXPORT;
            //通过查询集合物来
            Context["list"] = new GDataSource(this.pageParams);
            Context["finance"] = UserConfigSetting.Finance;
            // With finance off this is an empty hash rather than null, so the page can always read
            // it.
            Context["data"] = this.ReadIndex();
        }

        [WebMethod]
        public int Delete(string id)
        {
            // The whole statement runs as one batch. Its existence check passes only when the
            // voucher exists and its BookId is null or 0. Items and relations are deleted before
            // the index row because both of those deletes find their rows by joining to the index
            // row. Every delete skips SourceType 3, so for such a voucher nothing is removed, yet
            // the batch still selects 2. A missing voucher, or one with a booker, selects -1.
            string sql = @"if exists(select * from Ac_Bill_Voucher_Index where Id = @id  and ISNULL(BookId,0)=0) begin delete vi from Ac_Bill_Voucher_Item vi inner join Ac_Bill_Voucher_Index v on vi.Mid=v.Id where v.SourceType!=3 and v.Id=@id;
delete vr from Ac_Bill_Voucher_Relation vr inner join Ac_Bill_Voucher_Index bv on vr.VoucherId = bv.id where bv.SourceType != 3 and bv.Id = @id
delete Ac_Bill_Voucher_Index where SourceType!= 3 and Id = @id select 2 end else select -1";
            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@id", id);
                // ExecuteScalar reads the single value selected by whichever branch ran: 2 or -1.
                return connection.ExecuteScalar<int>(sql, parameters);
            }
        }
        //凭证查看
        public IHashObject ReadIndex()
        {
            // With finance off no query runs at all.
            if (!UserConfigSetting.Finance)
            {
                return new HashObject();
            }
            IHashObject dataIndex = new HashObject();
            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The inner join on Ac_Bill_Voucher_Relation finds only vouchers linked to this
                // bill number and type. The employee joins are left joins, so a missing booker,
                // reviewer, signer or creator gives a null name instead of dropping the row.
                // SelectFirstRow keeps only the first matching row.
                string sql = @"select bv.id, bv.billdate,bv.VoucherNo,bv.type,bv.AttachCount,bv.Comment, book.FullName as booker,rever.FullName as efullname,sign.fullname as signname,maker.FullName as maker from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id 
left join Bas_Employee book on bv.BookId=book.EID left join Bas_Employee rever on bv.ReviewedId=rever.EID left join Bas_Employee maker on bv.CreateId=maker.EID
left join Bas_Employee sign on bv.SignId=sign.eid	where vr.BillNumberId=@billNumberId and vr.BillType=@billType ";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberId", pageParams.BillNumberId);
                parameters.Add("@billType", pageParams.BillType);
                dataIndex = connection.SelectFirstRow(sql, parameters);
            }

            return dataIndex;
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetAccountCredenceIndex()
        {
            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = new DataTable();
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberId", pageParams.BillNumberId);
                parameters.Add("@billType", pageParams.BillType);
                dt = connection.QueryDataTable("WEB_VIEWACCOUNTINDEX", parameters, null, null, CommandType.StoredProcedure);
                // With no row, pageParams is left as received, and the null or empty table is
                // still returned to the caller.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // BFullName and CFullName are optional columns that fall back to an empty
                    // string. The other columns are read without a check, so the procedure must
                    // return them.
                    pageParams.BFullName = dt.Columns.Contains("BFullName") ? dt.Rows[0]["BFullName"].ToString() : "";
                    // BillData is parsed from its string form and rewritten as a four-digit year,
                    // a two-digit month and a two-digit day, joined by 年, 月 and 日. For example,
                    // month 5 and day 7 give 05月07日.
                    pageParams.BillDate = Convert.ToDateTime(dt.Rows[0]["BillData"].ToString()).ToString("yyyy年MM月dd日");
                    pageParams.CFullName = dt.Columns.Contains("CFullName") ? dt.Rows[0]["CFullName"].ToString() : "";
                    pageParams.Comment = dt.Rows[0]["Comment"].ToString();
                    pageParams.DFullName = dt.Rows[0]["DFullName"].ToString();
                    pageParams.EFullName = dt.Rows[0]["EFullName"].ToString();
                }
                return dt;
            }
        }

        /// <summary>
        /// 凭证打印
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            var publicAppService = Resolve<IPublicAppService>();
            //统一凭证打印
            billAssist.PrintType = 1;
            return publicAppService.GetBillAssist(billAssist);

        }
    }

    /// <summary>
    /// This is an in-memory grid provider for the voucher lines. Its rows come only from Query,
    /// which reads queryParams.
    /// </summary>
    [Serializable]
    public class GDataSource : MemoryDataProviderBase<AccountCredenceParam>
    {
        public GDataSource(AccountCredenceParam pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
            // The parameters are kept in queryParams as well, because Query reads them from there.
            queryParams = pageParams;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            base.AddSummaryItems(items);
            // These two summary columns are added on top of whatever the base registers.
            items.Add("j_total");
            items.Add("d_total");
        }

        protected override DataTable Query()
        {
            using (var connection =  TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                // The parameter names here are @billNumber and @billType, which must match what
                // SPNames.ViewAccount declares. They differ from the @billNumberId used for
                // WEB_VIEWACCOUNTINDEX.
                p.Add("@billNumber", queryParams.BillNumberId);
                p.Add("@billType", queryParams.BillType);
                return connection.QueryDataTable( $"{SPNames.ViewAccount}", p, null, null, CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(AccountCredenceParam argument)
        {
            // This replaces the parameters wholesale, so the next Query uses the new bill number
            // and type.
            queryParams = argument;
        }
    }
}
