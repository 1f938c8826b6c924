/*
 * Posts the settlement of a subcontract bill by running the GP_Post_SubContract_Settle stored
 * procedure inside the inherited dbContext transaction, and turns any nonzero return code into a
 * PromptException.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.PassVch;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain
{
    public class SubContractBillSettleProvider : BillSettleProvider
    {
        public SubContractBillSettleProvider()
            : base()
        { }

        protected override bool HandlerExecute(TelriDor.Web.Models.PassBillIndexEntity entity)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            parameters.AddOutParams("@strMsg", "", DbType.String);

            dbContext.Execute("GP_Post_SubContract_Settle", parameters, transaction: dbContext.Transaction, commandType: CommandType.StoredProcedure);

            int intReturn = parameters.Get<int>("@intReturn");
            string intMsg = parameters.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new TelriDor.PromptException(intReturn, intMsg);
            }
            return true;
        }
    }
}
