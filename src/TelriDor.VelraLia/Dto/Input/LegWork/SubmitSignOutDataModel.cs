/*
 * Sign-out request carrying bill and BID identifiers, an address, a comment and a list of location
 * fixes, without the images the sign-in request holds.
 */
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// 上下班实时签到请求数据DTO
    /// </summary>
    public class SubmitSignOutDataModel : PubReqDataModel
    {
        public string BillID { get; set; }

        public string BID { get; set; }

        public string Address { get; set; }

        public string Comment { get; set; }
        public List<LocationData> LocationData { get; set; }
    }
}
