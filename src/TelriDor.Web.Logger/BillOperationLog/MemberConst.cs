namespace TelriDor.Web.Logger.BillOperationLog
{
    /// <summary>
    /// The keys of a bill operation log entry, as BillOperationLogExecute reads them from the
    /// entry handed to LogWrite.BillOperation.
    /// </summary>
    public static class MemberConst
    {
        public const string billnumberid = "billnumberid";
        public const string billtype = "billtype";
        public const string billcode = "billcode";
        public const string billdate = "billdate";
        public const string dealbid = "dealbid";
        public const string eid = "eid";
        public const string did = "did";
        public const string operationtype = "operationtype";
        public const string operateeid = "operateeid";
        public const string draft = "draft";
        public const string ip = "ip";
    }
}
