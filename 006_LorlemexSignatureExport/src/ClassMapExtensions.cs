using System.Reflection;
using CsvHelper.Configuration;
using Lorlemex.Signature.Export.Dto;

namespace Lorlemex.Signature.Export;

/// <summary>
/// Extension methods for ClassMap to include or exclude properties based on attributes.
/// </summary>
public static class ClassMapExtensions
{
    /// <summary>
    /// Includes properties with a specific attribute into the ClassMap.
    /// </summary>
    /// <typeparam name="T">The attribute type.</typeparam>
    /// <param name="map">The ClassMap to modify.</param>
    public static void IncludeAttribute<T>(this ClassMap<RecordDto> map) where T : Attribute
    {
        // Only public instance properties are scanned, so a property left off that set is never
        // ignored by this helper whatever attributes it carries.
        var properties = typeof(RecordDto).GetProperties();

        foreach (var property in properties)
        {
            var attribute = property.GetCustomAttribute<T>();

            // Any property lacking T is ignored, including ones the class map never named, so
            // calling this leaves only T-marked columns in the output.
            if (attribute == null)
            {
                // If the property doesn't have the specified attribute, exclude it from the map.
                map.Map(typeof(RecordDto), property).Ignore();
            }
        }
    }

    /// <summary>
    /// Excludes properties with a specific attribute from the ClassMap.
    /// </summary>
    /// <typeparam name="T">The attribute type.</typeparam>
    /// <param name="map">The ClassMap to modify.</param>
    public static void ExcludeAttribute<T>(this ClassMap<RecordDto> map) where T : Attribute
    {
        var properties = typeof(RecordDto).GetProperties();

        foreach (var property in properties)
        {
            var attribute = property.GetCustomAttribute<T>();

            // The inverse of IncludeAttribute: only T-marked columns are dropped, and everything
            // else keeps its name, index and converter.
            if (attribute != null)
            {
                // If the property has the specified attribute, exclude it from the map.
                map.Map(typeof(RecordDto), property).Ignore();
            }
        }
    }
}
