/*
 * Derives a repeatable Guid from a string by using the 16-byte MD5 hash of its UTF-8 bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Lorlemex.Signature.Desktop.Models;

public static class NodeIdFactory
{
    public static Guid FromString(string value)
    {
        using var md5 = MD5.Create();
        return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(value)));
    }
}
