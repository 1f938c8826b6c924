namespace TelriDor.Web.Models
{
    /// <summary>
    /// 商品PID为 int 的商品实体协议
    /// </summary>
    public interface IPtypeEntityAgreeOn_Int : IPtypeEntityBaseAgreeOn<int>
    {
    }
}
