// Stand-in for TreeksLicensingLibrary2, the licence check. It always refuses: MyLicense is null,
// so nothing that asks it ever holds a full licence. No key is made or read.
namespace TreeksLicensingLibrary2.EasyIntegration
{
    public class TLLInterface
    {
        public TLLInterface(string product, string licenseKey) { }

        public License MyLicense => null;
    }

    public class License
    {
        private License() { }

        public bool IsDemo { get; }
    }
}
