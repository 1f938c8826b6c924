// Stand-in for the JalviTec standard library: sets a result's code and message and hands the result on.
namespace JalviTec.Standard
{
    public static class ResultInfoExtensions
    {
        public static ResultInfo ToSuccess(this ResultInfo result, string msg = "")
        {
            result.Success(msg);
            return result;
        }

        public static ResultInfo ToError(this ResultInfo result, string msg)
        {
            result.Error(msg);
            return result;
        }
    }
}
