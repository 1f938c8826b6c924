/*
 * Response that holds the server date as a string.
 */
namespace GartaDor.SDK.Entitys
{
    internal class ServerDateEntity : AopResponse
    {
        internal string ServerDate { get; set; }

        private string test { get; set; }
    }
}
