/*
 * With no dongle attached, each SGLock check must refuse: the presence tests give false and
 * authentication returns SGL_AUTHENTICATION_FAILED.
 */
using TelveBex.Upgrade;
using Xunit;

namespace TelveBex.Tests
{
    public class SgLockTests
    {
        [Fact]
        public void DongleGatesRefuseWithoutDongle()
        {
            int credits = 0;
            Assert.False(SGLockTest.CryptoKeyIsPresent());
            Assert.False(SGLockTest.CryptoKeyGSIPresent(1, ref credits));
            Assert.False(SGLockJalnenia.CryptoKeyIncreaseCount(1, ref credits));
            Assert.Equal((uint)SGLockTest.SGL_AUTHENTICATION_FAILED, SGLockTest.SglAuthent(new uint[12]));
        }
    }
}
