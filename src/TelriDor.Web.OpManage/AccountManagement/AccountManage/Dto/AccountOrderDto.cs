/*
 * Carries an account ID and a move operation for reordering.
 */
namespace TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto
{
    public class AccountOrderDto
    {
        public int ID { get; set; } = -1;

        public string Operation { get; set; }
    }
}
