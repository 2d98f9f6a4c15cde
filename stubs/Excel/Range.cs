// Stand-in for Microsoft.Office.Interop.Excel (worksheet, ranges, their formats); hands the work on to ClosedXML.
using System;
using System.Drawing;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public void Activate() => sheet.SetTabActive();

        public Range Cells => new Range(sheet.AsRange());

        // Excel's indexed property Range[Cell1, Cell2]: here the sheet's cells, indexed by two corner cells.
        public Range Range => Cells;
    }

    public class Range
    {
        readonly IXLRange range;

        internal Range(IXLRange range)
        {
            this.range = range;
            Borders = new Borders(range);
        }

        // Cells[row, column] counts from the range's top-left cell; assigning to it writes the cell's value.
        public dynamic this[int RowIndex, int ColumnIndex]
        {
            get => new Range(range.Cell(RowIndex, ColumnIndex).AsRange());
            set => range.Cell(RowIndex, ColumnIndex).Value = value;
        }

        // The rectangle from one cell to the other; as in Excel, either may be the upper left one.
        public Range this[Range Cell1, Range Cell2]
        {
            get
            {
                IXLAddress a = Cell1.range.RangeAddress.FirstAddress, b = Cell2.range.RangeAddress.LastAddress;
                return new Range(range.Worksheet.Range(Math.Min(a.RowNumber, b.RowNumber), Math.Min(a.ColumnNumber, b.ColumnNumber),
                    Math.Max(a.RowNumber, b.RowNumber), Math.Max(a.ColumnNumber, b.ColumnNumber)));
            }
        }

        public Range Cells => this;

        public Borders Borders { get; }

        public Interior Interior => new Interior(range);

        // xlHAlignCenter is ClosedXML's Center, and so on.
        public XlHAlign HorizontalAlignment
        {
            set => range.Style.Alignment.Horizontal = (XLAlignmentHorizontalValues)Enum.Parse(typeof(XLAlignmentHorizontalValues), value.ToString().Substring("xlHAlign".Length));
        }

        public bool WrapText
        {
            set => range.Style.Alignment.WrapText = value;
        }
    }

    // All cell edges of a range, the outside and the inside lines.
    public class Borders
    {
        readonly IXLRange range;
        // Excel draws a new line thin until a weight is set.
        XlBorderWeight weight = XlBorderWeight.xlThin;

        internal Borders(IXLRange range)
        {
            this.range = range;
        }

        // xlContinuous, the only style used, is a solid line of the current weight.
        public XlLineStyle LineStyle
        {
            set => Draw();
        }

        // xlThin is ClosedXML's Thin, and so on.
        public XlBorderWeight Weight
        {
            set
            {
                weight = value;
                Draw();
            }
        }

        void Draw()
        {
            var style = (XLBorderStyleValues)Enum.Parse(typeof(XLBorderStyleValues), weight.ToString().Substring("xl".Length));
            range.Style.Border.OutsideBorder = style;
            range.Style.Border.InsideBorder = style;
        }
    }

    public class Interior
    {
        readonly IXLRange range;

        internal Interior(IXLRange range)
        {
            this.range = range;
        }

        // An OLE colour, as ColorTranslator.ToOle gives it.
        public int Color
        {
            set => range.Style.Fill.BackgroundColor = XLColor.FromColor(ColorTranslator.FromOle(value));
        }
    }

    public enum XlHAlign { xlHAlignCenter = -4108 }

    public enum XlLineStyle { xlContinuous = 1 }

    public enum XlBorderWeight { xlThin = 2 }
}
