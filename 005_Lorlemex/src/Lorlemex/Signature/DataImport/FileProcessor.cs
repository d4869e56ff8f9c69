/*
 * Reads a panel data file into a string, either as plain text or by decrypting its bytes and
 * decoding them as UTF-8, and picks between the two by the file's extension. Both readers do all
 * their work in the constructor, so FileName and Content are fixed once the object exists, and any
 * I/O or decryption error surfaces from construction. The factory tests the encrypted type first,
 * then XML; any other path throws SignatureException.
 */
using Lorlemex.Signature.Common;
using System.Text;

namespace Lorlemex.Signature.DataImport
{
    public class FileProcessor : IPanelDataFileProcessor
    {
        public FileProcessor(string filePath)
        {
            FileName = filePath;
            Content = LoadFileContent(filePath);
        }

        public string FileName { get; }

        public string Content { get; }

        private static string LoadFileContent(string filePath)
        {
            using FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            using StreamReader reader = new StreamReader(fileStream);
            // StreamReader picks the encoding from a byte order mark if one is present, otherwise
            // it reads UTF-8.
            return reader.ReadToEnd();
        }
    }

    public class EncryptedFileProcessor : IPanelDataFileProcessor
    {
        public EncryptedFileProcessor(string filePath)
        {
            FileName = filePath;
            Content = Decrypt(LoadFileContentAsBytes(filePath));
        }

        public string FileName { get; }

        public string Content { get; }

        private static byte[] LoadFileContentAsBytes(string filePath)
        {
            using FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            using MemoryStream memoryStream = new MemoryStream();
            // The whole file is buffered in memory because Encryption.Decrypt takes a complete
            // byte array.
            fileStream.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }

        private static string Decrypt(byte[] encryptedContent)
        {
            return Encoding.UTF8.GetString(Encryption.Decrypt(encryptedContent));
        }
    }

    public static class FileProcessorFactory
    {
        public static IPanelDataFileProcessor GetProcessor(string filePath)
        {
            if (AcceptedFileTypes.IsDatEncryptedFileType(filePath))
            {
                return new EncryptedFileProcessor(filePath);
            }
            else if (AcceptedFileTypes.IsXmlFileType(filePath))
            {
                return new FileProcessor(filePath);
            }
            throw new SignatureException($"Unsupported extension for file: {filePath})");
        }
    }
}
