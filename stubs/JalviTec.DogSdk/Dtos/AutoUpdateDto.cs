// Stand-in for the licence service SDK: the request of the service's AutoUpdate action, with every
// identifier the install may have had.
using System.Collections.Generic;

namespace JalviTec.DogSdk.Dtos
{
    public class AutoUpdateDto : ClientDto
    {
        public List<string> OldUUID { get; set; }
    }
}
