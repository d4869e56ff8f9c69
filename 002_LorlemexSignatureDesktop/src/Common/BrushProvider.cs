/*
 * Supplies shared, preallocated brushes and picks the background and foreground for assays,
 * samples and data points from their state flags. Most brushes are built from VerityColor values
 * when the class loads. The sample-type brushes are filled only by Initialize. The background
 * methods share a fixed precedence: auto-fail, then manual fail, then warning, then selection.
 * Each of these helpers returns a brush for the selected or unselected case.
 */
using Avalonia.Media;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Extensions;
using System.Collections.Generic;
using Lorlemex.Verity.Controls.Extensions;
using Lorlemex.Verity.Controls.Enumerations;

namespace Lorlemex.Signature.Desktop.Common;

public static class BrushProvider
{
    public static readonly SolidColorBrush RedBrush = new (VerityColor.Red.GetAvaloniaColor());
    public static readonly SolidColorBrush RedBorderBrush = new (VerityColor.Red500.GetAvaloniaColor());
    public static readonly SolidColorBrush RedForegroundBrush = new (VerityColor.Red600.GetAvaloniaColor());
    
    public static readonly SolidColorBrush Red400Brush = new (VerityColor.FailedDataBackground.GetAvaloniaColor());
    
    public static readonly SolidColorBrush Orange100Brush = new (VerityColor.WarningBackground.GetAvaloniaColor());
    public static readonly SolidColorBrush Orange300Brush = new (VerityColor.WarningText.GetAvaloniaColor());

    
    public static readonly SolidColorBrush GoldBrush = new (VerityColor.Gold.GetAvaloniaColor());
    public static readonly SolidColorBrush Gold400Brush = new (VerityColor.Gold400.GetAvaloniaColor());

    public static readonly SolidColorBrush Blue100Brush = new (VerityColor.Blue100.GetAvaloniaColor());
    public static readonly SolidColorBrush Blue400Brush = new (VerityColor.Blue400.GetAvaloniaColor());

    public static readonly SolidColorBrush SkyBrush = new (VerityColor.Sky.GetAvaloniaColor());
    
    public static readonly SolidColorBrush Neutral200Brush = new (VerityColor.Grey200.GetAvaloniaColor());
    public static readonly SolidColorBrush Neutral300Brush = new (VerityColor.Grey300.GetAvaloniaColor());
    public static readonly SolidColorBrush Neutral400Brush = new (VerityColor.Grey400.GetAvaloniaColor());
    
    public static readonly SolidColorBrush WhiteBrush = new (Colors.White);
    public static readonly SolidColorBrush BlackBrush = new (Colors.Black);
    public static readonly SolidColorBrush WarningBrush = new (Colors.Orange);
    public static readonly SolidColorBrush ErrorBrush = new (Colors.Red);
    public static readonly SolidColorBrush TransparentBrush = new (Colors.Transparent);

    /// <summary>
    /// Empty until Initialize runs, so SampleBackground throws KeyNotFoundException for an
    /// unselected sample with no other state flags if called earlier.
    /// </summary>
    private static readonly Dictionary<SampleType, SolidColorBrush> SampleTypeBackgroundBrushes = new ();

    /// <summary>
    /// Adds one brush per SampleType value from its background colour. Calling it again replaces
    /// the existing entries rather than duplicating them.
    /// </summary>
    public static void Initialize()
    {
        var allSampleTypes = System.Enum.GetValues<SampleType>();
        foreach (var sampleType in allSampleTypes)
        {
            SampleTypeBackgroundBrushes[sampleType] = new SolidColorBrush(sampleType.GetBackGroundColor().GetAvaloniaColor());
        }
        
        // Runs after the loop so NotUsed ends up transparent, overriding the colour the loop gave
        // it.
        SampleTypeBackgroundBrushes[SampleType.NotUsed] = TransparentBrush;
    }
    
    public static SolidColorBrush ManualFailBrush(bool isManualFail)
    {
        if (!isManualFail)
        {
            return TransparentBrush;
        }

        return RedBorderBrush;
    }
    
    /// <summary>
    /// White text only when the item is both selected and auto-failed, presumably to stand out on
    /// the selected auto-fail background (RedBorderBrush); every other case is black.
    /// </summary>
    public static SolidColorBrush ForegroundBrush(bool isSelected, bool isAutoFailed)
    {
        if (isSelected && isAutoFailed)
        {
            return WhiteBrush;
        }

        return BlackBrush;
    }
    
    /// <summary>
    /// White is returned only for a missing point that is not selected, auto-failed or manually
    /// failed, matching the Neutral400 background DataPointBackground gives it. Every earlier
    /// branch returns black.
    /// </summary>
    public static SolidColorBrush DataPointForeground(bool isSelected, bool isAutoFailed, bool isManualFailed, bool isMissing)
    {
        if (isSelected)
        {
            return BlackBrush;
        }

        if (isAutoFailed)
        {
            return BlackBrush;
        }

        if (isManualFailed)
        {
            return BlackBrush;
        }

        if (isMissing)
        {
            return WhiteBrush;
        }

        return BlackBrush;
    }
    
    /// <summary>
    /// Failure and warning states decide the brush before selection does. For example, selected and
    /// warned gives Orange300Brush rather than Blue100Brush. Only with no flags set does selection
    /// choose between transparent and Blue100.
    /// </summary>
    public static SolidColorBrush AssayBackground(
        bool isSelected,
        bool isAutoFailed,
        bool isManualFailed,
        bool isWarned)
    {
        if (isAutoFailed)
        {
            return GetAutoFailedBrush(isSelected);
        }

        if (isManualFailed)
        {
            return GetManualFailedBrush(isSelected);
        }

        if (isWarned)
        {
            return GetWarnedBrush(isSelected);
        }

        if (!isSelected)
        {
            return TransparentBrush;
        }

        return Blue100Brush;
    }

    /// <summary>
    /// Same precedence as AssayBackground, except that an unselected sample with no flags takes the
    /// background of its SampleType.
    /// </summary>
    public static SolidColorBrush SampleBackground(
        bool isSelected,
        bool isAutoFailed,
        bool isManualFailed,
        bool isWarned,
        SampleType type)
    {
        if (isAutoFailed)
        {
            return GetAutoFailedBrush(isSelected);
        }

        if (isManualFailed)
        {
            return GetManualFailedBrush(isSelected);
        }

        if (isWarned)
        {
            return GetWarnedBrush(isSelected);
        }

        if (!isSelected)
        {
            return SampleTypeBackgroundBrushes[type];
        }

        return Blue100Brush;
    }
    
    /// <summary>
    /// Unlike the assay and sample versions, selection wins here over every flag. A selected
    /// auto-failed point is Blue100, not red. A manually failed point stays transparent unless
    /// selected.
    /// </summary>
    public static SolidColorBrush DataPointBackground(
        bool isSelected,
        bool isAutoFailed,
        bool isManualFailed,
        bool isMissing,
        bool isOutOfBounds)
    {
        if (isSelected)
        {
            return Blue100Brush;
        }

        if (isAutoFailed)
        {
            return RedBrush;
        }

        if (isManualFailed)
        {
            return TransparentBrush;
        }
        
        if (isMissing)
        {
            return Neutral400Brush;
        }

        // amplification out-of-bounds

        if (isOutOfBounds)
        {
            return Neutral200Brush;
        }

        return TransparentBrush;
    }

    /// <summary>
    /// Auto-failed items are red when unselected and RedBorderBrush when selected.
    /// </summary>
    private static SolidColorBrush GetAutoFailedBrush(bool isSelected)
    {
        if (!isSelected)
        {
            return RedBrush;
        }

        return RedBorderBrush;
    }

    /// <summary>
    /// Manual failure shows no fill of its own: transparent when unselected and the normal
    /// selection blue when selected.
    /// </summary>
    private static SolidColorBrush GetManualFailedBrush(bool isSelected)
    {
        if (!isSelected)
        {
            return TransparentBrush;
        }

        return Blue100Brush;
    }

    /// <summary>
    /// Warned items get the lighter Orange100Brush when unselected and Orange300Brush when
    /// selected.
    /// </summary>
    private static SolidColorBrush GetWarnedBrush(bool isSelected)
    {
        if (!isSelected)
        {
            return Orange100Brush;
        }

        return Orange300Brush;
    }
}
