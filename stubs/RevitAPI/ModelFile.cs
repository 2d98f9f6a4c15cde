// Stand-in for the host's API (RevitAPI.dll): reads and writes the stand-in's model files (projects, the template, families, test data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.DB
{
    /*  Model file: one JSON object (UTF-8), lengths in feet, angles in radians, ids are the element ids.
        {
          "family": false,            true for a family file (*.rfa): one Family and its FamilySymbols
          "activeView": 10,           id of the view that is active when the model is opened
          "elements": [ { "id": 1, "class": "<class>", "name": "...", ...fields below... } ],
          "bindings": [ { "name": "GS_X", "type": "Text", "instance": true, "categories": ["OST_ElectricalEquipment"], "guid": "...", "group": "PG_DATA" } ],
                                      project parameters (each becomes a ParameterElement; elements and types of the categories get it)
          "picks": [ { "ids": [4] }, { "point": [1, 2, 0] }, { "link": 13, "ids": [5] }, { "ids": [4], "face": 3 } ]
                                      scripted answers to PickObject (first id), PickObjects (all ids), PickPoint (point);
                                      "link": a RevitLinkInstance id, then ids are in the linked model; "face": index of a box face
                                      (0 bottom, 1 top, 2 -X, 3 +X, 4 -Y, 5 +Y). Tests may add more with Document.Picks.Enqueue.
        }
        Element fields (all optional but "id" and "class"):
          "category": "OST_LightingFixtures"      built-in category name (a symbol or instance takes its family's when absent)
          "level": 1, "type": 3, "view": 10, "host": 7   ids: level, type (symbol, view family type...), owner view, host
          "point": [x,y,z], "rotation": 0.0        LocationPoint;   "curve": [[x,y,z],[x,y,z]]  LocationCurve (a line)
          "box": [[minx,miny,minz],[maxx,maxy,maxz]]  bounding box (a symbol's box is around its insertion point)
          "params": { "Name": value }              value: "text" (String), 5 (Integer), 5.0 (Double), {"id": 3} (ElementId), or
                                                   { "value": v, "type": "Double", "guid": "...", "readOnly": true, "ptype": "LoadClassification", "group": "PG_GENERAL" };
                                                   a name that is a BuiltInParameter (e.g. "RBS_CABLETRAY_WIDTH_PARAM") is that built-in parameter
          "connectors": [ { "origin": [x,y,z], "dir": [x,y,z], "type": "End", "to": [5] } ]   origin, dir (outward): a symbol's are local, others
                                                   in model coordinates (a tray's dir defaults to along its axis);
                                                   "to": ids of the elements joined at this connector
        By class: Family "placement" (FamilyPlacementType), "instParams" (instance parameters every placed instance gets);
          FamilySymbol "family": id; Level "elevation"; Wall "width"; Room/Space "area", "number", "boundary": [[[x,y,z],...]];
          views (ViewPlan, View3D, ViewDrafting, ViewSheet, ViewSchedule) "viewType", "level", "template", "perspective", "scale",
          "sheetNumber", "direction": [x,y,z], ViewSchedule "rows": [["cell", ...], ...] (body rows before the keys), "fields": ["key name field",
          "parameter", ...] (a key schedule: its keys are the elements with "view" = the schedule's id, class Element); ViewFamilyType "viewFamily";
          ElectricalSystem "base": id, "elements": [ids], "circuitNumber", "poles", "hot", "runs", "voltage", "powerFactor";
          RevitLinkType "path" (relative to the model file); FillPatternElement "solid"; TextNote "text";
          FamilyInstance, AnnotationSymbol, CableTray, Conduit, Duct, Pipe, Floor, Ceiling, TextNoteType (gets TEXT_SIZE, TEXT_STYLE_BOLD when absent),
          ElectricalLoadClassification, RevitLinkInstance ("point" places the link), SketchPlane, DetailLine, ModelLine, Element: common fields only.
    */
    public static class ModelFile
    {
        static readonly Dictionary<string, Type> classes = typeof(Element).Assembly.GetTypes().Where(t => typeof(Element).IsAssignableFrom(t) && !t.IsAbstract).ToDictionary(t => t.Name);
        static XYZ P(JToken t) => t == null || t.Type == JTokenType.Null ? null : new XYZ((double)t[0], (double)t[1], (double)t[2]);
        static JArray A(XYZ p) => new JArray(p.X, p.Y, p.Z);
        static T E<T>(JToken t, T def) where T : struct => t == null ? def : (T)Enum.Parse(typeof(T), (string)t);

        internal static Document Load(ApplicationServices.Application app, string path, bool open = true)
        {
            var j = JObject.Parse(File.ReadAllText(path));
            var doc = new Document(app) { PathName = path, IsFamilyDocument = (bool?)j["family"] ?? false };
            if (open) app.documents.Add(doc);
            var hosts = new List<(FamilyInstance fi, int host)>();
            foreach (JObject o in j["elements"] ?? new JArray())
            {
                var e = (Element)Activator.CreateInstance(classes[(string)o["class"]], true);
                e.name = (string)o["name"] ?? "";
                if (o["category"] != null) e.Category = new Category(E(o["category"], BuiltInCategory.INVALID));
                e.LevelId = new ElementId((int?)o["level"] ?? -1); e.typeId = new ElementId((int?)o["type"] ?? -1); e.OwnerViewId = new ElementId((int?)o["view"] ?? -1);
                if (o["point"] != null) e.Location = new LocationPoint { point = P(o["point"]), Rotation = (double?)o["rotation"] ?? 0 };
                if (o["curve"] != null) e.Location = new LocationCurve { curve = Line.CreateBound(P(o["curve"][0]), P(o["curve"][1])) };
                if (o["box"] != null) e.box = new BoundingBoxXYZ { Min = P(o["box"][0]), Max = P(o["box"][1]) };
                e.parms = Params(o["params"], e);
                var cons = o["connectors"]?.Select(c => new Connector { local = P(c["origin"]), dir = P(c["dir"]), ConnectorType = E(c["type"], ConnectorType.End), to = c["to"]?.Select(x => (int)x).ToList() ?? new List<int>() }).ToList();
                switch (e)
                {
                    case Family f: f.FamilyPlacementType = E(o["placement"], FamilyPlacementType.OneLevelBased); f.instParms = Params(o["instParams"], null); break;
                    case FamilySymbol s: s.familyId = new ElementId((int)o["family"]); s.connectors = cons; break;
                    case FamilyInstance fi: if (cons != null) fi.MEPModel.ConnectorManager = new ConnectorManager(fi, cons); if (o["host"] != null) hosts.Add((fi, (int)o["host"])); break;
                    case MEPCurve m: if (cons != null) m.ConnectorManager = new ConnectorManager(m, cons); break;
                    case Level l: l.Elevation = (double?)o["elevation"] ?? 0; break;
                    case Wall w: w.Width = (double?)o["width"] ?? 0; break;
                    case SpatialElement sp:
                        sp.Area = (double?)o["area"] ?? 0; sp.Number = (string)o["number"] ?? "";
                        sp.boundary = o["boundary"]?.Select(l => l.Select(P).ToList()).ToList() ?? new List<List<XYZ>>();
                        if (sp.LevelId.IntegerValue >= 0) sp.parms.Add(new Parameter { owner = sp, Definition = new InternalDefinition { Name = "ROOM_LEVEL_ID", BuiltInParameter = BuiltInParameter.ROOM_LEVEL_ID, ParameterType = ParameterType.LoadClassification }, StorageType = StorageType.ElementId, val = sp.LevelId, IsReadOnly = true });
                        break;
                    case ElectricalSystem es:
                        es.baseId = (int?)o["base"] ?? -1; es.members = o["elements"]?.Select(x => (int)x).ToList() ?? new List<int>();
                        es.CircuitNumber = (string)o["circuitNumber"] ?? ""; es.PolesNumber = (int?)o["poles"] ?? 1; es.HotConductorsNumber = (int?)o["hot"] ?? 1;
                        es.RunsNumber = (int?)o["runs"] ?? 1; es.Voltage = (double?)o["voltage"] ?? 0; es.PowerFactor = (double?)o["powerFactor"] ?? 1; break;
                    case RevitLinkType lt: lt.path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), (string)o["path"])); break;
                    case FillPatternElement fp: fp.solid = (bool?)o["solid"] ?? false; break;
                    case ViewFamilyType vft: vft.ViewFamily = E(o["viewFamily"], ViewFamily.Invalid); break;
                    case TextNote tn: tn.text = (string)o["text"] ?? ""; break;
                    case TextNoteType tt:
                        if (tt.get_Parameter(BuiltInParameter.TEXT_SIZE) == null) tt.parms.Add(Builtin(tt, BuiltInParameter.TEXT_SIZE, StorageType.Double, 2.5 / 304.8));
                        if (tt.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD) == null) tt.parms.Add(Builtin(tt, BuiltInParameter.TEXT_STYLE_BOLD, StorageType.Integer, 0));
                        break;
                }
                if (e is View v)
                {
                    v.ViewType = E(o["viewType"], e is ViewPlan ? ViewType.FloorPlan : e is View3D ? ViewType.ThreeD : e is ViewDrafting ? ViewType.DraftingView : e is ViewSheet ? ViewType.DrawingSheet : ViewType.Undefined);
                    v.genLevel = v.LevelId; v.IsTemplate = (bool?)o["template"] ?? false; v.scale = (int?)o["scale"] ?? 100;
                    v.ViewDirection = P(o["direction"]) ?? XYZ.BasisZ;
                    if (v is View3D v3) v3.IsPerspective = (bool?)o["perspective"] ?? false;
                    if (v is ViewSheet sh) sh.SheetNumber = (string)o["sheetNumber"] ?? "";
                    if (v is ViewSchedule vs) { vs.rows = o["rows"]?.Select(r => r.Select(c => (string)c).ToList()).ToList() ?? new List<List<string>>(); vs.Definition.fields = o["fields"]?.Select(x => (string)x).ToList() ?? new List<string>(); }
                }
                doc.Add(e, (int)o["id"]);
            }
            foreach (var e in doc.elements.Values.Where(x => x.Category == null))
                e.Category = e is FamilySymbol s ? s.Family?.Category : e is FamilyInstance fi ? fi.Symbol?.Family?.Category : null;
            foreach (var (fi, h) in hosts) fi.Host = doc.GetElement(new ElementId(h));
            foreach (JObject b in j["bindings"] ?? new JArray())
            {
                var cats = new CategorySet(); foreach (var c in b["categories"]) cats.Insert(new Category(E(c, BuiltInCategory.INVALID)));
                var def = new ExternalDefinition { Name = (string)b["name"], ParameterType = E(b["type"], ParameterType.Text), GUID = b["guid"] == null ? Guid.Empty : new Guid((string)b["guid"]) };
                def.ParameterGroup = E(b["group"], BuiltInParameterGroup.PG_DATA);
                doc.Add(new ParameterElement { def = def, name = def.Name, bind = (bool?)b["instance"] ?? true ? (Binding)new InstanceBinding(cats) : new TypeBinding(cats) });
            }
            foreach (JObject p in j["picks"] ?? new JArray())
                doc.Picks.Enqueue(new ScriptedPick { Ids = p["ids"]?.Select(x => (int)x).ToList() ?? new List<int>(), Link = (int?)p["link"] ?? -1, Face = (int?)p["face"] ?? -1, Point = P(p["point"]) });
            doc.activeView = doc.GetElement(new ElementId((int?)j["activeView"] ?? -1)) as View;
            if (open) foreach (var lt in doc.elements.Values.OfType<RevitLinkType>()) app.OpenDocumentFile(lt.path);
            return doc;
        }

        static Parameter Builtin(Element e, BuiltInParameter b, StorageType st, object v) =>
            new Parameter { owner = e, Definition = new InternalDefinition { Name = b.ToString(), BuiltInParameter = b }, StorageType = st, val = v };

        static List<Parameter> Params(JToken t, Element owner)
        {
            var res = new List<Parameter>();
            foreach (var kv in (JObject)t ?? new JObject())
            {
                JToken v = kv.Value is JObject full && full["value"] != null ? full["value"] : kv.Value;
                JObject o = kv.Value as JObject;
                var st = o?["type"] != null ? E(o["type"], StorageType.None) : v.Type == JTokenType.String ? StorageType.String : v.Type == JTokenType.Integer ? StorageType.Integer
                    : v.Type == JTokenType.Float ? StorageType.Double : StorageType.ElementId;
                object val = st == StorageType.String ? (string)v : st == StorageType.Integer ? (int)v : st == StorageType.Double ? (double)v : (object)new ElementId((int)(v is JObject io ? io["id"] : v));
                bool bi = Enum.TryParse(kv.Key, out BuiltInParameter bip) && bip != BuiltInParameter.INVALID;
                Definition def = bi ? (Definition)new InternalDefinition { BuiltInParameter = bip } : new ExternalDefinition();
                def.Name = kv.Key;
                def.ParameterType = E(o?["ptype"], st == StorageType.String ? ParameterType.Text : st == StorageType.Integer ? ParameterType.Integer : st == StorageType.Double ? ParameterType.Number : ParameterType.LoadClassification);
                def.ParameterGroup = E(o?["group"], BuiltInParameterGroup.PG_DATA);
                res.Add(new Parameter { owner = owner, Definition = def, StorageType = st, val = val, IsReadOnly = (bool?)o?["readOnly"] ?? false, GUID = o?["guid"] == null ? Guid.Empty : new Guid((string)o["guid"]) });
            }
            return res;
        }

        static JObject Params(IEnumerable<Parameter> ps)
        {
            var o = new JObject();
            foreach (var p in ps)
            {
                JToken v = p.val == null ? JValue.CreateNull() : p.val is ElementId id ? new JObject { ["id"] = id.IntegerValue } : new JValue(p.val);
                o[p.Definition.Name] = new JObject { ["value"] = v, ["type"] = p.StorageType.ToString(), ["ptype"] = p.Definition.ParameterType.ToString(), ["group"] = p.Definition.ParameterGroup.ToString(), ["readOnly"] = p.IsReadOnly };
                if (p.IsShared) o[p.Definition.Name]["guid"] = p.GUID.ToString();
            }
            return o;
        }

        internal static void Save(Document doc, string path)
        {
            var els = new JArray();
            foreach (var e in doc.elements.Values.Where(x => !(x is ParameterElement)))
            {
                var o = new JObject { ["id"] = e.Id.IntegerValue, ["class"] = e.GetType().Name, ["name"] = e.name, ["params"] = Params(e.parms) };
                if (e.Category != null) o["category"] = ((BuiltInCategory)e.Category.Id.IntegerValue).ToString();
                if (e.LevelId.IntegerValue >= 0) o["level"] = e.LevelId.IntegerValue;
                if (e.typeId.IntegerValue >= 0) o["type"] = e.typeId.IntegerValue;
                if (e.OwnerViewId.IntegerValue >= 0) o["view"] = e.OwnerViewId.IntegerValue;
                if (e.Location is LocationPoint lp) { o["point"] = A(lp.Point); o["rotation"] = lp.Rotation; }
                if (e.Location is LocationCurve lc) o["curve"] = new JArray(A(lc.Curve.GetEndPoint(0)), A(lc.Curve.GetEndPoint(1)));
                if (e.box != null) o["box"] = new JArray(A(e.box.Min), A(e.box.Max));
                var cons = e is FamilySymbol fs ? fs.connectors : ConnectorManager.Of(e)?.items;
                if (cons != null) o["connectors"] = new JArray(cons.Select(c => new JObject { ["origin"] = A(c.local), ["dir"] = c.dir == null ? null : A(c.dir), ["type"] = c.ConnectorType.ToString(), ["to"] = new JArray(c.to) }));
                switch (e)
                {
                    case Family f: o["placement"] = f.FamilyPlacementType.ToString(); o["instParams"] = Params(f.instParms); break;
                    case FamilySymbol s: o["family"] = s.familyId.IntegerValue; break;
                    case FamilyInstance fi: if (fi.Host != null) o["host"] = fi.Host.Id.IntegerValue; break;
                    case Level l: o["elevation"] = l.Elevation; break;
                    case Wall w: o["width"] = w.Width; break;
                    case SpatialElement sp: o["area"] = sp.Area; o["number"] = sp.Number; o["boundary"] = new JArray(sp.boundary.Select(l => new JArray(l.Select(A)))); o["params"][nameof(BuiltInParameter.ROOM_LEVEL_ID)]?.Parent.Remove(); break;
                    case ElectricalSystem es:
                        o["base"] = es.baseId; o["elements"] = new JArray(es.members); o["circuitNumber"] = es.CircuitNumber; o["poles"] = es.PolesNumber;
                        o["hot"] = es.HotConductorsNumber; o["runs"] = es.RunsNumber; o["voltage"] = es.Voltage; o["powerFactor"] = es.PowerFactor; break;
                    case RevitLinkType lt: o["path"] = lt.path; break;
                    case FillPatternElement fp: o["solid"] = fp.solid; break;
                    case ViewFamilyType vft: o["viewFamily"] = vft.ViewFamily.ToString(); break;
                    case TextNote tn: o["text"] = tn.Text; break;
                }
                if (e is View v)
                {
                    o["viewType"] = v.ViewType.ToString(); o["template"] = v.IsTemplate; o["scale"] = v.Scale; o["direction"] = A(v.ViewDirection);
                    if (v.genLevel.IntegerValue >= 0) o["level"] = v.genLevel.IntegerValue;
                    if (v is View3D v3) o["perspective"] = v3.IsPerspective;
                    if (v is ViewSheet sh) o["sheetNumber"] = sh.SheetNumber;
                    if (v is ViewSchedule vs) { o["rows"] = new JArray(vs.rows.Select(r => new JArray(r))); o["fields"] = new JArray(vs.Definition.fields); }
                }
                els.Add(o);
            }
            var b = new JArray(doc.ParameterBindings.items.Select(x => new JObject {
                ["name"] = x.def.Name, ["type"] = x.def.ParameterType.ToString(), ["instance"] = x.bind is InstanceBinding, ["group"] = x.def.ParameterGroup.ToString(),
                ["categories"] = new JArray(((ElementBinding)x.bind).Categories.items.Select(c => ((BuiltInCategory)c.Id.IntegerValue).ToString())),
                ["guid"] = (x.def as ExternalDefinition)?.GUID.ToString() }));
            var j = new JObject { ["family"] = doc.IsFamilyDocument, ["activeView"] = doc.activeView?.Id.IntegerValue ?? -1, ["elements"] = els, ["bindings"] = b };
            File.WriteAllText(path, j.ToString());
        }
    }
}
