// Stand-in for the host's API (RevitAPI.dll): connectors, MEP curves (trays, conduits, ducts) and electrical systems from the model file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 19, Logical = 64 }

    // Коннектор: точка элемента и номера элементов, с которыми он соединён
    public class Connector
    {
        internal XYZ local, dir; internal List<int> to = new List<int>();
        public Element Owner { get; internal set; }
        public ConnectorType ConnectorType { get; internal set; } = ConnectorType.End;
        public XYZ Origin => Owner is FamilyInstance fi ? fi.GetTransform().OfPoint(local) : local;
        // Z - наружу из коннектора (у лотка - вдоль оси от ближнего конца), Y - к вертикали, X = Y x Z
        public Transform CoordinateSystem
        {
            get
            {
                XYZ z = Owner is FamilyInstance fi ? fi.GetTransform().OfVector(dir ?? XYZ.BasisZ) : dir;
                if (z == null && Owner.Location is LocationCurve lc) { XYZ a = lc.Curve.GetEndPoint(0), b = lc.Curve.GetEndPoint(1); z = (Origin.DistanceTo(a) < Origin.DistanceTo(b) ? a - b : b - a).Normalize(); }
                z = z ?? XYZ.BasisZ;
                XYZ y = Math.Abs(z.Z) < 0.9 ? (XYZ.BasisZ - z * z.Z).Normalize() : XYZ.BasisY, x = y.CrossProduct(z);
                return new Transform { Origin = Origin, BasisX = x, BasisY = y, BasisZ = z };
            }
        }
        // соединённые коннекторы: у каждого связанного элемента - его коннектор, указывающий обратно
        public ConnectorSet AllRefs
        {
            get
            {
                var s = new ConnectorSet();
                foreach (var e in to.Select(i => Owner.doc.GetElement(new ElementId(i))))
                {
                    var c = ConnectorManager.Of(e)?.items.FirstOrDefault(x => x.to.Contains(Owner.Id.IntegerValue));
                    if (c != null) s.items.Add(c);
                }
                return s;
            }
        }
        internal Connector Copy(Element owner) => new Connector { local = local, dir = dir, to = to.ToList(), Owner = owner, ConnectorType = ConnectorType };
    }
    public class ConnectorSet : IEnumerable
    {
        internal List<Connector> items = new List<Connector>();
        public int Size => items.Count;
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator { items = items };
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
    public class ConnectorSetIterator
    {
        internal List<Connector> items; int i = -1;
        public bool MoveNext() => ++i < items.Count;
        public object Current => items[i];
    }
    public class ConnectorManager
    {
        internal List<Connector> items;
        internal ConnectorManager(Element owner, List<Connector> defs, bool joined = true) { items = defs.Select(c => c.Copy(owner)).ToList(); if (!joined) items.ForEach(c => c.to.Clear()); }
        public ConnectorSet Connectors { get { var s = new ConnectorSet(); s.items.AddRange(items); return s; } }
        internal static ConnectorManager Of(Element e) => e is MEPCurve c ? c.ConnectorManager : (e as FamilyInstance)?.MEPModel?.ConnectorManager;
    }

    // Электрические системы элемента: те, что он питает, и та, от которой питается
    public class MEPModel
    {
        internal FamilyInstance owner;
        public ConnectorManager ConnectorManager { get; internal set; }
        public Electrical.ElectricalSystemSet ElectricalSystems
        {
            get
            {
                var s = new Electrical.ElectricalSystemSet();
                s.items.AddRange(owner.doc.elements.Values.OfType<Electrical.ElectricalSystem>().Where(x => x.baseId == owner.Id.IntegerValue || x.members.Contains(owner.Id.IntegerValue)));
                return s;
            }
        }
    }

    public abstract class MEPCurve : Element
    {
        public ConnectorManager ConnectorManager { get; internal set; }
        public Level ReferenceLevel => doc.GetElement(LevelId) as Level;
        /// <summary>
        /// Every MEP curve, ducts and conduits included, reads the cable-tray width parameter here
        /// and gets 0 when it lacks one; Revit's Duct.Width reads the duct's own width.
        /// </summary>
        public double Width => get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM)?.AsDouble() ?? 0;
        public double Height => get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM)?.AsDouble() ?? 0;
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve { }
    public class Conduit : MEPCurve { }

    public class ElectricalSystem : Element
    {
        internal int baseId = -1; internal List<int> members = new List<int>();
        public FamilyInstance BaseEquipment => doc.GetElement(new ElementId(baseId)) as FamilyInstance;
        public ElementSet Elements { get { var s = new ElementSet(); foreach (var i in members) if (doc.GetElement(new ElementId(i)) is Element e) s.Insert(e); return s; } }
        public string CircuitNumber { get; internal set; } = "";
        public int PolesNumber { get; internal set; } = 1;
        public int HotConductorsNumber { get; internal set; } = 1;
        public int RunsNumber { get; internal set; } = 1;
        public double Voltage { get; internal set; }
        public double PowerFactor { get; internal set; } = 1;
    }
    public class ElectricalLoadClassification : Element { }
    public class ElectricalSystemSet : IEnumerable
    {
        internal List<ElectricalSystem> items = new List<ElectricalSystem>();
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Mechanical { public class Duct : MEPCurve { } }
namespace Autodesk.Revit.DB.Plumbing { public class Pipe : MEPCurve { } } // ради using в файлах надстройки
namespace Autodesk.Revit.DB.ExtensibleStorage { public class Schema { } } // ради using в файлах надстройки
namespace Autodesk.Revit.DB.Events { public class DocumentChangedEventArgs : System.EventArgs { } } // ради using в файлах надстройки
