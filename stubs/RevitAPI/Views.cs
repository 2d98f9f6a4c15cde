// Stand-in for the host's API (RevitAPI.dll): views, sheets, schedules, per-view overrides, text notes, detail and model lines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// In this stub a new OverrideGraphicSettings leaves ProjectionLineColor and
    /// SurfaceForegroundPatternColor null, and ToString prints "-" for them; in Revit these getters
    /// give an invalid Color rather than null.
    /// </summary>
    public enum ViewType { Undefined = 0, FloorPlan = 1, CeilingPlan = 2, Elevation = 3, ThreeD = 4, Schedule = 5, DrawingSheet = 6, ProjectBrowser = 7, Report = 8, DraftingView = 10, Legend = 11, EngineeringPlan = 115, AreaPlan = 116, Section = 117, Detail = 118, CostReport = 119, LoadsReport = 120, PresureLossReport = 121, ColumnSchedule = 122, PanelSchedule = 123, Walkthrough = 124, Rendering = 125, SystemBrowser = 126, Internal = 214 }
    public enum ViewFamily { Invalid, Drafting, FloorPlan, ThreeDimensional, Sheet, Schedule }

    public class Color
    {
        public byte Red { get; } public byte Green { get; } public byte Blue { get; }
        public Color(byte r, byte g, byte b) { Red = r; Green = g; Blue = b; }
    }

    public class OverrideGraphicSettings
    {
        public bool Halftone { get; private set; }
        public Color ProjectionLineColor { get; private set; }
        public int ProjectionLineWeight { get; private set; } = -1;
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color SurfaceForegroundPatternColor { get; private set; }
        public bool IsSurfaceForegroundPatternVisible { get; private set; } = true;
        public OverrideGraphicSettings SetHalftone(bool h) { Halftone = h; return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color c) { ProjectionLineColor = c; return this; }
        public OverrideGraphicSettings SetProjectionLineWeight(int w) { ProjectionLineWeight = w; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color c) { SurfaceForegroundPatternColor = c; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternVisible(bool v) { IsSurfaceForegroundPatternVisible = v; return this; }
        public override string ToString() => $"halftone={Halftone} line={(ProjectionLineColor == null ? "-" : $"{ProjectionLineColor.Red},{ProjectionLineColor.Green},{ProjectionLineColor.Blue}")} weight={ProjectionLineWeight} fill={(SurfaceForegroundPatternColor == null ? "-" : $"{SurfaceForegroundPatternColor.Red},{SurfaceForegroundPatternColor.Green},{SurfaceForegroundPatternColor.Blue}")}";
    }

    public class View : Element
    {
        internal Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        internal HashSet<ElementId> hidden = new HashSet<ElementId>();
        internal ElementId genLevel = ElementId.InvalidElementId; internal int scale = 100;
        public virtual ViewType ViewType { get; internal set; }
        public XYZ ViewDirection { get; internal set; } = XYZ.BasisZ;
        public SketchPlane SketchPlane { get => doc.GetElement(sketchPlane) as SketchPlane; set { doc.Modify(this); sketchPlane = value.Id; } }
        internal ElementId sketchPlane = ElementId.InvalidElementId;
        public bool IsTemplate { get; internal set; }
        public Level GenLevel => doc.GetElement(genLevel) as Level;
        public int Scale { get => scale; set { doc.Modify(this); scale = value; } }
        public void SetElementOverrides(ElementId id, OverrideGraphicSettings s)
        {
            doc.Modify(null);
            var had = overrides.TryGetValue(id, out var old);
            doc.Undo(() => { if (had) overrides[id] = old; else overrides.Remove(id); });
            overrides[id] = s; doc.Changes.Overrides.Add((Id, id, s.ToString()));
        }
        public OverrideGraphicSettings GetElementOverrides(ElementId id) => overrides.TryGetValue(id, out var s) ? s : new OverrideGraphicSettings();
        public void HideElements(ICollection<ElementId> ids) => Show(ids, false);
        public void UnhideElements(ICollection<ElementId> ids) => Show(ids, true);
        void Show(ICollection<ElementId> ids, bool show)
        {
            doc.Modify(null);
            foreach (var id in ids.ToList())
            {
                if (!(show ? hidden.Remove(id) : hidden.Add(id))) continue;
                doc.Undo(() => { if (show) hidden.Add(id); else hidden.Remove(id); });
                doc.Changes.Overrides.Add((Id, id, show ? "unhidden" : "hidden"));
            }
        }
    }
    public class ViewPlan : View { }
    public class View3D : View { public bool IsPerspective { get; internal set; } }
    public class ViewFamilyType : ElementType { public ViewFamily ViewFamily { get; internal set; } }
    public class ViewDrafting : View
    {
        public static ViewDrafting Create(Document doc, ElementId viewFamilyTypeId) =>
            doc.Add(new ViewDrafting { ViewType = ViewType.DraftingView, typeId = viewFamilyTypeId, name = "Чертежный вид " + doc.nextId, Category = new Category(BuiltInCategory.OST_Views) });
    }
    public class ViewSheet : View
    {
        public string SheetNumber { get; set; } = "";
        // лист с основной надписью: экземпляр типа основной надписи на листе
        public static ViewSheet Create(Document doc, ElementId titleBlockTypeId)
        {
            int n = doc.elements.Values.OfType<ViewSheet>().Count() + 1;
            var s = doc.Add(new ViewSheet { ViewType = ViewType.DrawingSheet, name = "Лист " + n, SheetNumber = n.ToString(), Category = new Category(BuiltInCategory.OST_Sheets) });
            if (doc.GetElement(titleBlockTypeId) is FamilySymbol tb) doc.Create.NewFamilyInstance(XYZ.Zero, tb, s);
            return s;
        }
    }

    // Спецификация: тело - строки шапки из файла модели, затем по строке на элемент-ключ (элемент, принадлежащий спецификации):
    // первое поле - имя ключа, остальные - его параметры
    public enum SectionType { None = -1, Header = 0, Body = 1, Summary = 2, Footer = 3 }
    public class ScheduleField { internal string name; public string GetName() => name; }
    public class ScheduleDefinition
    {
        internal List<string> fields = new List<string>();
        public ScheduleField GetField(int i) => new ScheduleField { name = fields[i] };
    }
    public class ViewSchedule : View
    {
        internal List<List<string>> rows = new List<List<string>>();
        public ScheduleDefinition Definition { get; internal set; } = new ScheduleDefinition();
        public override ViewType ViewType => ViewType.Schedule;
        internal List<List<string>> Body => rows.Concat(doc.elements.Values.Where(e => e.OwnerViewId == Id).Select(k =>
            Definition.fields.Select((f, i) => i == 0 ? k.Name : k.LookupParameter(f)?.AsValueString() ?? "").ToList())).ToList();
        public TableData GetTableData() => new TableData { s = this };
        /// <summary>
        /// This stub gives an empty string for every section but Body, and the Body here is built
        /// from the model's key elements; Revit's GetCellText returns the real text of header and
        /// other sections too.
        /// </summary>
        public string GetCellText(SectionType t, int row, int col) { if (t != SectionType.Body) return ""; var r = Body[row]; return col < r.Count ? r[col] : ""; }
    }
    public class TableData
    {
        internal ViewSchedule s;
        public TableSectionData GetSectionData(SectionType t) => new TableSectionData { s = s, t = t };
    }
    public class TableSectionData
    {
        internal ViewSchedule s; internal SectionType t;
        /// <summary>
        /// Only the Body section has rows or columns in this stub, so the Header section always
        /// reports 0; in Revit the header section of a schedule holds its title rows.
        /// </summary>
        public int NumberOfRows => t == SectionType.Body ? s.Body.Count : 0;
        public int NumberOfColumns => t == SectionType.Body && s.Body.Count > 0 ? s.Body.Max(r => r.Count) : 0;
    }

    public class FillPattern { public bool IsSolidFill { get; internal set; } }
    public class FillPatternElement : Element
    {
        internal bool solid;
        public FillPattern GetFillPattern() => new FillPattern { IsSolidFill = solid };
    }

    public class TextNoteType : ElementType { }
    public class TextNoteOptions
    {
        public ElementId TypeId { get; set; }
        public TextNoteOptions(ElementId typeId) { TypeId = typeId; }
    }
    public enum TextNoteLeaderTypes { TNLT_ARC_R, TNLT_ARC_L, TNLT_STRAIGHT_R, TNLT_STRAIGHT_L }
    public class Leader { public XYZ End { get; set; } }
    public class TextNote : Element
    {
        internal string text;
        public string Text { get => text; set { doc.Modify(this); text = value; } }
        public TextNoteType TextNoteType => doc.GetElement(typeId) as TextNoteType;
        internal List<Leader> leaders = new List<Leader>();
        public XYZ Coord { get => ((LocationPoint)Location).Point; set => ((LocationPoint)Location).Point = value; }
        public XYZ BaseDirection => Transform.CreateRotationAtPoint(XYZ.BasisZ, ((LocationPoint)Location).Rotation, XYZ.Zero).BasisX;
        public static TextNote Create(Document doc, ElementId viewId, XYZ p, string text, ElementId typeId) => Create(doc, viewId, p, text, new TextNoteOptions(typeId));
        public static TextNote Create(Document doc, ElementId viewId, XYZ p, string text, TextNoteOptions o)
        {
            if (string.IsNullOrEmpty(text)) throw new Exceptions.ArgumentException("The text is empty.");
            return doc.Add(new TextNote { text = text, typeId = o.TypeId, OwnerViewId = viewId, Location = new LocationPoint { point = p }, Category = new Category(BuiltInCategory.OST_TextNotes) });
        }
        /// <summary>
        /// The leader type is ignored here, and every leader's end starts at the note's own point;
        /// Revit creates the leader with the given arc or straight shape and side.
        /// </summary>
        public Leader AddLeader(TextNoteLeaderTypes t) { doc.Modify(this); var l = new Leader { End = Coord }; leaders.Add(l); return l; }
    }

    public class SketchPlane : Element
    {
        public Plane GetPlane() => plane; internal Plane plane;
        public static SketchPlane Create(Document doc, Plane p) => doc.Add(new SketchPlane { plane = p });
    }
    public abstract class ModelCurve : Element { }
    public class ModelLine : ModelCurve { }
    public abstract class DetailCurve : Element { }
    public class DetailLine : DetailCurve { }
}
