// Stand-in for the licence service SDK: the request of the service's Update action.
namespace JalviTec.DogSdk.Dtos
{
    public class UpdateDogDto : ClientDto
    {
        public bool IsNeedEncrypt { get; set; }
    }
}
