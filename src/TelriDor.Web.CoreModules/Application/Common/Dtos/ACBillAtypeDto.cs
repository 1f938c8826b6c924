using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// 影响科目的交易标记
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class ACBillAtypeDto
    {
        /// <summary>
        ///		交易id
        /// </summary>
        public int Afid { get; set; }
        /// <summary>
        ///		交易名称
        /// </summary>
        public string AFullname { get; set; }

    }
}
