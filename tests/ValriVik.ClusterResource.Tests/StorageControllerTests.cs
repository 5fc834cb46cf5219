/*
 * Checks how a StorageController reports failures. With the Auto protocol it reaches a controller
 * that the HTTPS setting alone cannot. A refused password raises NaAuthException, while an address
 * where nothing answers raises NaConnectionException.
 */
using NetApp.Ontapi;
using ValriVik.ClusterResource.Config;
using Xunit;

namespace ValriVik.ClusterResource.Tests
{
    public class StorageControllerTests
    {
        /// <summary>
        /// vfiler-b1 (127.0.0.4) answers on port 80 only.
        /// </summary>
        [Fact]
        public void AutoFallsBackToHttpButHttpsAloneFails()
        {
            var auto = new StorageController("127.0.0.4", "ocsr", Controllers.Password, ManagementProtocol.Auto);
            Assert.NotNull(auto.System.GetVersion());

            var https = new StorageController("127.0.0.4", "ocsr", Controllers.Password, ManagementProtocol.HTTPS);
            Assert.Throws<NaConnectionException>(() => https.System.GetVersion());
        }

        [Fact]
        public void RefusedCredentialsAreNotConnectionErrors()
        {
            Controllers.Reset();
            var wrongPassword = new StorageController("127.0.0.2", "ocsr", "wrong", ManagementProtocol.Auto);
            Assert.Throws<NaAuthException>(() => wrongPassword.System.GetVersion());
            // An explicit Open does not hide the refusal: the next call still fails with an
            // authentication error, not a connection error.
            wrongPassword.Open();
            Assert.Throws<NaAuthException>(() => wrongPassword.System.GetVersion());

            var nobodyThere = new StorageController("127.0.0.9", "ocsr", Controllers.Password, ManagementProtocol.Auto);
            Assert.Throws<NaConnectionException>(() => nobodyThere.System.GetVersion());
        }
    }
}
