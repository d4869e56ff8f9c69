/*
 * Converts a stored project between its protobuf message form and its domain DTO form, in both
 * directions, through extension methods all named Into and told apart by parameter type. Each
 * top-level Project conversion calls the smaller ones for report information, plate layouts, wells
 * and audit items. Reading turns message strings into typed wrappers and parses enums by name.
 * Writing turns wrappers and enums back into strings through Value or ToString. Empty optional
 * text in the message leaves the DTO property unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Storage.Dto;
using Lorlemex.Signature.Storage.Proto;

namespace Lorlemex.Signature.Storage;

internal static class ProjectConverters
{
	/// <summary>
	/// Guid.Parse throws FormatException on a malformed Id, and Enum.Parse throws ArgumentException
	/// on an unknown name, so one bad field fails the whole project. The true argument makes name
	/// matching ignore case.
	/// </summary>
	internal static Dto.Project Into(this Proto.Project project)
	{
		var historyDto = new History
		{
			AuditItems = project.AuditItems.Select(x => x.Into()).ToList()
		};

		var projectDto = new Dto.Project
		{
			Id = new ProjectId(Guid.Parse(project.Id)),
			Version = project.Version,
			Name = new ProjectName(project.Name),
			ProductType = System.Enum.Parse<ProductType>(project.ProductType, true),
			NormalizationMethod = System.Enum.Parse<NormalizationMethod>(project.NormalizationMethod, true),
			History = historyDto,
			ReportInformation = project.ReportInformation.Into(),
			Migration202Verified = project.Migration202Verified,
			PlateLayouts = project.PlateLayouts.Select(x => x.Into()).ToList(),
			PlateChecksums = project.PlateChecksums.ToDictionary(x => new RunUnitId(Guid.Parse(x.Key)), x => x.Value),
			SelectedPanels = project.SelectedPanels.ToDictionary(x => new PanelId(x.Key), x => new PanelVersion(x.Value))
		};


		// A protobuf string field reads as empty when it was never set, so empty is treated as
		// absent and SampleMatrix keeps its default.
		if (!string.IsNullOrEmpty(project.SampleMatrix)) { projectDto.SampleMatrix = new SampleMatrix(project.SampleMatrix); }

		return projectDto;
	}

	/// <summary>
	/// AnalysisReportGenerated is a message field that is null when unset, hence the
	/// null-conditional. Each text field gets a wrapper only when non-empty, so an empty string
	/// never becomes a wrapper around "".
	/// </summary>
	private static Dto.ReportInformation Into(this Proto.ReportInformation reportInformation)
	{
		var dtoPublish = new Dto.ReportInformation
		{
			AnalysisReportGenerated = reportInformation.AnalysisReportGenerated?.ToDateTime()
		};
		
		if (!string.IsNullOrEmpty(reportInformation.Comment)) { dtoPublish.Comment = new Notes(reportInformation.Comment); }
		if (!string.IsNullOrEmpty(reportInformation.PerformedBy)) { dtoPublish.PerformedBy = new Name(reportInformation.PerformedBy); }
		if (!string.IsNullOrEmpty(reportInformation.Reviewer)) { dtoPublish.Reviewer = new Name(reportInformation.Reviewer); }
		if (!string.IsNullOrEmpty(reportInformation.AnalysisLabEmail)) { dtoPublish.AnalysisLabEmail = new Email(reportInformation.AnalysisLabEmail); }
		if (!string.IsNullOrEmpty(reportInformation.AnalysisLabName)) { dtoPublish.AnalysisLabName = new Name(reportInformation.AnalysisLabName); }
		if (!string.IsNullOrEmpty(reportInformation.BusinessDevelopmentManagerEmail)) { dtoPublish.BusinessDevelopmentManagerEmail = new Email(reportInformation.BusinessDevelopmentManagerEmail); }
		if (!string.IsNullOrEmpty(reportInformation.BusinessDevelopmentManagerName)) { dtoPublish.BusinessDevelopmentManagerName = new Name(reportInformation.BusinessDevelopmentManagerName); }
		if (!string.IsNullOrEmpty(reportInformation.CustomerEmail)) { dtoPublish.CustomerEmail = new Email(reportInformation.CustomerEmail); }
		if (!string.IsNullOrEmpty(reportInformation.CustomerName)) { dtoPublish.CustomerName = new Name(reportInformation.CustomerName); }
		if (!string.IsNullOrEmpty(reportInformation.ReportComment)) { dtoPublish.ReportComment = new Notes(reportInformation.ReportComment); }

		return dtoPublish;
	}

	private static Common.PlateLayout Into(this Proto.PlateLayout plateLayout)
	{
		return new Common.PlateLayout
		{
			PlateId = new PlateId(plateLayout.PlateId),
			CustomAnnotations = plateLayout.CustomAnnotations.ToList(),
			Wells = plateLayout.Wells.Select(x => x.Into()).ToList()
		};
	}

	private static Common.Well Into(this Proto.Well well)
	{
		return new Common.Well
		{
			SampleId = new SampleId(well.SampleId),
			SampleType = System.Enum.Parse<SampleType>(well.SampleType, true),
			WellIndex = new WellIndex(well.WellIndex),
			SampleAnnotations = well.CustomAnnotations.ToDictionary(x => x.Key, x => x.Value)
		};
	}

	private static Dto.AuditItem Into(this Proto.AuditItem auditItem)
	{
		return new Dto.AuditItem
		{
			Timestamp = auditItem.Timestamp.ToDateTime(),
			UserId = auditItem.UserId,
			Username = auditItem.Username,
			Reason = auditItem.Reason,
			AuditAction = (Common.AuditAction)auditItem.AuditAction,
			SoftwareVersion = auditItem.SoftwareVersion,
			PanelDataArchiveFileNames = auditItem.PanelArchiveFileNames.ToList()
		};
	}

	/// <summary>
	/// Repeated and map fields of a protobuf message have no setters. They are filled after
	/// construction with AddRange and Add.
	/// </summary>
	internal static Proto.Project Into(this Dto.Project project)
	{
		var protoProject = new Proto.Project
		{
			Id = project.Id.ToString(),
			Version = project.Version,
			Name = project.Name.Value,
			ProductType = project.ProductType.ToString(),
			SampleMatrix = project.SampleMatrix.ToString(),
			NormalizationMethod = project.NormalizationMethod.ToString(),
			Migration202Verified = project.Migration202Verified,
			ReportInformation = project.ReportInformation.Into()
		};
		protoProject.PlateLayouts.AddRange(project.PlateLayouts.Select(x => x.Into()));

		// Panel keys are written from the wrapper's Value, which the reading direction wraps again
		// unchanged. Run-unit keys go through ToString, which the reading direction must be able
		// to parse as a GUID.
		foreach (var (panelId, panelVersion) in project.SelectedPanels)
		{
			protoProject.SelectedPanels.Add(panelId.Value, panelVersion.Value);
		}

		foreach (var (runUnitId, checksum) in project.PlateChecksums)
		{
			protoProject.PlateChecksums.Add(runUnitId.ToString(), checksum);
		}

		protoProject.AuditItems.AddRange(project.History.AuditItems.Select(x => x.Into()));
		
		return protoProject;
	}

	/// <summary>
	/// A null report time stays null, which leaves the message field unset and reads back as null.
	/// </summary>
	private static Proto.ReportInformation Into(this Dto.ReportInformation reportInformation)
	{
		return new Proto.ReportInformation
		{
			AnalysisReportGenerated = reportInformation.AnalysisReportGenerated == null
				? null
				: Timestamp.FromDateTimeOffset((DateTimeOffset)reportInformation.AnalysisReportGenerated),
			CustomerName = reportInformation.CustomerName.ToString(),
			CustomerEmail = reportInformation.CustomerEmail.ToString(),
			BusinessDevelopmentManagerName = reportInformation.BusinessDevelopmentManagerName.ToString(),
			BusinessDevelopmentManagerEmail = reportInformation.BusinessDevelopmentManagerEmail.ToString(),
			AnalysisLabName = reportInformation.AnalysisLabName.ToString(),
			AnalysisLabEmail = reportInformation.AnalysisLabEmail.ToString(),
			PerformedBy = reportInformation.PerformedBy.ToString(),
			Reviewer = reportInformation.Reviewer.ToString(),
			ReportComment = reportInformation.ReportComment.ToString(),
			Comment = reportInformation.Comment.ToString()
		};
	}

	private static Proto.PlateLayout Into(this Common.PlateLayout plateLayout)
	{
		var protoPlateLayout = new Proto.PlateLayout
		{
			PlateId = plateLayout.PlateId.Value
		};
		protoPlateLayout.CustomAnnotations.AddRange(plateLayout.CustomAnnotations);
		protoPlateLayout.Wells.AddRange(plateLayout.Wells.Select(x => x.Into()));

		return protoPlateLayout;
	}

	private static Proto.Well Into(this Common.Well well)
	{
		var protoWell = new Proto.Well
		{
			SampleId = well.SampleId.Value,
			SampleType = well.SampleType.ToString(),
			WellIndex = well.WellIndex.Value
		};

		foreach (var (key, value) in well.SampleAnnotations)
		{
			protoWell.CustomAnnotations.Add(key, value);
		}

		return protoWell;
	}

	private static Proto.AuditItem Into(this Dto.AuditItem auditItem)
	{
		return new Proto.AuditItem
		{
			Timestamp = Timestamp.FromDateTimeOffset((DateTimeOffset)auditItem.Timestamp),
			UserId = auditItem.UserId,
			Username = auditItem.Username,
			Reason = auditItem.Reason,
			AuditAction = (int)auditItem.AuditAction,
			SoftwareVersion = auditItem.SoftwareVersion,
			PanelArchiveFileNames = { auditItem.PanelDataArchiveFileNames ?? new List<string>() }
		};
	}
}
