/*
 * Plain data holder with PID and ItemID integers plus Order, Name and Field; it has no logic.
 */
namespace TelriDor.Web.BillPublicService.AppServices
{
    /// <summary>
    /// 移动端相关实体
    /// </summary>
    public class FreeItemValidationEntity
    {
        public int PID { get; set; }
        public int ItemID { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Field { get; set; }
    }
}
