/*
 * Groups run-level quality metrics as observable state: plate and sample counts, a warning flag,
 * column, row and plate ANOVA results, and intra and inter CVs with a status per control type.
 * Each field marked with the attribute gets a generated property that raises change notifications
 * when set.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common.domain.legacy;

public partial class RunMetricsVM:ObservableValidator
{
    [ObservableProperty]
    private string metricID;
    
    [ObservableProperty]
    private string normalizationID;
    
    [ObservableProperty]
    private string displayType;
    
    [ObservableProperty]
    private int numberOfPlates;
    
    [ObservableProperty]
    private int numberOfSamples;
    
    [ObservableProperty]
    private int numberOfWarnedSamples;
    
    [ObservableProperty]
    private bool flaggedWarning;
    
    [ObservableProperty]
    private AnovaResultVM columnANOVA;
    
    [ObservableProperty]
    private AnovaResultVM rowANOVA;
    
    [ObservableProperty]
    private AnovaResultVM plateANOVA;
    
    /// <summary>
    /// Nullable, so an absent CV stays distinct from a CV of zero.
    /// </summary>
    [ObservableProperty]
    private double? intraCV;
    
    [ObservableProperty]
    private double? interCV;
    
    /// <summary>
    /// Starts null, unlike the dictionaries in QCResultVM.
    /// </summary>
    [ObservableProperty]
    private Dictionary<SampleControlType, CvStatus> intraCvStatus;
    
    [ObservableProperty]
    private Dictionary<SampleControlType, CvStatus> interCvStatus;

    public partial class AnovaResultVM : ObservableValidator
    {
        /// <summary>
        /// The outer class holds three of these, each null until assigned.
        /// </summary>
        [ObservableProperty]
        private int assayCount;
        [ObservableProperty]
        private int totalAssays;
    }
}
