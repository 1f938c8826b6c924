namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细自定义属性协议(目前不支持显示字段和目前单据模块)
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillUserDefineDetailsAgreeOn : IBillUserDefineAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        long BillNumberID { get; set; }

        /// <summary>
        /// 明细ID
        /// </summary>
        int ID { get; set; }

        /// <summary>
        /// 出入库
        /// </summary>
        int InOrOut { get; set; }
    }
}
