/*
 * Declares three helpers: converting an ATypeDetailEntity list by a rate, looking up a checke name
 * and ID by full name, and Currency over a money value.
 */
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Application.Common.Caculator
{
    public interface IPublicAppCaculator
    {
        /// <summary>
        /// Returns the converted list and also writes totalInMoney back through ref.
        /// </summary>
        List<ATypeDetailEntity> ConvertAtype(List<ATypeDetailEntity> atypeInfo, int cid,
            decimal rate, ref decimal totalInMoney);

        /// <summary>
        /// Returns nothing; both results come back through the ref parameters.
        /// </summary>
        void FetchCheckeId(string fullname, ref int checkeID, ref string checke);
        decimal Currency(int cid, decimal money, decimal rate, params string[] type);
    }
}
