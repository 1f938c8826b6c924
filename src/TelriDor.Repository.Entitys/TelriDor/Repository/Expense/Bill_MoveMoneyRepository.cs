
/*
 * Declares an empty class with no members, fields or behavior.
 */
namespace TelriDor.Repository.Expense
{
    public class Bill_MoveMoneyRepository
    {
    }
}
