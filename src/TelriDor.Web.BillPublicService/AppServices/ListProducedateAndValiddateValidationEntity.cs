/*
 * Plain data holder with PtypeCosting and Order integers and Date, Name and Field strings; it does
 * no parsing or checks.
 */
namespace TelriDor.Web.BillPublicService.AppServices
{
    /// <summary>
    /// 移动端相关实体
    /// </summary>
    public class ListProducedateAndValiddateValidationEntity
    {
        public int PtypeCosting { get; set; }
        public string Date { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Field { get; set; }
    }
}
