/*
 * Static helpers that check for an .xlsx extension, detect and test password protection through
 * OpenXmlDocument, list sheet names and stream worksheets as tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Extensions.Logging;
using Cydevex.Documents.OpenXml;
using Cydevex.Documents.Xlsx.Extensions;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Logging;

namespace Cydevex.Documents.Xlsx;

public static partial class XlsxApi
{
	private static readonly Microsoft.Extensions.Logging.ILogger Logger = LogManager.CreateLogger(nameof(XlsxApi));

	public static bool IsSupported(string path)
	{
		var extension = System.IO.Path.GetExtension(path);
		return StringComparer.InvariantCultureIgnoreCase.Equals(extension, ".xlsx");
	}

	public static bool IsEncrypted(string path)
	{
		try
		{
			// A compound file container counts as encrypted; any exception is logged at debug
			// level and reported as not encrypted.
			return OpenXmlDocument.IsOleCfs(path);
		}
		catch (Exception e)
		{
			Logger.OnDebug()?.LogDebug(e, "{0}", CallerInfo.Here());
			return false;
		}
	}

	public static bool VerifyPassword(string path, string password)
	{
		try
		{
			if (OpenXmlDocument.IsOleCfs(path))
			{
				return OpenXmlDocument.VerifyPassword(path, password);
			}
			// A plain package has no password to check, so it returns false, as do errors.
			return false;
		}
		catch (Exception e)
		{
			Logger.OnError()?.LogError(e, "{0}", CallerInfo.Here());
			return false;
		}
	}

	public static string[] GetSheetNames(this SpreadsheetDocument document) =>
		document.GetSheetInfo().Select(x => x.Name ?? "").ToArray();

	public static IEnumerable<ObservableTable> GetTables(this XLWorkbook workbook)
	{
		// Each worksheet is converted only as the caller enumerates, so the workbook must stay
		// open until enumeration ends.
		foreach (var worksheet in workbook.Worksheets)
		{
			var table = worksheet.ToObservableTable();
			yield return table;
		}
	}
}
