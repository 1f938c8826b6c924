/*
 * Contract with a single parameterless AutoUpdate method that returns nothing.
 */
namespace JalviTec.DogClient
{
    public interface IUpdateDogData
    {
        /// <summary>
        /// 自动更新授权数据
        /// </summary>
        void AutoUpdate();
    }
}
