/*
 * Builds a multi-section PDF analysis report from an AnalysisReport with MigraDoc and writes it to
 * disk through PdfSharpCore. The constructor installs process-wide font and image back ends.
 * SavePdfFile runs CreateAnalysisReport, which appends the title page and the numbered sections in
 * a fixed order to the single Document field, then renders that document. Each section builder
 * reads lists and flags from the report and uses shared helpers for tables, rows, chunked cells,
 * body paragraphs, headings and page-number footers. Product type and normalization type decide
 * which texts, bullet points, columns and table rows appear, and part 7 is written into the
 * section returned for part 6.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Export.Dto;
using Lorlemex.Signature.Export.Extensions;
using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;

namespace Lorlemex.Signature.Export;

/// <summary>
/// Used for creating AR in PDF format, using MigraDoc and PdfSharpCore.
/// </summary>
public class ArPdfGenerator
{
    /// <summary>
    /// Input data for every section builder. The generator only reads from it, and its lists decide
    /// how many table rows there are and which optional blocks appear.
    /// </summary>
    private readonly AnalysisReport report;
    /// <summary>
    /// One MigraDoc document that every builder appends sections to. It is only rendered in
    /// SavePdfFile, so each call of SavePdfFile adds the full set of sections to it again.
    /// </summary>
    private readonly Document document;

    /// <summary>
    /// Besides storing the report, the constructor sets two static, process-wide settings of
    /// PdfSharpCore and MigraDoc. Creating a generator therefore affects any other PDF rendering in
    /// the same process.
    /// </summary>
    public ArPdfGenerator(AnalysisReport report)
    {
        // The resolver is replaced only when the current one is not of type FontResolver. A
        // FontResolver that is already installed, for example by an earlier generator, is kept as
        // it is.
        if (GlobalFontSettings.FontResolver is not FontResolver)
        {
            GlobalFontSettings.FontResolver = new FontResolver();
        }

        this.report = report;
        this.document = new Document();
        // ImageSource.FromFile and ImageSource.FromBinary, used below for the logos and the
        // product image, depend on this static implementation. It is set on every construction and
        // decodes images as 32-bit RGBA through ImageSharp.
        ImageSource.ImageSourceImpl = new ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
    }

    /// <summary>
    /// The document is built here, not in the constructor, so the report content is read at save
    /// time. The renderer's true argument selects Unicode encoding for the text written to the PDF.
    /// </summary>
    public void SavePdfFile(string pdfFilePath)
    {
        this.CreateAnalysisReport();
        var renderer = new PdfDocumentRenderer(true) { Document = this.document };
        renderer.RenderDocument();
        renderer.PdfDocument.Save(pdfFilePath);
    }

    /// <summary>
    /// Section headings carry literal numbers 1 to 7, so the call order here must match that
    /// numbering. The bullet style is registered before AddQcSection adds bullet points that name
    /// the "BulletList" style. The section returned for part 6 is reused so that part 7 follows it
    /// inside the same MigraDoc section.
    /// </summary>
    private void CreateAnalysisReport()
    {
        // A clone is added so the document gets its own style object instead of the shared static
        // one from Styles. Fonts are cloned for the same reason throughout this class.
        this.document.Add(Styles.BulletPointStyle.Clone());
        this.SetDocumentProperties();
        this.AddTitlePage();
        this.AddProjectInfoSection();
        this.AddQcSection();
        this.AddDetectionAndQuantificationSection();
        this.AddWarnedSamplesSection();
        this.AddObservedDeviationsSection();
        var downstreamAnalysisSection = this.AddDownstreamAnalysisSection();
        this.AddSoftwareVersionSection(downstreamAnalysisSection);
    }

    /// <summary>
    /// Fills the PDF metadata. Subject is prefixed with the company name and a space when one is
    /// given: CompanyName "X" gives "X Analysis Report", and null gives "Analysis Report".
    /// </summary>
    private void SetDocumentProperties()
    {
        this.document.Info.Title = $"{this.report.ProjectName} Analysis Report";
        this.document.Info.Author = $"NPX™ Signature {this.report.ApplicationVersion}";
        this.document.Info.Subject = (this.report.CompanyName != null ? this.report.CompanyName + " " : "") + "Analysis Report";
        this.document.Info.Keywords = "Lorlemex, Proteomics, NPX";
    }

    /// <summary>
    /// The title page sets the top and left margins of its own section to zero, so the full-width
    /// blue frames start at the page's top-left corner. The logo, title, product image and product
    /// name are placed inside those frames, and the project and contact details follow as flowing
    /// paragraphs below them.
    /// </summary>
    private void AddTitlePage()
    {
        var section = this.document.AddSection();
        section.PageSetup.TopMargin = Unit.FromPoint(0);
        section.PageSetup.LeftMargin = Unit.FromPoint(0);
        var darkBlueRectFrame = CreateDarkBlueRectangle(section);
        AddLorlemexLogo(darkBlueRectFrame);
        this.AddTitle(darkBlueRectFrame);
        var lightBlueRectFrame = CreateLightBlueRectangle(section);
        this.AddProductImage(lightBlueRectFrame);
        this.AddProductName(lightBlueRectFrame);
        // The company logo uses a page-relative position and WrapStyle.Through, so it does not
        // push the text items that follow.
        this.AddCompanyLogo(section);
        // The 32-point space before the first item separates the project name from the frames
        // above. Later items use 12 points.
        AddFrontPageTextItem(
            section,
            32,
            "PROJECT NAME",
            this.report.ProjectName);
        // The issue date is the current UTC date at the moment the PDF is built, formatted by the
        // ToShortDate extension. It is not a date taken from the report.
        AddFrontPageTextItem(
            section,
            12,
            "ISSUE DATE",
            DateTime.UtcNow.ToShortDate());
        // Name and email are both passed as values. Empty or whitespace values are dropped inside
        // AddFrontPageTextItem, so a customer with only an email still gets the label on the email
        // line.
        AddFrontPageTextItem(
            section,
            12,
            "CUSTOMER",
            this.report.CustomerName,
            this.report.CustomerEmail);
        AddFrontPageTextItem(
            section,
            12,
            "BUSINESS DEVELOPMENT MANAGER",
            this.report.BdmName,
            this.report.BdmEmail);
        AddFrontPageTextItem(
            section,
            12,
            "ANALYSIS LAB",
            this.report.AnalysisLabName,
            this.report.AnalysisLabEmail);
        // This footer holds only the web address and belongs to the title-page section alone. The
        // numbered sections that call AddPageNumberFooter get page-number footers instead.
        var footer = new Paragraph();
        footer.AddFormattedText("www.lorlemex.example", Fonts.TitleFooter.Clone());
        footer.Format.LeftIndent = Styles.DocLeftMargin;
        section.Footers.Primary.Add(footer);
    }

    /// <summary>
    /// Part 1 restores normal margins, because the title page set them to zero. It then writes the
    /// heading, the panel table, the sample matrix and the project comments.
    /// </summary>
    private void AddProjectInfoSection()
    {
        var section = this.document.AddSection();
        section.PageSetup.LeftMargin = Styles.DocLeftMargin;
        section.PageSetup.TopMargin = Styles.DocTopMargin;
        var heading = section.AddParagraph();
        heading.AddFormattedText($"1. Project information", Fonts.Heading1.Clone());
        heading.Format.SpaceAfter = Styles.ParagraphMargin;
        AddProjectInfoTable(section);
        this.AddSampleMatrixSubsection(section);
        this.AddProjectCommentsSubsection(section);
        AddPageNumberFooter(section);
    }

    /// <summary>
    /// Part 2 explains the internal and external controls and the QC rules, then shows three
    /// summary tables. The wording of the rules branches on ProductType.
    /// </summary>
    private void AddQcSection()
    {
        var section = this.document.AddSection();
        section.PageSetup.LeftMargin = Styles.DocLeftMargin;
        section.PageSetup.TopMargin = Styles.DocTopMargin;
        section.AddParagraph().AddFormattedText("2. Quality Control", Fonts.Heading1.Clone());
        // Target96 describes four internal controls, and every other product type describes three.
        var controlsInformationText = report.ProductType == ProductType.Target96
            ? "Four internal Controls are added to each sample; Incubation Control 1 and 2, the Extension Control and the Detection Control. " +
              "The Extension Control is used for data normalization of each sample. Incubation Control 1 and the " +
              "Detection Control are used for quality control of samples and assays. " +
              "Incubation Control 2 is not used for formal quality control."
            : "Three internal Controls are added to each sample; the Incubation Control, the " +
              "Extension Control and the Detection Control. The Extension Control is used for data normalization of each " +
              "sample. The Incubation Control and the Detection Control are used for quality control of samples and assays.";
        this.AddStandardTextParagraph(section, controlsInformationText);
        this.AddStandardTextParagraph(
            section,
            "A set of external Controls are added on each plate, as described in the below table.");
        AddExternalControlsTable(section);
        this.AddStandardTextParagraph(section, "Quality control of samples:");
        this.AddStandardTextParagraph(
            section,
            "The quality of each sample is assessed by evaluating the deviation of the Incubation and Detection Controls from the plate median for each of those two " +
            "Controls, where the plate median is computed separately for external Controls and customer samples. Samples " +
            "that deviate more than 0.3 NPX from its reference median get a QC warning. Data from samples with a warning " +
            "should be treated with caution.");
        this.AddStandardTextParagraph(
            section,
            "A sample will fail QC if the data for the Extension Control is missing or more than 5 datapoints for this sample failed. There will be no data available for failed samples.");
        this.AddStandardTextParagraph(section, "Quality control of assays:");
        // This text is fetched before any bullet is written. For a product type other than
        // Target96, Target48, Flex or Focus, the call throws and the whole report build stops.
        var productSpecificNormalizerText = GetProductSpecificNormalizerText(this.report.ProductType);
        this.AddStandardTextParagraph(
            section,
            "An assay will get an assay warning if any of the below conditions is fulfilled:");
        AddBulletPoint(
            section,
            "There is less than two valid replicates for the Negative Control.");
        AddBulletPoint(
            section,
            $"The precision of {productSpecificNormalizerText} is too low (assay dependent).");
        // Target96 gets only the two generic bullets above. The sample control text is looked up
        // inside this branch because GetProductSpecificSampleControlText throws for Target96.
        if (this.report.ProductType is ProductType.Target48 or ProductType.Flex or ProductType.Focus)
        {
            var productSpecificSampleControlText = GetProductSpecificSampleControlText(this.report.ProductType);
            AddBulletPoint(
                section,
                $"There is less than two valid replicates for {productSpecificSampleControlText}.");

            AddBulletPoint(
                section,
                $"The precision of {productSpecificSampleControlText} is too low (assay dependent).");
            AddBulletPoint(
                section,
                $"The accuracy of {productSpecificSampleControlText} is too low (assay dependent). Note: This condition does not apply to panels without support for absolute quantification.");
            // Focus adds a bullet on normalizer accuracy. That gives six bullets in total, against
            // five for Target48 and Flex.
            if (this.report.ProductType == ProductType.Focus)
            {
                AddBulletPoint(
                    section,
                    $"The accuracy of {productSpecificNormalizerText} is too low (assay dependent). Note: This condition does not apply to panels without support for absolute quantification.");
            }
        }

        this.AddStandardTextParagraph(
            section,
            "Data from assays with a warning should be treated with caution.");
        this.AddStandardTextParagraph(
            section,
            $"An assay will fail quality control if {productSpecificNormalizerText} has less than two valid replicates. A replicate is considered valid if the replicate has passed quality control for samples and the datapoint for the assay is passed by the instrument. " +
            "There will be no data available for failed assays.");
        // Subsections 2.1 to 2.3 follow the QC text: per-panel sample pass rates, assay pass rates
        // per panel and plate, then CV values.
        this.AddSubsectionHeading(section, "2.1 Summary of Quality control of samples");
        AddSampleQcTable(section);
        this.AddSubsectionHeading(section, "2.2 Summary of Quality control of assays");
        AddAssayQcTable(section);
        this.AddSubsectionHeading(section, "2.3 Intra- and Inter-Assay Coefficient of Variance (%CV)");
        // This stays empty for every product type except Target96. In that case the paragraph
        // below ends after the NPX sentence and a trailing space.
        var sampleControlRecommendationText = "";
        if (this.report.ProductType == ProductType.Target96)
        {
            sampleControlRecommendationText = "The usage of Sample Controls is recommended; these are not provided with the reagent kit.";
        }

        this.AddStandardTextParagraph(
            section,
            $"The average Intra- and Inter-CVs reported below are based on the Sample Controls that have been analyzed on each plate. The calculations are made using NPX values. {sampleControlRecommendationText}");
        AddCvTable(section);
        AddPageNumberFooter(section);
    }

    /// <summary>
    /// Part 3 always shows the LOD table and shows the LOQ table only for absolute quantification.
    /// It then describes the data export columns; the rows of that table also depend on
    /// NormalizationType.
    /// </summary>
    private void AddDetectionAndQuantificationSection()
    {
        var section = this.document.AddSection();
        section.PageSetup.LeftMargin = Styles.DocLeftMargin;
        section.PageSetup.TopMargin = Styles.DocTopMargin;
        section.AddParagraph().AddFormattedText("3. Protein detection and quantification results", Fonts.Heading1.Clone());
        this.AddSubsectionHeading(section, "3.1 Number of proteins with NPX above LOD in >75% of the samples");
        AddProteinsAboveLodTable(section);
        this.AddSubsectionHeading(section, "3.2 Number of proteins quantified within LOQ in >50% of the samples");
        // Only NormalizationType.AbsQ gets the LOQ table. Every other value prints the
        // not-applicable text instead.
        if (this.report.NormalizationType == NormalizationType.AbsQ)
        {
            AddProteinsWithinLoqTable(section);
        }
        else
        {
            this.AddStandardTextParagraph(section, "Not applicable for panels with relative quantification.");
        }

        this.AddSubsectionHeading(section, "3.3 Data output");
        this.AddStandardTextParagraph(
            section,
            "All Samples and Sample Controls included in the project are presented in a separate data export text file with long format, " +
            "semi-colon as column separator and period as decimal separator. A subset of the data export columns is described below.");
        AddDataOutputTable(section);
        this.AddStandardTextParagraph(
            section,
            "Datapoints from samples and assays that do not pass QC should be treated with caution. Please contact Support team for more detailed information regarding the content in the output file.");
    }

    /// <summary>
    /// Part 4 lists the samples with a QC warning as a grid of samples against panels. It prints
    /// "N/A" when WarnedSampleList is empty.
    /// </summary>
    private void AddWarnedSamplesSection()
    {
        var section = this.document.AddSection();
        section.PageSetup.LeftMargin = Styles.DocLeftMargin;
        section.PageSetup.TopMargin = Styles.DocTopMargin;
        var heading = section.AddParagraph();
        heading.AddFormattedText("4. Samples that did not pass QC", Fonts.Heading1.Clone());
        heading.Format.SpaceAfter = Styles.ParagraphMargin;
        if (this.report.WarnedSampleList.Count == 0)
        {
            this.AddStandardTextParagraph(section, "N/A");
        }
        else
        {
            AddWarnedSampleTable(section);
        }
    }

    private void AddObservedDeviationsSection()
    {
        var section = this.document.AddSection();
        section.PageSetup.LeftMargin = Styles.DocLeftMargin;
        section.PageSetup.TopMargin = Styles.DocTopMargin;
        var heading = section.AddParagraph();
        heading.AddFormattedText("5. Observed deviations", Fonts.Heading1.Clone());
        heading.Format.SpaceAfter = Styles.ParagraphMargin;
        // A table is added for each of the three deviation lists that has entries, always in the
        // order samples, assays, datapoints. "N/A" appears only when all three lists are empty.
        var hasObservedDeviations = this.report.ObservedDeviationSampleList.Count > 0 ||
                                    this.report.ObservedDeviationAssayList.Count > 0 ||
                                    this.report.ObservedDeviationDatapointList.Count > 0;
        if (hasObservedDeviations)
        {
            if (this.report.ObservedDeviationSampleList.Count > 0)
            {
                AddObservedDeviationsSampleTable(section);
            }

            if (this.report.ObservedDeviationAssayList.Count > 0)
            {
                AddObservedDeviationsAssayTable(section);
            }

            if (this.report.ObservedDeviationDatapointList.Count > 0)
            {
                AddObservedDeviationsDatapointTable(section);
            }
        }
        else
        {
            this.AddStandardTextParagraph(section, "N/A");
        }
    }

    /// <summary>
    /// Works on the section created by AddDownstreamAnalysisSection rather than a new one, so part
    /// 7 follows part 6 without a section break. The margins set here are the page setup of that
    /// shared section, so they apply to part 6 as well.
    /// </summary>
    private void AddSoftwareVersionSection(Section section)
    {
        section.PageSetup.LeftMargin = Styles.DocLeftMargin;
        section.PageSetup.TopMargin = Styles.DocTopMargin;
        var heading = section.AddParagraph();
        heading.AddFormattedText("7. Software version and copyright information", Fonts.Heading1.Clone());
        heading.Format.SpaceAfter = Styles.ParagraphMargin;
        this.AddStandardTextParagraph(
            section,
            $"The Analysis Report has been generated using NPX™ Signature version {this.report.ApplicationVersion}.");
        TextFrame textFrame = section.AddTextFrame();
        textFrame.RelativeVertical = RelativeVertical.Page;
        textFrame.Width = Styles.RuoWidth;
        textFrame.MarginTop = Styles.RuoMarginTop;
        var copyrightParagraph = textFrame.AddParagraph();
        copyrightParagraph.Format.LeftIndent = Styles.DocLeftMargin;
        // The whole block is a single formatted run. Its lines are separated by explicit CR LF
        // pairs, and it ends with the platform newline.
        copyrightParagraph.AddFormattedText("© Lorlemex Proteomics AB, part of Northwind Life Sciences.\r\n" +
                                            "Lorlemex products and services are For Research Use Only. Not for use in diagnostic procedures.\r\n" +
                                            "All information in this document is subject to change without notice. This document is not intended to convey any warranties, representations and/or recommendations of any kind, unless such warranties, representations and/or recommendations are explicitly stated.\r\n" +
                                            "Lorlemex assumes no liability arising from a prospective reader’s actions based on this document.\r\n" +
                                            "LORLEMEX, NPX, PEA, PROXIMITY EXTENSION, INSIGHT and the Lorlemex logotype are trademarks registered, or pending registration, by Lorlemex Proteomics AB. All third-party trademarks are the property of their respective owners.\r\n" +
                                            "Lorlemex products and assay methods are covered by several patents and patent applications https://www.lorlemex.example/patents/." + Environment.NewLine, Fonts.TableBody.Clone());
        AddPageNumberFooter(section);
    }

    /// <summary>
    /// Part 6 starts a new MigraDoc section but sets no margins itself; AddSoftwareVersionSection
    /// sets them on the returned section. Part 7 is appended to that returned section.
    /// </summary>
    private Section AddDownstreamAnalysisSection()
    {
        var section = this.document.AddSection();

        var heading = section.AddParagraph();
        heading.AddFormattedText("6. Downstream analysis", Fonts.Heading1.Clone());
        heading.Format.SpaceBefore = Styles.SubsectionMargin;

        // The paragraph is assembled from alternating runs: body text, a URL in the Link font,
        // body text, a second URL, and closing body text. The URLs are styled text runs, not
        // MigraDoc hyperlink objects.
        var paragraph = section.AddParagraph();
        paragraph.Format.SpaceBefore = Styles.ParagraphMargin;
        paragraph.Format.SpaceAfter = Styles.ParagraphMargin;
        paragraph.Format.Alignment = ParagraphAlignment.Justify;
        paragraph.AddFormattedText(
            "To deepen your insights on proteomic data, we encourage you to sign up for Lorlemex's open-access platform Lorlemex® Insight (insight.lorlemex.example), with analytical and visualization tools and shared data sets such as Disease Atlas and Normal Ranges. Combined with shared expertise and other scientific data sources, Lorlemex Insight provides users with a faster time to biological conclusions and to understand disease. Lorlemex Insight also has functionality for basic data visualizations and statistical analyses, Stat Analyzer (",
            Fonts.Body.Clone());
        paragraph.AddFormattedText("https://insight.lorlemex.example/tools/stat-analyzer", Fonts.Link.Clone());
        paragraph.AddFormattedText(
            "). If you want to use R programming, we provide Lorlemex® Analyze (",
            Fonts.Body.Clone());
        paragraph.AddFormattedText("https://cran.r-project.org/web/packages/LorlemexAnalyze/index.html", Fonts.Link.Clone());
        paragraph.AddFormattedText(
            "), a comprehensive R-package designed to facilitate quality control, normalization, and analysis of Lorlemex data.",
            Fonts.Body.Clone());
        this.AddStandardTextParagraph(section, "For more information about Lorlemex please visit www.lorlemex.example where you will find information about all of Lorlemex's products and services.");
        AddPageNumberFooter(section);
        return section;
    }

    /// <summary>
    /// With the title section's left and top margins at zero, a frame DocWidth points wide spans
    /// the page width from the top-left corner.
    /// </summary>
    private static TextFrame CreateDarkBlueRectangle(Section section)
    {
        var textFrame = section.AddTextFrame();
        textFrame.FillFormat = new FillFormat { Color = Colors.DiscoveryBlue };
        textFrame.Width = Unit.FromPoint(Styles.DocWidth);
        textFrame.Height = Unit.FromPoint(Styles.DarkBlueRectHeight);
        return textFrame;
    }

    /// <summary>
    /// Built the same way as the dark frame but with the FocusBlue fill and LightBlueRectHeight. It
    /// holds the product image and the product name.
    /// </summary>
    private static TextFrame CreateLightBlueRectangle(Section section)
    {
        var textFrame = section.AddTextFrame();
        textFrame.FillFormat = new FillFormat { Color = Colors.FocusBlue };
        textFrame.Width = Unit.FromPoint(Styles.DocWidth);
        textFrame.Height = Unit.FromPoint(Styles.LightBlueRectHeight);
        return textFrame;
    }

    /// <summary>
    /// The company logo is optional. A null path adds nothing, but a path to a missing file throws
    /// SignatureException and stops the report build.
    /// </summary>
    private void AddCompanyLogo(Section section)
    {
        if (this.report.CompanyLogoFilePath == null)
        {
            return;
        }

        if (!File.Exists(this.report.CompanyLogoFilePath))
        {
            throw new SignatureException($"The company logo file '{this.report.CompanyLogoFilePath}' was not found. Please check the path and try again.");
        }

        // The second argument of FromFile is the JPEG quality used when the image is embedded.
        var image = section.AddImage(ImageSource.FromFile(this.report.CompanyLogoFilePath, 75));
        // The pixel dimensions times ten give the starting size in points, which shrinks by 10%
        // per step until the logo fits 150 by 100 points. Both sides scale together, so the ratio
        // holds. For 40 by 20 pixels, 400 by 200 needs ten steps (0.9^10 ≈ 0.349) to reach about
        // 139 by 70. Small images are not enlarged: 10 by 5 pixels stays 100 by 50.
        var width = image.Source.Width * 10d;
        var height = image.Source.Height * 10d;
        while (width > 150 || height > 100)
        {
            width *= 0.9;
            height *= 0.9;
        }

        // Aspect locking is turned off because width and height are both set explicitly and
        // already keep the ratio from the loop above.
        image.LockAspectRatio = false;
        image.Width = Unit.FromPoint(width);
        image.Height = Unit.FromPoint(height);
        // Right and Bottom align the logo to the page edges, because both relative references are
        // set to Page below. The wrap distances set the space kept to the right and below it.
        image.Left = ShapePosition.Right;
        image.Top = ShapePosition.Bottom;
        image.WrapFormat.DistanceRight = Styles.DocRightMargin;
        image.WrapFormat.DistanceBottom = Unit.FromCentimeter(1.25);
        image.RelativeVertical = RelativeVertical.Page;
        image.RelativeHorizontal = RelativeHorizontal.Page;
        image.WrapFormat.Style = WrapStyle.Through;
    }

    /// <summary>
    /// The logo bytes come from ResourceHelper through a lambda, and "Logo" is the name given to
    /// this image source. The image is placed at DocLeftMargin, 17 points down, at 145 by 40
    /// points.
    /// </summary>
    private static void AddLorlemexLogo(TextFrame textFrame)
    {
        var logo = textFrame.AddImage(ImageSource.FromBinary(
            $"Logo",
            () => ResourceHelper.LorlemexLogo,
            75));
        logo.Left = Styles.DocLeftMargin;
        logo.Top = Unit.FromPoint(17);
        logo.Width = Unit.FromPoint(145);
        logo.Height = Unit.FromPoint(40);
    }

    /// <summary>
    /// The title paragraph goes inside the dark frame. The 63-point space before places it under
    /// the logo, which starts 17 points down and is 40 points high, ending at 57.
    /// </summary>
    private void AddTitle(TextFrame textFrame)
    {
        var paragraph = textFrame.AddParagraph();
        paragraph.AddFormattedText("Analysis Report", Fonts.Title1.Clone());
        paragraph.Format.LeftIndent = Styles.DocLeftMargin;
        paragraph.Format.SpaceBefore = Unit.FromPoint(63);
    }

    /// <summary>
    /// Focus reports show the Focus image, and every other product type shows the Target image.
    /// </summary>
    private void AddProductImage(TextFrame textFrame)
    {
        var productImage = textFrame.AddImage(ImageSource.FromBinary(
            $"Product",
            () => this.report.ProductType == ProductType.Focus ? ResourceHelper.FocusLogo : ResourceHelper.TargetLogo,
            75));
        productImage.Left = Styles.DocLeftMargin;
        productImage.Top = Unit.FromPoint(48);
        productImage.Width = Unit.FromPoint(85);
        productImage.Height = Unit.FromPoint(110);
    }

    /// <summary>
    /// The negative space before pulls the name 70 points up, beside the product image. The
    /// 143-point indent offsets it from the frame's left edge. Converting the Unit to float and
    /// back leaves the value at 143 points.
    /// </summary>
    private void AddProductName(TextFrame focusBlueRect)
    {
        var paragraph = focusBlueRect.AddParagraph();
        paragraph.AddFormattedText(this.report.ProductType.ToProductName(), Fonts.Title2.Clone());
        paragraph.Format.LeftIndent = Unit.FromPoint((float)Unit.FromPoint(143));
        paragraph.Format.SpaceBefore = Unit.FromPoint(-70);
    }

    /// <summary>
    /// Values that are null, empty or whitespace are removed before numbering, so the label goes on
    /// the first remaining value and later values get an empty label paragraph. If every value is
    /// empty, neither label nor value is written. Each value produces two paragraphs: the label at
    /// the left margin and the value indented 260 points.
    /// </summary>
    private static void AddFrontPageTextItem(Section section, double marginTop, string name, params string[] values)
    {
        foreach (var (v, i) in values.Where(v => !string.IsNullOrWhiteSpace(v)).Select((v, i) => (v, i)))
        {
            var paragraph = section.AddParagraph();
            paragraph.AddFormattedText(i == 0 ? name : string.Empty, Fonts.Title3.Clone());
            paragraph.Format.LeftIndent = Styles.DocLeftMargin;
            paragraph.Format.SpaceBefore = Unit.FromPoint(marginTop);
            Unit indent = Unit.FromPoint(260);
            var rightValParagraph = section.AddParagraph();
            rightValParagraph.AddFormattedText($"\u00A0{v}", Fonts.Title3.Clone());
            rightValParagraph.Format.LeftIndent = indent;
            // The value paragraph is pulled up by the Title3 font size plus 3 points so it lands
            // on the label's line. If Title3 were 10 points, the space before would be -13 points.
            rightValParagraph.Format.SpaceBefore = Unit.FromPoint(-(float)Fonts.Title3.Size - 3);
        }
    }

    private void AddProjectInfoTable(Section section)
    {
        var table = AddTable(section);
        // The printable width, DocWidth minus both side margins, is split into three equal
        // columns. The other tables divide the same width into weighted shares.
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 3);
        table.AddColumn(columnWidth);
        table.AddColumn(columnWidth);
        table.AddColumn(columnWidth);
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Lorlemex Panel");
        headerRow.Cells[1].AddParagraph("No. of samples");
        headerRow.Cells[2].AddParagraph("Normalization method");
        // One row is added per panel entry, in the order of ProjectInfoList. An empty list leaves
        // only the header row.
        foreach (var projectInfo in this.report.ProjectInfoList)
        {
            var row = AddRow(table);
            row.Cells[0].AddParagraph(projectInfo.PanelName);
            row.Cells[1].AddParagraph(projectInfo.NumberOfSamples.ToString());
            row.Cells[2].AddParagraph(projectInfo.NormalizationMethod);
        }
    }

    private void AddExternalControlsTable(Section section)
    {
        var table = AddTable(section);
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 3);
        table.AddColumn(columnWidth);
        table.AddColumn(columnWidth);
        table.AddColumn(columnWidth);
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("External Control");
        headerRow.Cells[1].AddParagraph("Purpose");
        headerRow.Cells[2].AddParagraph("Replicates");
        foreach (var qcItem in this.report.ExternalControlList)
        {
            var row = AddRow(table);
            row.Cells[0].AddParagraph(qcItem.Name);
            row.Cells[1].AddParagraph(qcItem.Purpose);
            row.Cells[2].AddParagraph(qcItem.Replicates);
        }
    }

    private void AddSampleQcTable(Section section)
    {
        var table = AddTable(section);
        // The columns take 1, 2 and 1 quarters of the printable width, so the wide middle column
        // fits the long ratio header.
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 4);
        table.AddColumn(columnWidth);
        table.AddColumn((Unit)((float)columnWidth * 2));
        table.AddColumn(columnWidth);
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Lorlemex Panel");
        headerRow.Cells[1].AddParagraph("No. of samples that passed QC / Tot no. of samples");
        headerRow.Cells[2].AddParagraph("Passed samples (%)");
        foreach (var qcItem in this.report.SampleQcList)
        {
            var row = AddRow(table);
            row.Cells[0].AddParagraph(qcItem.PanelName);
            row.Cells[1].AddParagraph($"{qcItem.ValidSampleCount} / {qcItem.TotalSampleCount}");
            // The cast to double avoids integer division: 88 valid of 96 gives 91.67, printed as
            // "92" by the 0 format. A zero total gives NaN or infinity here instead of an
            // exception, and that value is printed.
            row.Cells[2].AddParagraph(
                $"{(double)qcItem.ValidSampleCount / qcItem.TotalSampleCount * 100:0}");
        }
    }

    private void AddAssayQcTable(Section section)
    {
        var table = AddTable(section);
        // The columns take 1, 1, 2 and 1 fifths of the printable width. Plate IDs are split into
        // 20-character lines so that long unbroken IDs stay inside the narrow column.
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 5);
        table.AddColumn(columnWidth);
        table.AddColumn(columnWidth);
        table.AddColumn((Unit)((float)columnWidth * 2));
        table.AddColumn(columnWidth);
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Lorlemex Panel");
        headerRow.Cells[1].AddParagraph("Plate ID");
        headerRow.Cells[2].AddParagraph("No. of assays that passed QC / Tot no. of assays");
        headerRow.Cells[3].AddParagraph("Passed assays (%)");
        foreach (var qcItem in this.report.AssayQcList)
        {
            var row = AddRow(table);
            row.Cells[0].AddParagraph(qcItem.PanelName);
            AddParagraph(row.Cells[1], qcItem.PlateId, 20);
            row.Cells[2].AddParagraph($"{qcItem.ValidAssayCount} / {qcItem.TotalAssayCount}");
            // The percentage follows the same rule as the sample table: 45 of 48 gives 93.75,
            // shown as "94".
            row.Cells[3].AddParagraph($"{(double)qcItem.ValidAssayCount / qcItem.TotalAssayCount * 100:0}");
        }
    }

    private void AddCvTable(Section section)
    {
        var table = AddTable(section);
        Row headerRow;
        // Focus reports get a fourth column holding SampleControlName. The column count, the
        // header cells and the row cells are chosen by three separate checks of the same
        // condition. These checks must agree, or the cell indexes go out of range.
        if (this.report.ProductType != ProductType.Focus)
        {
            var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 3);
            table.AddColumn(columnWidth);
            table.AddColumn(columnWidth);
            table.AddColumn(columnWidth);
        }
        else
        {
            var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 4);
            table.AddColumn(columnWidth);
            table.AddColumn(columnWidth);
            table.AddColumn(columnWidth);
            table.AddColumn(columnWidth);
        }

        headerRow = AddHeaderRow(table);
        if (this.report.ProductType != ProductType.Focus)
        {
            headerRow.Cells[0].AddParagraph("Lorlemex Panel");
            headerRow.Cells[1].AddParagraph($"Intra-Assay %CV{Environment.NewLine}Reference intra CV <15%");
            headerRow.Cells[2].AddParagraph($"Inter-Assay %CV{Environment.NewLine}Reference inter CV <25%");
        }
        else
        {
            headerRow.Cells[0].AddParagraph("Lorlemex Panel");
            headerRow.Cells[1].AddParagraph("Sample Control");
            headerRow.Cells[2].AddParagraph($"Intra-Assay %CV{Environment.NewLine}Reference intra CV <15%");
            headerRow.Cells[3].AddParagraph($"Inter-Assay %CV{Environment.NewLine}Reference inter CV <25%");
        }

        foreach (var cvItem in this.report.CvList)
        {
            var row = AddRow(table);
            if (this.report.ProductType != ProductType.Focus)
            {
                row.Cells[0].AddParagraph(cvItem.PanelName);
                // NaN marks a CV with no value and prints "N/A". Other values are rounded to whole
                // percent, so 12.4 prints "12".
                row.Cells[1].AddParagraph(
                    double.IsNaN(cvItem.IntraCv) ? "N/A" : $"{cvItem.IntraCv:0}");
                row.Cells[2].AddParagraph(
                    double.IsNaN(cvItem.InterCv) ? "N/A" : $"{cvItem.InterCv:0}");
            }
            else
            {
                row.Cells[0].AddParagraph(cvItem.PanelName);
                row.Cells[1].AddParagraph(cvItem.SampleControlName);
                row.Cells[2].AddParagraph(
                    double.IsNaN(cvItem.IntraCv) ? "N/A" : $"{cvItem.IntraCv:0}");
                row.Cells[3].AddParagraph(
                    double.IsNaN(cvItem.InterCv) ? "N/A" : $"{cvItem.InterCv:0}");
            }
        }
    }

    private void AddProteinsAboveLodTable(Section section)
    {
        var table = AddTable(section);
        // Uses the same 1:2:1 layout of quarter widths as the sample QC table.
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 4);
        table.AddColumn(columnWidth);
        table.AddColumn((Unit)((float)columnWidth * 2));
        table.AddColumn(columnWidth);
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Lorlemex Panel");
        headerRow.Cells[1].AddParagraph("No. of detected proteins / Tot no. of proteins");
        headerRow.Cells[2].AddParagraph("Detected proteins (%)");
        foreach (var item in this.report.ProteinsAboveLodList)
        {
            var row = AddRow(table);
            var percentage = item.ValidProteinCount / item.TotalProteinCount * 100.0;
            row.Cells[0].AddParagraph(item.PanelName);
            row.Cells[1].AddParagraph(
                $"{item.ValidProteinCount} / {item.TotalProteinCount}");
            row.Cells[2].AddParagraph($"{percentage:0}");
        }
    }

    private void AddProteinsWithinLoqTable(Section section)
    {
        var table = AddTable(section);
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 4);
        table.AddColumn(columnWidth);
        table.AddColumn((Unit)((float)columnWidth * 2));
        table.AddColumn(columnWidth);
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Lorlemex Panel");
        headerRow.Cells[1].AddParagraph("No. of quantified proteins / Tot no. of proteins");
        headerRow.Cells[2].AddParagraph("Quantified proteins (%)");
        foreach (var item in this.report.ProteinsWithinLoqList)
        {
            var row = AddRow(table);
            var percentage = item.ValidProteinCount / item.TotalProteinCount * 100.0;
            row.Cells[0].AddParagraph(item.PanelName);
            row.Cells[1].AddParagraph(
                $"{item.ValidProteinCount} / {item.TotalProteinCount}");
            row.Cells[2].AddParagraph($"{percentage:0}");
        }
    }

    /// <summary>
    /// Fixed rows describe the export columns, and the SampleQC and AssayQC rows hold one
    /// bullet-styled paragraph per status value. For RelQ the method returns after AssayQC. Every
    /// other normalization type adds five rows for the quantified-scale columns.
    /// </summary>
    private void AddDataOutputTable(Section section)
    {
        var table = AddTable(section);
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 5);
        table.AddColumn(columnWidth);
        // One and four fifths of the width, which gives the descriptions most of the space.
        table.AddColumn((Unit)((float)columnWidth * 4));
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Column");
        headerRow.Cells[1].AddParagraph("Description");
        var row = AddRow(table);
        row.Cells[0].AddParagraph("Ct");
        row.Cells[1].AddParagraph("The raw Ct values from the analysis instrument. Presented for all datapoints where data is available from the instrument and the datapoint is not manually failed.");
        row = AddRow(table);
        row.Cells[0].AddParagraph("NPX");
        row.Cells[1].AddParagraph("NPX is Lorlemex's relative protein quantification unit on log2 scale. Presented for all datapoints except those that receive a failed status in any of the QC steps. Data below limit of detection is presented.");
        row = AddRow(table);
        row.Cells[0].AddParagraph("LODNPX");
        row.Cells[1].AddParagraph("The limit of detection for the assay and plate, in unit NPX. It is computed based on the data for Negative Controls.");
        row = AddRow(table);
        row.Cells[0].AddParagraph("BelowLOD");
        row.Cells[1].AddParagraph("\"TRUE\" if the protein concentration is strictly below the limit of detection, \"FALSE\" otherwise.");
        var sampleQcRow = AddRow(table);
        sampleQcRow.Cells[0].AddParagraph("SampleQC");
        var qcSampleValues = new List<string>(4)
        {
            "Datapoints from samples that pass all sample QC criteria are represented by \"PASS\".",
            "Datapoints from samples that are manually failed are represented by \"MANUAL_FAIL\".",
            "Datapoints from samples that fail in any of the sample QC criteria are represented by \"FAIL\".",
            "Datapoints from samples that get warning in any of the QC criteria are represented by \"WARN\"."
        };
        // Each paragraph's Format is replaced with its own clone of the table bullet style.
        qcSampleValues.ForEach(s => sampleQcRow.Cells[1].AddParagraph(s).Format = Styles.BulletPointInTableStyle.Clone());
        var assayQcRow = AddRow(table);
        assayQcRow.Cells[0].AddParagraph("AssayQC");
        var qcAssayValues = new List<string>(5)
        {
            "Datapoints from assays that pass the assay QC criteria are represented by \"PASS\".",
            "Datapoints from assays that are manually failed are represented by \"MANUAL_FAIL\".",
            "Datapoints from assays that fail in any of the assay QC criteria are represented by \"FAIL\".",
            "Datapoints from assays that get warning in assay QC are represented by \"WARN\".",
            "Datapoints related to Internal Controls are represented by \"NA\"."
        };
        qcAssayValues.ForEach(s => assayQcRow.Cells[1].AddParagraph(s).Format = Styles.BulletPointInTableStyle.Clone());
        if (this.report.NormalizationType == NormalizationType.RelQ)
        {
            return;
        }

        row = AddRow(table);
        row.Cells[0].AddParagraph("QuantifiedValue");
        row.Cells[1].AddParagraph("The quantified value is presented for all datapoints for which it can be calculated. Exception: Datapoints that receive a failed status in any of the QC steps do not have a quantified value.");
        row = AddRow(table);
        row.Cells[0].AddParagraph("AboveULOQ");
        row.Cells[1].AddParagraph("\"TRUE\" if the quantified value is strictly above the upper limit of quantification, \"FALSE\" otherwise.");
        row = AddRow(table);
        row.Cells[0].AddParagraph("LODQuant");
        row.Cells[1].AddParagraph("The limit of detection on quantified scale. It is computed based on the data for Negative Controls. Note: The BelowLOD column described above applies both to NPX and the quantified scale.");
        row = AddRow(table);
        row.Cells[0].AddParagraph("LQL");
        row.Cells[1].AddParagraph("LQL is the higher, i.e. the more conservative, value of either the Lower Limit Of Quantification (LLOQ) from the panel data file or the LODQuant value.");
        row = AddRow(table);
        row.Cells[0].AddParagraph("BelowLQL");
        row.Cells[1].AddParagraph("\"TRUE\" if the quantified value is strictly below the LQL, \"FALSE\" otherwise.");
    }

    /// <summary>
    /// The first column is fixed at 150 points, and the rest of the printable width is shared
    /// equally by the panels. If the printable width were 450 points with 3 panels, the remaining
    /// 300 points would give each panel column 100 points.
    /// </summary>
    private void AddWarnedSampleTable(Section section)
    {
        var table = AddTable(section);
        var panelCount = this.report.Panels.Count;
        var remainingTableWidth = Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin - 150;
        var columnWidth = Unit.FromPoint(remainingTableWidth / panelCount);
        table.AddColumn((Unit)150);
        for (int i = 0; i < panelCount; i++)
        {
            table.AddColumn(columnWidth);
        }

        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Sample ID");
        // The prefix increment in the Select lambda moves each panel to its position + 1, which
        // leaves column 0 for the sample ID. Panels holds id and name pairs: the headers use the
        // name, and the rows match on the id.
        foreach (var (p, i) in this.report.Panels.Select((p, i) => (p, ++i)))
        {
            var (_, panelName) = p;
            headerRow.Cells[i].AddParagraph(panelName);
        }

        foreach (var warnedSample in this.report.WarnedSampleList)
        {
            var row = AddRow(table);
            // Sample IDs are split into 25-character lines to keep long unbroken IDs inside the
            // 150-point column.
            AddParagraph(row.Cells[0], warnedSample.SampleId, 25);
            foreach (var (p, i) in this.report.Panels.Select((p, i) => (p, ++i)))
            {
                var (panelId, _) = p;
                // A warned sample gets "x" under every panel whose id is in its PanelIds and an
                // empty cell under the others.
                row.Cells[i].AddParagraph(warnedSample.PanelIds.Contains(panelId) ? "x" : string.Empty);
            }
        }
    }

    private void AddObservedDeviationsSampleTable(Section section)
    {
        var table = AddTable(section);
        // The printable width is cut into twelfths and split 3, 3, 1 and 5, with the narrow column
        // for the panel short name and the widest for the reason. IDs are chunked at 28 characters
        // to fit their columns.
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 12);
        table.AddColumn((Unit)((float)columnWidth * 3));
        table.AddColumn((Unit)((float)columnWidth * 3));
        table.AddColumn(columnWidth);
        table.AddColumn((Unit)((float)columnWidth * 5));
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Sample ID");
        headerRow.Cells[1].AddParagraph("Plate ID");
        headerRow.Cells[2].AddParagraph("Panel");
        headerRow.Cells[3].AddParagraph("Failed reason");
        foreach (var warnedSample in this.report.ObservedDeviationSampleList)
        {
            var row = AddRow(table);
            AddParagraph(row.Cells[0], warnedSample.SampleId, 28);
            AddParagraph(row.Cells[1], warnedSample.PlateId, 28);
            row.Cells[2].AddParagraph(warnedSample.PanelShortName);
            row.Cells[3].AddParagraph(warnedSample.FailedReason);
        }

        // An empty paragraph with space after separates this table from a following deviation
        // table.
        section.AddParagraph().Format.SpaceAfter = Styles.ParagraphMargin;
    }

    private void AddObservedDeviationsAssayTable(Section section)
    {
        // Uses the same layout, chunking and trailing spacer as the sample deviations table, with
        // the assay short name in the first column.
        var table = AddTable(section);
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 12);
        table.AddColumn((Unit)((float)columnWidth * 3));
        table.AddColumn((Unit)((float)columnWidth * 3));
        table.AddColumn(columnWidth);
        table.AddColumn((Unit)((float)columnWidth * 5));
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Assay Short Name");
        headerRow.Cells[1].AddParagraph("Plate ID");
        headerRow.Cells[2].AddParagraph("Panel");
        headerRow.Cells[3].AddParagraph("Reason");
        foreach (var warnedSample in this.report.ObservedDeviationAssayList)
        {
            var row = AddRow(table);
            AddParagraph(row.Cells[0], warnedSample.AssayShortName, 28);
            AddParagraph(row.Cells[1], warnedSample.PlateId, 28);
            row.Cells[2].AddParagraph(warnedSample.PanelShortName);
            row.Cells[3].AddParagraph(warnedSample.Reason);
        }

        section.AddParagraph().Format.SpaceAfter = Styles.ParagraphMargin;
    }

    private void AddObservedDeviationsDatapointTable(Section section)
    {
        var table = AddTable(section);
        // The fifths are split 1, 1, 1 and 2. Only the plate ID is chunked here, at 20 characters,
        // as in the assay QC table.
        var columnWidth = Unit.FromPoint((Styles.DocWidth - Styles.DocLeftMargin - Styles.DocRightMargin) / 5);
        table.AddColumn(columnWidth);
        table.AddColumn(columnWidth);
        table.AddColumn(columnWidth);
        table.AddColumn((Unit)((float)columnWidth * 2));
        var headerRow = AddHeaderRow(table);
        headerRow.Cells[0].AddParagraph("Sample ID");
        headerRow.Cells[1].AddParagraph("Assay Short Name");
        headerRow.Cells[2].AddParagraph("Plate ID");
        headerRow.Cells[3].AddParagraph("Failed reason");
        foreach (var warnedSample in this.report.ObservedDeviationDatapointList)
        {
            var row = AddRow(table);
            row.Cells[0].AddParagraph(warnedSample.SampleId);
            row.Cells[1].AddParagraph(warnedSample.AssayShortName);
            AddParagraph(row.Cells[2], warnedSample.PlateId, 20);
            row.Cells[3].AddParagraph(warnedSample.FailedReason);
        }

        section.AddParagraph().Format.SpaceAfter = Styles.ParagraphMargin;
    }

    private void AddSampleMatrixSubsection(Section section)
    {
        this.AddSubsectionHeading(section, "1.1 Sample matrix");
        // The sample matrix is a single body-text paragraph under heading 1.1.
        section.AddParagraph().AddFormattedText(this.report.SampleMatrix, Fonts.Body.Clone());
    }

    private void AddProjectCommentsSubsection(Section section)
    {
        this.AddSubsectionHeading(section, "1.2 Project specific comments");
        // Each comment becomes its own body paragraph with space after. An empty Comments list
        // leaves heading 1.2 with no text under it.
        foreach (string comment in this.report.Comments)
        {
            var paragraph = section.AddParagraph();
            paragraph.AddFormattedText(comment, Fonts.Body.Clone());
            paragraph.Format.SpaceAfter = Styles.ParagraphMargin;
        }
    }

    private void AddStandardTextParagraph(Section section, string text)
    {
        // Shared format for body paragraphs: justified, with ParagraphMargin above and below.
        // Every standard text block in parts 2 to 7 goes through here.
        var paragraph = section.AddParagraph();
        paragraph.Format.SpaceBefore = Styles.ParagraphMargin;
        paragraph.Format.SpaceAfter = Styles.ParagraphMargin;
        paragraph.Format.Alignment = ParagraphAlignment.Justify;
        paragraph.AddFormattedText(text, Fonts.Body.Clone());
    }

    private void AddSubsectionHeading(Section section, string text)
    {
        // Second-level heading, with SubsectionMargin above to separate subsections and
        // ParagraphMargin below.
        var heading = section.AddParagraph();
        heading.AddFormattedText(text, Fonts.Heading2.Clone());
        heading.Format.SpaceBefore = Styles.SubsectionMargin;
        heading.Format.SpaceAfter = Styles.ParagraphMargin;
    }

    /// <summary>
    /// Refers to the style only by its name, "BulletList", so a style with that name must be in the
    /// document's styles when the document is rendered.
    /// </summary>
    private static void AddBulletPoint(Section section, string text) => section.AddParagraph(text, "BulletList");

    private static void AddPageNumberFooter(Section section)
    {
        // Each call adds a paragraph holding a page-number field to the section's primary footer.
        // The field gets its number during rendering.
        var paragraph = new Paragraph();
        paragraph.AddPageField();
        paragraph.Format.Font = Fonts.Body.Clone();
        section.Footers.Primary.Add(paragraph);
    }

    /// <summary>
    /// Create table for AR tables.
    /// </summary>
    private static Table AddTable(Section section)
    {
        var table = section.AddTable();
        // Every row of the table gets a height of twice the header font size.
        table.Rows.Height = Unit.FromPoint((float)Fonts.TableHeader.Size * 2);
        return table;
    }

    private static Row AddHeaderRow(Table table)
    {
        var row = table.AddRow();
        // Cells.Row refers back to this row, so the whole row's content is centred vertically.
        row.Cells.Row.VerticalAlignment = VerticalAlignment.Center;
        row.Format.Font = Fonts.TableHeader.Clone();
        row.Shading.Color = Colors.FocusBlue;
        return row;
    }

    private static Row AddRow(Table table)
    {
        var row = table.AddRow();
        row.Cells.Row.VerticalAlignment = VerticalAlignment.Center;
        // Body rows use the table body font and 3 points of padding above and below. Header rows
        // from AddHeaderRow get the header font and FocusBlue shading instead.
        row.Format.Font = Fonts.TableBody.Clone();
        row.TopPadding = Unit.FromPoint(3);
        row.BottomPadding = Unit.FromPoint(3);
        return row;
    }

    /// <summary>
    /// Set a string into a cell in a table, with possible manual line breaks since
    /// continuous strings without space will not break automatically
    /// and might push other cells out of page bounds.
    /// </summary>
    private void AddParagraph(Cell cell, string val, int chunkSize)
    {
        // Chunk cuts the string into pieces of at most chunkSize characters, and each piece
        // becomes its own paragraph. A 45-character ID with chunkSize 20 shows as lines of 20, 20
        // and 5 characters. An empty string adds no paragraph, and a null string makes Chunk throw
        // ArgumentNullException.
        var chunks = val.Chunk(chunkSize).Select(x => new string(x));
        foreach (var chunk in chunks)
        {
            cell.AddParagraph(chunk);
        }
    }

    /// <summary>
    /// Gets the specific text for the external control that is used for data normalization for
    /// the given product type.
    /// </summary>
    private static string GetProductSpecificNormalizerText(ProductType productType)
        => productType switch
        {
            ProductType.Target96 => "the Interplate Control",
            ProductType.Target48 or ProductType.Flex => "the Calibrator",
            ProductType.Focus => "any of the three Calibrators",
            _ => throw new Exception($"Unsupported product type {productType}")
        };

    /// <summary>
    /// Gets the specific text for the sample specific control for the given product type.
    /// </summary>
    private static string GetProductSpecificSampleControlText(ProductType productType)
        => productType switch
        {
            ProductType.Target48 or ProductType.Flex => "the Sample Control",
            ProductType.Focus => "any of the Sample Control types",
            _ => throw new Exception($"Unsupported product type {productType}")
        };
}
