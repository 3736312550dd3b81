using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Obderen.Base.Util.ExportToExcel
{
	public class CreateExcelFile
	{
		/// <summary>
		/// Создание Excel документа из List-а
		/// </summary>
		public static bool CreateExcelDocument<T>(List<T> list, string xlsxFilePath, Dictionary<string, string> headers)
		{
			DataSet ds = new DataSet();
			ds.Tables.Add(ListToDataTable(list));
			return CreateExcelDocument(ds, xlsxFilePath, headers);
		}

		/// <summary>
		/// Преобразование List-а в дата-таблицу
		/// </summary>
		public static DataTable ListToDataTable<T>(List<T> list)
		{
			DataTable dt = new DataTable();

			foreach (PropertyInfo info in typeof(T).GetProperties())
			{
				dt.Columns.Add(new DataColumn(info.Name, GetNullableType(info.PropertyType)));
			}
			foreach (T t in list)
			{
				DataRow row = dt.NewRow();
				foreach (PropertyInfo info in typeof(T).GetProperties())
				{
					if (!IsNullableType(info.PropertyType))
						row[info.Name] = info.GetValue(t, null);
					else
						row[info.Name] = (info.GetValue(t, null) ?? DBNull.Value);
				}
				dt.Rows.Add(row);
			}
			return dt;
		}

		/// <summary>
		/// Преобразовать в nullable-тип
		/// </summary>
		private static Type GetNullableType(Type t)
		{
			Type returnType = t;
			if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
			{
				returnType = Nullable.GetUnderlyingType(t);
			}
			return returnType;
		}

		private static bool IsNullableType(Type type)
		{
			return (type == typeof(string) ||
					type.IsArray ||
					(type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>))));
		}

		/// <summary>
		/// Создание Excel-документа из дата-таблицы
		/// </summary>
		public static bool CreateExcelDocument(DataTable dt, string xlsxFilePath, Dictionary<string, string> headers)
		{
			DataSet ds = new DataSet();
			ds.Tables.Add(dt);
			bool result = CreateExcelDocument(ds, xlsxFilePath, headers);
			ds.Tables.Remove(dt);
			return result;
		}

		/// <summary>
		/// Создание Excel-документа из набора дата-таблиц
		/// </summary>
		public static bool CreateExcelDocument(DataSet ds, string excelFilename, Dictionary<string, string> headers)
		{
			try
			{
				using (SpreadsheetDocument document = SpreadsheetDocument.Create(excelFilename, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
				{
					WriteExcelFile(ds, document, headers);
				}
				Trace.WriteLine("Successfully created: " + excelFilename);
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Failed, exception thrown: " + ex.Message);
				return false;
			}
		}

		private static void WriteExcelFile(DataSet ds, SpreadsheetDocument spreadsheet, Dictionary<string, string> headers)
		{
			//  Create the Excel file contents.  This function is used when creating an Excel file either writing 
			//  to a file, or writing to a MemoryStream.

			spreadsheet.AddWorkbookPart();
			spreadsheet.WorkbookPart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();

			//  The following line prevents crashes in Excel 2010
			spreadsheet.WorkbookPart.Workbook.Append(new BookViews(new WorkbookView()));

			//  If we don't add a "WorkbookStylesPart", OLEDB will refuse to connect to this .xlsx file !
			WorkbookStylesPart workbookStylesPart = spreadsheet.WorkbookPart.AddNewPart<WorkbookStylesPart>("rIdStyles");
			Stylesheet stylesheet = new Stylesheet();
			workbookStylesPart.Stylesheet = stylesheet;

			UInt32 sheetId = 1;
			Sheets sheets = spreadsheet.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());

			foreach (System.Data.DataTable dt in ds.Tables)
			{
				String str_worksheetname = dt.TableName;
				WorksheetPart newworksheetPart = spreadsheet.WorkbookPart.AddNewPart<WorksheetPart>();
				Sheet sheet = new Sheet() { Id = spreadsheet.WorkbookPart.GetIdOfPart(newworksheetPart), SheetId = sheetId, Name = str_worksheetname };
				sheets.Append(sheet);
				WriteDataTableToExcelWorksheet(dt, newworksheetPart, headers);
				sheetId++;
			}

			spreadsheet.WorkbookPart.Workbook.Save();
		}


		private static void WriteDataTableToExcelWorksheet(DataTable dt, WorksheetPart worksheetPart, Dictionary<string, string> headers)
		{
			//  The SheetData object will contain all the data.
			OpenXmlWriter writer = OpenXmlWriter.Create(worksheetPart, Encoding.ASCII);

			writer.WriteStartElement(new DocumentFormat.OpenXml.Spreadsheet.Worksheet());
			writer.WriteStartElement(new SheetData());

			string cellValue = "";
			string cellReference = "";

			int columnCount = dt.Columns.Count;
			bool[] isDoubleColumns = new bool[columnCount];
			bool[] isFormattableNumberColumns = new bool[columnCount];
			bool[] isDateTimeColumns = new bool[columnCount];
			string[] excelColumnNames = new string[columnCount];
			for (int n = 0; n < columnCount; n++)
				excelColumnNames[n] = GetExcelColumnName(n);

			//
			//  Create the Header row in our Excel Worksheet
			//
			UInt32 rowIndex = 1;

			writer.WriteStartElement(new Row { RowIndex = rowIndex });
			for (int colInx = 0; colInx < columnCount; colInx++)
			{
				DataColumn col = dt.Columns[colInx];
				String columnName = col.ColumnName;
				if (headers != null && headers.ContainsKey(columnName))
				{
					columnName = headers[columnName];
				}
				AppendHeaderTextCell(excelColumnNames[colInx] + "1", columnName, writer);
				isDoubleColumns[colInx] = (col.DataType.FullName.StartsWith("System.Int")); // Int32, Int64, etc
				isFormattableNumberColumns[colInx] = (
					col.DataType.FullName == "System.Decimal" || col.DataType.FullName == "System.Double" || col.DataType.FullName == "System.Single");
				isDateTimeColumns[colInx] = (col.DataType.FullName == "System.DateTime");
			}
			writer.WriteEndElement();

			//
			//  Now, step through each row of data in our DataTable...
			//
			double cellDoubleValue;
			CultureInfo usCulture = new System.Globalization.CultureInfo("en-US");
			// numeric cell values must be written out with en-US culture (#.## format)
			// if machine's culture settings are different, the excel file will not open properly

			foreach (DataRow dr in dt.Rows)
			{
				// ...create a new row, and append a set of this row's data to it.
				++rowIndex;
				writer.WriteStartElement(new Row { RowIndex = rowIndex });

				for (int colInx = 0; colInx < columnCount; colInx++)
				{
					cellValue = dr.ItemArray[colInx].ToString();

					// Replace any non-UTF-8 characters.
					cellValue = ReplaceHexadecimalSymbols(cellValue);

					//  Create cell with data
					if (isDoubleColumns[colInx] || isFormattableNumberColumns[colInx])
					{
						//
						//  For numeric cells, make sure our input data IS a number, then write it out to the Excel file.
						//  If this numeric value is NULL, then don't write anything to the Excel file.
						//
						cellDoubleValue = 0.0;
						if (double.TryParse(cellValue, out cellDoubleValue))
						{
							cellValue = cellDoubleValue.ToString(usCulture);
							cellReference = excelColumnNames[colInx] + rowIndex.ToString();
							AppendNumericCell(cellReference, cellValue, writer);
						}
					}
					else if (isDateTimeColumns[colInx])
					{
						//
						//  For date/time values, we need to check whether to parse this as a DateValue data type,
						//  or just as a regular String data type...
						//
						cellReference = excelColumnNames[colInx] + rowIndex.ToString();
						DateTime dateVal;
						if (DateTime.TryParse(cellValue, out dateVal))
						{
							AppendDateCell(cellReference, dateVal, writer);
						}
						else
						{
							AppendTextCell(cellReference, cellValue, writer);
						}
					}
					else
					{
						//
						//  For String data types, just write out the cell (without worrying whether it's null or empty)
						//
						cellReference = excelColumnNames[colInx] + rowIndex.ToString();
						AppendTextCell(cellReference, cellValue, writer);
					}
				}

				writer.WriteEndElement(); // End of Row
			}

			writer.WriteEndElement(); // End of SheetData
			writer.WriteEndElement(); // End of worksheet
			writer.Close();
		}

		private static void AppendHeaderTextCell(string cellReference, string cellStringValue, OpenXmlWriter writer)
		{
			//  Add a new Excel Cell to our Row 
			Cell cell = new Cell() { CellValue = new CellValue(cellStringValue), CellReference = cellReference, DataType = CellValues.String };
			writer.WriteElement(cell);
		}

		private static void AppendTextCell(string cellReference, string cellStringValue, OpenXmlWriter writer)
		{
			//  Add a new Excel Cell to our Row 
			Cell cell = new Cell() { CellValue = new CellValue(cellStringValue), CellReference = cellReference, DataType = CellValues.String };
			writer.WriteElement(cell);
		}

		private static void AppendDateCell(string cellReference, DateTime dateTimeValue, OpenXmlWriter writer)
		{
			// The value of this cell needs to be left as 'General' (or some number type) rather than 'Date'
			// because putting dates into Excel is a complex and low-level process. Set it as a string value
			// for now.
			string stringValue = dateTimeValue.ToShortDateString();

			Cell cell = new Cell() { CellValue = new CellValue(stringValue), CellReference = cellReference, DataType = CellValues.String };
			writer.WriteElement(cell);
		}

		private static void AppendFormulaCell(string cellReference, string cellStringValue, OpenXmlWriter writer)
		{
			//  Add a new Excel Cell to our Row 
			Cell cell = new Cell() { CellFormula = new CellFormula(cellStringValue), CellReference = cellReference, DataType = CellValues.Number };
			writer.WriteElement(cell);
		}

		private static void AppendNumericCell(string cellReference, string cellStringValue, OpenXmlWriter writer)
		{
			//  Add a new Excel Cell to our Row 
			Cell cell = new Cell() { CellValue = new CellValue(cellStringValue), CellReference = cellReference, DataType = CellValues.Number };
			writer.WriteElement(cell);
		}

		/// <summary>
		///  While it should theoretically be possible to read and write XML files containing any arbitrary character, 
		///  there is little to no point in actually attempting to create XML files using these characters. 
		///  Various editors and XML parsers can behave very unpredictably when encountering these files.
		/// Strip out the selected hexadecimal symbols (which will cause errors if they're written into the XML document)
		/// 
		/// The following character ranges are the _only_ valid characters per
		/// http://www.w3.org/TR/2008/REC-xml-20081126/#charsets :
		/// Char ::= #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]
		/// This has been written assuming a .Net string as input, which means that 
		/// we don't have to deal with characters above #xFFFF.
		/// </summary>
		/// 
		private static string ReplaceHexadecimalSymbols(string txt)
		{
			string invalidCodesRegex = "";

			return Regex.Replace(txt, invalidCodesRegex, @"",
					RegexOptions.Compiled);
		}


		public static string GetExcelColumnName(int columnIndex)
		{
			if (columnIndex < 26)
				return ((char)('A' + columnIndex)).ToString();

			char firstChar;
			char secondChar;
			char thirdChar;

			if (columnIndex < 702)
			{
				firstChar = (char)('A' + (columnIndex / 26) - 1);
				secondChar = (char)('A' + (columnIndex % 26));

				return string.Format("{0}{1}", firstChar, secondChar);
			}
			else
			{
				// 676 = 26 * 26
				int firstInt = (columnIndex / 676);
				int secondInt = (columnIndex % 676) / 26;
				if (secondInt == 0)
				{
					secondInt = 26;
					firstInt = firstInt - 1;
				}
				int thirdInt = (columnIndex % 26);

				firstChar = (char)('A' + firstInt - 1);
				secondChar = (char)('A' + secondInt - 1);
				thirdChar = (char)('A' + thirdInt);

				return string.Format("{0}{1}{2}", firstChar, secondChar, thirdChar);
			}
		}
	}
}
