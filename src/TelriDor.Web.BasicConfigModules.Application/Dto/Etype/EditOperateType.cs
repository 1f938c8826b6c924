namespace TelriDor.Web.BasicConfigModules.Application.Dto.Etype
{
    /// <summary>
    /// 职员编辑操作(SaveEtypeInput.OperateType): add, edit, or add under the selected node
    /// </summary>
    public enum EditOperateType
    {
        // numbers not shown by the project
        add = 0,
        edit = 1,
        addchildnode = 2
    }
}
