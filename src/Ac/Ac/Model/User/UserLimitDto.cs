/*
 * Pairs a Limit enum value with a path and a page flag.
 */
using Ac.Model.Enum;
using Ac.Model.Enum.Permission;

namespace Ac.Model.User
{
    public class UserLimitDto
    {
        public Limit Id { get; set; }
        public string Path { get; set; }
    
        public bool IsPage { get; set; }
    }
}
