/*
 * One price rule entry posted to SavePriceStrategy. The save code reads only IsSys (on the first
 * item), PriorityOrder and PriceType.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PriceStrategy.Dtos
{
    [Serializable]
    public class PriceStrategyDto
    {
        public string ProductVersion { get; set; }
        public int UseType { get; set; }
        public int EID { get; set; }
        public bool IsSys { get; set; }
        public int PriorityOrder { get; set; }
        public string PriceType { get; set; }
    }
}
