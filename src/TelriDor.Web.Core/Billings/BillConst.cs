namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// A bill's handling state as an import counts it (BillHandleState.Success's number)
    /// </summary>
    public static class BillConst
    {
        public static class State
        {
            public const int Success = (int)BillHandleState.Success;
        }
    }
}
