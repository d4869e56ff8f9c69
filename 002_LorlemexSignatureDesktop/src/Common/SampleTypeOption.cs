/*
 * Builds named entries for a sample-type filter list. Each entry holds the sample types it stands
 * for. Each static helper appends to the caller's collection, so the order of the calls sets the
 * order of the entries. None of them removes duplicates, and the caller is expected to pass
 * distinct types.
 */
using Lorlemex.Signature.Common;
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Desktop.Common;

using System.Collections.ObjectModel;

public class SampleTypeOption
{
    public SampleTypeOption(string name, SampleType[] sampleTypes)
    {
        SampleTypes = sampleTypes;
        Name = name;
    }

    public SampleType[] SampleTypes { get; }

    public string Name { get; }
    
    /// <summary>
    /// Keeps only the input types that are also in SampleTypes.AllExternalControls. The option is
    /// added even when none match, with an empty array.
    /// </summary>
    public static void AddExternalControlsOption(
        ObservableCollection<SampleTypeOption> availableSampleTypes,
        IEnumerable<SampleType> uniqueSampleTypes)
    {
        availableSampleTypes.Add(
            new SampleTypeOption(
                "All external controls",
                uniqueSampleTypes
                    .Where(s => global::Lorlemex.Signature.Common.SampleTypes.AllExternalControls.Contains(s))
                    .ToArray()));
    }

    /// <summary>
    /// Adds one single-type option per distinct input type and skips NotUsed. An input of [NotUsed,
    /// A, B] gives two entries.
    /// </summary>
    public static void AddSampleTypeOptions(
        ObservableCollection<SampleTypeOption> availableSampleTypes,
        IEnumerable<SampleType> uniqueSampleTypes)
    {
        foreach (var type in uniqueSampleTypes.Where(t => t != SampleType.NotUsed))
        {
            availableSampleTypes.Add(new SampleTypeOption(
                type.GetDisplayName(),
                [ type ]));
        }
    }

    /// <summary>
    /// Groups every input type except NotUsed, so an input of [NotUsed, A, B] gives "All" → [A, B].
    /// </summary>
    public static void AddAllOption(
        ObservableCollection<SampleTypeOption> availableSampleTypes,
        IEnumerable<SampleType> uniqueSampleTypes)
    {
        availableSampleTypes.Add(new SampleTypeOption("All", uniqueSampleTypes.Where(st => st != SampleType.NotUsed).ToArray()));
    }
}
