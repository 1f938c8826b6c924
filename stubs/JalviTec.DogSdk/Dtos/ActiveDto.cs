// Stand-in for the licence service SDK: the request of the service's Active action.
namespace JalviTec.DogSdk.Dtos
{
    public class ActiveDto : ClientDto
    {
    }
}
