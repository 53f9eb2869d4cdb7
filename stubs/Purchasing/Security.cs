// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security; a plain stand-in)
// and for the GooglePlayTangle/AppleTangle classes that Unity normally generates into the project
// from the store keys. No key exists here: the tangles hold none, so the validator can verify
// nothing and refuses every receipt. Nothing lets a purchase pass this check.
namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : System.Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        /// <summary>Always throws: there is no key to check a receipt's signature against.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            Debug.Log("[IAP] receipt refused: no store key to verify it");
            throw new IAPSecurityException("no store key: the receipt cannot be verified");
        }
    }

    /// <summary>Generated from the Google Play public key; none was given, so no key is made.</summary>
    public class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>Generated from Apple's root certificate; none was given, so no key is made.</summary>
    public class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
