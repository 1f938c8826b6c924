/*
 * Holds one account's opening quantity and amounts, broken down by auxiliary ids, as a
 * serializable record with no logic of its own.
 */
using System;

namespace Ac.Model.Report.Init
{
    [Serializable]
    public class SupplementaryAccountingDto
    {
        /// <summary>
        /// 核算信息Id
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 科目id
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 方向
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// Bid, Did, Eid, Kid, Brid, PrId, Sid and Pid are plain int keys. Each one is zero when it
        /// is not set.
        /// </summary>
        public int Bid { get; set; }

        public int Did { get; set; }

        public int Eid { get; set; }

        public int Kid { get; set; }

        public int Brid { get; set; }

        public int PrId { get; set; }

        public int Sid { get; set; }

        public int Pid { get; set; }

        public decimal IniQty { get; set; }

        public decimal IniTotal { get; set; }

        public decimal IniTotalY { get; set; }
    }
}
