namespace Ac.Core.Db.DbMasterProvider
{
    /// <summary>
    /// 母库连接与商流版读取同一配置
    /// </summary>
    public class D9DbMasterProvider : S3DbMasterProvider
    {
    }
}
