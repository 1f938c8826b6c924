/*
 * Empty parameter class with only a parameterless constructor.
 */
namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp
{
    public class AutoBackUpPageParam
    {
        public AutoBackUpPageParam()
        {
        }
    }
}
