/*
 * Builds the cable-line rows shown in a FormfTraces grid from the model's electrical structure,
 * then draws the lines picked there, either manually or automatically along trays.
 * PrepListOfTraces walks each panel classified as "Шкаф РП" or "РП" and adds a first-level row per
 * circuit, second-level rows for everything fed by that circuit's consumers, and one row per named
 * box line. AddRow reads element and wire parameters into each row and appends it to the shared
 * trs list. DrawManualWiresAndSjimy later looks rows up in trs by their (id1, id2) pair, so
 * PrepListOfTraces must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace TaldeNix
{
    /// <summary>
    /// Список кабельных линий (трасс) для FormfTraces: первого уровня - от РП к стоякам, второго - от
    /// щитов стояков к их потребителям
    /// </summary>
    public static class CListTraces
    {
        /// <summary>
        /// Строки "GS_Справочник кабеля": [2] марка, [3] сечение, [5] масса, [6] диаметр
        /// </summary>
        public static List<List<string>> cableData = null;
        /// <summary>
        /// Rebuilt from scratch by every PrepListOfTraces call; when two rows share an id pair,
        /// lookups by (id1, id2) return the first one added.
        /// </summary>
        public static List<TraceRow> trs = new List<TraceRow>();
        /// <summary>
        /// Линии через коробки: (id РП, имя линии, коробки линии)
        /// </summary>
        public static List<(int, string, List<FamilyInstance>)> allKorobLines = new List<(int, string, List<FamilyInstance>)>();
        public static List<TraceParams> allCabLinsParams = new List<TraceParams>();
        /// <summary>
        /// Holds the form created by the most recent PrepListOfTraces call.
        /// </summary>
        public static FormfTraces formListTraces = null;

        public class TraceRow
        {
            public int id1;
            public int id2;
            public string begElemObozn;
            public string endElemObozn;
            public string lineName;
            /// <summary>
            /// Never below 1, because AddRow turns a zero parameter value into 1.
            /// </summary>
            public int nCabLinQty;
            /// <summary>
            /// Holds "одножильная", "многожильная", or the PE prefix followed by the PE value.
            /// </summary>
            public string sJilnost;
            public string tipCab;
            public string sechCab;
            public string status;
            public bool fromRP;  // линия первого уровня (от РП)
            public string tip = "";   // "0f" - линия стояка этажных щитов
            public List<MyELSE> floorPanels;  // этажные щиты стояка
            public List<(MyELSE, List<MyELSE>)> roomPanels4FloorPanel = new List<(MyELSE, List<MyELSE>)>();  // щиты стояка и их потребители
            public int rowIndex = -1;
        }

        /// <summary>
        /// Собирает линии из электрических цепей модели и линий коробок РП, готовит форму
        /// </summary>
        public static FormfTraces PrepListOfTraces(Document doc)
        {
            // Every wire in the model is read once here and reused by each AddRow call and by the
            // form.
            var provs = ModelProvod.GetAllProvodaInModelIds(doc);
            // Both lists are reset so that repeated calls do not pile up old rows.
            trs = new List<TraceRow>();
            allKorobLines = new List<(int, string, List<FamilyInstance>)>();
            var korobs = PSHelper.KorobsWithAnyLineName(doc);
            foreach (MyELSE rp in RevitModel.GetRevitElectStructWithCircuits(doc))
            {
                if (rp.classifNagrNoPrefix != "Шкаф РП" && rp.classifNagrNoPrefix != "РП") continue;
                foreach (MyELSE circ in rp.nexts_c)
                {
                    // Sorted from highest level down, so els[0] is the topmost consumer. For
                    // example, with consumers at 3 m and 9 m, the first-level row ends at the 9 m
                    // element.
                    var els = circ.nexts.OrderByDescending(x => x.LevelElev_f).ToList();
                    if (els.Count == 0) continue;
                    var row = AddRow(provs, rp, els[0], circ.CircuitNumber, true);
                    // When any consumer on the circuit is a floor panel, the row is marked as a
                    // riser. It keeps every consumer together with the elements fed by that
                    // consumer's circuits, which PutSjimy uses later.
                    if (els.Any(x => PSHelper.Iss.isClassifEtagPanel(x.classifNagrNoPrefix)))
                    {
                        row.tip = "0f";
                        row.floorPanels = els;
                        row.roomPanels4FloorPanel = els.Select(x => (x, x.nexts_c.SelectMany(y => y.nexts).ToList())).ToList();
                    }
                    // Every element fed by any circuit of any consumer gets its own second-level
                    // row, starting at that consumer.
                    foreach (MyELSE el in els)
                        foreach (MyELSE circ2 in el.nexts_c)
                            foreach (MyELSE el2 in circ2.nexts)
                                AddRow(provs, el, el2, circ2.CircuitNumber, false);
                }
                // линии через коробки: от РП к верхней коробке линии
                var korGroups = korobs.Where(x => Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.OrigId, out int orig) && orig == rp.ModelId_int)
                    .GroupBy(x => { Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string ln); return ln; });
                // Each group holds the boxes whose OrigId equals this panel's id and that share
                // one line name.
                foreach (var gr in korGroups)
                {
                    allKorobLines.Add((rp.ModelId_int, gr.Key, gr.ToList()));
                    // The row ends at the box with the greatest origin Z, and the line name serves
                    // as the circuit number.
                    AddRow(provs, rp, new MyELSE(gr.OrderByDescending(x => x.GetTransform().Origin.Z).First()), gr.Key, true);
                }
            }
            var form = new FormfTraces(doc, provs);
            // The cable-type choices are "не задано" plus every specification table name.
            // DrawManualWiresAndSjimy matches tipCab against these same table names.
            var colTip = (DataGridViewComboBoxColumn)form.dataGridView1.Columns["Column4"];
            colTip.Items.Add("не задано");
            KeySpecif.dataTables.ForEach(x => colTip.Items.Add(x.TableName));
            form.SetVisibleElements2(true, true, false);
            formListTraces = form;
            return form;
        }

        /// <summary>
        /// Adds one row between beg and end, using end's parameters, and returns it so the caller
        /// can add riser data.
        /// </summary>
        static TraceRow AddRow(List<(FamilyInstance, int, int, int)> provs, MyELSE beg, MyELSE end, string circuitNumber, bool fromRP)
        {
            FamilyInstance fi = end.ModelFamInst;
            bool korob = MyELSE.isKorobka(fi);
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.fskCabLinQty, out int nCab);
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.nJilnost, out int nJil);
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.fskPE, out string pe);
            // у коробок жильность хранится в сечении PE: "" - многожильная, "0" - одножильная
            if (korob) nJil = pe == "" ? 2 : pe == "0" ? 1 : 3;
            // Box ends take their wires from the box-line lookup, while other ends take wires
            // whose begin and end ids match beg and end.
            var wires = korob ? PSHelper.GetKorobLineProvs(provs, beg.ModelId_int, end.ModelId_int)
                : ModelProvod.GetProvsWithBegEndIds(provs, beg.ModelId_int, end.ModelId_int, true);
            string tip = "", sech = "";
            // Cable type and section come from the first wire only. Without wires, the type comes
            // from the end element and the section stays empty.
            if (wires.Count > 0)
            {
                Helper.CSetGetParams.GetParamValue(wires[0], FSKParams.LookupParams.gsTipCab, out tip);
                Helper.CSetGetParams.GetParamValue(wires[0], FSKParams.LookupParams.gsSechCab, out sech);
            }
            else Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.fskElemTipCab, out tip);
            // The line name falls back to the circuit number, and the status reads "построена"
            // only when matching wires already exist.
            var row = new TraceRow
            {
                id1 = beg.ModelId_int,
                id2 = end.ModelId_int,
                begElemObozn = beg.FSK_ID_obozn,
                endElemObozn = end.FSK_ID_obozn,
                lineName = string.IsNullOrEmpty(end.LineName) ? circuitNumber : end.LineName,
                nCabLinQty = nCab == 0 ? 1 : nCab,
                sJilnost = nJil == 1 ? "одножильная" : nJil == 3 ? PSParams.prefixPE + pe : "многожильная",
                tipCab = tip == "" ? "не задано" : tip,
                sechCab = sech,
                status = wires.Count > 0 ? "построена" : "",
                fromRP = fromRP
            };
            trs.Add(row);
            return row;
        }

        /// <summary>
        /// Строит выбранные в форме линии вручную (NewTrace.DrawWiresManual_Elem2Elem); у линий стояков
        /// этажных щитов ставит сжимы на вертикальный провод и провода от сжимов к щитам, как при
        /// автоматическом построении (FormfTraces.PutSjimy)
        /// </summary>
        public static void DrawManualWiresAndSjimy(Document doc, List<TraceParams> traces)
        {
            foreach (TraceParams tp in traces)
            {
                // в сечении из грида - код строки справочника ("+" - само сечение)
                var tbl = KeySpecif.dataTables.Find(x => x.TableName == tp.tipCab) ?? KeySpecif.dataTable0;
                // An unknown table name falls back to dataTable0. The grid's section value is
                // matched against the Code column.
                var rowSech = tbl.Rows.Cast<System.Data.DataRow>().FirstOrDefault(x => (string)x["Code"] == tp.sechCab);
                // If no row matches, sechCab keeps the grid value unchanged.
                if (rowSech != null) tp.sechCab = (string)rowSech["Tip"];
                var (ids, _, _) = NewTrace.DrawWiresManual_Elem2Elem(RevitModel.uidoc, tp.fi1, tp.fi2, tp);
                // A null id list ends the whole loop, so the traces after it are not drawn.
                if (ids == null) break;
                // на каждом участке - по проводу на каждую жилу каждого кабеля линии
                if (tp.nProvs > 1)
                    using (Transaction t = new Transaction(doc, "provoda"))
                    {
                        t.Start();
                        Helper.DisWarn(t);
                        // Copies every drawn element in place nProvs − 1 times. For example,
                        // nProvs 3 leaves the original plus two copies on each segment. The copies
                        // need their own transaction because they change the document.
                        var copies = Enumerable.Range(1, tp.nProvs - 1).SelectMany(i => ElementTransformUtils.CopyElements(doc, ids, XYZ.Zero)).ToList();
                        t.Commit();
                        ids.AddRange(copies);
                    }
                // Clamps and wires to floor panels are placed only for riser rows marked "0f".
                TraceRow row = trs.Find(x => x.id1 == tp.id1 && x.id2 == tp.id2);
                if (row != null && row.tip == "0f")
                    FormfTraces.PutSjimy(row, tp, ids.Select(x => doc.GetElement(x) as FamilyInstance).ToList(), tp.linName);
            }
        }

        /// <summary>
        /// Автоматически строит по лоткам (NewTrace.BuildTraceAutoNew) отмеченные в гриде линии.
        /// Результат - по элементу на каждую отмеченную строку в порядке грида: (id1, id2, провода);
        /// null - ничего не отмечено
        /// </summary>
        public static List<(int, int, List<FamilyInstance>)> ProvodaAuto2(DataGridView dgv)
        {
            Document doc = RevitModel.doc;
            var res = new List<(int, int, List<FamilyInstance>)>();
            var errs = new List<string>();
            foreach (DataGridViewRow r in dgv.Rows)
            {
                // Column 0 is the row's check box; unchecked rows are skipped.
                if (!Convert.ToBoolean(r.Cells[0].Value)) continue;
                int id1 = (int)r.Cells["razv_id1"].Value;
                int id2 = (int)r.Cells["razv_id2"].Value;
                string giln = r.Cells["razv_giln"].Value == null ? "" : r.Cells["razv_giln"].Value.ToString();
                // A single-core line needs five wires per cable, a multi-core line needs one. For
                // example, single-core with 2 cables gives 10, and multi-core with 2 cables gives
                // 2.
                int nProvs = (giln.Contains("однож") ? 5 : 1) * (int)r.Cells["razv_cabQty"].Value;
                var beg = new MyELSE(doc.GetElement(new ElementId(id1)) as FamilyInstance);
                var (resErr, fis) = NewTrace.BuildTraceAutoNew(doc, nProvs, beg, new ElementId(id2));
                // A failed row is still added to res, possibly with an empty list, so the result
                // stays aligned with the checked rows.
                if (resErr.Count > 0 || fis.Count == 0) errs.Add(r.Cells["TraceName"].Value + ": " + r.Cells["razv_begElem"].Value + " - " + r.Cells["razv_endElem"].Value);
                res.Add((id1, id2, fis));
            }
            // res is empty only when no row was checked.
            if (res.Count == 0)
            {
                MessageBox.Show("Отметьте нужные трассы");
                return null;
            }
            if (errs.Count > 0) MessageBox.Show("Не найдены лотки для трасс:\n" + string.Join("\n", errs));
            return res;
        }
    }
}
