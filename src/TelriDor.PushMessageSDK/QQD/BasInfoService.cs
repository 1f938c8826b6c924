/*
 * Builds the JSON text sent by QQDMessage.Invoker for one business type. The batch overload
 * serializes the whole model, so "data" there is a real array with numeric fields. The single-id
 * overload assembles the text by string concatenation, so "data" is a string holding an escaped
 * array with every value quoted. For goodssku, both overloads send only the business type.
 */
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TelriDor.PushMessageSDK.QQD
{
    public class BasInfoService : IBasInfoService
    {
        /// <summary>
        /// goodssku
        /// 组织要推送的数据格式
        /// </summary>
        public string GetBasData(DataResultModel data)
        {
            string json = "";
            // For goodssku, the type and the data list are dropped. A null model throws here, and
            // the exception reaches the caller.
            if (data.biztype == SendBasInfoType.goodssku)
            {
                json = "{ \"biztype\": \"" + data.biztype + "\"}";
            }
            else
            {
                json = JsonConvert.SerializeObject(data);
            }
            return json;
        }

        /// <summary>
        /// 组织要推送的数据格式
        /// </summary>
        public string GetBasData(int id, string biztype, string operationType,int billType,int omstype,int iserp)
        {
            string json = "";
            if (biztype == SendBasInfoType.goodssku)
            {
                json = "{ \"biztype\": \"" + biztype + "\"}";
            }
            else
            {
                // The id, business type and operation type are inserted without escaping. For
                // example, id 5, "dept", "add" gives
                // {"biztype":"dept","type":"add","data":"[{\"id\":\"5\"}]"}.
                json = "{ \"biztype\": \"" + biztype + "\", \"type\": \"" + operationType + "\", \"data\": \"[{\\\"id\\\":\\\"" + id + "\\\"}]\" }";
                if (biztype == SendBasInfoType.draft)
                {
                    // Only draft carries billType, omstype and iserp. Other types ignore those
                    // arguments.
                    json = "{ \"biztype\": \"" + biztype + "\", \"type\": \"" + operationType + "\", \"data\": \"[{\\\"id\\\":\\\"" + id + "\\\",\\\"billtype\\\":\\\"" + billType +"\\\",\\\"omstype\\\": \\\""+ omstype +"\\\",\\\"iserp\\\": \\\"" + iserp + "\\\"}]\" }";
                    if (operationType == SendOperationType.post)
                    {
                        // A draft post also sends newID, filled with the same id. For example, id
                        // 7 gives both "id":"7" and "newID":"7".
                        json = "{\t\"biztype\": \"" + biztype+"\",\t\"type\": \"" + operationType + "\",\t\"data\": \"[{\\\"id\\\": \\\"" + id + "\\\",\\\"billtype\\\": \\\"" + billType + "\\\",\\\"newID\\\": \\\"" + id + "\\\",\\\"omstype\\\": \\\"" + omstype + "\\\",\\\"iserp\\\": \\\"" + iserp + "\\\"}]\"}";
                    }
                }
            }
            return json;
        }
    }
}
