namespace Lorlemex.Signature.Common.domain.legacy;

using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common.domain.DataModel;

/// <summary>
/// Represents a project in the signature service.
/// </summary>
public partial class ProjectVM : ObservableValidator
{
    /// <summary>
    /// Unique identifier for the project  
    /// </summary>
    [ObservableProperty]
    private Guid guid;

    /// <summary>
    /// Indicates if the project has been saved  
    /// </summary>
    [ObservableProperty]
    private bool isSaved;

    /// <summary>
    /// Gets or sets the file path of the project
    /// </summary>
    [ObservableProperty]
    private string filePath;

    /// <summary>
    /// Gets or sets whether the project is part of Part 11 compliance
    /// </summary>
    [ObservableProperty]
    private bool isPart11;

    /// <summary>
    /// Gets or sets the name of the project
    /// </summary>
    [ObservableProperty]
    private string projectName;

    /// <summary>
    /// Gets or sets the sample type
    /// </summary>
    [ObservableProperty]
    private string sampleType;

    /// <summary>
    /// Gets or sets the product type
    /// </summary>
    [ObservableProperty]
    private ProductType productType;

    /// <summary>
    /// Gets or sets the customer name
    /// </summary>
    [ObservableProperty]
    private string customerName;

    /// <summary>
    /// Gets or sets the customer email
    /// </summary>
    [ObservableProperty]
    private string customerEmail;

    /// <summary>
    /// Gets or sets the analysis lab name
    /// </summary>
    [ObservableProperty]
    private string analysisLabName;

    /// <summary>
    /// Gets or sets the analysis lab email
    /// </summary>
    [ObservableProperty]
    private string analysisLabEmail;

    /// <summary>
    /// Gets or sets the business development manager name
    /// </summary>
    [ObservableProperty]
    private string bizDevManagerName;

    /// <summary>
    /// Gets or sets the business development manager email
    /// </summary>
    [ObservableProperty]
    private string bizDevManagerEmail;

    /// <summary>
    /// Gets or sets the reviewer QC
    /// </summary>
    [ObservableProperty]
    private string reviewerQC;

    /// <summary>
    /// Gets or sets the performer QC
    /// </summary>
    [ObservableProperty]
    private string performerQC;

    /// <summary>
    /// Gets or sets the comments
    /// </summary>
    [ObservableProperty]
    private string comments;

    /// <summary>
    /// Gets or sets the report comments
    /// </summary>
    [ObservableProperty]
    private string reportComments;

    /// <summary>
    /// Gets or sets the creation time
    /// </summary>
    [ObservableProperty]
    private DateTime? creationTime;

    /// <summary>
    /// Gets or sets the modification time
    /// </summary>
    [ObservableProperty]
    private DateTime? modificationTime;

    /// <summary>
    /// Gets or sets the report generation time
    /// </summary>
    [ObservableProperty]
    private DateTime? reportGenerationTime;

    /// <summary>
    /// Gets or sets the users
    /// </summary>
    [ObservableProperty]
    private List<string> users;

    /// <summary>
    /// Gets or sets whether the project is modified
    /// </summary>
    [ObservableProperty]
    private bool isModified;

    /// <summary>
    /// Gets or sets the chip runs
    /// </summary>
    [ObservableProperty]
    private IEnumerable<ChipRunVM> chipRuns;

    /// <summary>
    /// Gets or sets the events
    /// </summary>
    [ObservableProperty]
    private IEnumerable<EventLogVM> events;

    /// <summary>
    /// Gets or sets whether the samples are randomized
    /// </summary>
    [ObservableProperty]
    private bool samplesRandomized;

    /// <summary>
    /// Gets or sets whether the sample IDs are anonymized
    /// </summary>
    [ObservableProperty]
    private bool sampleIDsAnonymized;

    /// <summary>
    /// Gets or sets the data display NPX
    /// </summary>
    [ObservableProperty]
    private string dataDisplayNPX;

    /// <summary>
    /// Gets or sets the valid normalization methods
    /// </summary>
    [ObservableProperty]
    private List<string> validNormalizationMethods;

    /// <summary>
    /// Gets or sets the project progress
    /// </summary>
    [ObservableProperty]
    private int projectProgress;

    /// <summary>
    /// Gets or sets the run count
    /// </summary>
    [ObservableProperty]
    private int runCount;

    /// <summary>
    /// Gets or sets the plate count
    /// </summary>
    [ObservableProperty]
    private int plateCount;

    /// <summary>
    /// Gets or sets the panel count
    /// </summary>
    [ObservableProperty]
    private int panelCount;

    /// <summary>
    /// Gets or sets the plate layouts
    /// </summary>
    [ObservableProperty]
    private List<PlateLayout> plateLayouts;

    /// <summary>
    /// Gets or sets the plate sample templates
    /// </summary>
    [ObservableProperty]
    private IEnumerable<PlateSampleTemplate> plateSampleTemplates;

    /// <summary>
    /// Gets or sets whether to store chip run data
    /// </summary>
    [ObservableProperty]
    private bool storeChipRunData;

    /// <summary>
    /// Gets or sets whether to sort samples by row
    /// </summary>
    [ObservableProperty]
    private bool sortSamplesByRow;

    /// <summary>
    /// Gets or sets the project warnings
    /// </summary>
    [ObservableProperty]
    private string projectWarnings;
}
