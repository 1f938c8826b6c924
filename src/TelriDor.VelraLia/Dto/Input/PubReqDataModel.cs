
/*
 * PubReqDataModel is the shared base that the request models extend; WeChatPubReqDataModel is a
 * separate class that shares only ZTCode and ZTDBName with it.
 */
namespace TelriDor.VelraLia.Dto.Input
{
    public class WeChatPubReqDataModel
    {

        public string ZTCode { get; set; }

        public string EditionName { get; set; }

        public string ZTDBName { get; set; }

        public string UserID { get; set; }
    }

    public class PubReqDataModel
    {
        /// <summary>
        /// Starts as "0", so it is not null unless a caller sets it to null.
        /// </summary>
        public string CompanyID { get; set; } = "0";

        public string DeviceID { get; set; }

        public string ZTDBName { get; set; }

        public string DBName { get; set; }

        public string LoginID { get; set; }

        public string LoginName { get; set; }

        public string ZTCode { get; set; }
    }
}
