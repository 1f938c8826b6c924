using System;

namespace Ac.Model.Accounting
{
    /// <summary>
    /// 2.3会计月结-期末调汇
    /// </summary>
    [Serializable]
    public class EndPeriodAdjustListDto
    {
        /// <summary>
        ///科目ID
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        ///科目编码+名称
        /// </summary>
        public string afullname { get; set; }
        /// <summary>
        ///科目编码
        /// </summary>
        public string ausercode { get; set; }
        /// <summary>
        ///借方
        /// </summary>
        public Boolean Direction { get; set; }
        /// <summary>
        ///客户编号
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        ///往来客户编号
        /// </summary>
        public int Bid { get; set; }
        /// <summary>
        ///部门编号
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        ///员工编号
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        ///科目编号
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        ///往来客户编码+名称
        /// </summary>
        public string bfullname { get; set; }
        /// <summary>
        ///部门编码+名称
        /// </summary>
        public string dfullname { get; set; }
        /// <summary>
        ///员工编码+名称
        /// </summary>
        public string efullname { get; set; }
        /// <summary>
        ///科目编码+名称
        /// </summary>
        public string pfullname { get; set; }
        /// <summary>
        ///原始汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        ///外币余额
        /// </summary>
        public decimal TotalY { get; set; }
        /// <summary>
        ///本位币余额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        ///调整后汇率
        /// </summary>
        public decimal RateAfter { get; set; }
        /// <summary>
        ///调整后本位币余额
        /// </summary>
        public decimal TotalAfter { get; set; }
        /// <summary>
        ///差异调整
        /// </summary>
        public decimal SyTtotal { get; set; }
    }
}
