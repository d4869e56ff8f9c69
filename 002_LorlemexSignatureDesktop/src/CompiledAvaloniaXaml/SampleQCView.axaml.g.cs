#pragma warning disable 1591

namespace CompiledAvaloniaXaml {
    using global::System;
    using global::Avalonia.Controls;
    using global::Avalonia.Controls.Documents;
    using global::Avalonia.Media;

    public partial class AppXaml {

        private partial class SampleQcHelpText
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                var textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap };
                var inlines = textBlock.Inlines;

                inlines.Add(new Run("This view primarily features a scatter plot that visually represents the performance of individual Samples and External Controls based on the internal controls.."));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("The scatter plot shows the deviation in NPX values from the plate median for Incubation Control 1 and the Detection Control for every Sample and External Control on the selected plate."));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  X-axis: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Represents the individual Samples and External Controls."));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Y-axis: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Represents the deviation from the median NPX values."));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("Symbols") { FontWeight = FontWeight.Bold });
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Light blue line: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Indicates the recommended threshold for acceptable deviation, which is \u00b10.3 NPX. Samples with values within this range pass the QC criteria for these controls."));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Orange square: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Represents data points for Incubation Control 1."));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Blue-green diamond: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Represents data points for the Detection Control."));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Red cross: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Indicates values that are \"Not a Number,\" serving as a replacement for data values below the lowest measured value of the protein dilution curve."));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Red data points (squares or diamonds): ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Indicate samples that have been automatically warned because their Incubation Control 1 or Detection Control deviated more than \u00b10.3 NPX from the median or the value was missing."));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Outliers (red square or red diamond): ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Samples with internal control deviations outside the range of \u00b11 NPX are considered outliers and are also warned. In the graph, these outliers are automatically set to a value of 1.0 to make them visible. a red square marks an outlier for Incubation Control 1, and a red diamond marks one for the Detection Control. You can click on an outlier to see its exact deviation value displayed at the bottom of the screen."));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Vertical dashed line: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Separates Samples on the left from External Controls on the right."));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("If you hover your mouse over a sample point in the scatter plot, a tooltip will appear displaying key information about that sample:"));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("Sample ID, Sample Type, Inc Ctrl 1 (deviation from median), Det Ctrl (deviation from median), Reason (reason for warning or failure)"));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("Assay QC and Run QC Tables") { FontWeight = FontWeight.Bold });
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("To the right of the scatter plot, there are separate tabs providing tables for Assay QC and Run QC. These tables offer additional details and recommended values for assessing the quality of the assays and the entire run."));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("Assay QC Table: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Provides information on automatically warned and failed assays. It includes a description of why an assay was warned or failed and the acceptance criteria used (If the Assay QC tab is empty, it means that no assays have been warned). This allows for a more detailed investigation into the performance of individual assays."));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("Run QC Table: ") { FontWeight = FontWeight.Bold });
                inlines.Add(new Run("Summarizes key quality metrics for the entire plate or run, including:"));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Number of warned and failed Samples"));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Number of warned and failed assays"));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Median absolute deviation for Incubation Control 1 in both Samples and External Controls"));
                inlines.Add(new LineBreak());
                inlines.Add(new Run("•  Median absolute deviation for the Detection Control in both Samples and External Controls"));
                inlines.Add(new LineBreak());
                inlines.Add(new LineBreak());
                inlines.Add(new Run("Recommended Run QC values are part of the table. This table helps in quickly identifying if the run as a whole has significant issues based on the internal controls and the number of warned/failed Samples and assays."));

                return textBlock;
            }
        }
    }
}
