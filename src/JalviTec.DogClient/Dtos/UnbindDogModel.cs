namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 授权信息解绑信息
    /// </summary>
    public class UnbindDogModel:DogModel
    {
        
    }
}
