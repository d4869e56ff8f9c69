/*
 * Builds an XmlSchemaSet from the first embedded resource whose name contains "Panel.xsd". First
 * throws if no name matches, and a null stream raises MissingManifestResourceException.
 */
using System.Reflection;
using System.Resources;
using System.Xml;
using System.Xml.Schema;

namespace Lorlemex.Signature.DataImport
{
    public static class ResourceLoader
    {
        const string SCHEMA = "Panel.xsd";

        public static XmlSchemaSet GetSchemaSet()
        {
            var assembly = typeof(ResourceLoader).Assembly;
            var resource = assembly.GetManifestResourceNames().First(x => x.Contains(SCHEMA));

            var schemaSet = new XmlSchemaSet();
            using var schemaStream = assembly.GetManifestResourceStream(resource) ?? throw new MissingManifestResourceException($"Resource not found: {resource}");
            // Add parses the schema immediately, so disposing the stream on return is fine.
            schemaSet.Add(null, XmlReader.Create(schemaStream));
            return schemaSet;
        }
    }
}
