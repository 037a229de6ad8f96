/*
 * Round-trips text through CryptoHelper with an eight-character key, covering a non-ASCII
 * character and an empty string.
 */
using System;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 9: encrypt and decrypt text.</summary>
    public class CryptoTests
    {
        [Fact]
        public void DecryptGivesBackWhatEncryptTook()
        {
            string sCipher = CryptoHelper.EncryptData("12345678", "Secret text ü");
            Assert.NotEqual("Secret text ü", sCipher);
            Assert.Equal("Secret text ü", CryptoHelper.DecryptData("12345678", sCipher));
            Assert.Equal(string.Empty, CryptoHelper.DecryptData("12345678", CryptoHelper.EncryptData("12345678", string.Empty)));
            // A five-character key is rejected by an exception of some type.
            Assert.ThrowsAny<Exception>(() => CryptoHelper.EncryptData("short", "x"));
        }
    }
}
