// Stand-in for Microsoft.Office.Interop.Excel (application, workbooks, sheets); hands the work on to ClosedXML.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        // Sheets of the active workbook: the one opened or added last.
        public Sheets Sheets => Workbooks.open.Last().Worksheets;

        // Closes what is still open without saving it.
        public void Quit()
        {
            foreach (var workbook in Workbooks.open.ToList())
                workbook.Close(false);
        }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> open = new List<Workbook>();

        // Index counts from 1, as in Excel.
        public Workbook this[object Index] => open[(int)Index - 1];

        public Workbook Open(string Filename) => Keep(new XLWorkbook(Filename));

        // A new workbook has one sheet, as Excel makes it; no template is given.
        public Workbook Add(object Template)
        {
            var book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return Keep(book);
        }

        Workbook Keep(XLWorkbook book)
        {
            var workbook = new Workbook(this, book);
            open.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        readonly Workbooks owner;
        readonly XLWorkbook book;

        internal Workbook(Workbooks owner, XLWorkbook book)
        {
            this.owner = owner;
            this.book = book;
        }

        public Sheets Worksheets => new Sheets(book);

        // Writes the workbook as .xlsx under Filename; the other arguments keep Excel's defaults.
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            book.SaveAs((string)Filename);
        }

        // SaveChanges false (0) drops what was changed since the last save.
        public void Close(object SaveChanges, object Filename = null, object RouteWorkbook = null)
        {
            if (Convert.ToBoolean(SaveChanges))
                book.Save();
            book.Dispose();
            owner.open.Remove(this);
        }
    }

    public class Sheets
    {
        readonly XLWorkbook book;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        // Index counts from 1, as in Excel.
        public dynamic this[object Index] => new Worksheet(book.Worksheet((int)Index));
    }

    public enum XlSaveAsAccessMode { xlNoChange = 1 }
}
