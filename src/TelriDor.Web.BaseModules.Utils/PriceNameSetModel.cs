using TelriDor.Web.Config;

namespace TelriDor.Web.BaseModules.Utils
{
    /// <summary>
    /// One row of bas_priceNameSet: a price field, its system name, the name the account set for
    /// it and the permission that shows it. ID is one of the PriceEnum values.
    /// </summary>
    public class PriceNameSetModel
    {
        public int ID { get; set; }

        public string FiledName { get; set; }

        public string DefaultName { get; set; }

        public string SetName { get; set; }

        public OperatorLimit LimitValue { get; set; }
    }
}
