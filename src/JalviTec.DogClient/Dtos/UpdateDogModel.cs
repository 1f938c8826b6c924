/*
 * Update request that carries only the dog number and register code inherited from DogModel.
 */
namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 授权信息更新
    /// </summary>
    public class UpdateDogModel : DogModel
    {
        public UpdateDogModel()
        {

        }
    }
}
