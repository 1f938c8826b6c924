/*
 * Marks a method for bill operation logging, carrying the operation type and the fixed container
 * name of the handler that records it.
 */
namespace TelriDor.Web.Logger.BillOperationLog
{
    public class BillOperationLogAttribute:OperationLogAttribute
    {
        public BillOperationType OperationType { get; private set; }
        public BillOperationLogAttribute(BillOperationType operationtype)
        {
            this.OperationType = operationtype;
            this.IocOperationLogHandlerName = "BILL_OPERATIONLOG_HANDLE";
        }

    }
}
