/*
 * Declares the validator contracts: a boolean check over an XmlDocument, and a validator returning
 * a ValidationResult.
 */
using Lorlemex.Signature.Common;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Schema;

namespace XmlValidation
{
    public interface IConditionalValidation
    {
        XmlDocument XmlDocument { get; }

        bool Validate();
    }

    public interface IXmlValidator
    {
        ValidationResult Validate();
    }
}
