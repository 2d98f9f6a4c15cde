/*
 * Plain data holders: D_Level carries a level's elevation, Revit id, names, Revit Level object, an
 * original id number and a colour with its index, and lev_ncopy pairs one such level with a copy
 * count.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Exceptions;

namespace TaldeNix
{
    public class D_Level
    {
        public double elev;
        public ElementId LevId;
        public string LevName;
        public string LevNameInForm;
        public Level RevitLevel;
        public int OrigLevIdInt;

        public System.Drawing.Color color;
        public int colorIndex;
    }

    public class lev_ncopy
    {
        public D_Level dlev;
        public int nCopyQty;
    }

}
