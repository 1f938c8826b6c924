/*
 * Carries the bill about to be saved together with the bills it was generated from, so that its
 * data can be updated from them: one source bill given as a bill number id and type, plus two
 * groups of lists holding source bill ids, bill number ids and bill types.
 */
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.CommonDomain
{
    /// <summary>
    /// 依据保存的其他单据更新当前单据模型
    /// </summary>
    public class AutoGenBillUserDefineDto
    {
        /// <summary>
        /// 当前要保存的单据编号
        /// </summary>
        public long BillNumberID
        {
            get;set;
        }

        public BillType BillType { get; set; }

        /// <summary>
        /// 上个保存模型中的单编号
        /// </summary>
        public long FromBillnumberID { get; set; }

        public BillType FromBillType { get; set; }

        /// <summary>
        /// 上个保存模型的单据ID         
        /// </summary>
        public List<long> FromBillIDs { get; set; }


        public List<long> FromBillnumberIDs { get; set; }

        public List<int> FromBillTypes { get; set; }

        /// <summary>
        /// 上个保存模型的单据ID         
        /// </summary>
        public List<long> FromBillIDs2 { get; set; }


        public List<long> FromBillnumberIDs2 { get; set; }

        public List<int> FromBillTypes2 { get; set; }


    }
}
