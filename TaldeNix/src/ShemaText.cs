/*
 * Gives a Revit text note a text type for a size in millimetres and a boldness. It reuses a type
 * whose name is built from those values, or else duplicates the note's current type and sets its
 * size and bold. Revit requires an open transaction for these edits.
 */
using Autodesk.Revit.DB;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using Color = Autodesk.Revit.DB.Color;
using Element = Autodesk.Revit.DB.Element;

namespace TaldeNix
{
    public class ShemaText
    {
        public static void setTextFontAndSize(Document doc, TextNote textNote, double dSize, bool fBold = false) // dSize в мм, fBold - для Блока (имя блока) true.
        {
            // The size is rounded to two decimals for the name, so sizes that differ only beyond
            // that share one type.
            string strStyleName = "Shema-" + Math.Round(dSize, 2);
            if (fBold) strStyleName += "-Bold";

            TextNoteType textType = new FilteredElementCollector(doc)
                .OfClass(typeof(TextNoteType))
                .WhereElementIsElementType()
                .Cast<TextNoteType>()
                .Where(tt => Object.Equals(strStyleName, tt.Name))
                .FirstOrDefault();
            // Only a newly made type gets its size and bold set; a found type is used unchanged.
            if (textType == null)
            {
                Element newTypeElem = textNote.TextNoteType.Duplicate(strStyleName);
                textType = newTypeElem as TextNoteType;

                // Set text size for new style
                BuiltInParameter parSizeId = BuiltInParameter.TEXT_SIZE;
                Parameter parSize = textType.get_Parameter(parSizeId);
                // Revit stores text size in feet.
                parSize.Set(dSize / GSmartConsts.ft2mm); // в футы

                BuiltInParameter parBoldId = BuiltInParameter.TEXT_STYLE_BOLD;
                Parameter parBold = textType.get_Parameter(parBoldId);
                if (fBold) parBold.Set(1);
                else parBold.Set(0);
            }

            textNote.ChangeTypeId(textType.Id);
        }
    }
}
