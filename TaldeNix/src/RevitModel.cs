/*
 * Builds in-memory trees of the Revit electrical network from a document's ElectricalSystem
 * elements, using MyELSE nodes linked by nexts and prev, and by nexts_c for circuit nodes. Each
 * GetRevitElectStruct… entry point first picks roots. A root is the base equipment of a system
 * that is not itself a member of any system, taken once per element id. Each root is then grown
 * breadth-first by one of the tree_from_zero… builders, which add each unseen family instance
 * once, tracked by an id list. Variants differ in the data each node carries, in whether group or
 * circuit nodes are inserted, and in whether a flat node list is also returned. The static fields
 * hold handles, a progress form, tree lists and marking state, and the builders here neither read
 * nor write them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using TaldeNix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static TaldeNix.RevitModel;

namespace TaldeNix
{
    /// <summary>
    /// All fields and methods of RevitModel itself are static, so these handles and lists are one
    /// set per process, shared by every caller.
    /// </summary>
    public class RevitModel
    {
        public static bool roomPowerIs10=true;
        public static double big_dist = 3.9370078740157477;
        public static double low_dist200 = 200d;
        public static double low_dist = 0.6561679790026247;
        /// <summary>
        /// The builders take a Document parameter with the same name, which hides this field inside
        /// them, so they work on whatever document is passed rather than on this handle.
        /// </summary>
        public static Document doc;
        public static UIDocument uidoc;
        public static AdnRme.ProgressForm pf;
        /// <summary>
        /// The GetRevitElectStruct methods declare a local list with this same name and return that
        /// list, so they never assign this field; it changes only by direct assignment elsewhere.
        /// </summary>
        public static List<MyELSE> revitElSysStruct;
        /// <summary>
        /// GetRevitElectStruct3 declares a local with this name, so its flat list is returned, not
        /// stored here.
        /// </summary>
        public static List<MyELSE> elemsInTree;
        /// <summary>
        /// Null until a caller assigns a trace definition; readers must check for null.
        /// </summary>
        public static TraceDefinition gUserTraceDef = null;
        /// <summary>
        /// Marking and hide/unhide state start empty: markFromShema is false and every id list here
        /// is null until assigned, so readers must check for null before use.
        /// </summary>
        public static List<ElementId> markFromShemaIds;
        public static bool markFromShema=false;
        public static (List<ElementId> hld, List<ElementId> unhld) hide_unhide = (null, null);
        /// <summary>
        /// Returns one tree per root. Example: panel A's circuit feeds panel B, and B's circuit
        /// feeds lamp L; the system members are {B, L}, so A is the only root and B is reached
        /// inside A's tree instead of getting its own. A document with no electrical systems gives
        /// an empty list.
        /// </summary>
        public static List<MyELSE> GetRevitElectStruct(Document doc)
        {
            var esCol = new FilteredElementCollector(doc);
            var elSysList = esCol.OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();

            // First pass gathers every family instance that is a member of any system; duplicates
            // are harmless because the list is only used for a membership test.
            List<FamilyInstance> notBaseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var nbelems = GetNotBaseElems(es);
                notBaseElems.AddRange(nbelems);
            }

            // Second pass: a system with no base equipment is skipped, and a base already
            // collected is not added again, since several circuits usually share one panel.
            List<FamilyInstance> baseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var be = es.BaseEquipment;
                if (be == null) continue;
                // Find compares element ids, so the same instance reached through different
                // systems counts as one.
                var isInNotBaseElems = notBaseElems.Find(x => x.Id == be.Id);
                if (isInNotBaseElems == null)
                {
                    var isInBaseElems = baseElems.Find(x => x.Id == be.Id);
                    if (isInBaseElems == null) baseElems.Add(be);
                }
            }

            // This local hides the static field of the same name.
            List<MyELSE> revitElSysStruct = new List<MyELSE>();
            foreach (var fbe in baseElems)
            {
                var me = tree_from_zero_in_s_circuits_with_faz(fbe);
                revitElSysStruct.Add(me);
            }

            return revitElSysStruct;
        }

        /// <summary>
        /// Same root selection as GetRevitElectStruct, but each tree puts GroupGS nodes between a
        /// panel and its circuit members, keeps only isFSKElem instances and expands only panels.
        /// </summary>
        public static List<MyELSE> GetRevitElectStructWithGroups(Document doc)
        {
            var esCol = new FilteredElementCollector(doc);
            var elSysList = esCol.OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();

            List<FamilyInstance> notBaseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var nbelems = GetNotBaseElems(es);
                notBaseElems.AddRange(nbelems);
            }

            List<FamilyInstance> baseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var be = es.BaseEquipment;
                if (be == null) continue;
                var isInNotBaseElems = notBaseElems.Find(x => x.Id == be.Id);
                if (isInNotBaseElems == null)
                {
                    var isInBaseElems = baseElems.Find(x => x.Id == be.Id);
                    if (isInBaseElems == null) baseElems.Add(be);
                }
            }

            List<MyELSE> revitElSysStruct = new List<MyELSE>();
            foreach (var fbe in baseElems)
            {
                var me = tree_from_zero_in_s_circuits_with_groups(fbe);
                revitElSysStruct.Add(me);
            }

            return revitElSysStruct;
        }
        /// <summary>
        /// Same root selection, but the trees keep circuit nodes in nexts_c between a panel and the
        /// elements that circuit feeds.
        /// </summary>
        public static List<MyELSE> GetRevitElectStructWithCircuits(Document doc)
        {
            var esCol = new FilteredElementCollector(doc);
            var elSysList = esCol.OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();

            List<FamilyInstance> notBaseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var nbelems = GetNotBaseElems(es);
                notBaseElems.AddRange(nbelems);
            }

            List<FamilyInstance> baseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var be = es.BaseEquipment;
                if (be == null) continue;
                var isInNotBaseElems = notBaseElems.Find(x => x.Id == be.Id);
                if (isInNotBaseElems == null)
                {
                    var isInBaseElems = baseElems.Find(x => x.Id == be.Id);
                    if (isInBaseElems == null) baseElems.Add(be);
                }
            }

            List<MyELSE> revitElSysStruct = new List<MyELSE>();
            foreach (var fbe in baseElems)
            {
                var me = tree_from_zero_in_s_circuits_with_circuits(fbe);
                revitElSysStruct.Add(me);
            }

            return revitElSysStruct;
        }

        /// <summary>
        /// Returns the circuit-node trees plus one flat list of every element node from all trees,
        /// appended in root order; roots and circuit nodes are not in the flat list.
        /// </summary>
        public static (List<MyELSE>, List<MyELSE>) GetRevitElectStructWithCircuitsExt(Document doc)
        {
            List<MyELSE> elems = new List<MyELSE>();
            var esCol = new FilteredElementCollector(doc);
            var elSysList = esCol.OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();

            List<FamilyInstance> notBaseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var nbelems = GetNotBaseElems(es);
                notBaseElems.AddRange(nbelems);
            }

            List<FamilyInstance> baseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var be = es.BaseEquipment;
                if (be == null) continue;
                var isInNotBaseElems = notBaseElems.Find(x => x.Id == be.Id);
                if (isInNotBaseElems == null)
                {
                    var isInBaseElems = baseElems.Find(x => x.Id == be.Id);
                    if (isInBaseElems == null) baseElems.Add(be);
                }
            }

            List<MyELSE> revitElSysStruct = new List<MyELSE>();
            foreach (var fbe in baseElems)
            {
                var (me,el) = tree_from_zero_in_s_circuits_with_circuits_ext(fbe);
                revitElSysStruct.Add(me);
                elems.AddRange(el);
            }
            return (revitElSysStruct, elems);
        }
        /// <summary>
        /// Uses GetNotBaseElems2, which gives the same member test. elemAndTopES is filled, not
        /// read: each added node is appended with the system it was reached through, and the list
        /// is not cleared, so pairs from earlier calls remain.
        /// </summary>
        public static List<MyELSE> GetRevitElectStruct(Document doc, List<(MyELSE,ElectricalSystem)> elemAndTopES)
        {
            var esCol = new FilteredElementCollector(doc);
            var elSysList = esCol.OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();

            List<FamilyInstance> notBaseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var nbelems = GetNotBaseElems2(es);
                notBaseElems.AddRange(nbelems);
            }

            List<FamilyInstance> baseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var be = es.BaseEquipment;
                if (be == null) continue;
                var isInNotBaseElems = notBaseElems.Find(x => x.Id == be.Id);
                if (isInNotBaseElems == null)
                {
                    var isInBaseElems = baseElems.Find(x => x.Id == be.Id);
                    if (isInBaseElems == null) baseElems.Add(be);
                }
            }

            List<MyELSE> revitElSysStruct = new List<MyELSE>();
            foreach (var fbe in baseElems)
            {
                var me = tree_from_zero_in_s_circuits_with_faz2(fbe, elemAndTopES);
                revitElSysStruct.Add(me);
            }

            return revitElSysStruct;
        }

        /// <summary>
        /// Returns the trees plus one flat list of every non-root node, shared across all roots
        /// through the builder's elems argument; these nodes carry CircuitNumber but not
        /// electricalSystem or nFazQty.
        /// </summary>
        public static (List<MyELSE>, List<MyELSE>) GetRevitElectStruct2(Document doc)
        {
            List<MyELSE> elems = new List<MyELSE>();

            var esCol = new FilteredElementCollector(doc);
            var elSysList = esCol.OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();

            List<FamilyInstance> notBaseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var nbelems = GetNotBaseElems3(es);
                notBaseElems.AddRange(nbelems);
            }

            List<FamilyInstance> baseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var be = es.BaseEquipment;
                if (be == null) continue;
                var isInNotBaseElems = notBaseElems.Find(x => x.Id == be.Id);
                if (isInNotBaseElems == null)
                {
                    var isInBaseElems = baseElems.Find(x => x.Id == be.Id);
                    if (isInBaseElems == null) baseElems.Add(be);
                }
            }

            List<MyELSE> revitElSysStruct = new List<MyELSE>();
            foreach (var fbe in baseElems)
            {
                var me = tree_from_zero_in_s_circuits_with_faz2_3(fbe, elems);
                revitElSysStruct.Add(me);
            }

            return (revitElSysStruct, elems);
        }
        
        /// <summary>
        /// Returns the trees plus a flat list holding each root followed by its nodes in
        /// breadth-first order. Nodes carry electricalSystem, CircuitNumber and, for single-pole
        /// systems, nFazQty = 1.
        /// </summary>
        public static (List<MyELSE>, List<MyELSE>) GetRevitElectStruct3(Document doc)
        {
            var esCol = new FilteredElementCollector(doc);
            var elSysList = esCol.OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();

            List<FamilyInstance> notBaseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var nbelems = GetNotBaseElems(es);
                notBaseElems.AddRange(nbelems);
            }

            List<FamilyInstance> baseElems = new List<FamilyInstance>();
            foreach (var es in elSysList)
            {
                var be = es.BaseEquipment;
                if (be == null) continue;
                var isInNotBaseElems = notBaseElems.Find(x => x.Id == be.Id);
                if (isInNotBaseElems == null)
                {
                    var isInBaseElems = baseElems.Find(x => x.Id == be.Id);
                    if (isInBaseElems == null) baseElems.Add(be);
                }
            }

            List<MyELSE> revitElSysStruct = new List<MyELSE>();
            List<MyELSE> elemsInTree = new List<MyELSE>();
            foreach (var fbe in baseElems)
            {
                var (me, el) = tree_from_zero_in_s_circuits_with_faz3(fbe);
                revitElSysStruct.Add(me);
                elemsInTree.AddRange(el);
            }

            return (revitElSysStruct, elemsInTree);
        }

        /// <summary>
        /// Collects the YZEL nodes below me and looks through every other node type. A non-YZEL
        /// node is replaced by its children, while a YZEL node is kept and not descended into; me
        /// itself is never included. Example: me.nexts = [Group 1 {e1, e2}, e3], all e nodes YZEL,
        /// gives [e3, e1, e2]. A non-YZEL leaf contributes nothing.
        /// </summary>
        public static List<MyELSE> GetNextsSkipGroup(MyELSE me)
        {
            // Copying keeps the queue's RemoveAt calls from changing me.nexts.
            List<MyELSE> lmy = new List<MyELSE>(me.nexts);
            List<MyELSE> miresult = new List<MyELSE>();
            while (lmy.Count > 0)
            {
                MyELSE element = lmy[0];
                lmy.RemoveAt(0);
                if (element.tip == MyELSE.ELE_TYPE.YZEL)
                {
                    miresult.Add(element);
                }
                else
                {
                    lmy.AddRange(element.nexts);
                }
            }

            return miresult;
        }
        
        /// <summary>
        /// Breadth-first search over nexts only; nodes kept in nexts_c are never visited. Returns
        /// the first match in visiting order, or null when no node matches eid.
        /// </summary>
        public static MyELSE FindInRevitStruct(List<MyELSE> TotalStruct, ElementId eid)
        {
            MyELSE result = null;
            // Copying keeps the search from changing the caller's list; an empty list returns null
            // at once.
            var lmy = new List<MyELSE>(TotalStruct);
            while (lmy.Count > 0)
            {
                var element = lmy[0];
                lmy.RemoveAt(0);
                if (element.ModelFamInstId == eid)
                {
                    result = element;
                    break;
                }
                else if (element.nexts != null)
                {
                    // Children go to the back of the queue, so shallower nodes match first; a node
                    // whose nexts is null is treated as a leaf.
                    lmy.AddRange(element.nexts);
                }
            }

            return result;
        }
        

        /// <summary>
        /// Returns the system's members that are family instances, in enumeration order; other
        /// member types are dropped. Here it feeds only the member test of root selection.
        /// </summary>
        private static List<FamilyInstance> GetNotBaseElems(ElectricalSystem ess)
        {
            List<FamilyInstance> fiList = new List<FamilyInstance>();
            var elset = ess.Elements;
            IEnumerator em = elset.GetEnumerator();
            while (em.MoveNext())
            {
                if (em.Current is FamilyInstance tfi) fiList.Add(tfi);
            }
            return fiList;
        }

        /// <summary>
        /// Grows one tree breadth-first, with RemoveAt(0) making the queue FIFO. For each dequeued
        /// node, every family-instance member of every system on its MEP model becomes a child
        /// unless its id is already in meIds. Each instance therefore appears once, under the first
        /// node that reached it, and cycles stop. Every child is queued, not only panels.
        /// </summary>
        internal static MyELSE tree_from_zero_in_s_circuits_with_faz(FamilyInstance RootPanel)
        {
            MyELSE rootMe = new MyELSE(RootPanel) { isBase = true };
            List<MyELSE> alreadyCircuitsMe = new List<MyELSE>() { rootMe };
            // Seeded with the root's id, so the root is skipped when it shows up again among a
            // system's members.
            List<ElementId> meIds = new List<ElementId>() { RootPanel.Id };
            while (alreadyCircuitsMe.Count > 0)
            {
                MyELSE curMe = alreadyCircuitsMe[0];
                alreadyCircuitsMe.RemoveAt(0);
                IEnumerator em = curMe.ModelFamInst.MEPModel.ElectricalSystems.GetEnumerator();
                while (em.MoveNext())
                {
                    if (em.Current is Autodesk.Revit.DB.Electrical.ElectricalSystem es)
                    {
                        var elset = es.Elements;
                        IEnumerator em2 = elset.GetEnumerator();
                        while (em2.MoveNext())
                        {
                            
                            if (em2.Current is FamilyInstance tfi)
                                if (!meIds.Contains(tfi.Id))
                                {
                                    // Marked before queuing, so a member listed by two systems of
                                    // this node is still added only once.
                                    meIds.Add(tfi.Id);
                                    MyELSE tmye = new MyELSE(tfi);
                                    tmye.electricalSystem = es;
                                    // Example: a one-pole circuit numbered 3 feeding lamps L1 and
                                    // L2 gives both children CircuitNumber 3 and nFazQty 1; a
                                    // three-pole circuit leaves nFazQty at whatever MyELSE set.
                                    if (es.PolesNumber == 1)
                                    {
                                        tmye.nFazQty = 1;
                                    } 
                                    tmye.CircuitNumber = es.CircuitNumber;
                                    curMe.nexts.Add(tmye);
                                    tmye.prev = curMe;
                                    alreadyCircuitsMe.Add(tmye);
                                }
                        }
                    }
                }
            }
            return rootMe;
        }
        /// <summary>
        /// Like tree_from_zero_in_s_circuits_with_faz, but children are wrapped in one GroupGS node
        /// per circuit number under each panel. Example: panel P with circuits 1 {e1, e2} and 2
        /// {e3} gives P.nexts = [Группа 1 {e1, e2}, Группа 2 {e3}]. Two systems with the same
        /// CircuitNumber under one panel share one group.
        /// </summary>
        internal static MyELSE tree_from_zero_in_s_circuits_with_groups(FamilyInstance RootPanel)
        {
            MyELSE rootMe = new MyELSE(RootPanel) { isBase = true };
            List<MyELSE> alreadyCircuitsMe = new List<MyELSE>() { rootMe };
            List<ElementId> meIds = new List<ElementId>() { RootPanel.Id };
            while (alreadyCircuitsMe.Count > 0)
            {
                MyELSE curMe = alreadyCircuitsMe[0];
                alreadyCircuitsMe.RemoveAt(0);
                IEnumerator em = curMe.ModelFamInst.MEPModel.ElectricalSystems.GetEnumerator();
                while (em.MoveNext())
                {
                    if (em.Current is Autodesk.Revit.DB.Electrical.ElectricalSystem es)
                    {
                        var elset = es.Elements;
                        IEnumerator em2 = elset.GetEnumerator();
                        while (em2.MoveNext())
                        {

                            if (em2.Current is FamilyInstance tfi)
                                if (!meIds.Contains(tfi.Id))
                                {
                                    // The id is marked before the isFSKElem test, so an instance
                                    // rejected here is also never added through any other system.
                                    meIds.Add(tfi.Id);
                                    if (MyELSE.isFSKElem(tfi, false))
                                    {
                                        MyELSE new_tree_elem = new MyELSE(tfi);
                                        new_tree_elem.CircuitNumber = es.CircuitNumber;
                                        // The group is searched among this panel's children only,
                                        // so equal circuit numbers under different panels make
                                        // separate groups.
                                        var group_elem = curMe.nexts.Find(x => x.tip == MyELSE.ELE_TYPE.GroupGS && x.CircuitNumber == new_tree_elem.CircuitNumber);
                                        if (group_elem == null)
                                        {
                                            // Group nodes come from the parameterless constructor,
                                            // carry no electricalSystem and are never queued.
                                            group_elem = new MyELSE();
                                            group_elem.tip = MyELSE.ELE_TYPE.GroupGS;
                                            group_elem.CircuitNumber= new_tree_elem.CircuitNumber;
                                            group_elem.Name = $"Группа {group_elem.CircuitNumber}";
                                            curMe.nexts.Add(group_elem);
                                            group_elem.prev = curMe;
                                        }
                                        group_elem.nexts.Add(new_tree_elem);
                                        // The element links back to its group, both as group4Elem
                                        // and as prev, not to the panel.
                                        new_tree_elem.group4Elem = group_elem;
                                        new_tree_elem.prev = group_elem;

                                        // Non-panel elements stay leaves: their own systems are
                                        // never walked.
                                        if(MyELSE.isPanel(tfi))alreadyCircuitsMe.Add(new_tree_elem);
                                    }
                                }
                        }
                    }
                }
            }
            return rootMe;
        }
        /// <summary>
        /// Builds panel, then circuit, then element. Circuit nodes go into nexts_c, and each
        /// element hangs under its circuit's nexts.
        /// </summary>
        internal static MyELSE tree_from_zero_in_s_circuits_with_circuits(FamilyInstance RootPanel)
        {
            MyELSE rootMe = new MyELSE(RootPanel) { isBase = true };
            List<MyELSE> alreadyCircuitsMe = new List<MyELSE>() { rootMe };
            List<ElementId> meIds = new List<ElementId>() { RootPanel.Id };
            while (alreadyCircuitsMe.Count > 0)
            {
                MyELSE curMe = alreadyCircuitsMe[0];
                alreadyCircuitsMe.RemoveAt(0);
                // nexts_c is reset at every node visited, so a previous build's circuit nodes are
                // dropped.
                curMe.nexts_c = new List<MyELSE>();
                IEnumerator em = curMe.ModelFamInst.MEPModel.ElectricalSystems.GetEnumerator();
                while (em.MoveNext())
                {
                    if (em.Current is Autodesk.Revit.DB.Electrical.ElectricalSystem es)
                    {
                        // meIds holds system ids as well as element ids, so each system becomes
                        // one circuit node, under the first node that reached it; meeting the
                        // system again from another node skips it.
                        if (meIds.Contains(es.Id)) continue;
                        meIds.Add(es.Id);
                        MyELSE new_tree_elem = new MyELSE(es, curMe);
                        curMe.nexts_c.Add(new_tree_elem);
                        var elset = es.Elements;
                        IEnumerator em2 = elset.GetEnumerator();
                        int nfaz_counter = 0;
                        while (em2.MoveNext())
                        {
                            if (em2.Current is FamilyInstance tfi)
                                if (!meIds.Contains(tfi.Id))
                                {
                                    meIds.Add(tfi.Id);
                                    MyELSE new_tree_member = new MyELSE(tfi);
                                    new_tree_elem.nexts.Add(new_tree_member);
                                    new_tree_member.prev = new_tree_elem;
                                    // Only the first newly added member, in enumeration order, has
                                    // its gsNomerFazy value read into the circuit's nFazNumber.
                                    // Example: members [B already seen, L1, L2] read L1's value,
                                    // and L2 is not read. A circuit with no new members keeps its
                                    // default.
                                    if (nfaz_counter++ == 0)
                                    {
                                        int nfaz = 0;
                                        Helper.CSetGetParams.GetParamValue(new_tree_member.ModelFamInst, FSKParams.LookupParams.gsNomerFazy, out nfaz);
                                        new_tree_elem.nFazNumber = nfaz;
                                    }
                                    // Every member is queued, not only panels, so any instance
                                    // with systems of its own also gets circuit nodes. Circuit
                                    // nodes themselves are not queued.
                                    alreadyCircuitsMe.Add(new_tree_member);
                                }
                        }
                    }
                }
            }
            return rootMe;
        }

        /// <summary>
        /// Same walk as tree_from_zero_in_s_circuits_with_circuits, with the queue here named
        /// elemsInTree. alreadyCircuitsMe only collects each added element node in breadth-first
        /// order for the returned list; it holds neither the root nor circuit nodes.
        /// </summary>
        internal static (MyELSE, List<MyELSE>) tree_from_zero_in_s_circuits_with_circuits_ext(FamilyInstance RootPanel)
        {
            MyELSE rootMe = new MyELSE(RootPanel) { isBase = true };
            List<MyELSE> alreadyCircuitsMe = new List<MyELSE>();
            List<MyELSE> elemsInTree = new List<MyELSE>() { rootMe };
            List<ElementId> meIds = new List<ElementId>() { RootPanel.Id };
            while (elemsInTree.Count > 0)
            {
                MyELSE curMe = elemsInTree[0];
                elemsInTree.RemoveAt(0);
                curMe.nexts_c = new List<MyELSE>();
                IEnumerator em = curMe.ModelFamInst.MEPModel.ElectricalSystems.GetEnumerator();
                while (em.MoveNext())
                {
                    if (em.Current is Autodesk.Revit.DB.Electrical.ElectricalSystem es)
                    {
                        if (meIds.Contains(es.Id)) continue;
                        meIds.Add(es.Id);
                        MyELSE new_tree_elem = new MyELSE(es, curMe);
                        curMe.nexts_c.Add(new_tree_elem);
                        var elset = es.Elements;
                        IEnumerator em2 = elset.GetEnumerator();
                        int nfaz_counter = 0;
                        while (em2.MoveNext())
                        {
                            if (em2.Current is FamilyInstance tfi)
                                if (!meIds.Contains(tfi.Id))
                                {
                                    meIds.Add(tfi.Id);
                                    MyELSE new_tree_member = new MyELSE(tfi);
                                    new_tree_elem.nexts.Add(new_tree_member);
                                    new_tree_member.prev = new_tree_elem;
                                    if (nfaz_counter++ == 0)
                                    {
                                        int nfaz = 0;
                                        Helper.CSetGetParams.GetParamValue(new_tree_member.ModelFamInst, FSKParams.LookupParams.gsNomerFazy, out nfaz);
                                        new_tree_elem.nFazNumber = nfaz;
                                    }
                                    elemsInTree.Add(new_tree_member);
                                    alreadyCircuitsMe.Add(new_tree_member);
                                }
                        }
                    }
                }
            }
            return (rootMe, alreadyCircuitsMe);
        }

        /// <summary>
        /// Same body as GetNotBaseElems, with internal rather than private access.
        /// </summary>
        internal static List<FamilyInstance> GetNotBaseElems2(ElectricalSystem ess)
        {
            List<FamilyInstance> fiList = new List<FamilyInstance>();
            var elset = ess.Elements;
            IEnumerator em = elset.GetEnumerator();
            while (em.MoveNext())
            {
                if (em.Current is FamilyInstance tfi) fiList.Add(tfi);
            }
            return fiList;
        }

        /// <summary>
        /// Same walk as tree_from_zero_in_s_circuits_with_faz, but nodes get only CircuitNumber,
        /// without electricalSystem or nFazQty. Each added node is also appended to out_elem_prev2
        /// with the system it came through, so one caller list can collect pairs from several
        /// roots.
        /// </summary>
        internal static MyELSE tree_from_zero_in_s_circuits_with_faz2(FamilyInstance RootPanel, List<(MyELSE, ElectricalSystem)> out_elem_prev2)
        {
            MyELSE rootMe = new MyELSE(RootPanel) { isBase = true };
            List<MyELSE> alreadyCircuitsMe = new List<MyELSE>() { rootMe };
            List<ElementId> meIds = new List<ElementId>() { RootPanel.Id };
            while (alreadyCircuitsMe.Count > 0)
            {
                MyELSE curMe = alreadyCircuitsMe[0];
                alreadyCircuitsMe.RemoveAt(0);
                IEnumerator em = curMe.ModelFamInst.MEPModel.ElectricalSystems.GetEnumerator();
                while (em.MoveNext())
                {
                    if (em.Current is Autodesk.Revit.DB.Electrical.ElectricalSystem es)
                    {
                        var elset = es.Elements;
                        IEnumerator em2 = elset.GetEnumerator();
                        while (em2.MoveNext())
                        {

                            if (em2.Current is FamilyInstance tfi)
                                if (!meIds.Contains(tfi.Id))
                                {
                                    meIds.Add(tfi.Id);
                                    MyELSE tmye = new MyELSE(tfi);
                                    tmye.CircuitNumber = es.CircuitNumber;
                                    curMe.nexts.Add(tmye);
                                    tmye.prev = curMe;
                                    out_elem_prev2.Add((tmye, es));
                                    alreadyCircuitsMe.Add(tmye);
                                }
                        }
                    }
                }
            }
            return rootMe;
        }
        /// <summary>
        /// Same body as GetNotBaseElems.
        /// </summary>
        internal static List<FamilyInstance> GetNotBaseElems3(Autodesk.Revit.DB.Electrical.ElectricalSystem ess)
        {
            List<FamilyInstance> fiList = new List<FamilyInstance>();
            var elset = ess.Elements;
            IEnumerator em = elset.GetEnumerator();
            while (em.MoveNext())
            {
                if (em.Current is FamilyInstance tfi) fiList.Add(tfi);
            }
            return fiList;
        }

        /// <summary>
        /// Same walk and node data as tree_from_zero_in_s_circuits_with_faz2, but each added node
        /// is appended to elems instead of as a pair; the root is not appended, and elems is never
        /// cleared.
        /// </summary>
        internal static MyELSE tree_from_zero_in_s_circuits_with_faz2_3(FamilyInstance RootPanel, List<MyELSE> elems)
        {
            MyELSE rootMe = new MyELSE(RootPanel) { isBase = true };
            List<MyELSE> alreadyCircuitsMe = new List<MyELSE>() { rootMe };
            List<ElementId> meIds = new List<ElementId>() { RootPanel.Id };
            while (alreadyCircuitsMe.Count > 0)
            {
                MyELSE curMe = alreadyCircuitsMe[0];
                alreadyCircuitsMe.RemoveAt(0);
                IEnumerator em = curMe.ModelFamInst.MEPModel.ElectricalSystems.GetEnumerator();
                while (em.MoveNext())
                {
                    if (em.Current is Autodesk.Revit.DB.Electrical.ElectricalSystem es)
                    {
                        var elset = es.Elements;
                        IEnumerator em2 = elset.GetEnumerator();
                        while (em2.MoveNext())
                        {

                            if (em2.Current is FamilyInstance tfi)
                                if (!meIds.Contains(tfi.Id))
                                {
                                    meIds.Add(tfi.Id);
                                    MyELSE tmye = new MyELSE(tfi);
                                    tmye.CircuitNumber = es.CircuitNumber;
                                    curMe.nexts.Add(tmye);
                                    tmye.prev = curMe;
                                    elems.Add(tmye);
                                    alreadyCircuitsMe.Add(tmye);
                                }
                        }
                    }
                }
            }
            return rootMe;
        }

        /// <summary>
        /// Same node data as tree_from_zero_in_s_circuits_with_faz. Here elemsInTree is the FIFO
        /// queue, and alreadyCircuitsMe only collects nodes. Because alreadyCircuitsMe is seeded
        /// with the root, the returned list holds the root first and then each added node in
        /// breadth-first order.
        /// </summary>
        internal static (MyELSE, List<MyELSE>) tree_from_zero_in_s_circuits_with_faz3(FamilyInstance RootPanel)
        {
            MyELSE rootMe = new MyELSE(RootPanel) { isBase = true };
            List<MyELSE> alreadyCircuitsMe = new List<MyELSE>() { rootMe };
            List<MyELSE> elemsInTree = new List<MyELSE>() { rootMe };
            List<ElementId> meIds = new List<ElementId>() { RootPanel.Id };
            while (elemsInTree.Count > 0)
            {
                MyELSE curMe = elemsInTree[0];
                elemsInTree.RemoveAt(0);
                IEnumerator em = curMe.ModelFamInst.MEPModel.ElectricalSystems.GetEnumerator();
                while (em.MoveNext())
                {
                    if (em.Current is Autodesk.Revit.DB.Electrical.ElectricalSystem es)
                    {
                        var elset = es.Elements;
                        IEnumerator em2 = elset.GetEnumerator();
                        while (em2.MoveNext())
                        {

                            if (em2.Current is FamilyInstance tfi)
                                if (!meIds.Contains(tfi.Id))
                                {
                                    meIds.Add(tfi.Id);
                                    MyELSE tmye = new MyELSE(tfi);
                                    tmye.electricalSystem=es;
                                    if (es.PolesNumber == 1)
                                    {
                                        tmye.nFazQty = 1;
                                    }
                                    tmye.CircuitNumber = es.CircuitNumber;
                                    curMe.nexts.Add(tmye);
                                    tmye.prev = curMe;
                                    elemsInTree.Add(tmye);
                                    alreadyCircuitsMe.Add(tmye);
                                }
                        }
                    }
                }
            }
            return (rootMe, alreadyCircuitsMe);
        }

        /// <summary>
        /// The finishElems and mustbeTrays id lists start empty, so ids can be added at once;
        /// startElem stays null until set.
        /// </summary>
        public class TraceDefinition
        {
            public Element startElem;
            public List<ElementId> finishElems = new List<ElementId>();
            public List<ElementId> mustbeTrays = new List<ElementId>();
        }
    }
}
