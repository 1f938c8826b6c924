/*
 * Carries the account-set id, fiscal year and month of a closing request, together with two bill
 * dates, two check flags and the period text that the closing request passes along.
 */
using Ac.Model.Cache;
using System;

namespace Ac.Model
{
    [Serializable]
    public class ClosingDto
    {
        public int Sid { get; set; }
        public short FYear { get; set; }
        public byte FMonth { get; set; }

        /// <summary>
        /// DateTime is a value type, so an unset date here reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime MinBillDate { get; set; }
        public DateTime MaxBillDate { get; set; }
        /// <summary>
        /// 判断是否连续
        /// </summary>
        public bool CheckVoucher { get; set; }
        /// <summary>
        /// 检测自动结账
        /// </summary>
        public bool CheckAutoClosing { get; set; }
        /// <summary>
        /// 接账的期间
        /// </summary>
        public string SelectPeriod { get; set; }
    }
}
