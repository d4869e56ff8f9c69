/*
 * Builds the workspace grid models: a Spreadsheet with one row per non-control sample across all
 * plates, and a LOD table of per-assay limits. Each sample adds a plate header, a row header and a
 * data row at the same list index with the same RowId, which keeps the three lists aligned. Column
 * headers and LOD values are taken from the first plate only. QC state comes from each plate's
 * manual QC state and its QcResult.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Models.Workspace;
using LodEntry = Lorlemex.Signature.Desktop.Models.Workspace.LodEntry;
using LodRow = Lorlemex.Signature.Desktop.Models.Workspace.LodRow;

namespace Lorlemex.Signature.Desktop.QCViewConverters.Workspace
{
	public static class Converter
	{
		/// <summary>
		/// An empty plate list returns Spreadsheet.Empty before plates.First() is reached.
		/// </summary>
		public static Spreadsheet ToSpreadsheet(this List<Plate> plates, List<Assay> assays, DisplayType displayType, SelectionType selectionType, SampleTypeOption? selectedSampleType = null)
		{
			if (plates.Count == 0)
				return Spreadsheet.Empty();

			List<PlateHeader> allPlateHeaders = new();
			List<Row> allRows = new();
			List<RowHeader> allRowHeaders = new();
			// Create all plate headers and all rows
			foreach (var plate in plates)
			{
				ManualQcState manualQcState = plate.GetManualQcState(true);
				QcResult result = plate.QcResult;

				IEnumerable<Sample> enumerablePlate;
				// A null selectedSampleType keeps every sample. Otherwise only samples whose Type
				// is in its SampleTypes are kept, still in column order.
				if (selectedSampleType == null)
				{
					// Select all samples
					enumerablePlate = Helper.SortByColumn(plate);
				}
				else
				{
					// Select the selected sample types
					enumerablePlate = Helper.SortByColumn(plate).Where(s => selectedSampleType.SampleTypes.Contains(s.Type));
				}

				foreach (var sample in enumerablePlate)
				{
					// Ignore Plate controls
					if (sample.Type == SampleType.Ipc)
						continue;

					var plateHeader = sample.ToPlateHeader(plate.PlateId);

					// Flags are cast to long and must exceed 1 to count, so a value of 0 or 1
					// never marks the sample.
					var isSampleWarned = (long)result.SampleQcWarn[sample] > 1;

					var isSampleManualFailed = manualQcState.IsSampleFailed(sample.WellIndex);
					// Manual failure takes precedence, so a manually failed sample is never also
					// shown as auto-failed.
					var isSampleAutoFailed = (long)result.SampleQcFail[sample] > 1 && !isSampleManualFailed;
					var rowHeader = sample.ToRowHeader(plate.PlateId, isSampleAutoFailed, isSampleManualFailed, isSampleWarned);

					var list = new List<DataCell>();
					foreach (var dataPoint in sample.GetAllDataPoints(false))
					{
						bool isManualFailed = manualQcState.IsDataPointFailed(sample.WellIndex, dataPoint.Assay.LorlemexId);
						WellIndex wellIndex = sample.WellIndex;
						PlateId plateId = plate.PlateId;
                        DataCell dataCell = dataPoint.ToDataCell(isManualFailed, wellIndex, plateId);

                        dataCell.SetData(displayType);
						list.Add(dataCell);
					}
					var row = new Row()
					{
						RowId = new RowId
						{
							PlateId = plate.PlateId,
							WellIndex = sample.WellIndex
						},
						DataCells = new ObservableCollection<DataCell>(list)
					};

					allPlateHeaders.Add(plateHeader);
					allRowHeaders.Add(rowHeader);
					allRows.Add(row);
				}
			}
			// Column header QC states come from the first plate alone.
			var columnHeaders = assays.ToColumnHeaders(plates.First(), selectionType);

			return new Spreadsheet
			{
				PlateHeaders = allPlateHeaders,
				Rows = allRows,
				RowHeaders = allRowHeaders,
				ColumnHeaders = columnHeaders
			};
		}

		/// <summary>
		/// Uses the same rules as the row headers for each assay: a flag must exceed 1 to count,
		/// and manual failure overrides auto failure. ToggleAvailability then adjusts each header
		/// for the selection type.
		/// </summary>
		private static List<ColumnHeader> ToColumnHeaders(this List<Assay> assays, Plate plate, SelectionType selectionType)
		{
			ManualQcState manualQcState = plate.GetManualQcState(true);
			QcResult result = plate.QcResult;

			var columnHeaders = new List<ColumnHeader>();
			foreach (var assay in assays)
			{
				var isManualFailed = manualQcState.IsAssayFailed(assay.LorlemexId);
				bool isAutoFailed = (long)result.AssayQcFail[assay.LorlemexId] > 1 && !isManualFailed;

				var columnHeader = new ColumnHeader()
				{
					Assay = assay,
					IsManualFailed = isManualFailed,
					IsAutoFailed = isAutoFailed,
					IsWarned = (long)result.AssayQcWarn[assay.LorlemexId] > 1,
				};
				columnHeader.ToggleAvailability(selectionType);
				columnHeaders.Add(columnHeader);
			}
			return columnHeaders;
		}

		private static PlateHeader ToPlateHeader(this Sample sample, PlateId platedId) =>
			new()
			{
				PlateName = platedId.Value,
				RowId = new RowId
				{
					PlateId = platedId,
					WellIndex = sample.WellIndex
				}
			};

		private static RowHeader ToRowHeader(this Sample sample, PlateId platedId, bool isSampleAutoFailed, bool isSampleManualFailed, bool isSampleWarned) =>
			new()
			{
				SampleName = sample.SampleId.Value,
				SampleType = sample.Type,
				IsAutoFailed = isSampleAutoFailed,
				IsManualFailed = isSampleManualFailed,
				IsWarned = isSampleWarned,
				RowId = new RowId
				{
					PlateId = platedId,
					WellIndex = sample.WellIndex
				},
				IndexType = sample.GetIndexType()
			};

		/// <summary>
		/// All three display strings are filled whatever the display type. Unlike the headers,
		/// IsAutoFailed here is not cleared by a manual failure. dp.Assay is cast to Assay to read
		/// its limits and its InternalControl flag.
		/// </summary>
		private static DataCell ToDataCell(this DataPoint dp, bool isManualFailed, WellIndex wellIndex, PlateId plateId) =>
			new()
			{
				Ct = Helper.CtToDisplay(dp),
				Npx = Helper.ToDisplayValue(dp.NpxValue),
				Quant = Helper.ToDisplayValue(dp.QuantifiedValue),
				IsManualFailed = isManualFailed,
				IsAutoFailed = Helper.IsAutoFailed(dp),
				IsMissing = Helper.IsMissing(dp),							   // NaN
				IsBelowLod = Helper.LessThanLod(dp),
				IsOutsideLoq = Helper.OutsideLoq(dp, (Assay)dp.Assay),
				IsInternalControl = ((Assay)dp.Assay).InternalControl,
				Id = new DataPointId()
				{
					LorlemexId = dp.Assay.LorlemexId,
					RowId = new RowId
					{
						WellIndex = wellIndex,
						PlateId = plateId
					}
				}
			};

		/// <summary>
		/// Pairs each row header's plate and well, keeping input order.
		/// </summary>
		public static List<(PlateId platedId, WellIndex wellIndex)> ToRowIds(this IEnumerable<RowHeader> samples) =>
			samples.Select(s => (s.RowId.PlateId, s.RowId.WellIndex)).ToList();

		public static List<LorlemexId> ToLorlemexIds(this IEnumerable<ColumnHeader> assays) =>
			assays.Select(a => a.Assay.LorlemexId).ToList();

		/// <summary>
		/// NpxValue gives one LOD row. Quantified gives LLOQ, ULOQ, LQL and LOD rows, in that
		/// order. Any other type, such as CtValue, gives a table with no rows. Row headers are
		/// derived from the rows, so the two lists match by index.
		/// </summary>
		public static LodTable ToLodTable(this List<Plate> plates, List<Assay> assays, DisplayType displayType)
		{
			// Empty lod table
			if (plates.Count == 0)
				return LodTable.Empty();

			LodData lodData = GetLodData(plates.First(), assays);

			var rowList = new List<LodRow>();
			switch (displayType)
			{
				case DisplayType.NpxValue:
					rowList.Add(new LodRow { LodType = LodType.LodNpx, DataCells = lodData.LodsNpx });
					break;
				case DisplayType.Quantified:
					rowList.Add(new LodRow { LodType = LodType.Lloq, DataCells = lodData.Lloqs });
					rowList.Add(new LodRow { LodType = LodType.Uloq, DataCells = lodData.Uloqs });
					rowList.Add(new LodRow { LodType = LodType.Lql, DataCells = lodData.Lqls });
					rowList.Add(new LodRow { LodType = LodType.LodQuant, DataCells = lodData.LodsQuant });
					break;
			}

			var rowHeaders = rowList.Select(lodRow => new LodRowHeader { LodType = lodRow.LodType.GetDisplayName() }).ToList();

			return new LodTable
			{
				Rows = rowList,
				RowHeaders = rowHeaders
			};
		}

		/// <summary>
		/// Each list holds one entry per assay, in assay order. LLOQ and ULOQ come from the assay
		/// itself, and the rest are looked up in the plate by LorlemexId. LQL and quantified LOD
		/// come back empty when the plate holds none.
		/// </summary>
		private static LodData GetLodData(Plate plate, List<Assay> assays)
		{
			var quantLloqs = assays.Select(assay => assay.QuantifiedLloq.ToDisplayValue()).ToList();
			var quantUloqs = assays.Select(assay => assay.QuantifiedUloq.ToDisplayValue()).ToList();
			var lqls = plate.LqlQuant.Count == 0 ? new() : assays.Select(assay => plate.LqlQuant[assay.LorlemexId].ToDisplayValue()).ToList();
			var lodsNpx = assays.Select(assay => plate.Lod[assay.LorlemexId].ToDisplayValue()).ToList();
			var lodsQuant = plate.LodQuant.Count == 0 ? new() : assays.Select(assay => plate.LodQuant[assay.LorlemexId].ToDisplayValue()).ToList();

			return new LodData
			{
				Lloqs = quantLloqs.ToLodEntries(),
				Uloqs = quantUloqs.ToLodEntries(),
				Lqls = lqls.ToLodEntries(),
				LodsNpx = lodsNpx.ToLodEntries(),
				LodsQuant = lodsQuant.ToLodEntries()
			};
		}

		private static List<LodEntry> ToLodEntries(this List<string> list) =>
			list.Select(data => new LodEntry { Value = data }).ToList();

		/// <summary>
		/// The null! initialisers only silence nullability warnings; GetLodData sets every list
		/// through its initializer.
		/// </summary>
		private class LodData
		{

			public List<LodEntry> Lloqs { get; init; } = null!;
			public List<LodEntry> Uloqs { get; init; } = null!;
			public List<LodEntry> Lqls { get; init; } = null!;
			public List<LodEntry> LodsNpx { get; init; } = null!;
			public List<LodEntry> LodsQuant { get; init; } = null!;
		}
	}
}
