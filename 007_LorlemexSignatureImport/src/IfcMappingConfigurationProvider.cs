/*
 * Loads the mapping list from a JSON file and deserializes it. A JSON null, a missing file or
 * malformed JSON each end in an exception instead of an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorlemex.Signature.Import;

internal static class IfcMappingConfigurationProvider
{
    /// <summary>
    /// This relative path is resolved against the process's current working directory.
    /// </summary>
    private const string ConfigFilePath = "config/ifcmappings.json";

    public static List<IfcMappingConfiguration> Load()
    {
        var configurationJson = File.ReadAllText(ConfigFilePath);

        var jsonOptions = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() },
        };

        // A top-level JSON null deserializes to null, which becomes an InvalidOperationException
        // naming the file.
        return JsonSerializer.Deserialize<List<IfcMappingConfiguration>>(configurationJson, jsonOptions) ?? throw new InvalidOperationException($"Failed to deserialize {Path.GetFileName(ConfigFilePath)}");
    }
}
