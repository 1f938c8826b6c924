/*
 * Holds an OperatorID, an int FSID and a string TStypeid, with no defaults.
 */
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo
{
    public class CopyPriceToOtherEntity
    {
        public int OperatorID { get; set; }
        public int FSID { get; set; }
        public string TStypeid { get; set; }


    }
}
