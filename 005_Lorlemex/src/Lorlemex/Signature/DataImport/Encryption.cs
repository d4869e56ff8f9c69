/*
 * Decryption runs wholly in memory: the input bytes are wrapped in one stream, the plain bytes are
 * written to another, and a false result from DecryptFile becomes a SignatureException.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.DataImport
{
    /// <summary>
    /// Decrypts encrypted (.dat) panel data files with Cryptography.DecryptFile.
    /// </summary>
    public static class Encryption
    {
        private const string DefaultPassword =
            "PANEL_DATAFILE_PASSWORD_PLACEHOLDER";

        public static byte[] Decrypt(byte[] encryptedContent)
        {
            using var input = new MemoryStream(encryptedContent);
            using var output = new MemoryStream();
            if (!Cryptography.DecryptFile(input, output, DefaultPassword))
                throw new SignatureException("The encrypted panel data file could not be decrypted.");
            // ToArray copies the whole buffer regardless of the stream's position.
            return output.ToArray();
        }
    }
}
