// Stand-in for Excel driven through COM (Microsoft.Office.Interop.Excel), a host program that these
// machines do not have. It keeps the cells of each workbook's one sheet; SaveAs writes them to the file
// as tab-separated lines, and Open reads such a file back. AutoFit and Visible do nothing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; private set; }
        public Workbook ActiveWorkbook { get; internal set; }
        public bool Visible { get; set; }

        /// <summary>The cells of the active sheet.</summary>
        public Range Cells { get { return ActiveWorkbook.ActiveSheet.Cells; } }
    }

    public class Workbooks
    {
        private readonly Application application;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        public Workbook Add(object template)
        {
            var book = new Workbook();
            application.ActiveWorkbook = book;
            return book;
        }

        /// <summary>Opens a saved workbook; a missing file throws, as in Excel.</summary>
        public Workbook Open(string filename, object updateLinks, object readOnly, object format, object password,
            object writeResPassword, object ignoreReadOnlyRecommended, object origin, object delimiter, object editable,
            object notify, object converter, object addToMru, object local, object corruptLoad)
        {
            var book = new Workbook();
            string[] lines = File.ReadAllLines(filename);
            for (int r = 0; r < lines.Length; r++)
            {
                string[] values = lines[r].Split('\t');
                for (int c = 0; c < values.Length; c++)
                    book.ActiveSheet.Cells[r + 1, c + 1] = values[c];
            }
            application.ActiveWorkbook = book;
            return book;
        }
    }

    public class Workbook
    {
        public Worksheet ActiveSheet { get; } = new Worksheet();

        /// <summary>Writes the sheet as tab-separated lines; a missing folder throws, as in Excel.</summary>
        public void SaveAs(object filename, object fileFormat, object password, object writeResPassword,
            object readOnlyRecommended, object createBackup, XlSaveAsAccessMode accessMode, object conflictResolution,
            object addToMru, object textCodepage, object textVisualLayout, object local)
        {
            Range cells = ActiveSheet.Cells;
            var text = new StringBuilder();
            for (int r = 1; r <= cells.LastRow; r++)
            {
                var row = new List<string>();
                for (int c = 1; c <= cells.LastColumn; c++)
                    row.Add(System.Convert.ToString(cells[r, c]));
                text.Append(string.Join("\t", row)).Append('\n');
            }
            File.WriteAllText((string)filename, text.ToString());
        }
    }

    public class Worksheet
    {
        public Range Cells { get; } = new Range();
        public Range Columns { get { return Cells; } }
    }

    public class Range
    {
        private readonly Dictionary<(int, int), object> values = new Dictionary<(int, int), object>();

        public int LastRow { get { return values.Keys.Select(k => k.Item1).DefaultIfEmpty().Max(); } }
        public int LastColumn { get { return values.Keys.Select(k => k.Item2).DefaultIfEmpty().Max(); } }

        /// <summary>The value of the cell at a 1-based row and column.</summary>
        public object this[object row, object column]
        {
            get
            {
                object value;
                values.TryGetValue((System.Convert.ToInt32(row), System.Convert.ToInt32(column)), out value);
                return value;
            }
            set { values[(System.Convert.ToInt32(row), System.Convert.ToInt32(column))] = value; }
        }

        public object AutoFit()
        {
            return null;
        }
    }
}
