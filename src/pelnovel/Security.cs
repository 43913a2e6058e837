using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace pelnovel
{
    /// <summary>
    /// The licence check: the program may run only with a licence file beside the program
    /// whose signature was made by the publisher for this program and version.
    /// </summary>
    public class Security
    {
        private const string PublisherModulus =
            "t9JwiKt7poHCLfUiciuCmIoAb3fGWjGxHPQSIyQhmDSoZ3TF1BCkEQp0mErDDyHCYjpLOg26QkQZKHzKHF+RiZibh5ngG0oEvlnm9p2IJHzI" +
            "iICPpGTW2+8CyHoTxsa0j4Hfj6AiIr6BUCMGaqDnqPjLCCjWqVBfn4x6vYtnVwJkUcsOsIsc0tdWG14LLJpoK390GktNHu6rp12Wa6b1/iZh" +
            "bLQUR6d1+GJt8HSPRyca0TIQm1MXuV/VSuuPEg+E0a+etTcE5tgIiQ7HbJdBJwy2l15hFm9DmRpbPSwVxY35OWPj8QTKnQlHqCbEnh2s79ox" +
            "1D1g+HgUEQhNxb0tIw==";
        private const string PublisherExponent = "AQAB";
        private const string LicenceExtension = ".lic";

        private static Security instance;

        private Security()
        {
        }

        /// <summary>
        /// Gets the one licence check of the program.
        /// </summary>
        public static Security GetInstance()
        {
            if (instance == null)
                instance = new Security();
            return instance;
        }

        /// <summary>
        /// Sets the program name shown to the user.
        /// </summary>
        public string PublicProgramName { private get; set; }

        /// <summary>
        /// Sets the version shown to the user.
        /// </summary>
        public string PublicVersionNumber { private get; set; }

        /// <summary>
        /// Sets the program name the licence must be made for; it also names the licence file.
        /// </summary>
        public string SecretProgramNameString { private get; set; }

        /// <summary>
        /// Sets the version the licence must be made for.
        /// </summary>
        public string SecretVersionNumberString { private get; set; }

        /// <summary>
        /// Checks the licence file "&lt;secret program name&gt;.lic" beside the program: its lines
        /// Program=, Version=, Licensee= and Signature= (Base64 RSA/SHA-256 signature of
        /// "Program|Version|Licensee" by the publisher).
        /// </summary>
        /// <param name="showWhy">when true, a refusal is explained in a message box</param>
        /// <returns>true only with a valid licence for this program and version</returns>
        public bool ObtainPermission(bool showWhy)
        {
            string reason = GetRefusal();
            if (reason == null)
                return true;

            if (showWhy)
                MessageBox.Show(reason, (PublicProgramName + " " + PublicVersionNumber).Trim(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private string GetRefusal()
        {
            if (string.IsNullOrEmpty(SecretProgramNameString))
                return "The program has no licence name.";

            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SecretProgramNameString + LicenceExtension);
            if (!File.Exists(fileName))
                return "No licence file was found: " + fileName;

            Settings licence = new Settings(fileName);
            licence.Open();
            string program = licence.Read("Program", string.Empty);
            string version = licence.Read("Version", string.Empty);
            string licensee = licence.Read("Licensee", string.Empty);
            string signature = licence.Read("Signature", string.Empty);

            if (program != SecretProgramNameString || version != (SecretVersionNumberString ?? string.Empty))
                return "The licence file " + fileName + " is not made for " + PublicProgramName + " " + PublicVersionNumber + ".";

            if (!IsSignedByPublisher(program + "|" + version + "|" + licensee, signature))
                return "The licence file " + fileName + " is not valid.";

            return null;
        }

        private static bool IsSignedByPublisher(string text, string signature)
        {
            try
            {
                byte[] signatureBytes = Convert.FromBase64String(signature);
                byte[] hash;
                using (SHA256 sha = SHA256.Create())
                {
                    hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                }

                using (RSA rsa = RSA.Create())
                {
                    RSAParameters publisherKey = new RSAParameters();
                    publisherKey.Modulus = Convert.FromBase64String(PublisherModulus);
                    publisherKey.Exponent = Convert.FromBase64String(PublisherExponent);
                    rsa.ImportParameters(publisherKey);
                    return rsa.VerifyHash(hash, signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
