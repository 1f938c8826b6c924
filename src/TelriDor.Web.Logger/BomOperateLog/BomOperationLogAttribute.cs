/*
 * Marks a method for BOM operation logging, pairing the BomOperationType with the fixed container
 * name of its handler.
 */
namespace TelriDor.Web.Logger.BomOperateLog
{
    public class BomOperationLogAttribute:OperationLogAttribute
    {
        public BomOperationType OperationType { get; private set; }
        public BomOperationLogAttribute(BomOperationType operationtype)
        {
            this.OperationType = operationtype;
            this.IocOperationLogHandlerName = "BOM_OPERATIONLOG_HANDLE";
        }
    }
}
