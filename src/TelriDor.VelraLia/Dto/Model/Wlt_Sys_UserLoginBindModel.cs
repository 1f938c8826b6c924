/*
 * Login binding record that ties ZTCode and LoginID to a Token, DeviceID, LoginDate and LoginKey,
 * all stored as strings.
 */
namespace TelriDor.VelraLia.Dto.Model
{
    public class Wlt_Sys_UserLoginBindModel
    {
        public string ZTCode { get; set; }

        public string LoginID { get; set; }

        public string Token { get; set; }

        public string DeviceID { get; set; }

        public string LoginDate { get; set; }

        public string LoginKey { get; set; }
    }
}
