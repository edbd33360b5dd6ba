/*
 * Writes a DataTable into a new Excel workbook through COM interop, saves it in a subfolder named
 * after the entry assembly under the personal folder, and opens it visibly. The Excel application,
 * workbook and sheet stay in public fields after the call, and each call replaces them.
 */
using System;
using System.IO;
using System.Data;
using System.Reflection;
using Microsoft.Office.Interop.Excel;

namespace ApplicationEngine
{
    public class OfficeUtility
    {
        /// <summary>
        /// Starts with a backslash, so it is trimmed before Path.Combine, which would otherwise
        /// treat it as rooted.
        /// </summary>
        static string AppFolder = "\\"+Assembly.GetEntryAssembly().GetName().Name;

        /// <summary>
        /// Exports DT to a new workbook, saves it and shows it in Excel. Returns the saved path, or
        /// a message when Excel cannot be created or the workbook cannot be saved and opened.
        /// </summary>
        public string Table2Excel(System.Data.DataTable DT, string StrfileName)
        {
            excel = new Microsoft.Office.Interop.Excel.Application();
            if (excel == null)
                return "It appears that Microsoft Excel is not installed on this machine.\r\n\r\n This operation require MS Excel to be installed";

            int iRow = 0;
            int iCol = 0;

            wBook = excel.Workbooks.Add(Missing.Value);
            wSheet = wBook.ActiveSheet;
            foreach (DataColumn col in DT.Columns)
            {
                iCol++;
                // Header names fill row 1, since Excel cells are 1-based.
                excel.Cells[1, iCol] = col.ColumnName;
            }
            foreach (DataRow sr in DT.Rows)
            {
                iRow++;
                iCol = 0;
                foreach (DataColumn col in DT.Columns)
                {
                    iCol++;
                    // Data row n goes to sheet row n + 1, below the headers, so two rows of three
                    // columns fill A1 to C3.
                    excel.Cells[iRow + 1, iCol] = sr[col.ColumnName];
                }
            }

            wSheet.Columns.AutoFit();

            var path = AppFolder + "\\" + StrfileName + ".xlsx";
            // With entry assembly App and StrfileName Report, this is the personal folder followed
            // by App\Report.xlsx.
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path.TrimStart('\\'));

            try
            {
                // Opening for write creates an empty file if none exists and checks that the path
                // is writable; a failure is only logged, and the save is still attempted.
                var fs = File.OpenWrite(filePath);
                fs.Close();
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile(ex.Message);
            }
            
            // Each failed save moves to a numbered name, e.g. Report1.xlsx, then Report2.xlsx. The
            // loop repeats until the workbook opens, ten tries at most; then the last error is returned.
            int counter=1;
            int tries=0;
            while (true)
            {
                try
                {
                    wBook.SaveAs(filePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                }
                catch (Exception ex)
                {
                    FileUtility.WriteToLogFile(ex.Message +" [Office Utility Workbook Save]");
                    path = AppFolder + "\\" + StrfileName +counter.ToString()+ ".xlsx";
                    filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path.TrimStart('\\'));
                    counter++;
                }

                try
                {
                    // Runs after every SaveAs attempt, even a failed one. After a failed save it
                    // tries the new numbered name, fails there too, and loops back to save under
                    // that name.
                    excel.Workbooks.Open(filePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    excel.Visible = true;
                }
                catch (Exception ex)
                {
                    FileUtility.WriteToLogFile(ex.Message + " [Office Utility Workbook Open]");
                    if (++tries == 10) return ex.Message;
                    continue;
                }

                break;
            }


            return filePath;
        }

        /// <summary>
        /// Public so callers can reach the Excel objects of the last export; nothing here releases
        /// them.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Application excel;
        public Workbook wBook;
        public Worksheet wSheet;
    }
}
