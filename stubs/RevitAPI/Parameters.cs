// Stand-in for the host's API (RevitAPI.dll): parameters, definitions, shared parameter files, bindings, element/category sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }
    public enum BuiltInParameter
    {
        INVALID = -1, RBS_CABLETRAY_HEIGHT_PARAM = -1140122, RBS_CABLETRAY_WIDTH_PARAM = -1140123, RBS_ELEC_CIRCUIT_NUMBER = -1140169,
        ROOM_LEVEL_ID = -1006927, TEXT_SIZE = -1005500, TEXT_STYLE_BOLD = -1005509, FAMILY_CONTENT_PART_TYPE = -1152383
    }
    public enum BuiltInParameterGroup { INVALID = -1, PG_DATA = -5000204, PG_GENERAL = -5000207, PG_IDENTITY_DATA = -5000243, PG_TITLE = -5000212, PG_ADSK_MODEL_PROPERTIES = -5000123 }
    public enum ParameterType { Invalid, Text, Integer, Number, Length, YesNo, LoadClassification }

    public abstract class Definition
    {
        public string Name { get; internal set; }
        public ParameterType ParameterType { get; internal set; } = ParameterType.Text;
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.PG_DATA;
        internal StorageType Storage => ParameterType == ParameterType.Text ? StorageType.String : ParameterType == ParameterType.LoadClassification ? StorageType.ElementId
            : ParameterType == ParameterType.Integer || ParameterType == ParameterType.YesNo ? StorageType.Integer : StorageType.Double;
    }
    public class InternalDefinition : Definition { public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID; }
    public class ExternalDefinition : Definition
    {
        public Guid GUID { get; internal set; }
        public bool Visible { get; internal set; } = true;
    }

    public class Parameter
    {
        internal object val; internal Element owner;
        public Element Element => owner;
        public Definition Definition { get; internal set; }
        public StorageType StorageType { get; internal set; }
        public bool IsReadOnly { get; internal set; }
        public bool IsShared => GUID != Guid.Empty;
        public Guid GUID { get; internal set; }
        // встроенный параметр - его номер, остальные - номер по имени
        public ElementId Id => new ElementId(Definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID ? (int)d.BuiltInParameter : Math.Abs(Definition.Name.GetHashCode()));
        public string AsString() => StorageType == StorageType.String ? (string)val : null;
        public double AsDouble() => StorageType == StorageType.Double && val != null ? (double)val : 0;
        public int AsInteger() => StorageType == StorageType.Integer && val != null ? (int)val : 0;
        public ElementId AsElementId() => StorageType == StorageType.ElementId && val != null ? (ElementId)val : ElementId.InvalidElementId;
        // значение как его показывает хост: ключ/классификация - имя элемента, по которому ссылается
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.ElementId: return owner.doc.GetElement(AsElementId())?.Name ?? "";
                case StorageType.Double: return AsDouble().ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString();
                default: return AsString();
            }
        }
        bool Put(StorageType st, object v)
        {
            if (st != StorageType) return false;
            if (IsReadOnly) throw new Exceptions.InvalidOperationException("The parameter is read-only.");
            owner.doc.Modify(owner, this);
            val = v; owner.doc.Changes.ParametersWritten.Add((owner.Id, Definition.Name, AsValueString())); return true;
        }
        internal void Reload(object v) { owner.doc.Modify(owner, this); val = v; }
        public bool Set(string v) => Put(StorageType.String, v);
        public bool Set(double v) => Put(StorageType.Double, v);
        public bool Set(int v) => Put(StorageType.Integer, v);
        public bool Set(ElementId v) => Put(StorageType.ElementId, v);
        internal Parameter Copy(Element to) => new Parameter { owner = to, Definition = Definition, StorageType = StorageType, IsReadOnly = IsReadOnly, GUID = GUID, val = val };
    }

    public class ParameterSet : IEnumerable
    {
        internal List<Parameter> items = new List<Parameter>();
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
    public class ElementSet : IEnumerable
    {
        internal List<Element> items = new List<Element>();
        public int Size => items.Count;
        public void Insert(Element e) { if (!items.Contains(e)) items.Add(e); }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
    public class CategorySet : IEnumerable
    {
        internal List<Category> items = new List<Category>();
        public int Size => items.Count;
        public bool Insert(Category c) { if (Contains(c)) return false; items.Add(c); return true; }
        public bool Contains(Category c) => items.Any(x => x.Id == c.Id);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract class Binding { }
    public abstract class ElementBinding : Binding
    {
        public CategorySet Categories { get; set; }
        protected ElementBinding(CategorySet c) { Categories = c; }
    }
    public class InstanceBinding : ElementBinding { public InstanceBinding(CategorySet c) : base(c) { } }
    public class TypeBinding : ElementBinding { public TypeBinding(CategorySet c) : base(c) { } }

    // Параметр проекта - элемент документа: определение и его привязка к категориям
    public class ParameterElement : Element
    {
        internal Definition def; internal Binding bind;
    }

    // Параметры проекта: привязка определения к категориям добавляет параметр элементам (экземпляр) или их типам (тип)
    public class BindingMap
    {
        internal Document doc;
        internal IEnumerable<ParameterElement> items => doc.elements.Values.OfType<ParameterElement>();
        public int Size => items.Count();
        public bool Contains(Definition d) => items.Any(x => x.def.Name == d.Name);
        public Binding get_Item(Definition d) => items.FirstOrDefault(x => x.def.Name == d.Name)?.bind;
        public bool Insert(Definition d, Binding b) => Insert(d, b, BuiltInParameterGroup.PG_DATA);
        public bool Insert(Definition d, Binding b, BuiltInParameterGroup g)
        {
            if (Contains(d)) return false;
            d.ParameterGroup = g;
            doc.Add(new ParameterElement { def = d, bind = b, name = d.Name });
            return true;
        }
        public bool ReInsert(Definition d, Binding b) => ReInsert(d, b, d.ParameterGroup);
        public bool ReInsert(Definition d, Binding b, BuiltInParameterGroup g)
        {
            var pe = items.FirstOrDefault(x => x.def.Name == d.Name);
            if (pe == null) return Insert(d, b, g);
            doc.Modify(pe); pe.bind = b; d.ParameterGroup = g;
            foreach (var e in doc.elements.Values.ToList()) Apply(e);
            return true;
        }
        // параметр проекта удаляется вместе со значениями у элементов
        public bool Remove(Definition d)
        {
            var pe = items.FirstOrDefault(x => x.def.Name == d.Name); if (pe == null) return false;
            foreach (var e in doc.elements.Values)
            {
                var p = e.parms.Find(x => x.Definition == pe.def); if (p == null) continue;
                e.parms.Remove(p); doc.Undo(() => e.parms.Add(p));
            }
            doc.Delete(pe.Id); return true;
        }
        // элементу (или типу) привязанной категории добавляется недостающий параметр
        internal void Apply(Element e)
        {
            foreach (var pe in items)
            {
                var def = pe.def; var bind = pe.bind;
                Category cat = e is FamilySymbol fs ? fs.Family?.Category ?? fs.Category : e.Category;
                if (cat == null || !((ElementBinding)bind).Categories.Contains(cat) || (bind is TypeBinding) != (e is ElementType) || e.LookupParameter(def.Name) != null) continue;
                e.parms.Add(new Parameter { owner = e, Definition = def, StorageType = def.Storage, GUID = (def as ExternalDefinition)?.GUID ?? Guid.Empty });
            }
        }
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator { items = items.ToList() };
    }
    public class DefinitionBindingMapIterator
    {
        internal List<ParameterElement> items; int i = -1;
        public void Reset() { i = -1; }
        public bool MoveNext() => ++i < items.Count;
        public Definition Key => items[i].def;
        public object Current => items[i].bind;
    }

    public class ExternalDefinitionCreationOptions
    {
        public string Name { get; set; } public ParameterType Type { get; set; }
        public Guid GUID { get; set; } = Guid.Empty;
        public bool Visible { get; set; } = true; public bool UserModifiable { get; set; } = true;
        public string Description { get; set; } = "";
        public ExternalDefinitionCreationOptions(string name, ParameterType type) { Name = name; Type = type; }
    }

    // Файл общих параметров в формате хоста: строки с табуляцией *META/META, *GROUP/GROUP, *PARAM/PARAM
    public class DefinitionFile
    {
        internal string path;
        public DefinitionGroups Groups { get; }
        internal DefinitionFile(string path)
        {
            this.path = path; Groups = new DefinitionGroups { file = this };
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var l in File.ReadAllLines(path).Select(x => x.Split('\t')))
            {
                if (l[0] == "GROUP") groups[l[1]] = Groups.Add(l[2]);
                if (l[0] == "PARAM" && groups.TryGetValue(l[5], out var g))
                    g.Definitions.items.Add(new ExternalDefinition { GUID = new Guid(l[1]), Name = l[2], ParameterType = ToType(l[3]), Visible = l[6] == "1" });
            }
        }
        static readonly string[] types = { "", "TEXT", "INTEGER", "NUMBER", "LENGTH", "YESNO", "LOADCLASSIFICATION" };
        static ParameterType ToType(string s) => (ParameterType)Math.Max(0, Array.IndexOf(types, s));
        internal void Save()
        {
            var lines = new List<string> { "# This is a Revit shared parameter file.", "# Do not edit manually.", "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME" };
            lines.AddRange(Groups.items.Select((g, i) => $"GROUP\t{i + 1}\t{g.Name}"));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE");
            lines.AddRange(Groups.items.SelectMany((g, i) => g.Definitions.items.Cast<ExternalDefinition>()
                .Select(d => $"PARAM\t{d.GUID}\t{d.Name}\t{types[(int)d.ParameterType]}\t\t{i + 1}\t{(d.Visible ? 1 : 0)}\t\t1")));
            File.WriteAllLines(path, lines);
        }
    }
    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        internal DefinitionFile file; internal List<DefinitionGroup> items = new List<DefinitionGroup>();
        internal DefinitionGroup Add(string name) { var g = new DefinitionGroup { Name = name, file = file }; g.Definitions.group = g; items.Add(g); return g; }
        public DefinitionGroup Create(string name) { var g = Add(name); file.Save(); return g; }
        public DefinitionGroup get_Item(string name) => items.FirstOrDefault(g => g.Name == name);
        public IEnumerator<DefinitionGroup> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
    public class DefinitionGroup
    {
        internal DefinitionFile file;
        public string Name { get; internal set; }
        public Definitions Definitions { get; } = new Definitions();
    }
    public class Definitions : IEnumerable<Definition>
    {
        internal DefinitionGroup group; internal List<Definition> items = new List<Definition>();
        public Definition get_Item(string name) => items.FirstOrDefault(d => d.Name == name);
        public Definition Create(ExternalDefinitionCreationOptions o)
        {
            var d = new ExternalDefinition { Name = o.Name, ParameterType = o.Type, GUID = o.GUID == Guid.Empty ? Guid.NewGuid() : o.GUID, Visible = o.Visible };
            items.Add(d); group.file.Save(); return d;
        }
        public IEnumerator<Definition> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
