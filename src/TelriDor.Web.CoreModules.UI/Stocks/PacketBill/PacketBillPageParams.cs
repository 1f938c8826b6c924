/*
 * Packet bill page parameters; adds nothing beyond the shared bill page base.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    public class PacketBillPageParams : BillPageBaseParams
    {      
    }
}
