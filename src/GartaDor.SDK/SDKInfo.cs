/*
 * Serializable record of the SDK's product tag, product version, release time and version, all
 * held as plain text.
 */
using System;

#nullable disable
namespace GartaDor.SDK
{
    [Serializable]
    public class SDKInfo 
    {
        public string ProductTag { get; set; }
        public string ProductVersion { get; set; }
        public string ReleaseTime { get; set; }
        public string version { get; set; }

        public SDKInfo() { }
    }
}
