/*
 * Computes the design power and current for every line in the schematic's form data. On request it
 * also sizes the conductor cross-section and computes the voltage drop, the short-circuit current
 * and the protective device, writing results to the form's grids and to Revit family instance
 * parameters. CalcSettingDialog asks for the mode and the allowed drop, and its result goes to
 * CalcPowerAndSech. That method sums each line's power by load class, then calls CalcLen_m,
 * CalcSech, PadenieNapr, TokKZ4FazNapr, PodborAvtomata and SetSech4ProvsInModel in that order. The
 * static StoyakPadenNaprProcentMax carries the drop limit from the dialog into the sizing loop,
 * and the device catalogue is cached in PS_Data after its first read.
 */
using TaldeNix.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace TaldeNix
{
    public interface ICalculations { }
    public class CCalculations : ICalculations
    {
        /// <summary>
        /// shemaForm receives the result grids. formCurDataShema is static, so each new instance
        /// replaces the value every other instance sees.
        /// </summary>
        FormPS shemaForm;
        public static FormData formCurDataShema;

        public CCalculations(FormPS shemaForm_, FormData formData_)
        {
            shemaForm = shemaForm_;
            formCurDataShema = formData_;
            // The document is captured at construction, so model reads and transactions in this
            // instance always use that document.
            doc = RevitModel.doc;
        }

        public static CCalculations shemaCalc = null;
        /// <summary>
        /// Allowed voltage drop in percent. It is 2.0 until CalcSettingDialog overwrites it, and
        /// because it is static the new value persists for later runs.
        /// </summary>
        public static double StoyakPadenNaprProcentMax = 2.0;
        public static double StoyakPadenNaprOkonechProcentMax = 2.0;
        Document doc;

        /// <summary>
        /// Returns -1 when the dialog is cancelled and -2 when neither box is ticked. Otherwise it
        /// returns the mode for CalcPowerAndSech: 0 for power only, 1 for sections without the drop
        /// check, 2 for sections with it. The drop limit is stored even in mode 0.
        /// </summary>
        public int CalcSettingDialog()
        {
            PowerAndSech formPower = new PowerAndSech();
            if (formPower.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return -1;

            if (!formPower.chbPower.Checked && !formPower.chbSech.Checked)
                return -2;

            StoyakPadenNaprProcentMax = Helper.My_St2D(formPower.textBoxMagistr.Text);
            int calcSech_0_1_2 = !formPower.chbSech.Checked ? 0 : formPower.rbWithOutU.Checked ? 1 : 2;

            return calcSech_0_1_2;
        }
        /// <summary>
        /// Any mode of 0 or below computes only power and current, because every sizing step tests
        /// for a value above zero. Results go to grid column linia, which counts from 1 in list
        /// order and is used up even by lines that are later skipped.
        /// </summary>
        public void CalcPowerAndSech(int calcSech_0_1_2)
        {
            List<(FamilyInstance, int, int, int)> allModelProvs = null;
            if (calcSech_0_1_2 > 0)
            {
                // Wire instances are read once and shared by all length lookups; when sizing is
                // off the list stays null and no path below reads it.
                allModelProvs = ModelProvod.GetAllProvodaInModelIds(doc);
            }

            // Starts true and stays true only while every line so far has sizing on and a complete
            // route; the first line without one latches it false.
            bool bHaveError = true;
            // nRas4itToDo counts lines that reach sizing, errStoyakNames collects lines with no
            // conductor mark, and errStoyakNames2 collects lines for which no device was found.
            int nRas4itToDo = 0; string errStoyakNames = ""; string errStoyakNames2 = "";
            int linia = 0;
            foreach (FormData.RP.PSStoyak st in rbPSForma.formData.allInputStojaks)
            {
                linia++;
                var myEIsForShemaCalc = new List<ElementId>();
                // Reset per line so that values from an earlier run do not carry over.
                st.lenProvodOK = true;
                st.Lmax2Floor_m = 0;
                double summ_P_kW = 0;

                #region Щит
                // A board with nexts is treated as a group of apartments: each next gets a fixed
                // 10000 W (scaled by ValOnWatt), and the board's load comes from the per-apartment
                // table.
                if (st.classifNagr.Contains("Щит этажный распределительный") || st.classifNagr.Contains("Этажный распределительный щит"))
                {
                    int totalFlatsInFloor = 0; int count = 0;
                    foreach (MyELSE myel in st.myELSEs)
                    {
                        var nextlen = myel.nexts.Count;
                        if (nextlen > 0)
                        {
                            using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                            {
                                t.Start();
                                foreach (var nxt in myel.nexts)
                                    Helper.CSetGetParams.SetParam(nxt.ModelFamInst, FSKParams.LookupParams.gsUstanMoshn, 10000 * PSParams.ValOnWatt);
                                t.Commit();
                            }
                            // The running total is recomputed from the cumulative apartment count
                            // rather than added up. Example with two boards of 4 apartments each:
                            // the first gives 10.0 × 4 = 40 kW. The second also gets 40 kW for
                            // itself, but the line total becomes 8 × 4.233 = 33.87 kW, replacing
                            // anything summed before.
                            myel.powerRasch_kW = UdelnayaRaschNagruzka4Rooms(nextlen, 2) * nextlen;
                            totalFlatsInFloor += nextlen;
                            summ_P_kW = UdelnayaRaschNagruzka4Rooms(totalFlatsInFloor, 2) * totalFlatsInFloor;
                            myel.powerRaschProvod_kW = summ_P_kW;

                            using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                            {
                                t.Start();
                                Helper.CSetGetParams.SetParam(myel.ModelFamInst, FSKParams.LookupParams.gsUstanMoshn,
                                    summ_P_kW * 1000 * PSParams.ValOnWatt);
                                t.Commit();
                            }
                        }
                        else
                        {
                            // A board without nexts uses its own installed power parameter,
                            // converted to W via ValOnWatt; if the parameter is missing it counts
                            // as 0 W.
                            if (Helper.CSetGetParams.GetParamValue(myel.ModelFamInst, FSKParams.LookupParams.gsUstanMoshn, out double powerUstanov))
                            {
                                myel.powerUstManual_W = powerUstanov / PSParams.ValOnWatt;
                                myel.powerRasch_kW = myel.powerUstManual_W / 1000.0;
                                summ_P_kW += myel.powerRasch_kW;
                                myel.powerRaschProvod_kW = summ_P_kW;
                            }
                            else
                            {
                                myel.powerUstManual_W = 0;
                                myel.powerRasch_kW = 0;
                                myel.powerRaschProvod_kW = summ_P_kW;
                            }
                        }
                        // count++ == 0 limits measurement to the first board, so only that board's
                        // run to rpMyELSE enters Lmax2Floor_m.
                        if (count++ == 0)
                            if (calcSech_0_1_2 > 0)
                            {
                                var downElemBase = st.rpMyELSE;
                                myel.lenProv2DownElem = CalcLen_m(allModelProvs, myel.ModelFamInstId, downElemBase.ModelFamInstId, st.nJilnost, st.kolichKabLinij);
                                st.lenProvodOK = myel.lenProv2DownElem > 0;
                                if (st.lenProvodOK) st.Lmax2Floor_m += myel.lenProv2DownElem;
                            }
                    }
                }
                #endregion
                #region Корбоб
                else if (st.classifNagr == "Освещение (К)" || st.classifNagr == "Рабочее освещение (К)")
                {
                    // Power and phase come from PSHelper. Length is then measured element to
                    // element along the chain, the last element measuring to rpMyELSE.
                    summ_P_kW = PSHelper.SetPowerAndFazNom4KorobSt(doc, st);
                    st.Lmax2Floor_m = 0;
                    if (calcSech_0_1_2 > 0)
                    {
                        for (int i = 0; i < st.myELSEs.Count; i++)
                        {
                            var el = st.myELSEs[i];
                            var pr = ModelProvod.GetProvsWithBegEndIds(doc, allModelProvs, el.ModelId_int,
                        i == st.myELSEs.Count - 1 ? st.rpMyELSE.ModelId_int : st.myELSEs[i + 1].ModelId_int);

                            el.lenProv2DownElem = ModelProvod.ProvodaLen_m(doc, pr);
                            // The &= latches: once one segment is 0.01 m or shorter, later
                            // segments are still measured but no longer added.
                            st.lenProvodOK &= el.lenProv2DownElem > 0.01;
                            if (st.lenProvodOK) st.Lmax2Floor_m += el.lenProv2DownElem;
                        }
                    }
                }
                #endregion
                #region Другие, не щиты и не Корбоб
                else
                {
                    // A line whose class is not in classifNagr_obozn is skipped entirely: no
                    // power, current, grid value or sizing.
                    var ind = PSParams.classifNagr_obozn.FindIndex(x => x.Item1 == st.classifNagr);
                    if (ind == -1)
                        continue;

                    foreach (MyELSE myel in st.myELSEs)
                    {
                        bool havePower = false;
                        var nextlen = myel.nexts.Count;
                        // An element without nexts counts its own power only when above
                        // min_double; otherwise the class default below applies.
                        if (nextlen == 0)
                        {
                            if (Helper.CSetGetParams.GetParamValue(myel.ModelFamInst, FSKParams.LookupParams.gsUstanMoshn, out double powerUstanov))
                                if (powerUstanov > FSKParams.min_double)
                                {
                                    havePower = true;
                                    myel.powerUstManual_W = powerUstanov / PSParams.ValOnWatt;
                                    myel.powerRasch_kW = myel.powerUstManual_W / 1000.0;
                                    summ_P_kW += myel.powerRasch_kW;
                                    myel.powerRaschProvod_kW = summ_P_kW;
                                }
                        }
                        else
                        {
                            havePower = true;
                            // Snapshot of the sum, restored when a next lacks power, so that
                            // partial next sums are discarded.
                            double summ0_kW = summ_P_kW;
                            foreach (var nxt in myel.nexts)
                            {
                                bool havePower1 = false;
                                if (Helper.CSetGetParams.GetParamValue(nxt.ModelFamInst, FSKParams.LookupParams.gsUstanMoshn, out double powerUstanov))
                                    if (powerUstanov > FSKParams.min_double)
                                    {
                                        havePower1 = true;
                                        nxt.powerUstManual_W = powerUstanov / PSParams.ValOnWatt;
                                        nxt.powerRasch_kW = nxt.powerUstManual_W / 1000.0;
                                        summ_P_kW += nxt.powerRasch_kW;
                                        nxt.powerRaschProvod_kW = summ_P_kW;
                                    }
                                havePower &= havePower1;
                                // A next without power: the element's own power (or its class default) counts
                                // instead of the nexts summed so far.
                                if (!havePower) { summ_P_kW = summ0_kW; break; }
                            }
                            // Fallback to the element's own parameter; if that is also missing,
                            // havePower stays false and the class default is used.
                            if (!havePower)
                                if (Helper.CSetGetParams.GetParamValue(myel.ModelFamInst, FSKParams.LookupParams.gsUstanMoshn, out double powerUstanovOwn))
                                    if (powerUstanovOwn > FSKParams.min_double)
                                    {
                                        havePower = true;
                                        myel.powerUstManual_W = powerUstanovOwn / PSParams.ValOnWatt;
                                        myel.powerRasch_kW = myel.powerUstManual_W / 1000.0;
                                        summ_P_kW += myel.powerRasch_kW;
                                        myel.powerRaschProvod_kW = summ_P_kW;
                                    }
                        }
                        if (havePower)
                        {
                            if (nextlen > 0)
                            {
                                // The demand coefficient scales only the cumulative
                                // powerRaschProvod_kW of elements with nexts; summ_P_kW, and so
                                // the line total, is not scaled.
                                myel.powerRaschProvod_kW *= st.coefSprosa;
                            }
                        }
                        else
                        {
                            // Item4 of the class entry is taken as watts. Example: Item4 = 500
                            // adds 0.5 kW to the sum.
                            var item = PSParams.classifNagr_obozn[ind];
                            myel.powerUstManual_W = item.Item4;
                            myel.powerRasch_kW = item.Item4 / 1000.0;
                            summ_P_kW += myel.powerRasch_kW;
                            myel.powerRaschProvod_kW = summ_P_kW;
                        }
                        // Every element is measured to rpMyELSE until the first failed run; after
                        // that lenProvodOK stays false because it guards this block.
                        if (calcSech_0_1_2 > 0 && st.lenProvodOK)
                        {
                            var downElemBase = st.rpMyELSE;
                            myel.lenProv2DownElem = CalcLen_m(allModelProvs, myel.ModelFamInstId, downElemBase.ModelFamInstId, st.nJilnost, st.kolichKabLinij);
                            st.lenProvodOK = myel.lenProv2DownElem > FSKParams.min_double;
                            if (st.lenProvodOK) st.Lmax2Floor_m += myel.lenProv2DownElem;
                        }
                    }
                }
                #endregion
                st.PowerRasch_kW =  summ_P_kW;
                // Example: 10 kW on 380 V, three-phase, cos 0.9 gives 10000 / 380 / 0.9 / 1.732 ≈
                // 16.88 A.
                st.TokRasch = Tok4LinNapr(summ_P_kW * 1000, st.napr_V, st.nFazQty, st.cosFi);

                shemaForm.dataGridViewRaschRes.Rows[0].Cells[linia].Value = Helper.RR2(st.PowerRasch_kW);
                shemaForm.dataGridViewRaschRes.Rows[2].Cells[linia].Value = Helper.RR2(st.TokRasch);
                // A single-phase line sums P/U per element onto that element's nFazNumber, 1 to 3;
                // other phase numbers add to no phase. A three-phase line splits TokRasch equally.
                if (st.nFazQty == 1)
                {
                    st.L1tok = st.L2tok = st.L3tok = 0;
                    foreach (MyELSE myel in st.myELSEs)
                    {
                        if (myel.nFazNumber == 1) st.L1tok += myel.powerRasch_kW * 1000 / st.napr_V;
                        else if (myel.nFazNumber == 2) st.L2tok += myel.powerRasch_kW * 1000 / st.napr_V;
                        else if (myel.nFazNumber == 3) st.L3tok += myel.powerRasch_kW * 1000 / st.napr_V;

                    }
                }
                else
                {
                    st.L1tok = st.L2tok = st.L3tok = st.TokRasch / 3.0;
                }

                if (bHaveError)
                    bHaveError = calcSech_0_1_2 > 0 && st.lenProvodOK;
                
                if (calcSech_0_1_2 > 0 && st.lenProvodOK)
                {
                    // An empty or unset mark is reported and skipped. GetMaterialOfMarkaProv reads
                    // the first character, which an empty mark does not have.
                    if (st.markProv == "" || st.markProv == "не задано")
                    {
                        errStoyakNames = errStoyakNames == "" ? st.lineName : errStoyakNames + ", " + st.lineName; 
                        continue;
                    }
                    nRas4itToDo++;
                    // Load moment: for example, 20 kW over 40 m gives 800.
                    st.momentNagr = st.PowerRasch_kW * st.Lmax2Floor_m;

                    // The first pick is by current alone; Item5 is the table row, or -1 when no
                    // row carries the current.
                    var add = CalcSech(st, -1); // разбираемся с сечением
                    if (add.Item5 == -1)
                    {
                        MessageBox.Show("Не удалось подобрать сечение для " + st.lineName);
                        continue;
                    }
                    if (calcSech_0_1_2 == 2)
                    {
                        // Resistivity 0.028 for material 1, otherwise 0.017, the same pairing the
                        // last PadenieNapr uses for Al and Cu.
                        double ro = add.Item1 == 1 ? 0.028 : 0.017;
                        // Steps up one table row at a time until the drop is within the limit.
                        // Example: if 4 mm² gives a 2.6 % drop against a 2 % limit, the next row
                        // is tried, and so on until the limit is met or the table ends.
                        while (true)
                        {
                            double S = add.Item3;
                            st.padenNapr_V = PadenieNapr(st, ro, S);
                            st.padenNapr_proc = st.padenNapr_V / st.napr_V * 100;
                            if (st.padenNapr_proc > StoyakPadenNaprProcentMax)
                            {
                                add = CalcSech(st, add.Item5);
                                if (add.Item5 == -1)
                                {
                                    MessageBox.Show("Не удалось подобрать сечение для " + st.lineName);
                                    // Clearing the label keeps this line out of errStoyakNames2
                                    // below, and provodSechInForm keeps its earlier value.
                                    add.Item4 = "";
                                    break;
                                }
                            }
                            else
                            {
                                st.provodSechInForm = add.Item4;
                                st.ro = ro;
                                st.S = S;
                                st.calcIsOK = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        st.provodSechInForm = add.Item4;
                        st.ro = add.Item1 == 1 ? 0.028 : 0.017;
                        st.S = add.Item3;
                        st.calcIsOK = true;
                    }
                    // Short-circuit current from the configured phase voltage, the measured route
                    // length and the chosen section.
                    st.TokKZ = TokKZ4FazNapr(PSParams.naprTokKZ1faza, st.Lmax2Floor_m,
                       st.ro, st.S);
                   
                    // isRP true selects the manufacturer settings for boards rather than for final
                    // circuits.
                    var avtPodobr = PodborAvtomata(doc, st.tipZaschUstr, st.characteristika, st.TokRasch, st.TokKZ, st.polusnost, true);
                    if (add.Item4 != "" && avtPodobr.Item1 == 0)
                    {
                        errStoyakNames2 = errStoyakNames2 == "" ? st.lineName : errStoyakNames2 + ", " + st.lineName;
                    }
                    st.nominZaschUstr = avtPodobr.Item1;
                    st.predOtkl = avtPodobr.Item2;
                    st.avtomatProizv = avtPodobr.Item3;
                    st.avtomatCodIzdel = avtPodobr.Item4;
                    st.avtomatKeyName = avtPodobr.Item5;
                    st.TokUtechki = avtPodobr.Item6;

                    shemaForm.dataGridViewRaschRes.Rows[1].Cells[linia].Value = Helper.RR2(st.momentNagr);
                    shemaForm.dataGridViewRaschRes.Rows[3].Cells[linia].Value = Helper.RR2(st.TokKZ);
                    shemaForm.dataGridViewRaschRes.Rows[4].Cells[linia].Value = ((Helper.RR2(st.padenNapr_proc)).ToString()) + "%";

                    shemaForm.dataGridViewC_tokUtech.Rows[2].Cells[linia].Value = st.nominZaschUstr;
                    shemaForm.dataGridViewC_tokUtech.Rows[3].Cells[linia].Value = st.predOtkl;
                    shemaForm.dataGridViewC_tokUtech.Rows[4].Cells[linia].Value = st.TokUtechki;
                    shemaForm.dataGridViewC_tokUtech.Rows[5].Cells[linia].Value = st.provodSechInForm;
                    // The model is written only when a section label exists; a line whose sizing
                    // failed leaves its wires unchanged.
                    if (st.provodSechInForm != "")
                    {
                        SetSech4ProvsInModel(doc, st, allModelProvs);
                    }
                }
                shemaForm.dataGridViewRaschRes.Rows[0].Cells[linia].Value = Helper.RR2(st.PowerRasch_kW);
                shemaForm.dataGridViewRaschRes.Rows[2].Cells[linia].Value = Helper.RR2(st.TokRasch);
            }
            // Shown only when at least one line was sized and at least one line had no complete
            // route.
            if (nRas4itToDo > 0)
                if (!bHaveError)
                    MessageBox.Show("Подбор сечений произведен только для построенных трасс");
            if (errStoyakNames != "")
            {
                MessageBox.Show("Не задана марка проводника для следующих линий:\n" + errStoyakNames);
            }
            if (errStoyakNames2 != "")
                MessageBox.Show("Не удалось подобрать защитное устройство для следующих линий:\n" + errStoyakNames2);
        }

        /// <summary>
        /// Only when tipp is the all-Cyrillic "АВ" or "ВН" are Latin look-alike letters in ss
        /// accepted, so a Latin "AB" row matches tipp "АВ". Every other tipp, Latin spellings
        /// included, needs an exact match.
        /// </summary>
        internal static bool TipEquals(string ss, string tipp)
        {
            if (tipp == "АВ")
            {
                return ss == "АВ" || ss == "AВ" || ss == "АB" || ss == "AB";
            }
            else if (tipp == "ВН")
            {
                return ss == "ВН" || ss == "ВH" || ss == "BН" || ss == "BH";
            }

            return ss == tipp;
        }

        class ComparePP : IEqualityComparer<(XYZ, XYZ)>
        {
            /// <summary>
            /// Segments are equal when both endpoints lie within 0.001 of each other, in the same
            /// order.
            /// </summary>
            public bool Equals((XYZ, XYZ) x, (XYZ, XYZ) y)
            {
                return Helper.Eqq(x.Item1, y.Item1, 0.001) && Helper.Eqq(x.Item2, y.Item2, 0.001);
            }

            /// <summary>
            /// A constant hash puts every tuple in one bucket, forcing Contains and GroupBy through
            /// the tolerant Equals; tolerance equality cannot produce consistent hashes.
            /// </summary>
            public int GetHashCode((XYZ, XYZ) zz)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes the chosen section and unit weight into the line's wire instances. A cable line
        /// gets one label on every wire. A single-conductor bundle gets the PE label on one wire
        /// per run and the phase label on the rest. Other combinations of "+" and nJilnost change
        /// nothing.
        /// </summary>
        private static void SetSech4ProvsInModel(Document doc, FormData.RP.PSStoyak st, List<(FamilyInstance, int, int, int)> allModelProvs)
        {
            List<FamilyInstance> provs1 = null;
            // Ordinary lines take wires between the first element and rpMyELSE; " (К)" lines use
            // PSHelper's own wire collection.
            if (!st.classifNagr.Contains(" (К)"))
            {
                provs1 = ModelProvod.GetProvsWithBegEndIds2(doc, allModelProvs, st.myELSEs[0].ModelId_int, st.rpMyELSE.ModelId_int, st.lineName);
            }
            else
                provs1 = PSHelper.AllProvs4KorobStojak(allModelProvs, st);

            if (!st.provodSechInForm.Contains("+") && st.nJilnost == 2)
            {
                st.udVes = "0";
                // cableData rows are matched on mark (column 2) and section (column 3), and column
                // 5 is the unit weight; the weight is "0" when no row matches.
                var cableRow = CListTraces.cableData.Find(x => x[2] == st.markProv && x[3] == st.provodSechInForm);
                if (cableRow != null) st.udVes = cableRow[5];

                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    Helper.DisWarn(t);
                    foreach (var lpr in provs1)
                    {
                        Helper.CSetGetParams.SetParam(lpr, FSKParams.LookupParams.gsSechCab, st.provodSechInForm);
                        Helper.CSetGetParams.SetParam(lpr, FSKParams.LookupParams.gsMassaText, st.udVes);
                    }
                    t.Commit();
                }
            }
            else if (st.provodSechInForm.Contains("+") && (st.nJilnost == 1 || st.nJilnost == 3))
            {
                // Item1 is used directly as the phase section label; Item2 is the PE section,
                // prefixed with "1х" for lookups and labels.
                var res = PSHelper.ConvertSechWithPE(st.provodSechInForm);
                st.udVes = "0";
                var cableRow = CListTraces.cableData.Find(x => x[2] == st.markProv && x[3] == res.Item1);
                if (cableRow != null) st.udVes = cableRow[5];
                st.udVesPE = "0";
                cableRow = CListTraces.cableData.Find(x => x[2] == st.markProv && x[3] == "1х" + res.Item2);
                if (cableRow != null) st.udVesPE = cableRow[5];

                var allProvs = ModelProvod.GetAllProvodaInModelIds(RevitModel.doc);
                var pr = ModelProvod.GetProvsWithBegEndIds2(doc, allModelProvs, st.myELSEs[0].ModelId_int, st.rpMyELSE.ModelId_int, st.lineName);
                // No wires between the line's ends means nothing is written.
                if (pr.Count == 0)
                    return;
                st.provoda = pr.Select(x => new ModelProvod(x, st.rpMyELSE.ModelId_int, st.myELSEs[0].ModelId_int)).ToList();
                var knownEnds = new List<(XYZ, XYZ)>();

                int col = 0;
                foreach (var proc in st.provoda)
                {
                    if (col++ == 0)
                    {
                        string markaProvodnik;
                        Helper.CSetGetParams.GetParamValue(proc.provFamInst, FSKParams.LookupParams.ProvodMarka, out markaProvodnik);

                    }
                    // Each wire's segment runs from its transform origin along its direction for
                    // its length parameter.
                    Helper.CSetGetParams.GetParamValue(proc.provFamInst, FSKParams.FamilyParams.famRazmerDlina, out double len,true);
                    string typeName = proc.provFamInst.Symbol.FamilyName;  
                    var isVert = typeName.Contains("Вертик");// нашел семейство "провод_Вертикальный_фрагмент" 
                    var trans = proc.provFamInst.GetTransform();
                    var bas1 = trans.Origin;
                    // Families whose name contains "Вертик" point along BasisZ; all others point
                    // along BasisX.
                    var bas2 = isVert? trans.BasisZ: trans.BasisX;
                    var bas2a = bas1 + bas2 * len;
                    // Segments are oriented to match one already seen, so a wire drawn Q→P after
                    // one drawn P→Q is stored as P→Q and lands in the same group.
                    if (knownEnds.Contains((bas1, bas2a), new ComparePP()))
                    {
                        proc.p1 = bas1;
                        proc.p2 = bas2a;
                    }
                    else if (knownEnds.Contains((bas2a, bas1), new ComparePP()))
                    {
                        proc.p1 = bas2a;
                        proc.p2 = bas1;
                    }
                    else
                    {
                        proc.p1=bas1;
                        proc.p2=bas2a;
                        knownEnds.Add((bas1, bas2a));
                    }
                }
                // Groups parallel wires on the same run by their shared endpoints, keeping element
                // ids per group.
                st.provGroups = st.provoda.GroupBy(x => (x.p1, x.p2), (key, mprovs) => (key, mprovs.Select(y => y.provFamInst.Id).ToList()), new ComparePP()).ToList();

                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    Helper.DisWarn(t);
                    foreach (var item in st.provGroups)
                    {
                        var key = item.Item1;
                        var mprovs = item.Item2;
                        int ii = 0;
                        foreach (var proc in mprovs)
                        {
                            // The first wire of each group gets the PE section, the full label in
                            // fskPE and the PE weight; which wire comes first follows the order of
                            // st.provoda.
                            if (ii == 0)
                            {
                                ii++;
                                Helper.CSetGetParams.SetParam(doc.GetElement(proc), FSKParams.LookupParams.gsSechCab, "1х" + res.Item2);
                                Helper.CSetGetParams.SetParam(doc.GetElement(proc), FSKParams.LookupParams.fskPE, st.provodSechInForm);
                                Helper.CSetGetParams.SetParam(doc.GetElement(proc), FSKParams.LookupParams.gsMassaText, st.udVesPE);
                            }
                            else
                            {
                                Helper.CSetGetParams.SetParam(doc.GetElement(proc), FSKParams.LookupParams.gsSechCab, res.Item1);
                                Helper.CSetGetParams.SetParam(doc.GetElement(proc), FSKParams.LookupParams.gsMassaText, st.udVes);
                            }
                        }
                    }
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Sums the length parameters of the wires between the two elements, converts them with
        /// ft2m and divides by the conductor count. Returns -1 when no wire or no length is found.
        /// </summary>
        double CalcLen_m(List<(FamilyInstance, int, int, int)> allProvs, ElementId id1, ElementId id2, int nJil, int nCabLin)
        {
            double len = 0;
            // nJil 1 or 3 counts 5 conductors per line regardless of phase count, otherwise 1.
            // Example: a 5-wire bundle with 150 m of summed wire on one line gives a 30 m route.
            int nJilIn1 = nJil == 1 || nJil == 3 ? 5 : 1;
            int nJilElectr = nJilIn1 * nCabLin;
            int beg = id1.IntegerValue;
            int end = id2.IntegerValue;
            List<FamilyInstance> provs20 = ModelProvod.GetProvsWithBegEndIds(allProvs, beg, end);
            if (provs20.Count > 0)
            {
                foreach (FamilyInstance proc in provs20)
                {
                    if (Helper.CSetGetParams.GetParam(proc, FSKParams.FamilyParams.famRazmerDlina, out Parameter param1))
                        len += param1.AsDouble();
                }
            }
            else
                return -1;
            return len > FSKParams.min_double ? (len * GSmartConsts.ft2m) / nJilElectr : -1;
        }

        public static double Tok4LinNapr(double P_W, double ULin_V, int nFaz, double cosfi)
        {
            // Three-phase divides by √3. Example: 10000 W, 230 V, cos 0.95, one phase gives ≈ 45.8
            // A.
            return P_W / ULin_V / cosfi / (nFaz == 3 ? Math.Sqrt(3.0) : 1);
        }
        /// <returns> Ток К.З.</returns>
        public static double TokKZ4FazNapr(double UFaz_V, double L, double ro, double S)
        {
            // Loop resistance counts the run twice. Example: 50 m, 0.017, 10 mm² gives 0.17 Ω, so
            // 220 V yields ≈ 1294 A.
            double ir = L * 2 * ro / S;
            return UFaz_V / ir;
        }

        public static double R_active(double L_m, double ro, double S, int nCabLinQty)
        {
            // Example: 50 m, 0.017, 10 mm², two lines gives 0.0425 Ω.
            return L_m * ro / S / nCabLinQty;
        }

        public static double UdelnayaRaschNagruzka4Rooms(int roomQty, int tipPlity = 2)//Удельная расчетная нагрузка на одну квартиру
        {

            double ret = 0;
            // 9, 12, 15, 18, 24, 40, 60, 100, 200, 400, 600, 1000 квартир
            var roomsVals = new List<int> { 9, 12, 15, 18, 24, 40, 60, 100, 200, 400, 600, 1000 };
            List<double> lit1 = null;
            double lit2 = 0;
            double lit3 = 0;
            if (tipPlity == 1)
            {
                lit1 = new List<double> { 2.3, 2.0, 1.8, 1.65, 1.4, 1.20, 1.05, 0.850, 0.770, 0.710, 0.690, 0.670 };
                lit2 = 4.5;
                lit3 = 2.8;
            }
            else if (tipPlity == 2)
            {
                lit1 = new List<double> { 3.8, 3.2, 2.8, 2.6, 2.2, 1.95, 1.7, 1.50, 1.360, 1.270, 1.230, 1.190 };
                lit2 = 10.0;
                lit3 = 5.1;

            }

            // Up to 5 apartments use lit2, and 6 use lit3. Between 6 and 9 the value falls
            // linearly from lit3 to lit1[0]. Example with tipPlity 2 and 7 apartments: 5.1 − 1.3 /
            // 3 ≈ 4.667 kW.
            if (roomQty <= 5) ret = (lit2);
            else if (roomQty == 6) ret = (lit3);
            else if (roomQty <= 9) ret = (lit3 - (lit3 - lit1[0]) / 3 * (roomQty - 6));
            else
            {
                // Interpolates between the neighbouring table counts. Example: 30 apartments lies
                // between 24 (2.2) and 40 (1.95), giving 2.2 − 0.25 / 16 × 6 ≈ 2.106. Above 1000
                // FindIndex gives -1, so index ind − 1 is out of range and throws.
                int ind = roomsVals.FindIndex(x => x >= roomQty);
                ret = (lit1[ind - 1] - (lit1[ind - 1] - lit1[ind]) / (roomsVals[ind] - roomsVals[ind - 1]) * (roomQty - roomsVals[ind - 1]));
            }
            return ret;
        }

        public static double CoefficSprosaLift(int floorsQty, int liftQty)
        {
            //лифтов
            if (liftQty == 1) return 1.00;
            // Buildings of 12 or more floors use the higher coefficient; for example, 3 lifts on
            // 14 floors gives 0.9. A lift count of 0 or below also lands in this branch.
            if (liftQty <= 3) return floorsQty < 12 ? 0.80 : 0.9;
            if (liftQty <= 5) return floorsQty < 12 ? 0.70 : 0.8;
            if (liftQty == 6) return floorsQty < 12 ? 0.65 : 0.75;
            if (liftQty <= 10) return floorsQty < 12 ? Helper.LinInterpol(6, 10, liftQty, 0.65, 0.50) : Helper.LinInterpol(6, 10, liftQty, 0.75, 0.60);
            if (liftQty <= 20) return floorsQty < 12 ? Helper.LinInterpol(10, 20, liftQty, 0.50, 0.40) : Helper.LinInterpol(10, 20, liftQty, 0.6, 0.50);
            if (liftQty <= 25) return floorsQty < 12 ? Helper.LinInterpol(20, 25, liftQty, 0.40, 0.35) : Helper.LinInterpol(20, 25, liftQty, 0.50, 0.40);
            return floorsQty < 12 ? 0.350 : 0.40;
        }

        /// <returns> в Вольтах</returns>
        public static double PadenieNapr(FormData.RP.PSStoyak stoyak, double ro, double S)
        {
            // Factor 2 for single-phase (out and back), √3 otherwise. Example: three-phase, 16.88
            // A, cos 0.9, 50 m, one line, 0.017, 4 mm² gives ≈ 5.59 V, about 1.47 % of 380 V.
            double nDelenie = stoyak.nFazQty == 1 ? 2 : Math.Sqrt(3);
            int nFledit = 1;
            return nDelenie * stoyak.TokRasch * stoyak.cosFi * stoyak.Lmax2Floor_m / nFledit / stoyak.kolichKabLinij * ro / S;
        }
        /// <returns> в Вольтах</returns>
        public static double PadenieNapr(int nFaz, double ro, double S, double TokRasch, double lenn_m, double cosfi, int kolichKabLin)
        {
            // Same formula as the overload above, with every value passed explicitly instead of
            // read from the line.
            double nDelenie = nFaz == 1 ? 2 : Math.Sqrt(3);
            int nFledit = 1;
            return nDelenie * TokRasch * cosfi * lenn_m / nFledit / kolichKabLin * ro / S;
        }
        /// <summary>
        /// Returns material, nJilnost, section, full label, table row and the section label alone.
        /// A row of -1 means no section fits; passing a row number returns the next larger row
        /// instead of searching by current.
        /// </summary>
        public static (int, int, double, string, int, string) CalcSech(FormData.RP.PSStoyak stojak, int nCurRowInTable)// Подбор сечения для магистрали
        {
            string ssMark = stojak.markProv;
            double tok = stojak.TokRasch;
            int nFaz = stojak.nFazQty;
            int nJilnost = stojak.nJilnost;
            string PE = stojak.PE;
            string ssJilnost = nJilnost.ToString();
            int material = GetMaterialOfMarkaProv(ssMark);
            List<(double, double)> spr;
            if (material != 1)
            {
                switch (nJilnost)
                {
                    case 1://1-Проводников в пучке 1 шт
                    case 3://3-Проводников в пучке 3 шт
                        // Tables are chosen by material and conductor type, and PUE_Gost "1"
                        // selects the first table of each pair.
                        spr = FSKParams.PUE_Gost == "1" ? TablesTok2Sech.Tok2Sech_Cup1wire : TablesTok2Sech.Tok2Sech_Cup1wireGOST;
                        break;
                    default:////2-Кабеля
                        spr = FSKParams.PUE_Gost == "1" ? TablesTok2Sech.Tok2Sech_Cup : TablesTok2Sech.Tok2Sech_CupGOST;
                        break;
                }
            }
            else
            {
                switch (nJilnost)
                {
                    case 1://1-Проводников в пучке 1 шт
                    case 3://3-Проводников в пучке 3 шт
                        spr = FSKParams.PUE_Gost == "1" ? TablesTok2Sech.Tok2Sech_Alum1wire : TablesTok2Sech.Tok2Sech_Alum1wireGOST;
                        break;
                    default:////2-Кабеля
                        spr = FSKParams.PUE_Gost == "1" ? TablesTok2Sech.Tok2Sech_Alum : TablesTok2Sech.Tok2Sech_AlumGOST;
                        break;
                }
            }

            double sech = 0;
            if (nCurRowInTable == -1)
            {
                // Finds the first row whose current reaches tok, within 0.0001. Example: if the
                // rows held (2.5, 25) and (4, 32), a tok of 27 would pick 4.
                int nn = 0; while (nn < spr.Count && !Helper.Eqq(spr[nn].Item2, tok, 0.0001) && spr[nn].Item2 < tok) nn++;
                if (nn > spr.Count - 1) return (0, 0, 0, "", -1, "");

                sech = spr[nn].Item1;
                // Below 1.6 the label is "х1,5" and below 2.6 it is "х2,5"; larger sections are
                // rounded to whole numbers, so 10 gives "х10".
                string sechStr = sech < 1.6 ? "х1,5" : (sech < 2.6 ? "х2,5" : "х" + sech.ToString("###"));
                string sss = "";
                // PE defaults to the phase section.
                if (string.IsNullOrEmpty(PE)) PE = sechStr.Replace("х", "");
                if (nFaz == 3)
                {
                    // Examples for section 10 with no PE: a three-phase cable gives "5х10", a
                    // three-phase bundle gives "4(1х10)+1х10", and a single-phase cable gives
                    // "3х10".
                    sss = nJilnost == 1 || nJilnost == 3 ? "4(1" + sechStr + ")+1х" + PE : "5" + sechStr;
                }
                else
                {
                    sss = nJilnost == 1 || nJilnost == 3 ? "2(1" + sechStr + ")+1х" + PE : "3" + sechStr;
                }
                return (material, nJilnost, sech, sss, nn, sechStr);
            }
            else
            {
                // Next row up, used by the voltage-drop loop; past the last row the result is -1.
                int nn = nCurRowInTable + 1;
                if (nn > spr.Count - 1) return (0, 0,0, "",-1, "");
                sech = spr[nn].Item1;
                string sechStr = sech < 1.6 ? "х1,5" : (sech < 2.6 ? "х2,5" : "х" + sech.ToString("###"));
                string sss = "";
                if (string.IsNullOrEmpty(PE)) PE = sechStr.Replace("х", "");
                if (nFaz == 3)
                {
                    sss = nJilnost == 1 || nJilnost == 3 ? "4(1" + sechStr + ")+1х" + PE : "5" + sechStr;
                }
                else
                {
                    sss = nJilnost == 1 || nJilnost == 3 ? "2(1" + sechStr + ")+1х" + PE : "3" + sechStr;
                }

                return (material, nJilnost, sech, sss, nn, sechStr);
            }
        }
        private static int GetMaterialOfMarkaProv(string markaProv)
        {
            // A mark starting with Cyrillic 'А' gives material 1; every other mark gives 2.
            return markaProv[0] == 'А' ? 1 : 2;
        }

        /// <returns> Номинал, предельная отклонка, производитель, код изделия, имя в таблице, Iутечки, маркер тока</returns>
        public static (int, double, string, string, string, double, string) PodborAvtomata(Document doc, string tip, string charact, double tokRasch, double tokKZ, string sPolus, bool isRP, List<List<string>> vv2 = null)
        {
            // A current of about zero returns the empty tuple, whose Item1 of 0 callers read as
            // "no device".
            if (tokRasch < FSKParams.min_double) return (0, 0, "", "", "", 0, "");
            List<List<string>> vv = null;
            if (vv2 == null)
            {
                // The catalogue is read from the schedule on first use and kept in PS_Data, so
                // later calls skip the model read.
                if (PS_Data.SpravochnikZU == null)
                    PS_Data.SpravochnikZU = CScheduleUtils.GetDataFromAnySpecif(doc, "GS_Справочник защитных устройств", 2);
                vv = PS_Data.SpravochnikZU;
            }
            else vv = vv2;
            string proizv = ""; string pol2 = "";
            // Manufacturer follows from the type, with Latin and Cyrillic look-alikes accepted. An
            // unknown type leaves proizv empty, so only rows with an empty manufacturer can match.
            if (tip == "АВ" || tip == "АB" || tip == "AВ" || tip == "AB")
            {
                proizv = isRP ? FSKParams.proizvZaschUstrRP_AB : FSKParams.proizvZaschUstr_AB;
            }
            else if (tip == "ВН" || tip == "BН" || tip == "ВH" || tip == "BH")
            {
                proizv = isRP ? FSKParams.proizvZaschUstrRP_BH : FSKParams.proizvZaschUstr_BH;
            }
            else if (tip == "АВДТ")
            {
                proizv = isRP ? FSKParams.proizvZaschUstrRP_DIF : FSKParams.proizvZaschUstr_DIF;
            }
            else if (tip == "АВДТ" || tip == "ДИФ")
            {
                proizv = isRP ? FSKParams.proizvZaschUstrRP_DIF : FSKParams.proizvZaschUstr_DIF;
            }
            else if (tip == "УЗО")
            {
                proizv = isRP ? FSKParams.proizvZaschUstrRP_UZO : FSKParams.proizvZaschUstr_UZO;
            }

            // Rows are filtered on manufacturer (column 0), type (1), poles (4) and characteristic
            // (5).
            var riq = vv.FindAll(x => x[0] == proizv && TipEquals(x[1], tip) &&
                x[4] == sPolus + pol2 && x[5] == charact);

            if (riq.Count == 0) return (0, 0, "", "", "", 0, "");
            var ri = riq.Select(x =>
            {
                // The nominal is the text up to the character before "А"; for example, "16 А"
                // gives "16".
                int ind = x[3].IndexOf("А"); if (ind == -1) ind = x[3].IndexOf("A");
                string nomin = x[3].Remove(ind - 1);
                // Breaking capacity is read before any Latin or Cyrillic spelling of "kA"; for
                // example, "6 кА" gives "6 ".
                ind = x[7].IndexOf("kA"); if (ind == -1) ind = x[7].IndexOf("kА");if (ind == -1) ind = x[7].IndexOf("кA");if (ind == -1) ind = x[7].IndexOf("кА");
                string ss1 = ind > -1 ? x[7].Remove(ind) : "";// Номинальный ток отключения
                // Leakage current is read before "мА" minus one character; for example, "30 мА"
                // gives "30".
                ind = x[6].IndexOf("мA"); if (ind == -1) ind = x[6].IndexOf("мА");
                string ss2 = ind > -1 ? x[6].Remove(ind - 1) : "";// Отключаемый дифференциальный ток
                return (Helper.My_St2Int(nomin), Helper.My_St2D(ss1), x[0], x[8], x[9], Helper.My_St2D(ss2), ss2);
            }).ToList();

            List<(int, double, string, string, string, double, string)> riList = ri.OrderBy(x => x.Item1).ToList();
            List<(int, double, string, string, string, double, string)> rii = new List<(int, double, string, string, string, double, string)>();

            // Residual-current types only need a nominal above the design current.
            if (tip == "АВДТ" || tip == "ДИФ" || tip == "УЗО")
            {
                rii = riList.FindAll(x => x.Item1 > tokRasch);
            }
            else
            {
                // A breaker needs a nominal above the current, a short-circuit current above ten
                // times the design current, and that short-circuit current below its breaking
                // capacity in A. Example: at 16.88 A and 1294 A, a 20 A device rated 6 kA passes.
                rii = tokKZ > 0 ? riList.FindAll(x => x.Item1 > tokRasch && tokKZ > tokRasch * 10 && tokKZ < x.Item2 * 1000) : riList.FindAll(x => x.Item1 > tokRasch);
            }

            // The list is sorted by nominal, so this is the smallest device that qualifies.
            return rii.Count > 0 ? rii[0] : (0, 0, "", "", "", 0, "");
        }

        /// <param name="CuAl"> 0 - Cu, иначе Al </param>
        /// <param name="Uvolt"> В </param>
        /// <returns> в Вольтах</returns>
        public static double PadenieNapr(int CuAl, double LenM, double P_kW, double Smm2, int nWiresInLine, int nFaz = 3, double Uvolt = 380.0)
        {
            // Current from power, P/U, times ρ·L/S. Example: 10 kW, 380 V, Cu, 50 m, 10 mm² gives
            // 26.32 × 0.017 × 50 / 10 ≈ 2.24 V.
            double ro = CuAl == 0 ? 0.017 : 0.028;
            double corrFactor = nFaz == 1 ? 2 : Math.Sqrt(3);
            return P_kW * 1000 / Uvolt * ro * LenM / Smm2;
        }
    }
}
