/*
 * Declares TypeList as a non-generic TypeList<object> that adds no members.
 */
namespace TelriDor
{
    public class TypeList : TypeList<object>
    {

    }
}
