/*
 * Holds a product search request: a PTypeList of PID, ItemID, DetailId and ProductType entries,
 * plus BillType, OperatorID, KID, BID and MUID context. PTypeList starts null, not empty. BillType
 * is a plain int here. InputPrice is an int here but a decimal in InSearchPTypeListInput.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class InSearchPTypeDto
    {
        public List<InSearchPTypeListDto> PTypeList { get; set; }
        public int BillType { get; set; }
        public int InputPrice { get; set; } = 0;
        public int OperatorID { get; set; }
        public int KID { get; set; }
        public bool EnterPressedOrEntryCode { get; set; } = false;
        public int BID { get; set; }
        public DateTime StockQtyEndDate { get; set; }
        public int MUID { get; set; }
        public int IsMaterial { get; set; } = 0;
    }
    public class InSearchPTypeListDto
    {
        public int PID { get; set; }
        public int ItemID { get; set; }
        public int DetailId { get; set; }
        public int ProductType { get; set; } = 0;
    }

}
