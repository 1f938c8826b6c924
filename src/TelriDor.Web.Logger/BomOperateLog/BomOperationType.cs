namespace TelriDor.Web.Logger.BomOperateLog
{
    #region BOM操作类型

    /// <summary>
    /// BOM资料操作类型 
    /// </summary>
    public enum BomOperationType
    {
        /// <summary>
        /// 空操作
        /// </summary>
        Empty=0,
        /// <summary>
        /// 新增
        /// </summary>
        Add = 1,
        /// <summary>
        /// 复制新增
        /// </summary>
        CopyAdd = 2,
        /// <summary>
        /// 修改
        /// </summary>
        Modify = 3,
        /// <summary>
        /// 批量修改
        /// </summary>
        BatchModify = 4,
        /// <summary>
        /// 审核
        /// </summary>
        Auditing = 5,
        /// <summary>
        /// 反审核
        /// </summary>
        ReverseAudit = 6,
        /// <summary>
        /// Excel导入
        /// </summary>
        ExcelImport = 7,
        /// <summary>
        /// 添加材料
        /// </summary>
        AddMaterial = 8,
        /// <summary>
        /// 删除材料
        /// </summary>
        DelMaterial = 9,
        /// <summary>
        /// 删除
        /// </summary>
        Deleted=10,
        // numbers not shown by the project
        /// <summary>
        /// 撤销 (a list of BOM ids)
        /// </summary>
        BomCancel = 11,
        /// <summary>
        /// 重审 (a list of BOM ids)
        /// </summary>
        BomReconsider = 12,
        /// <summary>
        /// BOM 开发保存(并审核)
        /// </summary>
        Save_BomDevelopment = 13
    };

    #endregion
}
