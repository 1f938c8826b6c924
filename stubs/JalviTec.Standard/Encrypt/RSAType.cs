// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// the kind of RSA signature: RSA is SHA1, RSA2 is SHA256.
namespace JalviTec.Standard.Encrypt
{
    public enum RSAType
    {
        RSA,
        RSA2
    }
}
