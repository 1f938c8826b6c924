// Stand-in for the licence service SDK: the request of the service's Verify action.
namespace JalviTec.DogSdk.Dtos
{
    public class VerifyDto : ClientDto
    {
    }
}
