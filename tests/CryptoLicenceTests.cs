using SBUtils;
using Xunit;

namespace Tests
{
    public class CryptoLicenceTests
    {
        [Fact]
        public void LibraryRefusesWithTheKeyTheProgramsSet()
        {
            // Both programs set this key before any window is made (002 Program.Main).
            __Global.SetLicenseKey("YOUR_SECUREBLACKBOX_LICENSE_KEY");
            ushort[] decipherKey = new ushort[SBIDEA.__Global.TIDEAExpandedKeyLength];
            Assert.Throws<EElLicenseError>(() => SBIDEA.__Global.ExpandKeyForDecryption(new ushort[SBIDEA.__Global.TIDEAExpandedKeyLength], ref decipherKey));
        }
    }
}
