/*
 * Enumerates customer, supplier and other trading-unit kinds; every member except 类别并列 carries an
 * EnumDescription with a label and a code.
 */
namespace TelriDor.Web.Config
{
    public enum BtypeType
    {
        [TelriDor.EnumDescription("客户", "00001")]
        Customer = 1,
        [TelriDor.EnumDescription("供货商", "00002")]
        Supplier = 2,
        // numbers not shown by the project
        [TelriDor.EnumDescription("往来单位", "00000")]
        往来单位 = 3350,
        类别并列 = 3351,
    }
}
