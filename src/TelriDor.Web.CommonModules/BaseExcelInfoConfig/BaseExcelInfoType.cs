namespace TelriDor.Web.CommonModules.BaseExcelInfoConfig
{
    /// <summary>
    /// 基本资料附件的类型（Bas_AttachFiles.BaseType）。
    /// </summary>
    public enum BaseExcelInfoType
    {
        /// <summary>
        /// 商品信息（basetype=1, as BaseUpFile and PtypeRepository read it）
        /// </summary>
        PTypeInfo = 1,

        /// <summary>
        /// 往来单位（basetype=7, as BaseUpFile refreshes bas_btype for it）
        /// </summary>
        往来单位 = 7,

        /// <summary>
        /// 质检项目（basetype=8, as BaseUpFile refreshes Bas_PQItems for it）
        /// </summary>
        QcItem = 8
    }
}
