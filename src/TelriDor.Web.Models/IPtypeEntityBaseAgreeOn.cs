
/*
 * Defines a model contract that adds PID, user code, full name and an integer costing method to
 * IAgreeOn and IModel.
 */
namespace TelriDor.Web.Models
{
    public interface IPtypeEntityBaseAgreeOn : IAgreeOn, IModel
    {
        long PID { get; set; }
        string UserCode { get; set; }
        string FullName { get; set; }
        int CostingMethod { get; set; }
    }
}
