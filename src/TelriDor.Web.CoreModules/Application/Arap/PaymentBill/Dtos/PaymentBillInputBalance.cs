namespace TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos
{
    /// <summary>
    /// 输入模型
    /// </summary>
    public class PaymentBillInputBalance : PaymentBillInput
    {
    }
}
