namespace TelriDor.PushMessageSDK.QQD
{
    /// <summary>
    /// Implementations must produce the exact text that is signed and posted.
    /// </summary>
    public interface IBasInfoService
    {
        /// <summary>
        /// 推送数据格式
        /// </summary>
        /// <param name="id">主键</param>
        /// <param name="biztype">类型</param>
        /// <param name="operationType">类型</param>
        string GetBasData(int id,string biztype , string operationType,int billType,int omstype,int iserp);
  
        /// <summary>
        /// 批量推送数据格式
        /// </summary>
        string GetBasData(DataResultModel data);
 
    }
}
