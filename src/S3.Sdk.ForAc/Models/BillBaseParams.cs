/*
 * Key of one existing bill, pairing its number id with its bill type, as passed in a list to
 * DeleteBills.
 */
namespace S3.Sdk.ForAc.Models
{
    /// <summary>
    /// 基础单据信息
    /// </summary>
    public class BillBaseParams
    {
        public long BillnumberId { get; set; }

        public int BillType { get; set; }
    }
}
