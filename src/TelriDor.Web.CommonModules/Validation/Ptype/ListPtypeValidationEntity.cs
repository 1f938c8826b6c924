/*
 * One bill row handed to the list validator: product ID, cost price, costing mode, row number,
 * name and field.
 */
namespace TelriDor.Web.CommonModules.Validation.Ptype
{
    public class ListPtypeValidationEntity
    {
        public int PID { get; set; }
        public object CostPrice { get; set; }
        public int PidCosting { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Field { get; set; }
    }
}
