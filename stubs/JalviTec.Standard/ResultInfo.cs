// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers
// use: the result of a licence client call, the ERP's own TelriDor.ResultInfo under the library's name.
namespace JalviTec.Standard
{
    public class ResultInfo : TelriDor.ResultInfo
    {
        public ResultInfo()
        {
        }

        public ResultInfo(string code, string msg) : base(code, msg)
        {
        }

        public static ResultInfo ToSuccess(string msg = "")
        {
            return new ResultInfo().ToSuccess(msg);
        }

        public static ResultInfo ToError(string msg)
        {
            return new ResultInfo().ToError(msg);
        }
    }
}
