namespace TelriDor.Web.Models
{
    /// <summary>
    /// 商品PID为 long 的商品实体协议
    /// </summary>
    public interface IPtypeEntityAgreeOn_Long : IPtypeEntityBaseAgreeOn<long>
    {
    }
}
