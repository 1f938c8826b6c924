/*
 * Serializable filter values for the multi-unit report, all held as strings, including pStop and
 * UIsUse.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDdw.Dtos
{
    [Serializable]
    public class PTypeDdwDto : PageBaseParams
    {
        public string Pfullname { get; set; }
        public string Categoryfullname { get; set; }   
        public string Ufullname { get; set; }

        public string pStop { get; set; }
        public string UIsUse { get; set; }
    }
}
