using Galbenia.Web.Script;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale {

    /// <summary>
    /// Detail row contract for the custom fields of an imported sale. It joins the detail, number
    /// and base selector contracts.
    /// </summary>
    public interface IExcelUserDefineDetailsAgreeOn : IBillUserDefineDetailsAgreeOn, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn {

        /// <summary>
        /// 错误信息
        /// </summary>
        string ErrMsg { get; set; }

        /// <summary>
        /// 编辑行的标识
        /// </summary>
        int RowId { get; set; }

        /// <summary>
        /// 自定义属性26
        /// </summary>
        new string Ud26 { get; set; }
        /// <summary>
        /// 自定义属性27
        /// </summary>
        new string Ud27 { get; set; }
        /// <summary>
        /// 自定义属性28
        /// </summary>
        new string Ud28 { get; set; }
        /// <summary>
        /// 自定义属性29
        /// </summary>
        new string Ud29 { get; set; }
        /// <summary>
        /// 自定义属性30
        /// </summary>
        new string Ud30 { get; set; }
        /// <summary>
        /// 自定义属性31
        /// </summary>
        new string Ud31 { get; set; }
        /// <summary>
        /// 自定义属性32
        /// </summary>
        new string Ud32 { get; set; }
        /// <summary>
        /// 自定义属性1
        /// </summary>
        new string Ud1 { get; set; }
        /// <summary>
        /// 自定义属性2
        /// </summary>
        new string Ud2 { get; set; }
        /// <summary>
        /// 自定义属性3
        /// </summary>
        new string Ud3 { get; set; }
        /// <summary>
        /// 自定义属性4
        /// </summary>
        new string Ud4 { get; set; }
        /// <summary>
        /// 自定义属性5
        /// </summary>
        new string Ud5 { get; set; }
        /// <summary>
        /// 自定义属性6
        /// </summary>
        new string Ud6 { get; set; }
        /// <summary>
        /// 自定义属性7
        /// </summary>
        new string Ud7 { get; set; }
        /// <summary>
        /// 自定义属性8
        /// </summary>
        new string Ud8 { get; set; }
        /// <summary>
        /// 自定义属性9
        /// </summary>
        new string Ud9 { get; set; }
        /// <summary>
        /// 自定义属性10
        /// </summary>
        new string Ud10 { get; set; }
        /// <summary>
        /// 自定义属性11
        /// </summary>
        new string Ud11 { get; set; }
        /// <summary>
        /// 自定义属性12
        /// </summary>
        new string Ud12 { get; set; }
        /// <summary>
        /// 自定义属性13
        /// </summary>
        new string Ud13 { get; set; }
        /// <summary>
        /// 自定义属性14
        /// </summary>
        new string Ud14 { get; set; }
        /// <summary>
        /// 自定义属性15
        /// </summary>
        new string Ud15 { get; set; }
        /// <summary>
        /// 自定义属性16
        /// </summary>
        new string Ud16 { get; set; }
        /// <summary>
        /// 自定义属性17
        /// </summary>
        new string Ud17 { get; set; }
        /// <summary>
        /// 自定义属性18
        /// </summary>
        new string Ud18 { get; set; }
        /// <summary>
        /// 自定义属性19
        /// </summary>
        new string Ud19 { get; set; }
        /// <summary>
        /// 自定义属性20
        /// </summary>
        new string Ud20 { get; set; }
        /// <summary>
        /// 自定义属性21
        /// </summary>
        new string Ud21 { get; set; }

        /// <summary>
        /// 自定义属性22
        /// </summary>
        new string Ud22 { get; set; }
        /// <summary>
        /// 自定义属性23
        /// </summary>
        new string Ud23 { get; set; }
        /// <summary>
        /// 自定义属性24
        /// </summary>
        new string Ud24 { get; set; }
        /// <summary>
        /// 自定义属性25
        /// </summary>
        new string Ud25 { get; set; }
    }
}
