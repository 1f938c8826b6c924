namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// 表体出入方向: 0 入库表体, 1 出库表体 (the user-define rows' InOrOut)
    /// </summary>
    public enum InOrOutEnum
    {
        In = 0,
        Out = 1
    }
}
