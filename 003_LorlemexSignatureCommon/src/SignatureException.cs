namespace Lorlemex.Signature.Common;

/// <summary>An error whose message is meant for the user.</summary>
public class SignatureException : Exception
{
    public SignatureException(string message) : base(message)
    {
    }

    public SignatureException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
