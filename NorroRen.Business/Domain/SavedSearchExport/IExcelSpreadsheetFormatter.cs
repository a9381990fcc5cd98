/*
 * Adds rows of string values and returns an ExcelPackage, the OfficeOpenXml workbook type.
 */
using System.Collections.Generic;
using OfficeOpenXml;

namespace NorroRen.Business.Domain.SavedSearchExport
{
    public interface IExcelSpreadsheetFormatter
    {
        void AddDataRow(List<string> values);

        ExcelPackage GetExcelPackage();
    }
}
