// Stand-in for the licence service SDK: the request of the service's Clear action.
namespace JalviTec.DogSdk.Dtos
{
    public class ClearDto : ClientDto
    {
    }
}
