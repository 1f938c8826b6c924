/*
 * Posts a subcontract receive bill by passing its header fields to the stored procedure
 * GP_Post_ListTable_SubContract. The manager keeps the caller's session and uses its user id as
 * the poster. It runs the procedure on the base class's dbContext, inside that context's current
 * transaction. The procedure reports back through two output parameters: a nonzero return code
 * becomes an ERROR result carrying the procedure's message, and zero becomes a success result.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.ListTable;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    public class SubContractReceive_ListTableManager : ListTableManager
    {
        /// <summary>
        /// Set once by the constructor. Post reads its UserId, so the session must be non-null by
        /// the time Post runs.
        /// </summary>
        protected ITelriDorSession session { get; set; }
        public SubContractReceive_ListTableManager(ITelriDorSession session)
        {
            this.session = session;
        }
        /// <summary>
        /// Does no checks, so every bill passes verification before posting.
        /// </summary>
        public override bool BeforeVerify()
        {
            return true;
        }
        public override ResultOutput Post<TEntity>(TEntity entity)
        {
            // Only Bill_SubcontractIndex_Entity is accepted. Any other entity type, or null, fails
            // the cast and ends in the ArgumentException below.
            var msg = entity as Bill_SubcontractIndex_Entity;
            if (msg == null)
            {
                throw new ArgumentException(string.Format("Argument  {0} Is NULL", "Bill_SubcontractIndex_Entity"));
            }
            TelriDor.ResultOutput ret = new ResultOutput();

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@Poster", session.UserId);                           //发布人
            parameters.Add("@intBillNumberID", msg.BillNumberID);                   //单据ID 
            parameters.Add("@intBillType", msg.BillType);                          //单据类型
            parameters.Add("@datBillDate", msg.BillDate);                          //日期
            parameters.Add("@intBID", msg.BID);                                     //部门
            parameters.Add("@intDID", msg.DID);                                      //单位
            parameters.Add("@intEID", msg.EID);                                           //职员
            parameters.Add("@intSID", msg.SID);                                             //供应商 
            parameters.Add("@intCID", msg.CID);                                            //合约
            parameters.Add("@intAID", msg.AID);                                   //帐户
            parameters.Add("@intIfMulAccount", msg.IfMulAccount);                     //是否多账户
            parameters.Add("@intPeriod", msg.Period);                               //账款期
            parameters.Add("@decTotalFee", msg.TotalFee);                           //本位币总计费用
            parameters.Add("@decNTotalFee", msg.NTotalFee);                           //原币总计费用
            parameters.Add("@decOtherFee", msg.OtherFee);                           //本位币其它费用
            parameters.Add("@decNOtherFee", msg.NOtherFee);                         //原币其它费用
            parameters.Add("@decTotalMoney", msg.TotalMoney);                       //本位币总金额
            parameters.Add("@decNTotalMoney", msg.NTotalMoney);                     //原币总金额
            parameters.Add("@decTaxMoney", msg.TaxMoney);                           //本位币税额合计
            parameters.Add("@decNTaxMoney", msg.NTaxMoney);                         //原币税额合计
            parameters.Add("@decProcessingCosts", msg.ProcessingCosts);             //本位币加工费用
            parameters.Add("@NProcessingCosts", msg.NProcessingCosts);              //原币加工费用
            parameters.Add("@decTotalInMoney", msg.TotalInMoney);                   //本位币签收金额            
            parameters.Add("@decNTotalInMoney", msg.NTotalInMoney);                 //原币签收金额
            parameters.Add("@decPreferenceMoney", msg.PreferenceMoney);             //本位币优惠金额
            parameters.Add("@decNPreferenceMoney", msg.NPreferenceMoney);           //原币优惠金额
            // The procedure fills these two outputs, and they are read back only after Execute
            // returns.
            parameters.AddOutParams("@intReturn", 0, DbType.Int32); //0 成功
            parameters.AddOutParams("@strMsg", "", DbType.String);  //错误信息

            // Passing dbContext.Transaction makes the post join whatever transaction the caller
            // has open. A nonzero @intReturn comes back as a result rather than an exception, and
            // nothing here rolls back.
            base.dbContext.Execute("GP_Post_ListTable_SubContract", parameters, base.dbContext.Transaction, null, commandType: CommandType.StoredProcedure);
            int local_intReturn = parameters.Get<int>("@intReturn");
            string local_strMsg = parameters.Get<string>("@strMsg");
            if (local_intReturn != 0)
            {
                // For example, @intReturn of 1 with a message gives Code "ERROR" and that message,
                // and the ResultOutput created earlier is discarded.
                ret = new ResultOutput { Code = "ERROR", Msg = local_strMsg };
                return ret;
            }

            // Success carries an empty message.
            ret.Success("");

            return ret;
        }
    }
}
