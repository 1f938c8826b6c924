namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细自定义属性协议(表头)
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillUserDefineIndexAgreeOn : IBillUserDefineAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud33 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud34 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud35 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud36 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud37 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud38 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud39 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud40 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud41 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud42 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud43 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud44 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud45 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud46 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud47 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud48 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud49 { get; set; }

        /// <summary>
        /// 文本框字段
        /// </summary>
        string BillDisplay_Ud50 { get; set; }
    }
}
