// Stand-in for the host's API (RevitAPI.dll): the element collector and its filters, filtering the document's elements for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter { internal abstract bool Passes(Element e); }
    public class ElementClassFilter : ElementFilter
    {
        readonly Type t; public ElementClassFilter(Type t) { this.t = t; }
        internal override bool Passes(Element e) => t.IsInstanceOfType(e);
    }
    public class ElementCategoryFilter : ElementFilter
    {
        readonly int c; public ElementCategoryFilter(BuiltInCategory c) { this.c = (int)c; }
        internal override bool Passes(Element e) => !(e is Family) && e.Category?.Id.IntegerValue == c; // a family itself has no category (only FamilyCategory)
    }
    public class LogicalOrFilter : ElementFilter
    {
        readonly IList<ElementFilter> fs;
        public LogicalOrFilter(IList<ElementFilter> fs) { this.fs = fs; }
        public LogicalOrFilter(ElementFilter a, ElementFilter b) { fs = new[] { a, b }; }
        internal override bool Passes(Element e) => fs.Any(f => f.Passes(e));
    }
    public class LogicalAndFilter : ElementFilter
    {
        readonly IList<ElementFilter> fs;
        public LogicalAndFilter(IList<ElementFilter> fs) { this.fs = fs; }
        public LogicalAndFilter(ElementFilter a, ElementFilter b) { fs = new[] { a, b }; }
        internal override bool Passes(Element e) => fs.All(f => f.Passes(e));
    }
    // бокс элемента пересекает (или касается) контур
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        readonly Outline o; readonly double tol;
        public BoundingBoxIntersectsFilter(Outline o) { this.o = o; }
        public BoundingBoxIntersectsFilter(Outline o, double tolerance) { this.o = o; tol = tolerance; }
        internal override bool Passes(Element e) => e.box != null && o.Intersects(e.box, tol);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> q;
        public FilteredElementCollector(Document doc) { q = doc.elements.Values; }
        // элементы вида: принадлежащие ему и модельные, не скрытые в нём
        public FilteredElementCollector(Document doc, ElementId viewId)
        {
            var v = (View)doc.GetElement(viewId); bool model = !(v is ViewSchedule || v is ViewDrafting || v is ViewSheet);
            q = doc.elements.Values.Where(e => (e.OwnerViewId == viewId || (model && e.OwnerViewId == ElementId.InvalidElementId && !(e is ElementType) && !(e is View) && e.Category != null)) && !v.hidden.Contains(e.Id));
        }
        FilteredElementCollector Where(Func<Element, bool> f) { q = q.Where(f); return this; }
        public FilteredElementCollector OfClass(Type t) => WherePasses(new ElementClassFilter(t));
        public FilteredElementCollector OfCategory(BuiltInCategory c) => WherePasses(new ElementCategoryFilter(c));
        public FilteredElementCollector WherePasses(ElementFilter f) => Where(f.Passes);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));
        public FilteredElementCollector Excluding(ICollection<ElementId> ids) { var s = new HashSet<ElementId>(ids); return Where(e => !s.Contains(e.Id)); }
        public IList<Element> ToElements() => q.ToList();
        public IEnumerator<Element> GetEnumerator() => q.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
