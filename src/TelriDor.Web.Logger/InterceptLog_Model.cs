/*
 * Holds the method name, target name and parameter text that InterceptLogExecute stores.
 */
namespace TelriDor.Web.Logger
{
    public class InterceptLog_Model
    {
       public string MethodName { get;  set; }
       public string TargetName { get;  set; }
       public string ParamsItems { get;  set; }
    }

}
