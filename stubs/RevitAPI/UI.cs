// Stand-in for the host's API (RevitAPIUI.dll): commands, UI application/document, scripted picks, ribbon, dialogs, external events, attributes, exceptions.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }
    public interface IExternalCommand { Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements); }
    public interface IExternalApplication { Result OnStartup(UIControlledApplication application); Result OnShutdown(UIControlledApplication application); }

    public class ExternalCommandData
    {
        public UIApplication Application { get; }
        public ExternalCommandData(UIApplication app) { Application = app; } // хост создаёт перед вызовом команды
    }

    public class UIApplication
    {
        internal static UIApplication host; // то, что хост передаёт внешним событиям
        public ApplicationServices.Application Application { get; }
        public UIApplication(ApplicationServices.Application app) { Application = app; if (host == null) host = this; }
        public UIDocument ActiveUIDocument => Application.active == null ? null : UIDocument.Of(Application.active);
        // открытый документ становится активным, его активный вид - тоже (с событием ViewActivated)
        public UIDocument OpenAndActivateDocument(string path)
        {
            var d = Application.active = Application.OpenDocumentFile(path);
            if (d.activeView != null) UIControlledApplication.current?.OnViewActivated(d, d.activeView);
            return ActiveUIDocument;
        }
    }

    public class UIView
    {
        readonly UIDocument ui;
        public ElementId ViewId { get; }
        internal UIView(UIDocument ui, ElementId id) { this.ui = ui; ViewId = id; }
        /// <summary>
        /// Closing only removes the view's id from the list of open views, even when it is the last
        /// one; Revit throws instead of closing the last open view.
        /// </summary>
        public void Close() { ui.open.Remove(ViewId); }
    }

    public class UIDocument
    {
        internal List<ElementId> open = new List<ElementId>();
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        UIDocument(Document d) { Document = d; Selection = new Selection.Selection(d); if (d.activeView != null) open.Add(d.activeView.Id); }
        internal static UIDocument Of(Document d) => d.ui ?? (d.ui = new UIDocument(d));
        // смена активного вида открывает его и сообщает подписчикам ViewActivated
        public View ActiveView
        {
            get => Document.activeView;
            set
            {
                Document.activeView = value;
                if (!open.Contains(value.Id)) open.Add(value.Id);
                UIControlledApplication.current?.OnViewActivated(Document, value);
            }
        }
        public IList<UIView> GetOpenUIViews() => open.Select(i => new UIView(this, i)).ToList();
    }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8 }
    public static class TaskDialog
    {
        // текст уходит в консоль; кнопок нет - ответ "Закрыть"
        public static TaskDialogResult Show(string title, string text) { Console.WriteLine($"[{title}] {text}"); return TaskDialogResult.Close; }
    }

    public interface IExternalEventHandler { void Execute(UIApplication app); string GetName(); }
    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }
    public class ExternalEvent
    {
        readonly IExternalEventHandler h;
        ExternalEvent(IExternalEventHandler h) { this.h = h; }
        public static ExternalEvent Create(IExternalEventHandler h) => new ExternalEvent(h);
        // хост выполняет обработчик сразу, со своим UIApplication
        public ExternalEventRequest Raise() { h.Execute(UIApplication.host); return ExternalEventRequest.Accepted; }
    }

    // Лента: вкладки, панели и кнопки хранят то, что им задали
    public abstract class RibbonItemData
    {
        public string Name { get; } public string Text { get; set; }
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }
    }
    public class PushButtonData : RibbonItemData
    {
        public string AssemblyName { get; set; } public string ClassName { get; set; }
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
    }
    public class SplitButtonData : RibbonItemData { public SplitButtonData(string name, string text) : base(name, text) { } }
    public abstract class RibbonItem
    {
        object largeImage;
        public string Name { get; internal set; } public string ItemText { get; set; } public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true; public bool Visible { get; set; } = true;
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)largeImage; set => largeImage = value; }
    }
    public class PushButton : RibbonItem { public string AssemblyName { get; internal set; } public string ClassName { get; internal set; } }
    public class SplitButton : RibbonItem
    {
        internal List<RibbonItem> items = new List<RibbonItem>();
        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
        public PushButton AddPushButton(PushButtonData d) { var b = RibbonPanel.Make(d) as PushButton; items.Add(b); return b; }
        public void AddSeparator() => items.Add(null);
        public IList<RibbonItem> GetItems() => items.Where(i => i != null).ToList();
    }
    public class RibbonPanel
    {
        internal List<RibbonItem> items = new List<RibbonItem>();
        public string Name { get; } public string Title { get; set; }
        public bool Enabled { get; set; } = true; public bool Visible { get; set; } = true;
        internal RibbonPanel(string name) { Name = Title = name; }
        internal static RibbonItem Make(RibbonItemData d) => d is PushButtonData p
            ? new PushButton { Name = p.Name, ItemText = p.Text, AssemblyName = p.AssemblyName, ClassName = p.ClassName }
            : (RibbonItem)new SplitButton { Name = d.Name, ItemText = d.Text };
        /// <summary>
        /// The item is added even if its name repeats one already on the panel; Revit throws an
        /// ArgumentException for a duplicate item name.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData d) { var i = Make(d); items.Add(i); return i; }
        public IList<RibbonItem> GetItems() => items.ToList();
    }

    public class UIControlledApplication
    {
        internal static UIControlledApplication current;
        readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();
        public ApplicationServices.ControlledApplication ControlledApplication { get; }
        /// <summary>
        /// Every add-in gets the same fixed id here, unlike Revit, where this is the id of the
        /// add-in currently being called, as registered in its manifest.
        /// </summary>
        public AddInId ActiveAddInId { get; } = new AddInId(new Guid("6D2E6A2C-7B3F-4F0E-9C1A-2B3C4D5E6F70"));
        public event EventHandler<Events.ViewActivatedEventArgs> ViewActivated;
        public UIControlledApplication(ApplicationServices.Application app) { ControlledApplication = new ApplicationServices.ControlledApplication(app); current = this; } // создаёт хост при старте
        public void CreateRibbonTab(string name) { if (tabs.ContainsKey(name)) throw new Exceptions.ArgumentException("Tab " + name + " already exists."); tabs[name] = new List<RibbonPanel>(); }
        public RibbonPanel CreateRibbonPanel(string tab, string name)
        {
            if (!tabs.TryGetValue(tab, out var ps)) throw new Exceptions.ArgumentException("Tab " + tab + " does not exist.");
            if (ps.Any(p => p.Name == name)) throw new Exceptions.ArgumentException("Panel " + name + " already exists.");
            var r = new RibbonPanel(name); ps.Add(r); return r;
        }
        /// <summary>
        /// An unknown tab makes the dictionary lookup throw KeyNotFoundException, unlike Revit,
        /// which throws an ArgumentException.
        /// </summary>
        public List<RibbonPanel> GetRibbonPanels(string tab) => tabs[tab].ToList();
        // исключение обработчика хост показывает, а не передаёт дальше
        internal void OnViewActivated(Document d, View cur)
        {
            try { ViewActivated?.Invoke(this, new Events.ViewActivatedEventArgs(d, cur)); }
            catch (Exception ex) { Console.WriteLine("ViewActivated handler failed: " + ex.GetType().Name + ": " + ex.Message); }
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs
    {
        public Document Document { get; } public View CurrentActiveView { get; }
        internal ViewActivatedEventArgs(Document d, View c) { Document = d; CurrentActiveView = c; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }
    public interface ISelectionFilter { bool AllowElement(Element elem); bool AllowReference(Reference reference, XYZ position); }

    // Выбор пользователя: ответы берутся из очереди Document.Picks; пустая очередь - как Esc в хосте
    public class Selection
    {
        readonly Document doc; List<ElementId> sel = new List<ElementId>();
        internal Selection(Document d) { doc = d; }
        public bool IsValidObject => doc.Application.documents.Contains(doc);
        public ICollection<ElementId> GetElementIds() => sel.ToList();
        public void SetElementIds(ICollection<ElementId> ids) { sel = ids.Where(i => doc.GetElement(i) != null).ToList(); } // InvalidElementId selects nothing
        ScriptedPick Next()
        {
            if (doc.Picks.Count == 0) throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
            return doc.Picks.Dequeue();
        }
        Reference Ref(ScriptedPick p, int id, ObjectType t, ISelectionFilter f)
        {
            Reference r;
            if (t == ObjectType.LinkedElement)
            {
                var link = (RevitLinkInstance)doc.GetElement(new ElementId(p.Link));
                r = new Reference(link.GetLinkDocument().GetElement(new ElementId(id)), p.Face).CreateLinkReference(link);
            }
            else r = new Reference(doc.GetElement(new ElementId(id)), p.Face);
            r.GlobalPoint = p.Point ?? (r.elem.Location as LocationPoint)?.Point;
            // A scripted pick that the filter rejects throws InvalidOperationException here; in
            // Revit, the filter only keeps the user from picking such items, and the call does not
            // fail.
            if (f != null && !(f.AllowElement(doc.GetElement(r.ElementId)) && f.AllowReference(r, r.GlobalPoint)))
                throw new Exceptions.InvalidOperationException($"Scripted pick of element {id} is not allowed by the selection filter.");
            return r;
        }
        public Reference PickObject(ObjectType t, string prompt) => PickObject(t, null, prompt);
        public Reference PickObject(ObjectType t, ISelectionFilter f, string prompt) { var p = Next(); return Ref(p, p.Ids[0], t, f); }
        public IList<Reference> PickObjects(ObjectType t, string prompt) => PickObjects(t, null, prompt);
        public IList<Reference> PickObjects(ObjectType t, ISelectionFilter f, string prompt) { var p = Next(); return p.Ids.Select(i => Ref(p, i, t, f)).ToList(); }
        // точка на рабочей плоскости активного вида
        public XYZ PickPoint(string prompt)
        {
            // With no sketch plane on the active view, the scripted point is returned unprojected;
            // Revit throws an InvalidOperationException when the active view has no work plane.
            XYZ q = Next().Point; var pl = doc.ActiveView?.SketchPlane?.GetPlane();
            return pl == null ? q : q - pl.Normal * (q - pl.Origin).DotProduct(pl.Normal);
        }
    }
}

namespace Autodesk.Revit.DB
{
    // Один сценарный ответ на выбор: элементы (Ids), связь (Link), грань (Face), точка (Point)
    public class ScriptedPick
    {
        public List<int> Ids { get; set; } = new List<int>();
        public int Link { get; set; } = -1;
        public int Face { get; set; } = -1;
        public XYZ Point { get; set; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        readonly Application app;
        internal ControlledApplication(Application a) { app = a; }
        public string VersionNumber => app.VersionNumber;
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic, Manual, ReadOnly }
    public enum RegenerationOption { Automatic, Manual }
    [AttributeUsage(AttributeTargets.Class)] public class TransactionAttribute : Attribute { public TransactionMode Mode { get; } public TransactionAttribute(TransactionMode m) { Mode = m; } }
    [AttributeUsage(AttributeTargets.Class)] public class RegenerationAttribute : Attribute { public RegenerationOption Option { get; } public RegenerationAttribute(RegenerationOption o) { Option = o; } }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException { public ApplicationException(string m) : base(m) { } }
    public class OperationCanceledException : ApplicationException { public OperationCanceledException(string m) : base(m) { } }
    public class InvalidOperationException : ApplicationException { public InvalidOperationException(string m) : base(m) { } }
    public class ModificationOutsideTransactionException : InvalidOperationException { public ModificationOutsideTransactionException(string m) : base(m) { } }
    public class ArgumentException : ApplicationException { public ArgumentException(string m) : base(m) { } }
    public class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException(string m) : base(m) { } }
}
