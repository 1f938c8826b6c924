/*
 * Extends the shared bill header with one extra integer property, PacketDiff, for packet bills.
 */
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    public class PacketBillHeaderDto : BillHeaderDto
    {
        public int PacketDiff { get; set; }
    }
}
