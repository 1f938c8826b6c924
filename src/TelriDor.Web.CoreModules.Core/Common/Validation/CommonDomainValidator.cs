/*
 * Wraps a shared bill-domain validator and adds checks of its own. Bill code and account item
 * checks are passed straight to the inner validator. The account activation and currency checks
 * are done here, the latter by a SQL query. The inner validator and the currency query share the
 * DbContext given to the constructor, and with it that context's transaction.
 */
using Galbenia;
using  TelriDor.DbConnection ;
using  TelriDor.Web.BillPublicService.CommonDomain;
using  TelriDor.Web.Config;
using  TelriDor.Web.Core.Billings.Exceptions ;
using  TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Common.Validation{
    /// <summary>
    /// 业务单据的公共业务域验证器
    /// </summary>
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// 公共业务域验证器
        /// </summary>
        protected readonly TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator Validator;
        /// <summary>
        /// 用于验证的数据库访问器
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 初始化单据域验证器
        /// </summary>
        public CommonDomainValidator(DbContext dbContext)
        {
            // The inner validator gets the same context, so its checks run against the same
            // connection as the query in CheckCid.
            Validator = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(dbContext);
            this.DbContext = dbContext;
        }

        /// <summary>
        /// 验证需要账套激活
        /// </summary>
        public void CheckValidateAccount()
        {
            // ThrowError raises when its condition is true, so this throws only when
            // SysDataSetting.IfValidateAccount is false.
            BillHandleResultException.ThrowError(!SysDataSetting.IfValidateAccount, "您的账套没有被激活，不允许保存草稿及过账，请确认后重试！");
        }

        /// <summary>
        /// 验证单据编号
        /// </summary>
        public void CheckBillCode(BillType billtype, string billcode, long billnumberid)
        {
            Validator.CheckBillCode(billtype, billcode, billnumberid);
        }

        /// <summary>
        /// 验证单据的编号并进行重新编号
        /// </summary>
        public void CheckBillCodeWithConfirm(BillType billtype, string billcode, long billnumberid)
        {
            Validator.CheckBillCodeWithConfirm(billtype, billcode, billnumberid);
        }

        /// <summary>
        /// 验证单据的编号并进行重新编号
        /// </summary>
        public void CheckBillCodeWithAuto(BillType billtype, string billcode, long billnumberid)
        {
            Validator.CheckBillCodeWithAuto(billtype, billcode, billnumberid);
        }

        /// <summary>
        /// 验证会计科目属性
        /// </summary>
        public void CheckAcItems(int aid1, int sid)
        {
            Validator.CheckAcItems(aid1,sid);
        }

        /// <summary>
        /// 验证往来科目核算币种
        /// </summary>
        public void CheckCid(int aid1, int sid,int cid)
        {
            // When UserConfigSetting.isuseacsystem is false, the check is skipped and any currency
            // passes.
            if (!UserConfigSetting.isuseacsystem)
                return;
            // A zero or negative id skips the check, so it passes.
            if (aid1 <= 0 || sid <= 0)
                return;
            // Matches a row for the unit's VerifyID and subject @aid whose Cid equals @cid (Cid
            // not 0 or -1), or is 0, or is -1 with @cid = 1. For example, Cid -1 passes @cid 1 but
            // fails @cid 2.
            var sql =
                @" SELECT 1 WHERE EXISTS (SELECT 1 FROM Ac_Account_SType a JOIN bas_Stype b ON a.sid=b.VerifyID WHERE b.sid=@sid AND (a.cid NOT IN (0,-1) AND a.Cid=@cid OR a.Cid=0 OR a.Cid=-1 AND @cid=1) AND a.afid=@aid ) ";
            // The query runs inside the current transaction and returns null when no row matches.
            dynamic Result = DbContext.QueryFirstOrDefault(sql, new { sid = sid, cid = cid, aid = aid1 }, DbContext.Transaction);
            BillHandleResultException.ThrowError(Result == null, "单据币种与往来科目核算币种不一致");
        }
    }
}
