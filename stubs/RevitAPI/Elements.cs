// Stand-in for the host's API (RevitAPI.dll): elements, ids, categories, families, levels, locations, hosts, spaces and links.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public int IntegerValue { get; }
        public ElementId(int id) { IntegerValue = id; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public override bool Equals(object o) => o is ElementId e && e.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public enum BuiltInCategory
    {
        INVALID = -1, OST_Walls = -2000011, OST_Floors = -2000032, OST_Ceilings = -2000038, OST_Lines = -2000051, OST_GenericAnnotation = -2000150,
        OST_Rooms = -2000160, OST_Levels = -2000240, OST_Views = -2000279, OST_TitleBlocks = -2000280, OST_TextNotes = -2000300, OST_Schedules = -2000573,
        OST_ElectricalEquipment = -2001040, OST_ElectricalFixtures = -2001060, OST_LightingFixtures = -2001120, OST_MechanicalEquipment = -2001140,
        OST_RvtLinks = -2001352, OST_MEPSpaces = -2003600, OST_Sheets = -2003100, OST_ElectricalCircuit = -2008037, OST_LightingDevices = -2008087,
        OST_CableTrayFitting = -2008126, OST_ConduitFitting = -2008128, OST_CableTray = -2008130, OST_Conduit = -2008132, OST_DetailComponents = -2002000
    }

    public class Category
    {
        public ElementId Id { get; }
        public string Name { get; }
        /// <summary>
        /// Category names are fixed here: a few categories get the Russian strings from the table
        /// below, and all others get the enum name minus its first four characters. Revit instead
        /// returns names in the language of its interface.
        /// </summary>
        internal Category(BuiltInCategory c) { Id = new ElementId((int)c); Name = names.TryGetValue(c, out var n) ? n : c.ToString().Substring(4); }
        static readonly Dictionary<BuiltInCategory, string> names = new Dictionary<BuiltInCategory, string> {
            { BuiltInCategory.OST_ElectricalEquipment, "Электрооборудование" }, { BuiltInCategory.OST_ElectricalFixtures, "Электрические приборы" },
            { BuiltInCategory.OST_LightingFixtures, "Осветительные приборы" }, { BuiltInCategory.OST_LightingDevices, "Выключатели" },
            { BuiltInCategory.OST_ConduitFitting, "Соединительные детали коробов" }, { BuiltInCategory.OST_CableTrayFitting, "Соединительные детали кабельных лотков" },
            { BuiltInCategory.OST_CableTray, "Кабельные лотки" }, { BuiltInCategory.OST_Conduit, "Короба" }, { BuiltInCategory.OST_MechanicalEquipment, "Оборудование" } };
    }
    public class Categories
    {
        public Category get_Item(BuiltInCategory c) => new Category(c);
    }
    public class Settings { public Categories Categories { get; } = new Categories(); }

    public class Element
    {
        internal Document doc; internal string name = "";
        internal List<Parameter> parms = new List<Parameter>();
        internal ElementId typeId = ElementId.InvalidElementId;
        internal BoundingBoxXYZ box;
        public Document Document => doc;
        public ElementId Id { get; internal set; }
        public virtual string Name { get => name; set { doc.Modify(this); name = value; } }
        public Category Category { get; internal set; }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public bool IsValidObject => doc != null && doc.elements.TryGetValue(Id.IntegerValue, out var e) && e == this;
        public ParameterSet Parameters { get { var s = new ParameterSet(); s.items.AddRange(parms); return s; } }
        public Parameter LookupParameter(string name) => parms.FirstOrDefault(p => p.Definition.Name == name);
        public IList<Parameter> GetParameters(string name) => parms.Where(p => p.Definition.Name == name).ToList();
        public Parameter get_Parameter(BuiltInParameter bip) => parms.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == bip);
        public Parameter get_Parameter(Guid g) => parms.FirstOrDefault(p => p.IsShared && p.GUID == g);
        public Parameter get_Parameter(Definition d) => parms.FirstOrDefault(p => p.Definition.Name == d.Name);
        public ElementId ChangeTypeId(ElementId id) { doc.Modify(this); typeId = id; return Id; }
        public static ChangeType GetChangeTypeParameter(Parameter p) => new ChangeType { param = p.Id };
        // на виде, где элемент скрыт, габарита нет (null), как у хоста
        public virtual BoundingBoxXYZ get_BoundingBox(View v) => box == null || (v != null && v.hidden.Contains(Id)) ? null : new BoundingBoxXYZ { Min = box.Min, Max = box.Max };
        internal Solid Solid() => Autodesk.Revit.DB.Solid.OfBox(box, this);
        /// <summary>
        /// The Options argument is ignored. When a bounding box is set, the result is always a
        /// single box solid built from it, while Revit returns the element's real geometry for the
        /// given view and detail level.
        /// </summary>
        public GeometryElement get_Geometry(Options o) { if (box == null) return null; var g = new GeometryElement(); g.items.Add(Solid()); return g; }
        public GeometryObject GetGeometryObjectFromReference(Reference r) => r.face >= 0 ? Solid().Faces.items[r.face] : null;
        public virtual ExternalFileReference GetExternalFileReference() => null;
        public bool CanBeHidden(View v) => !(this is View) && !(this is ElementType);
        // копия элемента (без номера и документа): свои параметры, положение, коннекторы, состояние вида
        internal Element Clone()
        {
            var c = (Element)MemberwiseClone();
            c.parms = parms.Select(p => p.Copy(c)).ToList(); c.Location = Location?.Copy(c);
            if (this is FamilyInstance fi) ((FamilyInstance)c).mep = fi.mep?.ConnectorManager == null ? null : new MEPModel { owner = (FamilyInstance)c, ConnectorManager = new ConnectorManager(c, fi.mep.ConnectorManager.items, false) };
            if (this is MEPCurve m && m.ConnectorManager != null) ((MEPCurve)c).ConnectorManager = new ConnectorManager(c, m.ConnectorManager.items, false);
            if (c is View v) { v.overrides = new Dictionary<ElementId, OverrideGraphicSettings>(); v.hidden = new HashSet<ElementId>(); }
            return c;
        }
        // состояние элемента до изменения - для отката транзакции
        internal Action Snapshot()
        {
            var copy = (Element)MemberwiseClone(); var vals = parms.Select(p => (p, p.val)).ToList(); var loc = Location?.Copy(this);
            return () =>
            {
                for (var t = GetType(); t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)) f.SetValue(this, f.GetValue(copy));
                foreach (var (p, v) in vals) p.val = v;
                Location = loc;
            };
        }
        internal Element() { }
        internal void Transformed(Transform t)
        {
            if (box != null) box = box.Moved(t);
            if (Location is LocationPoint lp) lp.point = t.OfPoint(lp.point);
            if (Location is LocationCurve lc) lc.curve = lc.curve.CreateTransformed(t);
        }
    }

    public abstract class Location
    {
        internal Element owner;
        internal Location Copy(Element to) { var l = (Location)MemberwiseClone(); l.owner = to; return l; }
        public bool Move(XYZ v) { owner.doc.Modify(owner); owner.Transformed(Transform.CreateTranslation(v)); return true; }
        public bool Rotate(Line axis, double angle)
        {
            owner.doc.Modify(owner);
            owner.Transformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
            if (this is LocationPoint lp && Math.Abs(axis.Direction.Z) > 0.999) lp.Rotation += angle * Math.Sign(axis.Direction.Z);
            return true;
        }
    }
    public class LocationPoint : Location
    {
        internal XYZ point;
        public XYZ Point { get => point; set { owner.doc.Modify(owner); Move(value - point); } }
        public double Rotation { get; internal set; }
    }
    public class LocationCurve : Location
    {
        internal Curve curve;
        public Curve Curve { get => curve; set { owner.doc.Modify(owner); curve = value; } }
    }

    public class ElementType : Element
    {
        // копия типа с новым именем и теми же параметрами
        public ElementType Duplicate(string name)
        {
            var t = (ElementType)doc.AddCopy(this, XYZ.Zero);
            t.name = name;
            return t;
        }
    }

    public enum FamilyPlacementType { Invalid = -1, OneLevelBased, OneLevelBasedHosted, TwoLevelsBased, ViewBased, WorkPlaneBased, CurveBased, CurveBasedDetail, CurveDrivenStructural, Adaptive }
    public class Family : Element
    {
        public FamilyPlacementType FamilyPlacementType { get; internal set; } = FamilyPlacementType.OneLevelBased;
        // параметры экземпляра по умолчанию (из файла семейства)
        internal List<Parameter> instParms = new List<Parameter>();
        internal string source; // текст файла, из которого семейство загружено
    }
    public class FamilySymbol : ElementType
    {
        internal ElementId familyId; internal List<Connector> connectors;
        public Family Family => doc.GetElement(familyId) as Family;
        public string FamilyName => Family?.Name ?? "";
        public bool IsActive { get; private set; }
        public void Activate() { IsActive = true; }
    }

    public abstract class Instance : Element
    {
        // положение и поворот вокруг Z - из точки размещения
        public Transform GetTransform()
        {
            XYZ o = (Location as LocationPoint)?.Point ?? XYZ.Zero; double a = (Location as LocationPoint)?.Rotation ?? 0;
            var t = Transform.CreateRotationAtPoint(XYZ.BasisZ, a, XYZ.Zero); t.Origin = o; return t;
        }
        public Transform GetTotalTransform() => GetTransform();
    }
    public class AnnotationSymbol : FamilyInstance { }
    public class FamilyInstance : Instance
    {
        public FamilySymbol Symbol => doc.GetElement(typeId) as FamilySymbol;
        internal MEPModel mep;
        public MEPModel MEPModel => mep ?? (mep = new MEPModel { owner = this });
        public Element Host { get; internal set; }
        public Mechanical.Space Space => doc.elements.Values.OfType<Mechanical.Space>().FirstOrDefault(s => s.Contains(this));
    }

    public class Level : Element
    {
        public double Elevation { get; internal set; }
    }

    public class HostObject : Element { }
    public class Wall : HostObject
    {
        public double Width { get; internal set; }
        public XYZ Orientation => Location is LocationCurve lc ? ((Line)lc.Curve).Direction.CrossProduct(XYZ.BasisZ) : XYZ.BasisY;
    }
    public class CeilingAndFloor : HostObject { }
    public class Floor : CeilingAndFloor { }
    public class Ceiling : CeilingAndFloor { }

    public class SpatialElement : Element
    {
        public double Area { get; internal set; }
        public string Number { get; internal set; } = "";
        public Level Level => doc.GetElement(LevelId) as Level;
        internal List<List<XYZ>> boundary = new List<List<XYZ>>();
        // контур из файла модели (многоугольник в плане); сегменты - отрезки
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions o) =>
            boundary.Select(loop => (IList<BoundarySegment>)loop.Select((p, i) => new BoundarySegment { curve = Line.CreateBound(p, loop[(i + 1) % loop.Count]) }).ToList()).ToList();
        internal bool Contains(Element e) => (e.Location as LocationPoint)?.Point is XYZ p && IsPointInSpace(p);
        // точка внутри контура (или бокса, если контура нет) и по высоте в пределах бокса
        public bool IsPointInSpace(XYZ p)
        {
            if (box == null || p.Z < box.Min.Z - 1e-9 || p.Z > box.Max.Z + 1e-9) return false;
            if (boundary.Count == 0) return p.X >= box.Min.X && p.X <= box.Max.X && p.Y >= box.Min.Y && p.Y <= box.Max.Y;
            // Only the first loop of the boundary is tested, with a ray-crossing count. An inner
            // loop therefore does not cut a hole, unlike a real Revit space, and the height check
            // uses only the box.
            bool inside = false; var l = boundary[0];
            for (int i = 0, k = l.Count - 1; i < l.Count; k = i++)
                if ((l[i].Y > p.Y) != (l[k].Y > p.Y) && p.X < (l[k].X - l[i].X) * (p.Y - l[i].Y) / (l[k].Y - l[i].Y) + l[i].X) inside = !inside;
            return inside;
        }
    }
    public class BoundarySegment
    {
        internal Curve curve;
        public Curve GetCurve() => curve;
        /// <summary>
        /// Segments built by GetBoundarySegments never set this id, so it stays InvalidElementId.
        /// In Revit it names the wall or separation line that bounds the segment. The boundary
        /// options are also ignored here.
        /// </summary>
        public ElementId ElementId { get; internal set; } = ElementId.InvalidElementId;
    }
    public enum SpatialElementBoundaryLocation { Finish, Center, CoreBoundary, CoreCenter }
    public class SpatialElementBoundaryOptions { public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } }

    public class RevitLinkType : ElementType
    {
        internal string path;
        public override ExternalFileReference GetExternalFileReference() => new ExternalFileReference { path = path };
    }
    public class RevitLinkInstance : Instance
    {
        // документ связи открывается приложением по пути типа связи; положение связи - точка экземпляра
        public Document GetLinkDocument() => doc.Application.OpenDocumentFile(((RevitLinkType)doc.GetElement(typeId)).path);
    }
    public class ExternalFileReference
    {
        internal string path;
        public ModelPath GetAbsolutePath() => new ModelPath { path = path };
    }
    public class ModelPath { internal string path; }
    public static class ModelPathUtils { public static string ConvertModelPathToUserVisiblePath(ModelPath p) => p.path; }
}

namespace Autodesk.Revit.DB.Architecture { public class Room : SpatialElement { } }

namespace Autodesk.Revit.DB.Mechanical { public class Space : SpatialElement { } }
