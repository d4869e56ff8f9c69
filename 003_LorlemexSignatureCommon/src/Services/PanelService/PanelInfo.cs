namespace Lorlemex.Signature.Common.Services.PanelService;

/// <summary>
/// Information about panel from NCA core services
/// </summary>
public class PanelInfo
{
    /// <summary>
    /// Id of the panel (v 3.x)
    /// </summary>
    public PanelId? Id { get; set; }

    /// <summary>
    /// Identifies panel version (v 4.0+)
    /// </summary>
    public PanelVersion? PanelVersion { get; set; }

    /// <summary>
    /// Name of the panel
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// Short name of the panel
    /// </summary>
    public required string ShortName { get; set; }

    /// <summary>
    /// What normalization type to use
    /// </summary>
    public required NormalizationType NormalizationType { get; init; }
}
