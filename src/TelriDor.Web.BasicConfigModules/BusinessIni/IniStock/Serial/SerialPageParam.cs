/*
 * Carries the serial lookup's inputs; its provider copies PID, KID, SID and QuerySerial into
 * queryParams, while toKtypeid and State are not copied there.
 */
using System;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Serial
{
    [Serializable]
    public class SerialPageParam : PageBaseParams
    {
        public Int32 PID { get; set; }

        public Int32 KID { get; set; }
        public string SID { get; set; }

        public string QuerySerial { get; set; }

        public string toKtypeid { get; set; }

        public string State { get; set; }
    }
}
