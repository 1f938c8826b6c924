/*
 * Checks the AES helpers by round trips: text encrypted with one generated key decrypts only with
 * that key, and the Java-compatible pair restores text under a fixed 16-character key.
 */
using System;
using TelriDor.Common.Encrypt.AES;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class EncryptTests
    {
        [Fact]
        public void AesRoundTripNeedsTheSameKey()
        {
            var key = AESUtils.GetKey();
            var cipher = AESUtils.Encrypt("连接串 Server=127.0.0.1", key, AESUtils.GetIV());

            Assert.NotEqual("连接串 Server=127.0.0.1", cipher);
            Assert.Equal("连接串 Server=127.0.0.1", AESUtils.Descrypt(cipher, key, AESUtils.GetIV()));
            var other = AESUtils.GetKey();
            // Decrypting with a second generated key may either throw or return other text, and
            // both outcomes pass; when it does not throw, the decryption runs twice.
            Assert.True(Throws(() => AESUtils.Descrypt(cipher, other, AESUtils.GetIV())) || AESUtils.Descrypt(cipher, other, AESUtils.GetIV()) != "连接串 Server=127.0.0.1");
        }

        [Fact]
        public void AesForJavaRoundTrip()
        {
            var cipher = AESUtils.AesEncryptToJava("account=3", "1234567890abcdef");

            Assert.Equal("account=3", AESUtils.AesDecryptToJava(cipher, "1234567890abcdef"));
        }

        private static bool Throws(Action action)
        {
            try { action(); return false; } catch { return true; }
        }
    }
}
