/*
 * Decrypts a password-protected stream. The first 32 bytes of the input serve as the salt. PBKDF2
 * with 50000 iterations turns the password bytes and that salt into an AES-256 key and IV. The
 * rest of the input is decrypted into the output stream. Returns false when decryption raises a
 * CryptographicException.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Cryptography
{
    public static bool DecryptFile(Stream inputStream, Stream outputStream, string password)
    {
        var saltBytes = Encoding.UTF8.GetBytes(password);
        var cryptBytes = new byte[32];
        // This consumes the salt header, so the CryptoStream below starts decrypting at byte 32 of
        // the input.
        inputStream.Read(cryptBytes, 0, cryptBytes.Length);
        
        var aes = new RijndaelManaged();
        aes.KeySize = 256;
        aes.BlockSize = 128;

        var pdb = new Rfc2898DeriveBytes(saltBytes, cryptBytes, 50000);
        // Order matters: the key takes the first 32 derived bytes and the IV the next 16.
        aes.Key = pdb.GetBytes(aes.KeySize / 8);
        aes.IV = pdb.GetBytes(aes.BlockSize / 8);
        aes.Padding = PaddingMode.PKCS7;

        try
        {
            using (var cryptoStream = new CryptoStream(inputStream, aes.CreateDecryptor(), CryptoStreamMode.Read))
            {
                var buffer = new byte[1024 * 1024];
                int read;
                while ((read = cryptoStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outputStream.Write(buffer, 0, read);
                }

                // The output stream must be seekable; it is rewound so the caller reads the
                // plaintext from the start.
                outputStream.Position = 0;
            }
        }
        catch (CryptographicException)
        {
            // Bytes written before the failure stay in the output stream.
            return false;
        }

        return true;
    }
}
