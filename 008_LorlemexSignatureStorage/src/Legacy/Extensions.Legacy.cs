/*
 * Converts a legacy project read from binary files into a Dto.Project, and supplies the readers
 * and enum mappings that this needs. Audit items and datapoints are read field by field from a
 * BinaryReader, and the layout of a datapoint depends on the file version. The project conversion
 * validates and truncates each report field, and every correction is added to a single migration
 * audit entry. That entry goes after the converted legacy audit entries, and the last step sets
 * the normalization method from the plates.
 */
using Lorlemex.Signature.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using static System.Environment;
using NormalizationMethod = Lorlemex.Signature.Common.NormalizationMethod;
using PlateType = Lorlemex.Signature.Storage.Legacy.PlateType;
using CommonProductType = Lorlemex.Signature.Common.ProductType;
using CommonQualityResult = Lorlemex.Signature.Common.QualityResult;

namespace Lorlemex.Signature.Storage.Legacy
{
    /// <summary>
    /// Maps legacy enums to their common counterparts; any value without an explicit arm throws
    /// InvalidOperationException rather than being defaulted, including None for the normalization
    /// mapping's neighbours.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// IPCNormalised and CalibratorNormalized both become PlateControlNormalized, and only
        /// SampleIntensityNormalized becomes IntensityNormalized. Any value outside the four named ones
        /// throws, which aborts the whole project conversion.
        /// </summary>
        internal static NormalizationMethod Into(this NormalisationMethod normalizationMethod) => normalizationMethod switch
        {
            NormalisationMethod.None => NormalizationMethod.PlateControlNormalized,
            NormalisationMethod.IPCNormalised => NormalizationMethod.PlateControlNormalized,
            NormalisationMethod.SampleIntensityNormalized => NormalizationMethod.IntensityNormalized,
            NormalisationMethod.CalibratorNormalized => NormalizationMethod.PlateControlNormalized,
            _ => throw new InvalidOperationException($"Unable to convert {nameof(NormalisationMethod)} with value {normalizationMethod}"),
        };

        /// <summary>
        /// A one-to-one mapping by member name; for example Target48 becomes the common Target48,
        /// and an undefined numeric value throws.
        /// </summary>
        internal static CommonProductType Into(this Legacy.ProductType productType) => productType switch
        {
            Legacy.ProductType.None => CommonProductType.None,
            Legacy.ProductType.Target96 => CommonProductType.Target96,
            Legacy.ProductType.Target48 => CommonProductType.Target48,
            Legacy.ProductType.Focus => CommonProductType.Focus,
            Legacy.ProductType.Flex => CommonProductType.Flex,
            Legacy.ProductType.FlexFootprint => CommonProductType.FlexFootprint,
            _ => throw new InvalidOperationException($"Unable to convert {nameof(ProductType)} with value {productType}"),
        };

        /// <summary>
        /// Only Pass, Flag and Fail are mapped. A QualityResult cast from a raw Int32 in files
        /// older than version 8 can hold any number, and such a value fails only here, not while
        /// reading.
        /// </summary>
        internal static CommonQualityResult Into(this Legacy.QualityResult qualityResult) => qualityResult switch
        {
            Legacy.QualityResult.Pass => CommonQualityResult.Pass,
            Legacy.QualityResult.Flag => CommonQualityResult.Flag,
            Legacy.QualityResult.Fail => CommonQualityResult.Fail,
            _ => throw new InvalidOperationException($"Unable to convert {nameof(QualityResult)} with value {qualityResult}"),
        };
    }

    internal static class OAFAuditItemExtensions
    {
        /// <summary>
        /// Fields are read in a fixed order: reason string, then an Int64, then the user. Reading
        /// out of this order shifts every later field in the stream.
        /// </summary>
        internal static void ReadFromFile(this OAFAuditItem item, BinaryReader br)
        {
            item.AuditReason = br.ReadString();
            // The Int64 is taken as a tick count, so the resulting DateTime has Kind Unspecified;
            // a value outside the DateTime tick range throws ArgumentOutOfRangeException.
            long timestamp = br.ReadInt64();
            item.TimeStamp = new DateTime(timestamp);

            // A new user object replaces any user already on the item before its fields are read
            // from the same reader position.
            item.User = new OAFUser();
            item.User.ReadFromFile(br);
        }
    }

    internal static class OAFDatapointExtensions
    {
        /// <summary>
        /// The fields read and their widths depend on fileVersion. For example, version 9 reads a
        /// string, two doubles, five booleans, one double and a string. Version 18 reads a string,
        /// two singles, five booleans, one single, a string and a trailing boolean.
        /// </summary>
        internal static void ReadDatapoint(this OAFDatapoint datapoint, BinaryReader br, int fileVersion)
        {
            datapoint.AssayName = br.ReadString();

            // Versions below 10 store these values as 8-byte doubles and later versions as 4-byte
            // singles. Reading the wrong width misaligns every field that follows.
            if (fileVersion < 10)
            {
                datapoint.CtValue = br.ReadDouble();
                // This value is consumed only so the reader moves past it.
                br.ReadDouble(); // Ignored
            } // filver >= 10
            else
            {
                datapoint.CtValue = br.ReadSingle();
                br.ReadSingle(); // Ignored
            }

            datapoint.Failed = br.ReadBoolean();

            if (fileVersion < 8)
            {
                // Before version 8 the quality is stored as an Int32 enum value, which the cast
                // does not range-check.
                datapoint.QualityResult = (Legacy.QualityResult)br.ReadInt32();
            } // filver >= 8
            else
            {
                // From version 8 on only a boolean is stored: true gives Pass and false gives
                // Fail. Flag therefore can only come from older files.
                datapoint.QualityResult = br.ReadBoolean() ? Legacy.QualityResult.Pass : Legacy.QualityResult.Fail;
            }

            // These two booleans exist in every version and are consumed only to keep the reader
            // aligned.
            br.ReadBoolean(); // IsExcludedFromObservationCount, ignored
            br.ReadBoolean(); // HasWarnings, ignored

            // Versions below 8 skip four doubles. Versions 8 and 9 skip one double, and version 10
            // and later skip one single.
            if (fileVersion < 8)
            {
                br.ReadDouble(); // ControlDeviation, ignored
                br.ReadDouble(); // DetectionLimitOffset, ignored
                br.ReadDouble(); // ObservationCountRatio, ignored
                br.ReadDouble(); // ControlDeviationScore, ignored
            }
            else
            {
                if (fileVersion < 10)
                {
                    br.ReadDouble(); // ControlDeviation, ignored
                }
                else
                {
                    br.ReadSingle(); // ControlDeviation, ignored
                }
            }

            // The failure reason exists only from version 5 on; for versions 1 to 4 FailedReason
            // is left unchanged.
            if (fileVersion > 4)
            {
                datapoint.FailedReason = br.ReadString();
            }

            // Only versions 18 and higher carry this trailing boolean, which is skipped.
            if (fileVersion > 17)
            {
                br.ReadBoolean(); // TC relative error. Below LoD
            }
        }
    }

    internal static class OAFFileExtensions
    {
        /// <summary>
        /// Maximum number of characters kept from a legacy audit reason.
        /// </summary>
        const int AuditMaxCharLimit = 1000;

        /// <summary>
        /// Builds the project from defaults, then overwrites each field that has a source value.
        /// Every field that is truncated, removed or renamed sets modified and adds a line to
        /// migrationSteps. Those lines end up in the reason of the final migration audit entry.
        /// </summary>
        internal static Dto.Project Into(this OAFFile oafFile)
        {
            // Starts empty; it is replaced by the converted audit list near the end.
            var history = new Dto.History
            {
                AuditItems = Array.Empty<Dto.AuditItem>()
            };
            // Name and NormalizationMethod here are placeholders that are always overwritten
            // below. Id is new on every call, so converting the same file twice gives two
            // different ids.
            var project = new Dto.Project
            {
                Id = ProjectId.New(),
                Name = new ProjectName("No Name Provided"),
                ProductType = oafFile.ProductType.Into(),
                NormalizationMethod = NormalizationMethod.PlateControlNormalized,
                ReportInformation = new Dto.ReportInformation(),
                Migration202Verified = true,
                History = history
            };

            // This header is the audit reason even when nothing was modified; the step list is
            // appended to it only when modified is true.
            string migrationHeader = "Migration: From project file in old version to file version 2, by application version " + AppInfo.SoftwareVersion;
            bool modified = false;

            var migrationSteps = new StringBuilder();
            migrationSteps.Append(NewLine);
            migrationSteps.Append("Migration steps:");

            // A null, empty or whitespace-only source leaves the field at its default on the new
            // ReportInformation, and nothing is logged.
            if (!string.IsNullOrWhiteSpace(oafFile.Comment))
            {
                // The source is cut to at most 5000 characters before validation. A 6000-character
                // comment that is valid after cutting is kept as its first 5000 characters. If the
                // cut text is invalid, the field becomes null.
                project.ReportInformation.Comment = Notes.IsInvalid(oafFile.Comment[..(oafFile.Comment.Length > 5000 ? 5000 : oafFile.Comment.Length)], out _)
                    ? null
                    : new Notes(oafFile.Comment[..(oafFile.Comment.Length > 5000 ? 5000 : oafFile.Comment.Length)]);

                // Truncation is logged with the old and new values whenever the source is longer
                // than 5000. If the cut text is also invalid, the removal step below is logged as
                // well, and the new value is then empty.
                if (oafFile.Comment.Length > 5000)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Internal Notes was truncated, max size " + 5000 + " size in old format " + oafFile.Comment.Length );
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append($"Old value: '{oafFile.Comment}'");
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append($"New value: '{project.ReportInformation.Comment}'");
                }
                if (project.ReportInformation.Comment is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Internal Notes was not valid and was removed");
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append($"Old value: '{oafFile.Comment}'");
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.AnalysisLabEmail))
            {
                // Email fields are cut to 254 characters before validation. A 300-character
                // address whose first 254 characters pass validation is kept, and nothing is
                // logged for it.
                project.ReportInformation.AnalysisLabEmail = Email.IsInvalid(oafFile.AnalysisLabEmail[..(oafFile.AnalysisLabEmail.Length > 254 ? 254 : oafFile.AnalysisLabEmail.Length)], out _)
                    ? null
                    : new Email(oafFile.AnalysisLabEmail[..(oafFile.AnalysisLabEmail.Length > 254 ? 254 : oafFile.AnalysisLabEmail.Length)]);

                // The size message is written only when the cut value also failed validation.
                // Short invalid addresses fall through to the plain removal message.
                if (project.ReportInformation.AnalysisLabEmail is null && oafFile.AnalysisLabEmail.Length > 254)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Analysis Lab Email was to large and was removed, max size " + 254 + " size in old format " + oafFile.AnalysisLabEmail.Length);
                }
                else if (project.ReportInformation.AnalysisLabEmail is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Analysis Lab Email was not valid and was removed");
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.BusinessDeveloperManagerEmail))
            {
                project.ReportInformation.BusinessDevelopmentManagerEmail = Email.IsInvalid(oafFile.BusinessDeveloperManagerEmail[..(oafFile.BusinessDeveloperManagerEmail.Length > 254 ? 254 : oafFile.BusinessDeveloperManagerEmail.Length)], out _)
                    ? null
                    : new Email(oafFile.BusinessDeveloperManagerEmail[..(oafFile.BusinessDeveloperManagerEmail.Length > 254 ? 254 : oafFile.BusinessDeveloperManagerEmail.Length)]);

                if (project.ReportInformation.BusinessDevelopmentManagerEmail is null && oafFile.BusinessDeveloperManagerEmail.Length > 254)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Business Development Manager Email was to large and was removed, max size " + 254 + " size in old format " + oafFile.BusinessDeveloperManagerEmail.Length);
                }
                else if (project.ReportInformation.BusinessDevelopmentManagerEmail is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Business Development Manager Email was not valid and was removed");
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.CustomerEmail))
            {
                project.ReportInformation.CustomerEmail = Email.IsInvalid(oafFile.CustomerEmail[..(oafFile.CustomerEmail.Length > 254 ? 254 : oafFile.CustomerEmail.Length)], out _)
                    ? null
                    : new Email(oafFile.CustomerEmail[..(oafFile.CustomerEmail.Length > 254 ? 254 : oafFile.CustomerEmail.Length)]);

                if (project.ReportInformation.CustomerEmail is null && oafFile.CustomerEmail.Length > 254)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Customer Information Email was to large and was removed, max size " + 254 + " size in old format " + oafFile.CustomerEmail.Length);
                }
                else if (project.ReportInformation.CustomerEmail is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Customer Information Email was not valid and was removed");
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.Reviewer))
            {
                // Name-type fields follow the same pattern as the emails, with a 100-character
                // limit.
                project.ReportInformation.Reviewer = Name.IsInvalid(oafFile.Reviewer[..(oafFile.Reviewer.Length > 100 ? 100 : oafFile.Reviewer.Length)], out _)
                    ? null
                    : new Name(oafFile.Reviewer[..(oafFile.Reviewer.Length > 100 ? 100 : oafFile.Reviewer.Length)]);

                // This "truncated" step is written only when the field ended up null, meaning the
                // cut text also failed validation. A long name that passes after cutting is kept
                // with no step logged.
                if (project.ReportInformation.Reviewer is null && oafFile.Reviewer.Length > 100)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* QC Reviewer was truncated, max size " + 100 + " size in old format " + oafFile.Reviewer.Length);
                }
                else if (project.ReportInformation.Reviewer is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* QC Reviewer was not valid and was removed");
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.PerformedBy))
            {
                project.ReportInformation.PerformedBy = Name.IsInvalid(oafFile.PerformedBy[..(oafFile.PerformedBy.Length > 100 ? 100 : oafFile.PerformedBy.Length)], out _)
                    ? null
                    : new Name(oafFile.PerformedBy[..(oafFile.PerformedBy.Length > 100 ? 100 : oafFile.PerformedBy.Length)]);

                if (project.ReportInformation.PerformedBy is null && oafFile.PerformedBy.Length > 100)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* QC Performed By was truncated, max size " + 100 + " size in old format " + oafFile.PerformedBy.Length);
                }
                else if (project.ReportInformation.PerformedBy is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* QC Performed By was not valid and was removed");
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.AnalysisLabName))
            {
                project.ReportInformation.AnalysisLabName = Name.IsInvalid(oafFile.AnalysisLabName[..(oafFile.AnalysisLabName.Length > 100 ? 100 : oafFile.AnalysisLabName.Length)], out _)
                    ? null
                    : new Name(oafFile.AnalysisLabName[..(oafFile.AnalysisLabName.Length > 100 ? 100 : oafFile.AnalysisLabName.Length)]);

                if (project.ReportInformation.AnalysisLabName is null && oafFile.AnalysisLabName.Length > 100)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Analysis Lab Name was truncated, max size " + 100 + " size in old format " + oafFile.AnalysisLabName.Length);
                }
                else if (project.ReportInformation.AnalysisLabName is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Analysis Lab Name was not valid and was removed");
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.BusinessDeveloperManagerName))
            {
                project.ReportInformation.BusinessDevelopmentManagerName = Name.IsInvalid(oafFile.BusinessDeveloperManagerName[..(oafFile.BusinessDeveloperManagerName.Length > 100 ? 100 : oafFile.BusinessDeveloperManagerName.Length)], out _)
                    ? null
                    : new Name(oafFile.BusinessDeveloperManagerName[..(oafFile.BusinessDeveloperManagerName.Length > 100 ? 100 : oafFile.BusinessDeveloperManagerName.Length)]);

                if (project.ReportInformation.BusinessDevelopmentManagerName is null && oafFile.BusinessDeveloperManagerName.Length > 100)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Business Development Manager Name was truncated, max size" + 100 + " size in old format " + oafFile.BusinessDeveloperManagerName.Length);
                }
                else if (project.ReportInformation.BusinessDevelopmentManagerName is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Business Development Manager Name was not valid and was removed");
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.CustomerName))
            {
                project.ReportInformation.CustomerName = Name.IsInvalid(oafFile.CustomerName[..(oafFile.CustomerName.Length > 100 ? 100 : oafFile.CustomerName.Length)], out _)
                    ? null
                    : new Name(oafFile.CustomerName[..(oafFile.CustomerName.Length > 100 ? 100 : oafFile.CustomerName.Length)]);

                if (project.ReportInformation.CustomerName is null && oafFile.CustomerName.Length > 100)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Customer Information Name was truncated, max size" + 100 + " size in old format " + oafFile.CustomerName.Length);
                }
                else if (project.ReportInformation.CustomerName is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Customer Information Name was not valid and was removed");
                }
            }
            // Unlike the other fields there is no whitespace check here. The raw name goes
            // straight to validation, and an invalid name is replaced by the output of
            // MakeSafeProjectName.
            if (ProjectName.IsInvalid(oafFile.Name, out _))
            {
                string newName = ProjectName.MakeSafeProjectName(oafFile.Name);
                project.Name = new ProjectName(newName);

                modified = true;
                migrationSteps.Append(NewLine);
                migrationSteps.Append("* Project Name was migrated. See manual for project name migration rules.");
            }
            else
            {
                project.Name = new ProjectName(oafFile.Name);
            }
            // The sample matrix is stored on the project rather than on ReportInformation. Invalid
            // and too-long are logged independently: a 150-character value that is invalid after
            // cutting produces two steps.
            if (!string.IsNullOrWhiteSpace(oafFile.SampleMatrix))
            {
                if (!SampleMatrix.IsInvalid(oafFile.SampleMatrix[..(oafFile.SampleMatrix.Length > 100 ? 100 : oafFile.SampleMatrix.Length)], out _))
                {
                    project.SampleMatrix = new SampleMatrix(oafFile.SampleMatrix[..(oafFile.SampleMatrix.Length > 100 ? 100 : oafFile.SampleMatrix.Length)]);
                }
                else
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Sample Matrix was not valid and was removed");
                }
                // Logged whenever the source exceeds 100 characters, whether or not the cut value
                // was kept.
                if (oafFile.SampleMatrix.Length > 100)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* Sample Matrix was truncated, max size" + 100 + " size in old format " + oafFile.SampleMatrix.Length);
                }
            }
            if (!string.IsNullOrWhiteSpace(oafFile.ReportComment))
            {
                // Handled the same way as the internal notes above: cut to 5000, and set to null
                // when the cut text is invalid.
                project.ReportInformation.ReportComment = Notes.IsInvalid(oafFile.ReportComment[..(oafFile.ReportComment.Length > 5000 ? 5000 : oafFile.ReportComment.Length)], out _)
                    ? null
                    : new Notes(oafFile.ReportComment[..(oafFile.ReportComment.Length > 5000 ? 5000 : oafFile.ReportComment.Length)]);

                if (oafFile.ReportComment.Length > 5000)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* QC Notes was truncated, max size" + 5000 + " size in old format " + oafFile.ReportComment.Length );
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append($"Old value: '{oafFile.ReportComment}'");
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append($"New value: '{project.ReportInformation.ReportComment}'");
                }
                if (project.ReportInformation.ReportComment is null)
                {
                    modified = true;
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append("* QC Notes was not valid and was removed");
                    migrationSteps.Append(NewLine);
                    migrationSteps.Append($"Old value: '{oafFile.ReportComment}'");
                }
            }

            // With no corrections, the reason is just the header line.
            if (modified)
            {
                migrationHeader += migrationSteps.ToString();
            }

            // The migration entry records the current UTC time and the current user. The legacy
            // entries keep the timestamps stored in the file.
            var migrationAuditEntry = new Dto.AuditItem()
            {
                Timestamp = DateTime.UtcNow,
                UserId = User.CurrentUser.Id,
                Username = User.CurrentUser.Name,
                Reason = migrationHeader,
                AuditAction = AuditAction.Migration,
                SoftwareVersion = AppInfo.SoftwareVersion,
                PanelDataArchiveFileNames = []
            };

            // Legacy entries come first, in file order, and the migration entry is appended last.
            var oafFileAudits = GetOafFileAudits(oafFile);

            oafFileAudits.Add(migrationAuditEntry);
            project.History.AuditItems = oafFileAudits;

            // The normalization method depends only on the plates. A plate with an unmapped method
            // throws here, after all other fields have been converted.
            project.UpdateNormalizationMethod(oafFile);

            return project;
        }

        /// <summary>
        /// Null or empty gives an empty string. A 1500-character input returns its first 1000
        /// characters, and a 999-character input is returned unchanged.
        /// </summary>
        private static string TruncateToLimit(string input)
        {
            if (string.IsNullOrEmpty(input)) return string.Empty;
            return input.Length > AuditMaxCharLimit ? input[..AuditMaxCharLimit] : input;
        }

        /// <summary>
        /// Each legacy item produces one entry. An item whose reason exceeds the limit produces a
        /// second Migration entry with the same timestamp and user, so three items with one long
        /// reason give four entries.
        /// </summary>
        private static List<Dto.AuditItem> GetOafFileAudits(OAFFile oafFile)
        {
            var results = new List<Dto.AuditItem>();
            foreach (var auditItem in oafFile.OAFAuditItems)
            {
                // A null reason is treated as empty, so it is never marked as truncated.
                string originalReason = auditItem.AuditReason ?? string.Empty;
                string truncatedReason = TruncateToLimit(originalReason);
                // A missing user gives empty id and name strings. A truncated reason gets a "(*) "
                // prefix, so it can reach 1004 characters.
                results.Add(new Dto.AuditItem()
                {
                    Timestamp = auditItem.TimeStamp,
                    UserId = auditItem.User?.SID ?? "",
                    Username = auditItem.User?.UserName ?? "",
                    Reason = originalReason.Length > AuditMaxCharLimit ? $"(*) {truncatedReason}" : truncatedReason,
                    AuditAction = AuditAction.Unknown,
                    SoftwareVersion = "Unknown",
                    PanelDataArchiveFileNames = []
                });
                // The note entry follows the entry it refers to, so the two stay next to each
                // other in the history.
                if (originalReason.Length > AuditMaxCharLimit)
                {
                    results.Add(new Dto.AuditItem()
                    {
                        Timestamp = auditItem.TimeStamp,
                        UserId = auditItem.User?.SID ?? "",
                        Username = auditItem.User?.UserName ?? "",
                        Reason = $"***Audit:(*) action/event text truncated during migration due to exceeding {AuditMaxCharLimit} characters.***",
                        AuditAction = AuditAction.Migration,
                        SoftwareVersion = "Unknown",
                        PanelDataArchiveFileNames = []
                    });
                }
            }
            return results;
        }

        /// <summary>
        /// The project gets PlateControlNormalized if any plate maps to it. It gets IntensityNormalized only when no
        /// plate maps to PlateControlNormalized.
        /// </summary>
        private static void UpdateNormalizationMethod(this Dto.Project project, OAFFile oafFile)
        {
            // Duplicate methods collapse through Distinct. With no plates the list is empty, so
            // the project gets IntensityNormalized.
            List<NormalizationMethod> normalizationMethods = [.. oafFile.Plates.Select(x => x.NormalisationMethod.Into()).Distinct()];
            project.NormalizationMethod = normalizationMethods.Contains(NormalizationMethod.PlateControlNormalized) ? NormalizationMethod.PlateControlNormalized : NormalizationMethod.IntensityNormalized;
        }
    }

}
