/*
 * Computes, lists and draws single-line diagrams of distribution panels in a Revit model, working
 * from wire elements that link element ids. BasePanel and Comp carry one panel and its outgoing
 * lines. FormRedraw lists them in a DataGridView and stores each row index back into them;
 * CalcAllAndPut2Form and DelTrace then use those indexes to read and write cells. CalcOLShema
 * walks wires by their begin and end ids into trees that give line lengths, wire paths and
 * voltage-drop values. The constructor must run before drawing, because it fills the static family
 * symbols and text type that DrawOLShema reads.
 */
using Autodesk.Revit.DB;
using TaldeNix.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static TaldeNix.COneLineShema;

namespace TaldeNix
{
    /// <summary>
    /// Holds state shared by all nested classes through statics. basePanels is read by DelTrace and
    /// FormRedraw, provsInModel is refilled by SetPadenNaprForProvs, and ParametersForDraw and
    /// defaultTypeId are filled by the constructor.
    /// </summary>
    public class COneLineShema
    {
        public static string defaultOLProvTip = "ВВГнг(А)-FRLS";
        /// <summary>
        /// Each entry is a wire instance with its begin id, its end id and a fourth int.
        /// SetPadenNaprForProvs replaces the whole list on every call.
        /// </summary>
        public static List<(FamilyInstance, int, int, int)> provsInModel = null;
        public static int compsWithoutProvs = 0;
        /// <summary>
        /// Static drawing settings shared by every DrawOLShema instance. The fs* symbols stay null
        /// until the COneLineShema constructor loads them, and the NewFamilyInstance calls in
        /// DrawOLShema use them as they are.
        /// </summary>
        public class ParametersForDraw
        {
            public static List<MyELSE> structWithCirc;
            public static List<int> baseElems;

            public const string listPref = "Однолинейная схема";
            public const string listFamily = "ADSK_ОсновнаяНадпись";

            public ParametersForDraw() {
            }

            public static FamilySymbol fsShapka = null;
            public static FamilySymbol fsComponent = null;
            public static FamilySymbol fsSvodka = null;
            public static FamilySymbol fsNPE = null;
            public static FamilySymbol fsAvt = null;

            public static string listType = "A3";
            public static string listType2 = "";

            /// <summary>
            /// Sheet insertion points in Revit internal units. Line components start at
            /// basePointComps and move right by DrawOLShema.pShift per line; the header family is
            /// placed at basePointComps as well.
            /// </summary>
            public static XYZ basePointComps = new XYZ(-1.06627296587927, 0.40631151574803, 0);
            public static XYZ basePointSvodka = new XYZ(-1.03346456692913, 0.816792941880796, 0);
            public static XYZ basePointNPE = new XYZ(-1.05002792754446, 0.801741444215371, 0);
            public static XYZ basePointAvt = new XYZ(-0.770997375328089, 0.814718170274368, 0);

            /// <summary>
            /// DrawOneComp divides this by GSmartConsts.ft2mm to get the Y offset of the phase
            /// label text from basePointComps.
            /// </summary>
            public static readonly double baseY_textL123 = 129.5;
        }

        /// <summary>
        /// One panel with its outgoing lines. The totals and L1tok to L3tok are reset and summed
        /// again on each CalcAllAndPut2Form call, so they reflect only the latest run.
        /// </summary>
        public class BasePanel
        {
            public List<Comp> comps;

            //avtomat v brone
            public int vvodavt_nominTokZU;
            /// <summary>
            /// The vvodavt_ fields describe the panel's intake device. CalcAllAndPut2Form fills
            /// them from PodborAvtomata for the panel's total current, and DrawCompsSvodNPE writes
            /// the nominal onto the first sheet.
            /// </summary>
            public string vvodavt_avt_zavod;
            public string vvodavt_avt_codizd;
            public string vvodavt_avt_marka;
            public string vvodavt_naimen;
            public string vvodavt_tokUtech;

            /// <summary>
            /// PrepAndDrawAllShems sets baseOfBaseME to baseME.prev.prev. When that is null, the
            /// intake comment on the first sheet is left unset.
            /// </summary>
            public MyELSE baseME;
            public MyELSE baseOfBaseME;
            public string basePanelOboznID;
            public int basePanelRevitId;
            public double napryazhenieV;
            public int nFazQty;
            public string classifNagr;

            public double raschMoschTotal;
            public double raschTokTotal;
            public double ustMoschnTotal;
            public double UonBasePanel;
            public double coefSprosa;
            public double coefSprosa_faza;
            public double cosFi;
            /// <summary>
            /// Per-phase current sums built in CalcAllAndPut2Form. A three-phase line adds a third
            /// of its current to each phase; any other line adds all of it to the one phase chosen
            /// for it.
            /// </summary>
            public double L1tok = 0;
            public double L2tok = 0;
            public double L3tok = 0;
            /// <summary>
            /// The number of reserve lines that PrepAndDrawAllShems appends to comps before
            /// drawing.
            /// </summary>
            public int nReserv = 0;
            /// <summary>
            /// The grid row of the panel header, set by FormRedraw.
            /// </summary>
            public int rowIndex;

            public BasePanel() {
                comps = new List<Comp>();
            }

            /// <summary>
            /// One outgoing line of a panel, shared by the grid code and the drawing code.
            /// CalcAllAndPut2Form writes its results here, and DrawOneComp copies them into family
            /// parameters.
            /// </summary>
            public class Comp
            {
                public bool AV;
                public bool VykluchI23;
                public bool VykluchI23skrytyj;
                public bool VykluchI44;
                public bool VyklyuchNagruzki;
                public bool VypuskKab;
                public bool DifAvtomat;
                public bool Rezerv = false;
                public bool RozDvuhpolOtk;
                public bool RozDvuhpolOtkZashch;
                public bool RozDvuhpolSkryt;
                public bool RozDvuhpolSkrytZashch;
                public bool RozDvuhpolZ44;
                public bool RozDvuhpolZ44zKont;
                public bool SvetVysokDavl;
                public bool SvetLinLyumin;
                public bool SvetLinSvetodiod;
                public bool SvetLampNakal;
                public bool SvetLyuminLamp;
                public bool SvetSvetodiod;
                public bool UZO;
                public bool ShkafRaspred;
                public bool ShkafPanel;

                /// <summary>
                /// Besides naming the device, this text is used verbatim as the name of the
                /// component family parameter that DrawOneComp sets to 1.
                /// </summary>
                public string avtomatTipShema;     //Автоматический выключатель, Дифференциальный автомат, УЗО
                public string avtomatTipForma;     //АВ, ДИФ, УЗО
                /// <summary>
                /// When non-empty, DrawOneComp uses this as a parameter name on the component
                /// family and sets it to 1. When empty, DrawOneComp ticks 'Выпуск кабеля' instead
                /// and sets naznachLin to 'Оборудование'.
                /// </summary>
                public string konechUstr = "";
                public string naznachLin = "";
                /// <summary>
                /// polusQty_s is built from this count plus 'P' or 'P+N'. For example, 2 becomes
                /// '2P' for a breaker and '2P+N' for a differential breaker.
                /// </summary>
                public int polusQty = 0;
                public string polusQty_s;
                public int nominTokZU = 0;
                public string avt_naimenov;
                public string avt_zavod;
                public string avt_codizd;
                public string avt_marka;
                public string harakt_kaZU = "C";
                public string tokUtech;
                public string nameLine;
                public string nameUstr;
                /// <summary>
                /// CalcAllAndPut2Form flags values below FSKParams.min_double and multiplies this
                /// length by the design load to get momNagr.
                /// </summary>
                public double lenUchast;
                public string marka_sech_Prov;
                public string markirovka;
                public double momNagr = 0;
                public double poterU_proc;
                public string provtip = "";
                public string provsech = "";
                public double cosFi;
                public double napr;
                public double raschNagr_kW;
                public double raschTok;
                public double rasch_pusk_Tok;
                public string sposProkladki;
                public string status = "";
                public double ustMoschn_kW;
                public string classifNagrNoPrefix;
                public string classifNagrNoGS;
                public int nFazQty;
                /// <summary>
                /// For lines that are not three-phase, CalcAllAndPut2Form sets phase 1, 2 or 3
                /// (reserves get it cycled in PrepAndDrawAllShems). Any value outside 1 to 3 is
                /// labelled 'L1' on the drawing.
                /// </summary>
                public int nFazNomer;
                /// <summary>
                /// Reserve lines created in PrepAndDrawAllShems have this set and are drawn with
                /// fixed breaker values.
                /// </summary>
                public bool isReserv = false;
                public double L1, L2, L3;
                public List<string> provsechData;
                public List<FamilyInstance> allProvSegmentsInComp, allProvSegmentsInComp2;
                /// <summary>
                /// The elements served by this line. CalcLenUchast2 takes the longest wire route to
                /// any of them, and DelTrace deletes the wire paths leading to them.
                /// </summary>
                public List<MyELSE> compElements;
                public MyELSE me_circuit, basePanel;

                /// <summary>
                /// The grid row set by FormRedraw. DelTrace finds comps by it, and
                /// CalcAllAndPut2Form writes cells at it.
                /// </summary>
                public int rowIndex;
            }
        }

        /// <summary>
        /// Clears the wire routes of the selected grid rows from the model and resets those rows'
        /// cable columns. It expects basePanels and the grid rows to come from the same FormRedraw
        /// run, since rows are matched through Comp.rowIndex.
        /// </summary>
        public class DelTrace
        {
            DataGridView dgv;
            Document doc;
            public DelTrace(Document doc_, DataGridView dgv_) {
                dgv = dgv_; doc = doc_;
            }
            /// <summary>
            /// For each selected row, finds the comp with that row in any panel, gathers its wires
            /// and their end ids, and resets its status and cells. A single transaction then
            /// removes those wires from the cached list and from the model, and deletes the
            /// extension elements lying on the cleared paths.
            /// </summary>
            public void Process() {
                List<int> rowIndexies = new List<int>();
                // Several selected cells can lie in one row, so each row index is kept only once.
                foreach (DataGridViewCell dgvCell in dgv.SelectedCells) if (!rowIndexies.Contains(dgvCell.RowIndex)) rowIndexies.Add(dgvCell.RowIndex);

                // With nothing selected, no transaction is opened and the grid is left untouched.
                if (rowIndexies.Count == 0) return;

                // allProvs2Del gathers the distinct wire ids of the cleared paths. goodStruct
                // gathers the ids read from those wires' IdBegin and IdEnd parameters, and
                // allProvs2Del2 collects the extension elements found through them later.
                List<ElementId> allProvs2Del = new List<ElementId>();
                List<int> goodStruct = new List<int>();
                List<ElementId> allProvs2Del2 = new List<ElementId>();

                foreach (int rowIndex in rowIndexies) {
                    // Each row is looked up in every panel. A panel header row matches no comp,
                    // but its cells are still reset below.
                    foreach (BasePanel basePanel in basePanels) {
                        BasePanel.Comp comp = basePanel.comps.Find(x => x.rowIndex == rowIndex);
                        if (comp != null) {
                            // The branch tree from the panel is rebuilt from the current model for
                            // every matched comp. GetWiresPaths2 then yields lists of wire
                            // instances for the comp's elements, and all of them are collected.
                            List<COneLineShema.CalcOLShema.cur2next> listcur2next = CalcOLShema.CursNexts(doc, basePanel.basePanelRevitId);
                            List<(MyELSE, MyELSE, List<FamilyInstance>, int)> tmp = PSHelper.GetWiresPaths2(basePanel.baseME, comp.compElements, listcur2next);
                            foreach ((MyELSE curr_me, MyELSE compMe, List<FamilyInstance> path, int polesQty) in tmp) {
                                foreach (FamilyInstance fi in path) {
                                    if (!allProvs2Del.Contains(fi.Id)) {
                                        allProvs2Del.Add(fi.Id);
                                        // Begin and end ids are read only for wires met for the
                                        // first time, so goodStruct holds each id once.
                                        Helper.CSetGetParams.GetParamValue(fi, "IdBegin", out int bid);
                                        Helper.CSetGetParams.GetParamValue(fi, "IdEnd", out int eid);
                                        if (!goodStruct.Contains(bid)) goodStruct.Add(bid);
                                        if (!goodStruct.Contains(eid)) goodStruct.Add(eid);
                                    }
                                }
                            }
                            comp.status = "";
                        }
                    }

                    // These cell resets run for each selected row, even when no comp matched it
                    // and even when no wire is deleted afterwards.
                    dgv.Rows[rowIndex].Cells["status"].Value = "";
                    dgv.Rows[rowIndex].Cells["len"].Value = "0";
                    dgv.Rows[rowIndex].Cells["moment"].Value = "0";
                    dgv.Rows[rowIndex].Cells["padnaprproc"].Value = "0";

                    dgv.Rows[rowIndex].Cells["tipprov"].Value = "";
                    dgv.Rows[rowIndex].Cells["sechprov"].Value = "";
                }

                // No transaction is opened when the selected lines had no wires.
                if (allProvs2Del.Count > 0) {
                    // One transaction covers the cache update and both deletion passes. If a
                    // Delete throws, the using block disposes the uncommitted transaction and
                    // Revit rolls all of it back.
                    using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString())) {
                        tr.Start();
                        //----del provs connected to comps
                        allProvs2Del.ForEach(x => {
                            // Entries of rbOneLineShema.allProvs_bid_eid_InModel are removed
                            // before any Delete. The match reads Id from the cached FamilyInstance
                            // objects, and Revit no longer allows that once those elements are
                            // deleted.
                            int index = rbOneLineShema.allProvs_bid_eid_InModel.FindIndex(y => y.Item1.Id == x);
                            if (index != -1) rbOneLineShema.allProvs_bid_eid_InModel.RemoveAt(index);
                        });
                        allProvs2Del.ForEach(x => doc.Delete(x));

                        //---del provs with not so struct
                        List<(FamilyInstance, int, int)> s = ModelProvod.GetAllUdlinInModel(doc);
                        foreach ((FamilyInstance x, int bid, int eid) in s) {
                            // Extension elements with both ends on the cleared paths are deleted too;
                            // those of other lines (one end at the shared panel) stay.
                            if (!allProvs2Del2.Contains(x.Id) && (goodStruct.Contains(bid) && goodStruct.Contains(eid))) allProvs2Del2.Add(x.Id);
                        }
                        allProvs2Del2.ForEach(x => doc.Delete(x));
                        tr.Commit();
                    }
                }
            }
        }
        public class CalcOLShema
        {
            /// <summary>
            /// Recomputes every line and panel value of one panel and writes the results to the
            /// grid rows at each Comp.rowIndex. For each line it computes design load, current,
            /// load moment, voltage drop when a section is known, and a protective device. It then
            /// picks the intake device and spreads the other lines over phases. Returns the
            /// markings of lines that got nominal 0, joined by '; ', and whether any line is
            /// shorter than FSKParams.min_double.
            /// </summary>
            public static (string, bool) CalcAllAndPut2Form(BasePanel basepanel, DataGridView dgv) {
                bool haveLenZero = false;
                // Totals are reset first so that repeated calls do not accumulate.
                basepanel.ustMoschnTotal = 0;
                basepanel.raschMoschTotal = 0;
                basepanel.raschTokTotal = 0;
                basepanel.L1tok = 0;
                basepanel.L2tok = 0;
                basepanel.L3tok = 0;

                // tmpComps collects the lines that are not three-phase; their phases are assigned
                // after this loop.
                List<BasePanel.Comp> tmpComps = new List<BasePanel.Comp>();
                string str_comp2hight_zu = "";

                foreach (BasePanel.Comp comp in basepanel.comps) {
                    if (comp.lenUchast < FSKParams.min_double) haveLenZero = true;

                    //basepanel
                    comp.raschNagr_kW = CalcPowerRasch(comp);
                    // CalcPowerRasch returns the installed power unchanged, so the design and
                    // installed totals end up equal.
                    basepanel.raschMoschTotal += comp.raschNagr_kW;

                    comp.raschTok = CalcTokRasch(comp);
                    basepanel.raschTokTotal += comp.raschTok;

                    // A three-phase current is split evenly. For example, 16.88 A adds 5.627 A to
                    // each of L1, L2 and L3.
                    if (comp.nFazQty == 3) {
                        double t123 = comp.raschTok / 3;
                        basepanel.L1tok += t123;
                        basepanel.L2tok += t123;
                        basepanel.L3tok += t123;
                        dgv["L1", comp.rowIndex].Value = Helper.RR3(t123);
                        dgv["L2", comp.rowIndex].Value = (Helper.RR3(t123));
                        dgv["L3", comp.rowIndex].Value = Helper.RR3(t123);
                        comp.L1 = t123;
                        comp.L2 = t123;
                        comp.L3 = t123;
                    } else tmpComps.Add(comp);

                    basepanel.ustMoschnTotal += comp.ustMoschn_kW;

                    // Example: 2 kW over a length of 20 gives a moment of 2 × 20 = 40.
                    comp.momNagr = comp.raschNagr_kW * comp.lenUchast;

                    // Voltage drop is computed only when a section string is present; otherwise
                    // poterU_proc and its cell keep their previous values. Example: a 2.72 V drop
                    // on 220 V is 2.72 / 220 × 100 = 1.24 %.
                    if (comp.provsech != "") {
                        double padenNapr = CalcPadenNapr(comp);
                        comp.poterU_proc = padenNapr / comp.napr * 100;
                        dgv["padnaprproc", comp.rowIndex].Value = Helper.RR2(comp.poterU_proc);
                    }

                    // A null or empty 'tipzu' cell chooses the device from the load class. Sockets
                    // other than cooker sockets get a differential breaker with 'P+N' poles;
                    // everything else gets a breaker with 'P'. A value already in the cell is
                    // kept, and any code other than 'ДИФ' is drawn as a breaker with 'P' poles
                    // while zuTree keeps that code.
                    string zuTree = dgv["tipzu", comp.rowIndex].Value == null ? " " : dgv["tipzu", comp.rowIndex].Value.ToString();
                    if (zuTree == " " || zuTree == "") {
                        if (isRozetNotPlita(comp.classifNagrNoPrefix)) {
                            comp.avtomatTipShema = "Дифференциальный автомат";
                            comp.polusQty_s = comp.polusQty.ToString() + "P+N";
                            zuTree = "ДИФ";
                        } else {
                            comp.avtomatTipShema = "Автоматический выключатель";
                            comp.polusQty_s = comp.polusQty.ToString() + "P";
                            zuTree = "АВ";
                        }
                    } else {
                        if (zuTree == "ДИФ") {
                            comp.avtomatTipShema = "Дифференциальный автомат";
                            comp.polusQty_s = comp.polusQty.ToString() + "P+N";
                        } else {
                            comp.avtomatTipShema = "Автоматический выключатель";
                            comp.polusQty_s = comp.polusQty.ToString() + "P";
                        }
                    }

                    // The characteristic comes from the grid cell. A null cell gives an empty
                    // string, which is passed to PodborAvtomata and also written back into the
                    // comp.
                    string harakt = dgv["haractavtom", comp.rowIndex].Value == null ? "" : dgv["haractavtom", comp.rowIndex].Value.ToString();
                    comp.harakt_kaZU = harakt;
                    (int, double, string, string, string, double, string) zu = CCalculations.PodborAvtomata(RevitModel.doc, zuTree, harakt,
                            comp.raschTok, -1, comp.polusQty_s, false, PS_Data.SpravochnikZU);   //внимание, если есть ошибка то работать не будет

                    // A nominal of 0 from PodborAvtomata adds the line's marking to the returned
                    // text. For example, markings A and then B give 'A; B'.
                    if (zu.Item1 == 0) {
                        str_comp2hight_zu = str_comp2hight_zu == "" ? comp.markirovka : str_comp2hight_zu + "; " + comp.markirovka;
                    }

                    comp.nominTokZU = zu.Item1;
                    comp.avt_zavod = zu.Item3;
                    comp.avt_codizd = zu.Item4;
                    comp.avt_marka = zu.Item5;
                    comp.tokUtech = zu.Item7;
                    // A device name is set only for 'ДИФ', 'АВ' and 'ВН'; for any other code,
                    // avt_naimenov keeps its earlier value.
                    if (zuTree == "ДИФ") comp.avt_naimenov = "дифференциальный автоматический выключатель";
                    else if (zuTree == "АВ") comp.avt_naimenov = "автоматический выключатель";
                    else if (zuTree == "ВН") comp.avt_naimenov = "выключатель нагрузки";

                    dgv["power_rasch", comp.rowIndex].Value = Helper.RR3(comp.raschNagr_kW);
                    dgv["tok_rasch", comp.rowIndex].Value = Helper.RR3(comp.raschTok);
                    dgv["moment", comp.rowIndex].Value = Helper.RR2(comp.momNagr);
                    dgv["nomtokavtom", comp.rowIndex].Value = comp.nominTokZU;
                    dgv["haractavtom", comp.rowIndex].Value = comp.harakt_kaZU;
                    dgv["polusqty", comp.rowIndex].Value = comp.polusQty_s;
                    dgv["tipzu", comp.rowIndex].Value = zuTree;
                }

                //ввод в трансформаторную
                BasePanel cbp = basepanel;
                (int, double, string, string, string, double, string) v = CCalculations.PodborAvtomata(RevitModel.doc, FSKParams.TipZUvvod, "C",
                                cbp.raschTokTotal, -1, "3P+N", false, null);
                // The intake device is selected by type FSKParams.TipZUvvod for the summed current
                // of all lines, with characteristic 'C', poles '3P+N' and a null reference list.
                // Item2 and Item6 of the result are not stored.
                cbp.vvodavt_nominTokZU = v.Item1;
                cbp.vvodavt_avt_zavod = v.Item3;
                cbp.vvodavt_avt_codizd = v.Item4;
                cbp.vvodavt_avt_marka = v.Item5;
                cbp.vvodavt_tokUtech = v.Item7;
                if (FSKParams.TipZUvvod == "ДИФ") cbp.vvodavt_naimen = "дифференциальный автоматический выключатель";
                else if (FSKParams.TipZUvvod == "АВ") cbp.vvodavt_naimen = "автоматический выключатель";
                else if (FSKParams.TipZUvvod == "ВН") cbp.vvodavt_naimen = "выключатель нагрузки";
                else if (FSKParams.TipZUvvod == "УЗО") cbp.vvodavt_naimen = "УЗО";
                else if (FSKParams.TipZUvvod == "КМ" || FSKParams.TipZUvvod == "КМЭ") cbp.vvodavt_naimen = "контактор";

                //----вычисление распределения по 3фазам
                List<BasePanel.Comp> tmpComps2 = tmpComps.OrderByDescending(x => x.raschTok).ToList();
                // Phases are dealt in the order 1, 2, 3, 3, 2, 1 over lines sorted by falling
                // current. Example: 10, 8, 6, 5, 4 and 2 A give L1 = 10 + 2 = 12, L2 = 8 + 4 = 12
                // and L3 = 6 + 5 = 11 A.
                List<int> fazOrder = new List<int>() { 1, 2, 3, 3, 2, 1 };
                int j = 0;
                foreach (BasePanel.Comp comp in tmpComps2) {
                    comp.nFazNomer = fazOrder[j];
                    // Each line's phase currents and L1 to L3 cells are zeroed first, so only the
                    // chosen phase shows its current.
                    comp.L1 = comp.L2 = comp.L3 = 0;
                    dgv["L1", comp.rowIndex].Value = 0;
                    dgv["L2", comp.rowIndex].Value = 0;
                    dgv["L3", comp.rowIndex].Value = 0;
                    if (comp.nFazNomer == 1) {
                        basepanel.L1tok += comp.raschTok;
                        dgv["L1", comp.rowIndex].Value = Helper.RR3(comp.raschTok);
                        comp.L1 = comp.raschTok;
                    } else if (comp.nFazNomer == 2) {
                        basepanel.L2tok += comp.raschTok;
                        dgv["L2", comp.rowIndex].Value = Helper.RR3(comp.raschTok);
                        comp.L2 = comp.raschTok;
                    } else if (comp.nFazNomer == 3) {
                        basepanel.L3tok += comp.raschTok;
                        dgv["L3", comp.rowIndex].Value = Helper.RR3(comp.raschTok);
                        comp.L3 = comp.raschTok;
                    }
                    // j cycles through 0 to 5, so the seventh line starts the pattern again at
                    // phase 1.
                    if (++j > 5) j = 0;
                }

                // mm3 is the spread between the largest and smallest phase sums as a percentage of
                // their mean. Example: 12, 12 and 11 A give (12 − 11) / 35 × 3 × 100 ≈ 8.57;
                // all-zero sums give NaN.
                double mm1 = Math.Max(Math.Max(basepanel.L1tok, basepanel.L2tok), basepanel.L3tok);
                double mm2 = Math.Min(Math.Min(basepanel.L1tok, basepanel.L2tok), basepanel.L3tok);
                double mm3 = (mm1 - mm2) / (basepanel.L1tok + basepanel.L2tok + basepanel.L3tok) * 3 * 100;

                return (str_comp2hight_zu, haveLenZero);
            }

            /// <summary>
            /// The design load equals the installed load; no demand factor is applied here.
            /// </summary>
            static double CalcPowerRasch(BasePanel.Comp comp) {
                return comp.ustMoschn_kW;
            }
            /// <summary>
            /// Single-phase: I = P·1000 / U / cos φ, so 2 kW at 220 V and cos φ 1 gives 9.09 A.
            /// Otherwise: I = P·1000 / (√3·U·cos φ), so 10 kW at 380 V and 0.9 gives 16.88 A. A
            /// zero voltage or cos φ yields an infinite or NaN double rather than an exception.
            /// </summary>
            static double CalcTokRasch(BasePanel.Comp comp) {
                double resI = 0;
                if (comp.nFazQty == 1) resI = comp.raschNagr_kW * 1000 / comp.napr / comp.cosFi; //внимание COS взят на свой страх и риск
                else resI = comp.raschNagr_kW * 1000 / Math.Sqrt(3) / comp.napr / comp.cosFi;    //внимание COS взят на свой страх и риск
                return resI;
            }
            /// <summary>
            /// Returns the drop in volts as factor × I × R × cos φ. The factor is 2 for
            /// single-phase lines and √3 otherwise; R = 0.017 × length / section.
            /// </summary>
            static double CalcPadenNapr(BasePanel.Comp comp) {
                double fazQty = comp.nFazQty == 1 ? 2 : Math.Sqrt(3);
                string ss = comp.provsech;
                // The section is the text after the first 'х', so '3х2.5' gives '2.5'. Without an
                // 'х', IndexOf returns -1 and the whole string is kept.
                ss = ss.Substring(ss.IndexOf("х") + 1);
                double sechkab = Helper.My_St2D(ss); // S_stat = 0.017 * L / 1 / F; L - в метрах, F - в кв.мм
                // Example: single-phase, 10 A, 20 m and section 2.5 give f = 0.136 and a drop of 2
                // × 10 × 0.136 × 1 = 2.72 V at cos φ 1.
                double f = 0.017 * comp.lenUchast / 1 / sechkab;

                return fazQty * comp.raschTok * f * comp.cosFi;
            }

            /// <summary>
            /// For each panel, finds its end elements and sums installed power upward along the
            /// prev2 chains into prevProvPower_kW. It then writes a voltage-drop value onto the
            /// wires feeding every visited element. Refreshes the static provsInModel first.
            /// </summary>
            public static void SetPadenNaprForProvs(Document doc, List<MyELSE> basePanels) {
                provsInModel = ModelProvod.GetAllProvodaInModelIds(doc);
                List<(FamilyInstance, int, int, int)> allProvsInModel4Search = provsInModel;
                foreach (MyELSE me in basePanels) {
                    // me_in_trans is the panel's grandparent in the prev chain, or null when
                    // either link is missing. It is passed to PSHelper.GetEndElems together with
                    // the refreshed wire list.
                    MyELSE me_in_trans = me.prev?.prev;
                    List<MyELSE> endElems = PSHelper.GetEndElems(doc, me, me_in_trans, allProvsInModel4Search);

                    // далее подсчет расчетной нагрузки с учетом расчетных нагрузок других щитов
                    List<MyELSE> used = new List<MyELSE>();
                    foreach (MyELSE endElem in endElems) {
                        used.Add(endElem);
                        endElem.prevProvPower_kW = endElem.powerUstW / 1000;
                        // Example: end elements A (2 kW) and B (3 kW) sit under node N (1 kW of
                        // its own, no parent). From A, N becomes 0 + (2 + 1) = 3; from B, N
                        // becomes 3 + 3 = 6, which is 2 + 3 + 1.
                        double carried = endElem.prevProvPower_kW;
                        MyELSE prev_me = endElem.prev2.Item1;
                        while (prev_me != null) {
                            // An element's own power joins the carried power the first time it is
                            // reached and so goes up to every element above it; later visits through
                            // other branches only add downstream power, so it is not counted twice.
                            if (used.Find(x => x.ModelFamInstId == prev_me.ModelFamInstId) == null) {
                                prev_me.prevProvPower_kW = 0;
                                carried += prev_me.powerUstW / 1000;
                                used.Add(prev_me);
                            }
                            prev_me.prevProvPower_kW += carried;
                            prev_me = prev_me.prev2.Item1;
                        }
                    }

                    // далее запись потерь
                    using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString())) {
                        // One transaction per panel writes the drops for all of its visited
                        // elements.
                        tr.Start();
                        foreach (MyELSE x in used) {
                            double len_m = 0;
                            // Elements without a parent have no feeding wires and are skipped.
                            if (x.prev2.Item1 == null) continue;
                            // The length is summed over all wires from the parent via
                            // FSKParams.FamilyParams.famRazmerDlina, then converted with
                            // GSmartConsts.ft2m in the call below.
                            foreach (FamilyInstance fii in x.prev2.Item2) {
                                Helper.CSetGetParams.GetParamValue(fii, FSKParams.FamilyParams.famRazmerDlina, out double len, true);
                                len_m += len;
                            }

                            // Cable type and section are taken from the first wire of the run
                            // only.
                            Helper.CSetGetParams.GetParamValue(x.prev2.Item2[0], FSKParams.LookupParams.gsTipCab, out string tipCab);
                            Helper.CSetGetParams.GetParamValue(x.prev2.Item2[0], FSKParams.LookupParams.gsSechCab, out string sechCab);
                            double newval = PSHelper.CalcPadenNapr(x, tipCab, 0, sechCab, -1, len_m * GSmartConsts.ft2m);
                            foreach (FamilyInstance fi4 in x.prev2.Item2) {
                                // The same value goes into 'GS_Падение напряжения' on every wire
                                // of the run; a wire without that parameter is left unchanged.
                                if (Helper.CSetGetParams.GetParam(fi4, "GS_Падение напряжения", out Helper.parr)) Helper.parr.Set(newval);
                            }
                        }
                        tr.Commit();
                    }
                }
            }

            /// <summary>
            /// Matching 'озетка' without its first letter accepts both 'Розетка' and 'розетка'.
            /// isRozetNotPlita is the same test with the cooker check negated, so text without
            /// 'озетка' is false for both.
            /// </summary>
            public static bool isRozetPlita(string cl_nagr) {
                return cl_nagr.Contains("озетка") && cl_nagr.Contains("для электроплиты");
            }
            public static bool isRozetNotPlita(string cl_nagr) {
                return cl_nagr.Contains("озетка") && cl_nagr.Contains("для электроплиты") == false;
            }

            //расчет расчета длины
            public static double CalcLenUchast2(COneLineShema.BasePanel.Comp comp, List<cur2next> listcur2next) {
                // Returns the longest wire route from the panel to any element of the line,
                // converted with GSmartConsts.ft2m. Each element walks upward: find the cur2next
                // entry that lists the current id as a next, add the lengths of its wires, move to
                // that entry's idcur, and stop when no entry lists the id. Example: wires of 10 ft
                // and 5 ft from 3 to element 5, plus 20 ft from the root to 3, give 35 ft before
                // conversion.
                double Lmax = 0;
                
                List<(MyELSE, double)> curr0lenprov = new List<(MyELSE, double)>();
                foreach (MyELSE compelem in comp.compElements) {
                    double len2 = 0;
                    int cur = compelem.ModelId_int;
                    bool goon = true;
                    while (goon) { goon = false;
                        // The walk ends because ExpandNode lists each id as a next at most once
                        // and never lists the root, so every id has at most one parent.
                        foreach (cur2next c2nItem in listcur2next) {
                            nextProvs nextProvsList = c2nItem.nexts.Find(x => x.idnext == cur);
                            if (nextProvsList != null) { nextProvsList.provstonext.ForEach(x => { Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.gsRazmerDlina, out double xLen, true); len2 +=  xLen; }); cur = c2nItem.idcur; goon = true; break; }
                        }
                    }
                    curr0lenprov.Add((compelem, len2 * GSmartConsts.ft2m));
                }
                // Enumerable.Max throws InvalidOperationException when compElements is empty.
                Lmax = curr0lenprov.Max(x => x.Item2);
                return Lmax;
            }
            /// <summary>
            /// Builds a breadth-first tree of CElemtrace nodes from baseElemId over the wires. It
            /// records each node's length to its parent, and returns the end nodes with len2root
            /// set to the summed length back to the root.
            /// </summary>
            public static List<CElemtrace> CalcLenTrace2(Document doc, int baseElemId, int basePrevElemId) {
                List<(XYZ, XYZ, int, List<ModelProvod>)> prov4Tracing = ModelProvod.GetAllProvodaInModelWithGrouping(doc, null);
                List<(FamilyInstance, int /*begincomp*/ , int /*endcomp*/ , int /*Idc*/ )> allProvsInModel4Search = ModelProvod.GetAllProvodaInModelIds(doc);

                // used starts with the base and, when it is not 0, the element feeding the base,
                // so the walk never climbs back through the feed.
                List<int> used = new List<int> { baseElemId };
                if (basePrevElemId != 0) used.Add(basePrevElemId);

                CElemtrace traceRoot = new CElemtrace(baseElemId);
                traceRoot.isRoot = true;
                CElemtrace currentNode = traceRoot;

                // Wires are followed in both directions. A wire that begins at the current id
                // leads to its end, and a wire that ends at the current id leads to its begin.
                List<(FamilyInstance, int, int, int)> connectedProvs = allProvsInModel4Search.FindAll(x => (x.Item2 == baseElemId && !used.Contains(x.Item3)) || (x.Item3 == baseElemId && !used.Contains(x.Item2)));
                // ставлю рута
                foreach ((FamilyInstance fi, int bid, int eid, int Idc) in connectedProvs) {
                    if (bid == currentNode.id) {
                        if (currentNode.nexts.Find(x => x.id == eid) == null) {
                            CElemtrace newnode = new CElemtrace(eid);
                            newnode.prev = currentNode;
                            currentNode.nexts.Add(newnode);

                            // A child's length to its parent is the sum of the first wire's
                            // length_m in each grouped run containing a wire with exactly this
                            // begin and end id.
                            List<(XYZ, XYZ, int, List<ModelProvod>)> mp = prov4Tracing.FindAll(x => x.Item4.Any(y => y.nIdBegin == bid && y.nIdEnd == eid));
                            newnode.len2prev = 0;
                            foreach ((XYZ, XYZ, int, List<ModelProvod>) param in mp) {
                                //построение обратной связи по длине
                                newnode.lens.Add(param.Item4[0].length_m);
                                newnode.len2prev += param.Item4[0].length_m;
                            }
                        }
                    } else {
                        if (currentNode.nexts.Find(x => x.id == bid) == null) {
                            CElemtrace newnode = new CElemtrace(bid);
                            newnode.prev = currentNode;
                            currentNode.nexts.Add(newnode);


                            List<(XYZ, XYZ, int, List<ModelProvod>)> mp = prov4Tracing.FindAll(x => x.Item4.Any(y => y.nIdBegin == bid && y.nIdEnd == eid));
                            newnode.len2prev = 0;
                            foreach ((XYZ, XYZ, int, List<ModelProvod>) param in mp) {
                                //построение обратной связи по длине
                                newnode.lens.Add(param.Item4[0].length_m);
                                newnode.len2prev += param.Item4[0].length_m;
                            }
                        }
                    }
                }

                //че-то строим
                List<CElemtrace> readyNodes = new List<CElemtrace>(traceRoot.nexts);
                // readyNodes serves as a breadth-first queue indexed by j; nodes appended while
                // iterating are visited in later rounds.
                int j = 0;
                List<CElemtrace> endNodes = new List<CElemtrace>();
                while (j < readyNodes.Count) {
                    CElemtrace cur = readyNodes[j++];
                    List<(FamilyInstance, int, int, int)> cur3 = allProvsInModel4Search.FindAll(x => (x.Item2 == cur.id && !used.Contains(x.Item3)) || (x.Item3 == cur.id && !used.Contains(x.Item2)));

                    // A node with no wire to an unvisited element becomes an end node; its id is
                    // still added to used.
                    if (cur3.Count == 0) endNodes.Add(cur);
                    used.Add(cur.id);

                    foreach ((FamilyInstance fi, int bid, int eid, int Idc) in cur3) {
                        if (bid == cur.id) {
                            if (cur.nexts.Find(x => x.id == eid) == null) {
                                CElemtrace newnode = new CElemtrace(eid);
                                cur.nexts.Add(newnode);
                                readyNodes.Add(newnode);
                                newnode.prev = cur;

                                List<(XYZ, XYZ, int, List<ModelProvod>)> mp = prov4Tracing.FindAll(x => x.Item4.Any(y => y.nIdBegin == bid && y.nIdEnd == eid));
                                newnode.len2prev = 0;
                                foreach ((XYZ, XYZ, int, List<ModelProvod>) param in mp) {
                                    //построение обратной связи по длине
                                    newnode.lens.Add(param.Item4[0].length_m);
                                    newnode.len2prev += param.Item4[0].length_m;
                                }
                            }
                        } else {
                            if (cur.nexts.Find(x => x.id == bid) == null) {
                                CElemtrace newnode = new CElemtrace(bid);
                                cur.nexts.Add(newnode);
                                readyNodes.Add(newnode);
                                newnode.prev = cur;

                                List<(XYZ, XYZ, int, List<ModelProvod>)> mp = prov4Tracing.FindAll(x => x.Item4.Any(y => y.nIdBegin == bid && y.nIdEnd == eid));
                                newnode.len2prev = 0;
                                foreach ((XYZ, XYZ, int, List<ModelProvod>) param in mp) {
                                    //построение обратной связи по длине
                                    newnode.lens.Add(param.Item4[0].length_m);
                                    newnode.len2prev += param.Item4[0].length_m;
                                }
                            }
                        }
                    }
                }

                // len2root adds the end node's len2prev to that of each ancestor below the root.
                // Example: segments 4, 6 and 3 on root→a→b→end give 13.
                foreach (CElemtrace endNode in endNodes) {//расчет длины до порнего элемента
                    endNode.len2root = endNode.len2prev;
                    CElemtrace curr = endNode.prev;
                    while (!curr.isRoot) {
                        endNode.len2root += curr.len2prev;
                        curr = curr.prev;
                    }
                }

                return endNodes;
            }

            /// <summary>
            /// Builds the branch tree from the panel in breadth-first order, with the base node
            /// first and its prev null. Each entry lists the ids reached from it and the wires to
            /// each. used2 starts with the panel and is shared with ExpandNode, so an element joins
            /// the tree once, under the first node that reaches it.
            /// </summary>
            public static List<cur2next> CursNexts(Document doc, int baseElemId) {
                List<(FamilyInstance, int /*begincomp*/ , int /*endcomp*/ , int /*Idc*/ )> provs = ModelProvod.GetAllProvodaInModelIds(doc);
                List<int> used2 = new List<int> { baseElemId };
                List<cur2next> allresults = new List<cur2next>();
                cur2next resbase = new cur2next() { prev = null, idcur = baseElemId, nexts = new List<nextProvs>() };
                var queue = new List<cur2next>() { resbase };
                // queue is a list used first in, first out: the front entry is removed and
                // recorded, and its children are appended at the end.
                while (queue.Count > 0) {
                    cur2next items = queue[0];
                    queue.RemoveAt(0);
                    allresults.Add(items);
                    //диквест все провода с этим курентом
                    queue.AddRange(ExpandNode(used2, items, provs));
                }
                return allresults;
            }

            /// <summary>
            /// One node of the CursNexts tree: idcur is the element id, prev the parent node, and
            /// nexts the ids reached with their wires. Nodes made by ExpandNode start with an empty
            /// nexts, which is filled when they are expanded.
            /// </summary>
            public class cur2next
            {
                public cur2next prev;
                public int idcur;
                public List<nextProvs> nexts;
            }
            /// <summary>
            /// provstonext holds every kept wire between the parent and idnext, so parallel wires
            /// between the same two elements share one entry.
            /// </summary>
            public class nextProvs
            {
                public int idnext;
                public List<FamilyInstance> provstonext;
            }

            //расчет сечения
            public static List<CElemtrace> GetProvs4Circuit(Document doc, int rootid, int rootprevid) {
                // Builds a breadth-first tree from rootid like CalcLenTrace2 but stores wires
                // instead of lengths; each node's fis lists every wire joining it to its parent.
                // Returns the end nodes, with fisTotal holding the wires on each one's path to the
                // root.
                List<(XYZ, XYZ, int, List<ModelProvod>)> prov4Tracing = ModelProvod.GetAllProvodaInModelWithGrouping(doc, null);
                List<(FamilyInstance, int /*begincomp*/ , int /*endcomp*/ , int /*Idc*/ )> allProvsInModel4Search = ModelProvod.GetAllProvodaInModelIds(doc);

                // rootprevid is blocked before the first lookup and rootid is added after it, so
                // the root's own connections are found but nothing leads back to it.
                List<int> used = new List<int> { rootprevid };

                CElemtrace trace = new CElemtrace(rootid);
                trace.isRoot = true;
                CElemtrace currentNode = trace;

                List<(FamilyInstance, int, int, int)> connectedProvs = allProvsInModel4Search.FindAll(x => (x.Item2 == rootid && !used.Contains(x.Item3)) || (x.Item3 == rootid && !used.Contains(x.Item2)));
                used.Add(rootid);
                // ставлю рута

                foreach ((FamilyInstance fi, int bid, int eid, int Idc) in connectedProvs) {
                    // A further wire to an already created child is added to that child's fis
                    // instead of creating a second node.
                    if (bid == currentNode.id) {
                        CElemtrace tmpp = currentNode.nexts.Find(x => x.id == eid);
                        if (tmpp == null){
                            CElemtrace newnode = new CElemtrace(eid);
                            newnode.fis.Add(fi);
                            currentNode.nexts.Add(newnode);
                            newnode.prev = currentNode;
                        } else {
                            tmpp.fis.Add(fi);
                        }
                    } else {
                        CElemtrace tmpp = currentNode.nexts.Find(x => x.id == bid);
                        if (tmpp == null) {
                            CElemtrace newnode = new CElemtrace(bid);
                            newnode.fis.Add(fi);
                            currentNode.nexts.Add(newnode);
                            newnode.prev = currentNode;
                        } else {
                            tmpp.fis.Add(fi);
                        }
                    }
                }

                //че-то строим
                List<CElemtrace> readyNodes = new List<CElemtrace>(trace.nexts);
                int j = 0;
                List<CElemtrace> endNodes = new List<CElemtrace>();
                while (j < readyNodes.Count) {
                    CElemtrace cur = readyNodes[j++];
                    List<(FamilyInstance, int, int, int)> cur3 = allProvsInModel4Search.FindAll(x => (x.Item2 == cur.id && !used.Contains(x.Item3)) || (x.Item3 == cur.id && !used.Contains(x.Item2)));

                    // End nodes are not added to used, unlike in CalcLenTrace2, so a wire from
                    // another queued node can still reach the same element.
                    if (cur3.Count == 0) {
                        endNodes.Add(cur);
                        continue;
                    }
                    used.Add(cur.id);

                    foreach ((FamilyInstance fi, int bid, int eid, int Idc) in cur3) {
                        if (bid == cur.id) {
                            CElemtrace tmpp = cur.nexts.Find(x => x.id == eid);
                            if (tmpp == null) {
                                CElemtrace newnode = new CElemtrace(eid);
                                newnode.fis.Add(fi);
                                cur.nexts.Add(newnode);
                                readyNodes.Add(newnode);
                                newnode.prev = cur;
                            } else {
                                tmpp.fis.Add(fi);
                            }
                        } else {
                            CElemtrace tmpp = cur.nexts.Find(x => x.id == bid);
                            if (tmpp == null) {
                                CElemtrace newnode = new CElemtrace(bid);
                                newnode.fis.Add(fi);
                                cur.nexts.Add(newnode);
                                readyNodes.Add(newnode);
                                newnode.prev = cur;
                            } else {
                                tmpp.fis.Add(fi);
                            }
                        }
                    }
                }

                foreach (CElemtrace endNode in endNodes) {//расчет длины до порнего элемента
                    // fisTotal is the same list object as fis, so AddRange also extends the end
                    // node's fis with each ancestor's wires below the root.
                    endNode.fisTotal = endNode.fis;
                    CElemtrace curr = endNode.prev;
                    while (!curr.isRoot) {
                        endNode.fisTotal.AddRange(curr.fis);
                        curr = curr.prev;
                    }
                }

                return endNodes;
            }

            /// <summary>
            /// Expands one cur2next node. It collects wires leading from curr.idcur to elements not
            /// yet in used2 (forward first, then backward), drops geometric duplicates, and groups
            /// the rest by far element into curr.nexts. It marks new ids in used2 and returns one
            /// empty child node per next.
            /// </summary>
            internal static List<cur2next> ExpandNode(List<int> used2, cur2next curr, List<(FamilyInstance, int, int, int)> provsWithBEIds) {
                List<cur2next> res = new List<cur2next>();
                // First pass: wires that begin at the current element and end at one not yet in
                // used2.
                List<(FamilyInstance, int, int, int)> tmp1 = provsWithBEIds.FindAll(x => (x.Item2 == curr.idcur && !used2.Contains(x.Item3)) );
                List<(FamilyInstance, int, int, int)> istmp1 = new List<(FamilyInstance, int, int, int)>();
                foreach ((FamilyInstance, int, int, int) i in tmp1) {
                    (XYZ, XYZ) p = ModelProvod.GetProvEnds(i.Item1);
                    // A wire is dropped when an already kept wire has the same begin and end ids
                    // and the same two endpoints, compared by Helper.Eqq with tolerance 0.001 in
                    // either orientation.
                    int ind = istmp1.FindIndex(x => (x.Item2 == i.Item2 && x.Item3 == i.Item3) && ((Helper.Eqq(p.Item1, ModelProvod.GetProvEnds(x.Item1).Item1, 0.001) && Helper.Eqq(p.Item2, ModelProvod.GetProvEnds(x.Item1).Item2, 0.001)) || (Helper.Eqq(p.Item1, ModelProvod.GetProvEnds(x.Item1).Item2, 0.001) && Helper.Eqq(p.Item2, ModelProvod.GetProvEnds(x.Item1).Item1, 0.001))));
                    if (ind == -1) istmp1.Add(i);
                }
                foreach ((FamilyInstance, int, int, int) i in istmp1) {
                    // The else branch is reached only for an id added earlier in this same pass,
                    // since tmp1 excluded ids already in used2; Find therefore returns the entry
                    // created then.
                    if (!used2.Contains(i.Item3)) {
                        used2.Add(i.Item3);
                        nextProvs n = new nextProvs() { idnext = i.Item3, provstonext = new List<FamilyInstance>() { i.Item1 } };
                        curr.nexts.Add(n);
                    } else {
                        nextProvs n = curr.nexts.Find(x => x.idnext == i.Item3);
                        n.provstonext.Add(i.Item1);
                    }
                }

                // Second pass: wires that end at the current element. tmp2 is taken after the
                // first pass, so ids reached forward are not reached again here.
                List<(FamilyInstance, int, int, int)> tmp2 = provsWithBEIds.FindAll(x => x.Item3 == curr.idcur && !used2.Contains(x.Item2));
                List<(FamilyInstance, int, int, int)> istmp2 = new List<(FamilyInstance, int, int, int)>();
                foreach ((FamilyInstance, int, int, int) i in tmp2) {
                    (XYZ, XYZ) p = ModelProvod.GetProvEnds(i.Item1);
                    int ind = istmp2.FindIndex(x => (x.Item2 == i.Item2 && x.Item3 == i.Item3) && ((Helper.Eqq(p.Item1, ModelProvod.GetProvEnds(x.Item1).Item1, 0.001) && Helper.Eqq(p.Item2, ModelProvod.GetProvEnds(x.Item1).Item2, 0.001)) || (Helper.Eqq(p.Item1, ModelProvod.GetProvEnds(x.Item1).Item2, 0.001) && Helper.Eqq(p.Item2, ModelProvod.GetProvEnds(x.Item1).Item1, 0.001))));
                    if (ind == -1) istmp2.Add(i);
                }
                foreach ((FamilyInstance, int, int, int) i in istmp2) {
                    if (!used2.Contains(i.Item2)) {
                        used2.Add(i.Item2);
                        nextProvs n = new nextProvs() { idnext = i.Item2, provstonext = new List<FamilyInstance>() { i.Item1 } };
                        curr.nexts.Add(n);
                    } else {
                        nextProvs n = curr.nexts.Find(x => x.idnext == i.Item2);
                        n.provstonext.Add(i.Item1);
                    }
                }

                // Every reached id becomes a child node with an empty nexts, for CursNexts to
                // expand later.
                foreach (nextProvs n in curr.nexts) {
                    cur2next c = new cur2next() { prev = curr, idcur = n.idnext, nexts = new List<nextProvs>() };
                    res.Add(c);
                }

                return res;
            }
        }

        /// <summary>
        /// Draws one panel's diagram onto one or more sheets, compsOnList lines per sheet. Each
        /// sheet gets its title block, header, line components, summary block and N/PE bar. Relies
        /// on the ParametersForDraw symbols and defaultTypeId that the COneLineShema constructor
        /// fills.
        /// </summary>
        public class DrawOLShema
        {
            /// <summary>
            /// The horizontal step between neighbouring lines on a sheet; DrawCompsSvodNPE adds it
            /// once per drawn line.
            /// </summary>
            private readonly XYZ pShift = new XYZ(0.098425196850393684, 0, 0);
            /// <summary>
            /// Lines per sheet. DrawOneShema splits the panel's lines into sheets by this number,
            /// and DrawCompsSvodNPE caps the summary width with it.
            /// </summary>
            private readonly int compsOnList = 10;

            public void DrawOneShema(Document doc, BasePanel onebaseData) {
                int listNumber = 1;
                int allcompsincount = onebaseData.comps.Count;
                int fullListsCount = allcompsincount / compsOnList;

                FilteredElementCollector tmpFileredElems = new FilteredElementCollector(doc);

                //search sheets name
                List<ViewSheet> allViewSheets = tmpFileredElems.OfClass(typeof(ViewSheet)).Cast<ViewSheet>().Where(x => {
                    // Existing diagram sheets are those whose 'ADSK_Штамп Раздел проекта' is
                    // 'Однолинейные схемы' and whose name contains the panel id.
                    Helper.CSetGetParams.GetParamValue(x, "ADSK_Штамп Раздел проекта", out string param_razdpro);
                    return param_razdpro == "Однолинейные схемы" && x.Name.Contains(onebaseData.basePanelOboznID);
                }).ToList();

                ShemaName shName = new ShemaName(doc, false);
                shName.Text = "Создание однолинейной схемы";
                shName.textBoxNewName.Text = "Однолинейная схема " + onebaseData.basePanelOboznID;
                shName.checkBoxUniteEtagi.Visible = false;
                // Existing sheets are offered as 'number - name' with the first one preselected;
                // when there are none, only a new name can be chosen.
                if (allViewSheets.Count > 0) {
                    foreach (ViewSheet viewSheet in allViewSheets) { 
                        shName.comboBoxOldName.Items.Add(viewSheet.SheetNumber +" - "+ viewSheet.Name);
                    }
                    shName.comboBoxOldName.SelectedIndex = 0;
                } else {
                    shName.radioButtonNew.Checked = true;
                    shName.radioButtonOld.Enabled = false;
                }

                DialogResult dress = shName.ShowDialog();
                string shemaName = "";
                string answerstr = "";
                bool askda = false;
                // Cancelling the dialog draws nothing.
                if (dress == DialogResult.OK) {
                    answerstr = shName.radioButtonNew.Checked ? shName.textBoxNewName.Text : shName.comboBoxOldName.Text;
                    askda = !shName.radioButtonNew.Checked;
                } else return;


                string v = "";
                if (askda) { //удаляем старую схему
                    // The choice is split back into number and name; the number v is passed on to
                    // each DrawOneListOfShema call.
                    string[] s = answerstr.Split(new string[] { " - " }, StringSplitOptions.None); // s = { номер схемы, имя схемы }
                    shemaName = s[1];
                    v = s[0];
                    // Every found sheet with exactly that name is deleted, not only the selected
                    // one. If the active view's name contains the name, nothing is deleted or
                    // drawn.
                    List<ViewSheet> viewSheets4Del = allViewSheets.FindAll(x => x.Name == shemaName);
                    if (viewSheets4Del.Count > 0) {
                        if(doc.ActiveView.Name.Contains(shemaName)) {
                            MessageBox.Show("Невозможно удалить активный документ");
                            return;
                        }
                        using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString())) {
                            tr.Start();//del old one
                            foreach (ViewSheet x in viewSheets4Del) doc.Delete(x.Id);
                            tr.Commit();
                        }
                    }
                } else {
                    shemaName = answerstr;
                }

                for (int i = 0; i < fullListsCount; i++) {
                    DrawOneListOfShema(doc, onebaseData, i * compsOnList, listNumber, shemaName, v);
                    listNumber++;
                    allcompsincount -= compsOnList;
                }
                // The remainder sheet starts right after the last full sheet.
                if (allcompsincount > 0) DrawOneListOfShema(doc, onebaseData, fullListsCount * compsOnList, listNumber, shemaName, v);
            }

            /// <summary>
            /// Creates one sheet and draws the lines from startComp onward onto it; always returns
            /// 1.
            /// </summary>
            public int DrawOneListOfShema(Document doc, BasePanel onelinesh, int startComp, int listNumber, string out_shemaName, string listName) {
                //first draw shapka
                ViewSheet listOneLineShema = CreateListWithShapka(doc, out_shemaName, listName, startComp);

                //second draw comps
                DrawCompsSvodNPE(doc, onelinesh, listOneLineShema, startComp);

                return 1;
            }
            /// <summary>
            /// The first sheet of a diagram uses title block type 'Форма 3' and later sheets 'Форма
            /// 6'. If that type is absent, no sheet is created and null is returned.
            /// </summary>
            public ViewSheet CreateListWithShapka(Document doc, string BaseName, string listName, int startComp) {

                ViewSheet viewSheet = null;

                FilteredElementCollector col = new FilteredElementCollector(doc);
                col.OfClass(typeof(FamilySymbol));
                col.OfCategory(BuiltInCategory.OST_TitleBlocks);
                FamilySymbol titleBlockFS = col.Cast<FamilySymbol>().FirstOrDefault(x => x.Name == (startComp == 0 ? "Форма 3" : "Форма 6"));


                if (titleBlockFS != null) {
                    using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString())) {
                        tr.Start();
                        // Every sheet of one diagram gets the same name. The section parameter set
                        // next is what lets DrawOneShema find these sheets on a later run.
                        viewSheet = ViewSheet.Create(doc, titleBlockFS.Id);
                        viewSheet.Name = BaseName;
                        if (Helper.CSetGetParams.GetParam(viewSheet, "ADSK_Штамп Раздел проекта", out Helper.parr)) Helper.parr.Set("Однолинейные схемы");


                        FilteredElementCollector col2 = new FilteredElementCollector(doc);
                        // The title block instance is looked up after ViewSheet.Create, inside the
                        // same transaction, as the one owned by the new sheet. If it is missing,
                        // the exception leaves the transaction uncommitted and Revit rolls the new
                        // sheet back.
                        FamilyInstance ramka = col2.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().FirstOrDefault(x => (x.Symbol.FamilyName == "ADSK_ОсновнаяНадпись") && (x.OwnerViewId == viewSheet.Id));                        
                        if (ramka != null) {
                            Helper.CSetGetParams.SetParam(ramka, "Вертикальная ориентация", 0);
                            Helper.CSetGetParams.SetParam(ramka, "Формат А", 3);
                        } else throw new Exception("ramka == null");
                        // The header family is placed at basePointComps on every sheet.
                        FamilyInstance shapka = doc.Create.NewFamilyInstance(ParametersForDraw.basePointComps, ParametersForDraw.fsShapka, viewSheet);
                        tr.Commit();
                    }
                }

                return viewSheet;
            }

            /// <summary>
            /// Draws the lines of one sheet, then places the summary block and the N/PE bar sized
            /// to that sheet's line count. Panel totals and the intake device appear only on the
            /// first sheet.
            /// </summary>
            void DrawCompsSvodNPE(Document doc, BasePanel data4OneShema, ViewSheet viewSheet, int startComp) {

                bool firstlist = startComp == 0;

                int countofcomps = data4OneShema.comps.Count - startComp;

                // A sheet is the last one when at most compsOnList lines remain from startComp.
                bool lastlist = countofcomps <= compsOnList;

                countofcomps = Math.Min(countofcomps, compsOnList);
                // The width counts at least 3 and at most 10 lines. Example: 23 lines with
                // startComp 20 give 3 lines, lensvodka 90 and a summary length of 8 + 90 + 3 + 15
                // = 116; startComp 0 gives 300 and 326.
                if (countofcomps < 3) countofcomps = 3;

                double lensvodka = 30 * countofcomps;               // п.86 На средствах учета электрической энергии и сопутствующем другом оборудовании, устанавливаемой в сборках, щитах и шкафах из изоляционного материала, допускается указывать в миллиметрах общую ширину устанавливаемого оборудования, увеличенную на 30

                XYZ shift = XYZ.Zero;

                // Each line is drawn in its own transactions, which are all committed before the
                // summary transaction starts.
                int endComp = Math.Min(startComp + compsOnList, data4OneShema.comps.Count);
                for (int i = startComp; i < endComp; i++) {//for comps
                    BasePanel.Comp comp = data4OneShema.comps[i];
                    DrawOneComp(doc, viewSheet, shift, comp);
                    shift = shift + pShift;
                }

                using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString())) {
                    tr.Start();
                    //svodka
                    FamilyInstance svodka = doc.Create.NewFamilyInstance(ParametersForDraw.basePointSvodka, ParametersForDraw.fsSvodka, viewSheet);
                    Helper.CSetGetParams.GetParam(svodka, "Длина", out Helper.parr);
                    Helper.parr.Set(((8 + lensvodka + 3 + 15) / GSmartConsts.ft2mm)); // +apparatura kontrolya i upravlenya

                    // Only the first sheet shows panel totals and the intake device; later sheets
                    // set just the panel id and turn off the panel information.
                    if (firstlist) {
                        Helper.CSetGetParams.SetParam(svodka, "Имя панели", data4OneShema.basePanelOboznID);
                        Helper.CSetGetParams.SetParam(svodka, "Pp", Helper.RR2(data4OneShema.raschMoschTotal));
                        Helper.CSetGetParams.SetParam(svodka, "Py", Helper.RR2(data4OneShema.ustMoschnTotal));
                        Helper.CSetGetParams.SetParam(svodka, "Ip", Helper.RR2(data4OneShema.raschTokTotal));
                        Helper.CSetGetParams.SetParam(svodka, "Напряжение", data4OneShema.UonBasePanel);
                        Helper.CSetGetParams.SetParam(svodka, "Cosfi", Helper.RR2(data4OneShema.cosFi));
                        Helper.CSetGetParams.SetParam(svodka, "Kc", Helper.RR2(data4OneShema.coefSprosa));
                        Helper.CSetGetParams.SetParam(svodka, "Kc_ф", Helper.RR2(data4OneShema.coefSprosa_faza));
                        Helper.CSetGetParams.SetParam(svodka, "L1", Helper.RR2(data4OneShema.L1tok));
                        Helper.CSetGetParams.SetParam(svodka, "L2", Helper.RR2(data4OneShema.L2tok));
                        Helper.CSetGetParams.SetParam(svodka, "L3", Helper.RR2(data4OneShema.L3tok));

                        //avtomat v brone
                        FamilyInstance avt = doc.Create.NewFamilyInstance(ParametersForDraw.basePointAvt, ParametersForDraw.fsAvt, viewSheet);
                        // Exactly one intake type flag is set to 1, the one matching
                        // FSKParams.TipZUvvod; both 'КМ' and 'КМЭ' set 'Контактор'.
                        if (Helper.CSetGetParams.GetParam(avt, "Характеристика аппарата", out Helper.parr)) Helper.parr.Set("C");
                        if (data4OneShema.baseOfBaseME != null) {
                            if (Helper.CSetGetParams.GetParam(avt, "Комментарий ввода", out Helper.parr)) Helper.parr.Set(data4OneShema.baseOfBaseME.FSK_ID_obozn);
                        }
                        if (Helper.CSetGetParams.GetParam(avt, "Уставка аппарата", out Helper.parr)) Helper.parr.Set(data4OneShema.vvodavt_nominTokZU);
                        if (Helper.CSetGetParams.GetParam(avt, "Тип аппарата", out Helper.parr)) Helper.parr.Set(FSKParams.TipZUvvod);

                        if (Helper.CSetGetParams.GetParam(avt, "Автоматический выключатель", out Helper.parr)) Helper.parr.Set(FSKParams.TipZUvvod == "АВ" ? 1 : 0);
                        if (Helper.CSetGetParams.GetParam(avt, "Выключатель нагрузки", out Helper.parr)) Helper.parr.Set(FSKParams.TipZUvvod == "ВН" ? 1 : 0);
                        if (Helper.CSetGetParams.GetParam(avt, "Дифференциальный автомат", out Helper.parr)) Helper.parr.Set(FSKParams.TipZUvvod == "ДИФ" ? 1 : 0);
                        if (Helper.CSetGetParams.GetParam(avt, "УЗО", out Helper.parr)) Helper.parr.Set(FSKParams.TipZUvvod == "УЗО" ? 1 : 0);
                        if (Helper.CSetGetParams.GetParam(avt, "Контактор", out Helper.parr)) Helper.parr.Set((FSKParams.TipZUvvod == "КМ" || FSKParams.TipZUvvod == "КМЭ") ? 1 : 0);
                    } else {
                        Helper.CSetGetParams.SetParam(svodka, "Имя панели", data4OneShema.basePanelOboznID);
                        Helper.CSetGetParams.SetParam(svodka, "Показать информацию о щите", 0);
                    }

                    //NPE
                    FamilyInstance npe = doc.Create.NewFamilyInstance(ParametersForDraw.basePointNPE, ParametersForDraw.fsNPE, viewSheet);
                    // The neutral bar is 10 longer than the summary width. Its start and cap
                    // appear only on the first sheet and its end only on the last, so a one-sheet
                    // diagram gets all three.
                    if (Helper.CSetGetParams.GetParam(npe, "Длина нейтрали", out Helper.parr)) Helper.parr.Set((10 + lensvodka) / GSmartConsts.ft2mm);
                    if (Helper.CSetGetParams.GetParam(npe, "Начало", out Helper.parr)) Helper.parr.Set(firstlist ? 1 : 0);
                    if (Helper.CSetGetParams.GetParam(npe, "Заглушка", out Helper.parr)) Helper.parr.Set(firstlist ? 1 : 0);
                    if (Helper.CSetGetParams.GetParam(npe, "Конец", out Helper.parr)) Helper.parr.Set(lastlist ? 1 : 0);
                    tr.Commit();
                }
            }

            /// <summary>
            /// Sets konechUstr and naznachLin from the load class and returns the same comp object
            /// after changing it. Any class containing 'GS_Розетка для электроплиты' is treated as
            /// exactly that class.
            /// </summary>
            public static BasePanel.Comp PrepOneComp4Draw(BasePanel.Comp comp)
            {
                string classifNagrNoPrefix = comp.classifNagrNoPrefix;

                if (classifNagrNoPrefix.Contains("GS_Розетка для электроплиты")) classifNagrNoPrefix = "GS_Розетка для электроплиты";

                switch (classifNagrNoPrefix) {
                    case "GS_Шкаф РП":
                        comp.konechUstr = "Шкаф, панель, пульт, щиток одностороннего обслуживания, пост местного управления";
                        break;
                    case "GS_Щит ИОС":
                    case "GS_ИОС":
                        comp.konechUstr = "Шкаф распределительный";
                        break;
                    case "Освещение":
                    case "Рабочее освещение":
                    case "GS_Освещение МОПов":
                    case "GS_Щит освещения":
                    case "GS_Освещение":
                    case "GS_Щит аварийного освещения":
                        comp.konechUstr = "Светильник с лампой накаливания";
                        comp.naznachLin = "Освещение";
                        break;
                    case "Розетка однофазная":
                        comp.konechUstr = "Розетка двухполюсная отк. установки";
                        comp.naznachLin = "Розетки";
                        break;
                    case "GS_Розетка для электроплиты":
                    case "Розетка для электроплиты":
                        comp.konechUstr = "Розетка двухполюсная отк. установки";
                        comp.naznachLin = "Электроплита";
                        break;
                    default:
                        // Other classes, with 'защиы' rewritten as 'защиты', are looked up in
                        // PSParams.classifNagr_obozn with or without the 'GS_' prefix. On a hit,
                        // Item5 becomes konechUstr; on a miss, konechUstr stays unchanged, and if
                        // it is empty DrawOneComp ticks 'Выпуск кабеля'.
                        string ss55 = classifNagrNoPrefix;
                        if (ss55.Contains("защиы")) ss55 = ss55.Replace("защиы", "защиты");

                        int i = PSParams.classifNagr_obozn.FindIndex(x => x.Item1 == ss55 || x.Item1 == "GS_" + ss55);
                        if (i != -1) {
                            comp.konechUstr = PSParams.classifNagr_obozn[i].Item5;

                            // naznachLin is set here only for names containing 'Розетка' or
                            // 'Светильник'.
                            if (ss55.Contains("Розетка")) comp.naznachLin = "Розетки";
                            else if (ss55.Contains("Светильник")) comp.naznachLin = "Освещение";
                        }
                        break;
                }

                // Every prepared comp ends with VypuskKab false and Rezerv true, whatever its
                // class.
                comp.VypuskKab = false;

                comp.Rezerv = true;

                return comp;
            }
            /// <summary>
            /// Creates a text note on the sheet and sets its size through
            /// ShemaText.setTextFontAndSize. Without options it uses defaultTypeId. TextNote.Create
            /// needs an open transaction, which DrawOneComp provides.
            /// </summary>
            static TextNote DrawTextOnShema(ViewSheet viewSheet, XYZ pText, string sText, double tSize, TextNoteOptions options = null) {
                TextNote text = null;
                Document doc = viewSheet.Document;
                string str_text = sText == "" ? " " : sText;//иначе была ошибка при сборке готовой борды. все-таки 1 пробел нужно оставить для оболочки
                if (options == null) text = TextNote.Create(doc, viewSheet.Id, pText, str_text, defaultTypeId);
                else text = TextNote.Create(doc, viewSheet.Id, pText, str_text, options);

                ShemaText.setTextFontAndSize(doc, text, tSize, false);
                return text;
            }

            /// <summary>
            /// Places one component family at basePointComps + pComp and fills it in up to four
            /// transactions on one Transaction object. The steps are: create the instance, clear
            /// its flags, set values and the phase label, and, for non-reserve lines, set the
            /// device type flag.
            /// </summary>
            void DrawOneComp(Document doc, ViewSheet viewSheet, XYZ pComp, BasePanel.Comp compdata) {
                FamilyInstance fiMy = null;
                using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString())) {
                    tr.Start();
                    fiMy = doc.Create.NewFamilyInstance(ParametersForDraw.basePointComps + pComp, ParametersForDraw.fsComponent, viewSheet);
                    tr.Commit();

                    tr.Start();
                    // Every writable General-group parameter whose name lacks 'видимые' is set to
                    // 0, so only the flags set afterwards end up on.
                    foreach (Parameter param in fiMy.Parameters)
                        if (!param.IsReadOnly && param.Definition.ParameterGroup == BuiltInParameterGroup.PG_GENERAL && param.Definition.Name.Contains("видимые") == false) param.Set(0);
                    tr.Commit();

                    tr.Start();
                    if (!compdata.isReserv) {
                        if (compdata.konechUstr != "") {
                            if (Helper.CSetGetParams.GetParam(fiMy, compdata.konechUstr, out Helper.parr)) Helper.parr.Set(1);
                        } else {
                            if (Helper.CSetGetParams.GetParam(fiMy, "Выпуск кабеля", out Helper.parr)) Helper.parr.Set(1);
                            compdata.naznachLin = "Оборудование";
                        }

                        // The '3 фазы' flag is 1 only when nFazQty is 3.
                        if (Helper.CSetGetParams.GetParam(fiMy, "3 фазы", out Helper.parr)) Helper.parr.Set(compdata.nFazQty == 3 ? 1 : 0);

                        if (Helper.CSetGetParams.GetParam(fiMy, "Характеристика", out Helper.parr)) Helper.parr.Set(compdata.harakt_kaZU);
                        if (Helper.CSetGetParams.GetParam(fiMy, "Номинальный ток", out Helper.parr)) Helper.parr.Set(compdata.nominTokZU.ToString());
                        if (Helper.CSetGetParams.GetParam(fiMy, "Количество полюсов", out Helper.parr)) Helper.parr.Set(compdata.polusQty_s);

                        if (Helper.CSetGetParams.GetParam(fiMy, "GS_Завод-изготовитель", out Helper.parr)) Helper.parr.Set(compdata.avt_zavod);
                        if (Helper.CSetGetParams.GetParam(fiMy, "GS_Код изделия", out Helper.parr)) Helper.parr.Set(compdata.avt_codizd);
                        if (Helper.CSetGetParams.GetParam(fiMy, "GS_Марка", out Helper.parr)) Helper.parr.Set(compdata.avt_marka);
                        if (Helper.CSetGetParams.GetParam(fiMy, FSKParams.FamilyParams.annotGSNaimen, out Helper.parr)) Helper.parr.Set(compdata.avt_naimenov);

                        if (Helper.CSetGetParams.GetParam(fiMy, "Маркировка", out Helper.parr)) Helper.parr.Set(compdata.markirovka);
                        // Both 'Расчетная нагрузка' and 'Установленная мощность' take
                        // ustMoschn_kW, which CalcPowerRasch makes equal to the design load.
                        if (Helper.CSetGetParams.GetParam(fiMy, "Расчетная нагрузка", out Helper.parr)) Helper.parr.Set(Helper.RR3(compdata.ustMoschn_kW));
                        if (Helper.CSetGetParams.GetParam(fiMy, "Коэффициент мощности", out Helper.parr)) Helper.parr.Set(Helper.RR2(compdata.cosFi));

                        if (Helper.CSetGetParams.GetParam(fiMy, "Расчетный ток", out Helper.parr)) Helper.parr.Set(Helper.RR3(compdata.raschTok));
                        if (Helper.CSetGetParams.GetParam(fiMy, "Длина участка", out Helper.parr)) Helper.parr.Set(compdata.lenUchast / 304.8);
                        if (Helper.CSetGetParams.GetParam(fiMy, "Момент нагрузки", out Helper.parr)) Helper.parr.Set(Helper.RR2(compdata.momNagr));
                        if (Helper.CSetGetParams.GetParam(fiMy, "Потеря напряжения", out Helper.parr)) Helper.parr.Set(Helper.RR2(compdata.poterU_proc));
                        // The cable mark is provtip and provsech joined by one space.
                        if (Helper.CSetGetParams.GetParam(fiMy, FSKParams.FamilyParams.annotProvodMarka, out Helper.parr)) Helper.parr.Set(compdata.provtip + " " + compdata.provsech);

                        if (Helper.CSetGetParams.GetParam(fiMy, "Способ прокладки", out Helper.parr)) Helper.parr.Set(compdata.sposProkladki);
                        if (Helper.CSetGetParams.GetParam(fiMy, "Назначение линии", out Helper.parr)) Helper.parr.Set(compdata.naznachLin);
                        if (Helper.CSetGetParams.GetParam(fiMy, "Установленная мощность", out Helper.parr)) Helper.parr.Set(Helper.RR3(compdata.ustMoschn_kW));

                        if (Helper.CSetGetParams.GetParam(fiMy, "Расчетный/пусковой ток", out Helper.parr)) Helper.parr.Set(Helper.RR3(compdata.raschTok));
                    } else { //сюда попадает когда compdata.isrezerv == true
                        // A reserve line is drawn as a 1P breaker with characteristic C and
                        // nominal '10', labelled 'Резерв', and never as three-phase.
                        if (Helper.CSetGetParams.GetParam(fiMy, "Автоматический выключатель", out Helper.parr)) Helper.parr.Set(1);
                        if (Helper.CSetGetParams.GetParam(fiMy, "3 фазы", out Helper.parr)) Helper.parr.Set(0);
                        if (Helper.CSetGetParams.GetParam(fiMy, "Характеристика", out Helper.parr)) Helper.parr.Set("C");
                        if (Helper.CSetGetParams.GetParam(fiMy, "Номинальный ток", out Helper.parr)) Helper.parr.Set("10");
                        if (Helper.CSetGetParams.GetParam(fiMy, "Количество полюсов", out Helper.parr)) Helper.parr.Set("1P");
                        if (Helper.CSetGetParams.GetParam(fiMy, "Назначение линии", out Helper.parr)) Helper.parr.Set("Резерв");
                    }

                    string phaseText = "";
                    XYZ b123 = null;
                    if (compdata != null) {
                        // Three-phase lines get the label 'L1,L2,L3' at one X offset; other lines
                        // get a single phase label at another offset, with nFazNomer outside 1 to
                        // 3 shown as 'L1'.
                        if (compdata.nFazQty == 3) {
                            b123 = new XYZ(0.02460629921259842519685039370079, ParametersForDraw.baseY_textL123 / GSmartConsts.ft2mm, 0);
                            phaseText = "L1,L2,L3";
                        } else {
                            b123 = new XYZ(0.0426509186351706, ParametersForDraw.baseY_textL123 / GSmartConsts.ft2mm, 0);
                            if (compdata.nFazNomer == 1) phaseText = "L1"; else if (compdata.nFazNomer == 2) phaseText = "L2"; else if (compdata.nFazNomer == 3) phaseText = "L3"; else phaseText = "L1";
                        }
                        DrawTextOnShema(viewSheet, ParametersForDraw.basePointComps + pComp + b123, phaseText, 2.5);
                    }
                    tr.Commit();

                    if (!compdata.isReserv) {
                        tr.Start();

                        // For a differential breaker, 'dU' receives tokUtech from PodborAvtomata.
                        // The flag named by avtomatTipShema is set last, and only if GetParam
                        // finds it.
                        if (compdata.avtomatTipShema == "Дифференциальный автомат") {
                            if (Helper.CSetGetParams.GetParam(fiMy, "dU", out Helper.parr)) Helper.parr.Set(compdata.tokUtech);
                        }

                        if (Helper.CSetGetParams.GetParam(fiMy, compdata.avtomatTipShema, out Helper.parr)) Helper.parr.Set(1);

                        tr.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the grid from basePanels: a grey header row for each panel, followed by one row
        /// per line. Each new row index is stored in BasePanel.rowIndex and Comp.rowIndex for the
        /// row-based reads and writes elsewhere.
        /// </summary>
        public static void FormRedraw(DataGridView gridView) {
            gridView.Rows.Clear();

            foreach (BasePanel basePanel in basePanels) {
                // ColumnFilters2[2] filters panels by id. The id is upper-cased but the filter is
                // not, so lower-case letters in the filter never match.
                string filtrBasePanelOboznId = FormfTraces.ColFiltr.ColumnFilters2[2];
                if (filtrBasePanelOboznId != "" && !basePanel.basePanelOboznID.ToUpper().Contains(filtrBasePanelOboznId)) continue;

                // The header row gets an unchecked image, '0', the panel id and the load class;
                // model id, voltage, phase count and reserve count are then set by column name.
                int rowindex = gridView.Rows.Add(Properties.Resources._unchecked, "0", basePanel.basePanelOboznID, basePanel.classifNagr);
                gridView["id1", rowindex].Value = basePanel.baseME.ModelId_int;
                gridView["uuu", rowindex].Value = Math.Round(basePanel.napryazhenieV, 0);
                gridView["fazqty", rowindex].Value = basePanel.nFazQty;
                gridView["reserv", rowindex].Value = basePanel.nReserv;
                gridView.Rows[rowindex].DefaultCellStyle.BackColor = PSParams.PSColors.colorLightGray;
                basePanel.rowIndex = rowindex;

                foreach (BasePanel.Comp comp in basePanel.comps) {
                    // The positional values fill the first columns in order: image, two blanks,
                    // class, marking, installed power, two blanks and cos φ.
                    rowindex = gridView.Rows.Add(Properties.Resources._18, "", "",
                        comp.classifNagrNoGS, comp.markirovka, Helper.RR3(comp.ustMoschn_kW),
                        "", "", Helper.RR2(comp.cosFi));
                    gridView["uuu", rowindex].Value = Math.Round(comp.napr, 0);
                    gridView["fazqty", rowindex].Value = comp.nFazQty;
                    gridView["len", rowindex].Value = Helper.RR2(comp.lenUchast);
                    gridView["polusqty", rowindex].Value = comp.polusQty_s;
                    gridView["padnaprproc", rowindex].Value = Helper.RR2(comp.poterU_proc);
                    gridView["power_rasch", rowindex].Value = Helper.RR3(comp.raschNagr_kW);
                    gridView["tok_rasch", rowindex].Value = Helper.RR3(comp.raschTok);
                    gridView["moment", rowindex].Value = Helper.RR2(comp.momNagr);
                    gridView["nomtokavtom", rowindex].Value = comp.nominTokZU;
                    gridView["haractavtom", rowindex].Value = comp.harakt_kaZU;
                    gridView["L1", rowindex].Value = Helper.RR3(comp.L1);
                    gridView["L2", rowindex].Value = Helper.RR3(comp.L2);
                    gridView["L3", rowindex].Value = Helper.RR3(comp.L3);

                    comp.rowIndex = rowindex;
                }
            }
        }

        private Document doc;
        
        public static List<BasePanel> basePanels, basePanels_checked;

        public static TextNoteType textNoteType, textNoteTypePanel;
        /// <summary>
        /// The document's default text note type, used by DrawTextOnShema when it gets no options.
        /// </summary>
        public static ElementId defaultTypeId;
        /// <summary>
        /// Loads five family symbols into ParametersForDraw and finds the text types named
        /// 'mystyle' and 'mystyle_panel', leaving a field null when no type has that name. Because
        /// these fields are static, the most recently constructed instance decides the symbols used
        /// by all drawing.
        /// </summary>
        public COneLineShema(Document doc_) {
            doc = doc_;
            ParametersForDraw.fsShapka = Helper.GetFamilySymbol(doc, "GS_Шапка", "", "");
            ParametersForDraw.fsComponent = Helper.GetFamilySymbol(doc, "GS_Компонент", "", "");
            ParametersForDraw.fsSvodka = Helper.GetFamilySymbol(doc, "GS_РП_однолинейная схема", "", "");
            ParametersForDraw.fsNPE = Helper.GetFamilySymbol(doc, "GS_N PE_однолинейная схема", "", "");
            ParametersForDraw.fsAvt = Helper.GetFamilySymbol(doc, "GS_Вводное устройство_однолинейная схема", "", "");

            textNoteType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).WhereElementIsElementType().Cast<TextNoteType>().Where(tt => Equals("mystyle", tt.Name)).FirstOrDefault();
            textNoteTypePanel = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).WhereElementIsElementType().Cast<TextNoteType>().Where(tt => Equals("mystyle_panel", tt.Name)).FirstOrDefault();
            defaultTypeId = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
        }

        /// <summary>
        /// Prepares and draws every given panel in turn. Panels whose baseME has no grandparent are
        /// listed together in one message first, but they are still drawn, just without the intake
        /// comment.
        /// </summary>
        public void PrepAndDrawAllShems(List<BasePanel> baseElemsData) {
            ParametersForDraw.listType = "A3";

            string notfoundBaseMEById = "";
            foreach (BasePanel curr_baseelemdata in baseElemsData) {
                MyELSE baseOfBaseME = curr_baseelemdata.baseME.prev?.prev;
                if (baseOfBaseME == null) { // отсутствует основная информация по щиту трансформаторной
                    if (notfoundBaseMEById == "") notfoundBaseMEById = curr_baseelemdata.basePanelOboznID; else notfoundBaseMEById = notfoundBaseMEById + ", " + curr_baseelemdata.basePanelOboznID;
                }
            }
            if (notfoundBaseMEById != "") MessageBox.Show("Для следующих щитов отсутствует информация по питающему щиту:\n" + notfoundBaseMEById);

            // Each call appends nReserv new reserve comps to the panel's own comps list after the
            // existing lines are prepared, so reserves are drawn last.
            foreach (BasePanel curr_baseelemdata in baseElemsData) {
                foreach (BasePanel.Comp comp in curr_baseelemdata.comps) {
                    COneLineShema.DrawOLShema.PrepOneComp4Draw(comp);
                }


                int j = 1;
                for (int i = 0; i < curr_baseelemdata.nReserv; i++) {
                    BasePanel.Comp comp = new BasePanel.Comp();
                    comp.isReserv = true;
                    comp.nFazNomer = j;

                    // Reserve phases cycle 1, 2, 3, 1 and so on; four reserves get phases 1, 2, 3
                    // and 1.
                    j = j == 3 ? 1 : j + 1;
                    curr_baseelemdata.comps.Add(comp);
                }

                // cosFi and both demand coefficients are set to 1 for the summary block, replacing
                // any earlier values.
                curr_baseelemdata.cosFi = 1;
                curr_baseelemdata.coefSprosa = 1;
                curr_baseelemdata.coefSprosa_faza = 1;

                // The panel id shown on the sheets, and used to find old sheets, comes from
                // baseME.FSK_ID_obozn and overwrites any earlier value.
                curr_baseelemdata.basePanelOboznID = curr_baseelemdata.baseME.FSK_ID_obozn;
                curr_baseelemdata.baseOfBaseME = curr_baseelemdata.baseME.prev?.prev;

                curr_baseelemdata.UonBasePanel = curr_baseelemdata.baseME.napryazhenieV;

                // Each panel gets a new DrawOLShema. Its DrawOneShema call shows the sheet-name
                // dialog and draws nothing for that panel if the dialog is cancelled.
                COneLineShema.DrawOLShema drawShema = new COneLineShema.DrawOLShema();
                drawShema.DrawOneShema(doc, curr_baseelemdata);
            }
        }
    }
}
