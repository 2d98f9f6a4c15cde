/*
 * Writes identifiers of the form "base.level.n" into the fskID parameter of electrical family
 * instances. The main method reads a mapping of names to base IDs from a schedule and collects
 * placed instances of five categories that have a level. It derives each element's base ID, groups
 * the elements by level name and then by base, and numbers each group from 1 inside a single
 * transaction. Two instance methods work on caller-supplied lists: one continues numbering from a
 * given maximum, and the other rewrites only the level part of existing IDs.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaldeNix
{
    public class CManagerID
    {
        public static void SetIDFromIDbase(Autodesk.Revit.DB.Document doc)
        {
            // Each pair is (name, base ID). The first item is matched against classifier values
            // and against fixed category names in GetID.
            List<(string, string)> cn_idbase = CScheduleUtils.GetBaseIDFromSpec(doc);
            // GetIDs is a local function defined below. It reads doc and cn_idbase, so cn_idbase
            // must be assigned before this call.
            List<(Element elem, string nlev, string nameFk)> ee_ids = GetIDs();
            // Elements are grouped by level name, then by base ID within each level, keeping the
            // order in which the collector returned them.
            List<(string nLevel, IEnumerable<(string idbase, IEnumerable<Element> elemsOnLevelWithIDbase)> elemsOnLevel)>
                dd = ee_ids.GroupBy(x => x.nlev, (nlev_, elems_) => (nLevel: nlev_,
                elemsOnLevel: elems_.GroupBy(x => x.nameFk, (key3, res3) => (idbase: key3,
                 elemsOnLevelWithIDbase: res3.Select(z => z.elem))))).ToList();

            // The transaction's name is just the hash of a fresh GUID turned into text.
            using (Transaction trans = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString())) {
                trans.Start(); {
                    foreach ((string nlev_, IEnumerable<(string idbase, IEnumerable<Element> elemsOnLevelWithIDbase)> elems_) in dd) {
                        foreach ((string idbase, IEnumerable<Element> elems__) in elems_) {
                            // The counter restarts for every (level, base) group, so the same
                            // number can appear on different levels or with different bases.
                            int count = 0;
                            // Example: base "R" on level "2" gives "R.2.1", "R.2.2", and so on. An
                            // empty base gives "2.1", because the leading dot is then dropped.
                            foreach (Element e in elems__)
                                Helper.CSetGetParams.SetParam(e, FSKParams.LookupParams.fskID, idbase + (idbase == "" ? "" : ".") + nlev_ + "." + (count += 1));
                        }
                    }
                }
                trans.Commit();
            }

            // Keeps valid FamilyInstances of the five categories whose level comes from LevelId
            // or, failing that, from the "Уровень" parameter. Elements with neither are excluded,
            // so GetID always receives a level. The query runs only when ToList is called.
            List<(Element elem, string nlev, string nameFk)> GetIDs()
            {
                List<BuiltInCategory> cats = new List<BuiltInCategory>() {
                    BuiltInCategory.OST_ElectricalEquipment,
                    BuiltInCategory.OST_ElectricalFixtures,
                    BuiltInCategory.OST_LightingDevices,
                    BuiltInCategory.OST_LightingFixtures,
                    BuiltInCategory.OST_ConduitFitting
                };
                List<ElementFilter> filters = cats.Select(x => new ElementCategoryFilter(x)).Cast<ElementFilter>().ToList();
                LogicalOrFilter orFilter = new LogicalOrFilter(filters);
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                IEnumerable<Element> elems = collector.WherePasses(orFilter).Where(x => {
                    if (!(x.IsValidObject && x is FamilyInstance)) return false;
                    ElementId levId = x.LevelId;
                    if (levId == ElementId.InvalidElementId) {
                        if (Helper.CSetGetParams.GetParamReadOnlyToo(x, "Уровень", out Parameter q)) levId = q.AsElementId();
                    }
                    return levId != ElementId.InvalidElementId;
                });
                return elems.Select(GetID).ToList();
            }

            (Element elem, string nlev, string nameFk) GetID(Element x)
            {
                ElementId idd = x.LevelId;
                if (idd == ElementId.InvalidElementId) {
                    if (Helper.CSetGetParams.GetParamReadOnlyToo(x, "Уровень", out Parameter p)) idd = p.AsElementId();
                }
                // The element's level is expected to appear in PSHelper.levelsLowToHigh, because
                // lev is used without a check.
                D_Level lev = PSHelper.levelsLowToHigh.Find(z => z.LevId == idd);
                // Keeps the text after the first space, so "Level 3" becomes "3". With no space,
                // IndexOf returns -1 and the whole name is kept.
                string nlev = lev.LevNameInForm.Substring(lev.LevNameInForm.IndexOf(" ") + 1);
                string baseId = "";
                string classif = Helper.CSetGetParams.GetClassifNagrValue(x, FSKParams.LookupParams.gsClassifNagr);
                if (classif != "") {
                    string cn = classif;
                    // Replace removes every "GS_" in the value, not just a leading one, before the
                    // value is matched against the mapping.
                    if (cn.Contains("GS_")) cn = cn.Replace("GS_", "");
                    int index = cn_idbase.FindIndex(z => z.Item1 == cn);
                    if (index != -1) baseId = cn_idbase[index].Item2;
                }
                // Only when the classifier gives no base ID, the category is tried in a fixed
                // order: lighting devices, lighting fixtures, electrical fixtures, then junction
                // boxes. The first match picks the mapping entry.
                if (baseId == "") {
                    if (Helper.is_element_of_category(x, BuiltInCategory.OST_LightingDevices)) {
                        int index = cn_idbase.FindIndex(z => z.Item1 == "Выключатели");
                        if (index != -1) baseId = cn_idbase[index].Item2;
                    }
                    else if (Helper.is_element_of_category(x, BuiltInCategory.OST_LightingFixtures)) {
                        int index = cn_idbase.FindIndex(z => z.Item1 == "Осветительные приборы");
                        if (index != -1) baseId = cn_idbase[index].Item2;
                    }
                    else if (Helper.is_element_of_category(x, BuiltInCategory.OST_ElectricalFixtures)) {
                        int index = cn_idbase.FindIndex(z => z.Item1 == "Электрические приборы");
                        if (index != -1) baseId = cn_idbase[index].Item2;
                    }
                    else if (MyELSE.isKorobkaElem(x, false)) {
                        int index = cn_idbase.FindIndex(z => z.Item1 == "Распределительные коробки");
                        if (index != -1) baseId = cn_idbase[index].Item2;
                    }
                }
                // The last fallback is the element's own fskID_base parameter.
                if (baseId == "") Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskID_base, out baseId);
                return (x, nlev, baseId);
            }
        }
        /// <summary>
        /// Continues numbering after maxNumbOnLevel. For example, a maximum of 4 with base "R" and
        /// level "3" gives "R.3.5", then "R.3.6". A non-empty nameFk is written verbatim and uses
        /// no number, and elements without the fskID parameter are skipped.
        /// </summary>
        public void SetIDFromIDbase___(List<(Element elem, string idbase, string nameFk)> ee_ids, string levelNumber, int maxNumbOnLevel)
        {
            int n = maxNumbOnLevel;
            foreach ((Element elem, string idbase, string nameFk) in ee_ids) {
                Parameter par;
                if (Helper.CSetGetParams.GetParam(elem, FSKParams.LookupParams.fskID, out par)) {
                    if (nameFk != "") par.Set(nameFk);
                    else par.Set(idbase + (idbase == "" ? "" : ".") + levelNumber + "." + (n += 1));
                }
            }
        }
        /// <summary>
        /// Replaces the level part of each existing ID while keeping its base and trailing number.
        /// For example, "R.2.5" with level "4" becomes "R.4.5", and "2.5" becomes "4.5". IDs with
        /// no dot, or with no value, are left untouched.
        /// </summary>
        public void SetIDsForCopies(List<(Element Element, string bIDbase, string nameFk)> ee_ids, string levelNumber) {
            {
                foreach ((Element elem, string idbase, string nameFk) in ee_ids) {
                    // Helper.parr is a shared static field used as the out target, so its value is
                    // replaced on every iteration.
                    if (Helper.CSetGetParams.GetParam(elem, FSKParams.LookupParams.fskID, out Helper.parr)) {
                        string idCur = Helper.parr.AsString() ?? "";
                        int lastIndexOfDot = idCur.LastIndexOf('.');
                        if (lastIndexOfDot == -1) continue;
                        string numb = idCur.Substring(lastIndexOfDot + 1);
                        string oldID;
                        // oldID is the ID without its trailing number. The dot found next marks
                        // where the level begins.
                        oldID = idCur.Remove(lastIndexOfDot);
                        lastIndexOfDot = oldID.LastIndexOf('.');
                        if (lastIndexOfDot == -1) Helper.parr.Set($"{levelNumber}.{numb}");
                        else {
                            // Example: "A.B.2.5" with level "4" cuts at the dot before "2", keeps
                            // "A.B" and writes "A.B.4.5", so bases with several dots keep all
                            // their parts.
                            string new_numb = idCur.Remove(lastIndexOfDot);
                            Helper.parr.Set($"{new_numb}.{levelNumber}.{numb}");
                        }
                    }
                }
            }
        }

    }
}
