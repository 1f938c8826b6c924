namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    /// <summary>
    /// 商品信息编辑页面的打开方式（PTypeEditPageParams.Type）。
    /// The numbers are those PtypeEdit.GetPTypeEntry tests as literals: 1 and 5 add a new record
    /// (5 moving it under ParentTypeId), 2 adds a copy, 3 and 4 edit.
    /// </summary>
    public enum FBaseInfoType
    {
        AddFans = 1,

        AddBrothers = 2,

        EditFans = 3,

        EditBrothers = 4,

        MovePType = 5
    }
}
