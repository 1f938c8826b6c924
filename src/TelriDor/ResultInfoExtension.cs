namespace TelriDor
{
    /// <summary>
    /// 处理结果扩展
    /// </summary>
    public static class ResultInfoExtension
    {
        /// <summary>
        /// 输出成一般对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resultInfo"></param>
        /// <returns></returns>
        public static T ToObjectResult<T>(this ResultInfo resultInfo) where T : class
        {
            // The conversion goes through a JSON string rather than a cast, so T does not need to
            // derive from ResultInfo.
            string jsonStr = resultInfo.ToJsonString();
            return jsonStr.ToObject<T>();
        }
    }
}
