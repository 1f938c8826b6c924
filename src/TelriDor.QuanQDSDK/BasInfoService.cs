/*
 * Builds the JSON body for one pushed record by string concatenation. A goodssku request carries
 * only biztype; every other type carries biztype, the operation type and a data field holding a
 * one-element array serialized as a string, and draft adds billtype, omstype and iserp to that
 * element.
 */
namespace TelriDor.QuanQDSDK
{
    public interface IBasInfoService
    {
        string GetBasData(int id, string type, string operationType, int billType, int omstype, int iserp);
    }

    public class BasInfoService : IBasInfoService
    {
        public string GetBasData(int id, string type, string operationType,int billType,int omstype,int iserp)
        {
            string str = "";
            if (type == SendBasInfoType.goodssku)
            {
                str = "{ \"biztype\": \"" + type + "\"}";
            }
            else
            {
                //以推送map数组为demo： [{"id":"24812","billtype":"22","omstype":"1","iserp":"1"}]
                str = "{ \"biztype\": \"" + type + "\", \"type\": \"" + operationType + "\", \"data\": \"[{\\\"id\\\":\\\"" + id + "\\\"}]\" }";
                // Draft overrides the default body; e.g. id 5, billType 22, omstype 1, iserp 1
                // gives data [{id:"5",billtype:"22",omstype:"1",iserp:"1"}] with each value
                // quoted.
                if (type == SendBasInfoType.draft)
                {
                    str = "{ \"biztype\": \"" + type + "\", \"type\": \"" + operationType + "\", \"data\": \"[{\\\"id\\\":\\\"" + id + "\\\",\\\"billtype\\\":\\\"" + billType + "\\\",\\\"omstype\\\": \\\"" + omstype + "\\\",\\\"iserp\\\": \\\"" + iserp + "\\\"}]\" }";
                    // A draft post also adds newID, set to the same id.
                    if (operationType == SendOperationType.post)
                    {
                        str = "{\t\"biztype\": \"" + type + "\",\t\"type\": \"" + operationType + "\",\t\"data\": \"[{\\\"id\\\": \\\"" + id + "\\\",\\\"billtype\\\": \\\"" + billType + "\\\",\\\"newID\\\": \\\"" + id + "\\\",\\\"omstype\\\": \\\"" + omstype + "\\\",\\\"iserp\\\": \\\"" + iserp + "\\\"}]\"}";
                    }
                }
            }
            return str;
        }
    }
}
