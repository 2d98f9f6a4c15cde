/*
 * Builds a phase-balance table for a set of switchboards and writes edited phase choices back to
 * the Revit model. PrepFormBalance turns each FormCurRP into a three-level tree of balansElement
 * nodes: the board, its stands, and their receivers. It spreads each receiver's current over L1,
 * L2 and L3, sums the currents upward, and lays each board out as a 10-column block in the form's
 * grid. PerekosFaz gives an imbalance figure for every total row. The form and the finished trees
 * are kept in static fields, so SaveBalansSettings only works after PrepFormBalance has run. It
 * reads the phase cells at each receiver's stored row and sets the phase parameter in one
 * transaction.
 */
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static TaldeNix.CPSForma;
using static TaldeNix.FormData.RP;
using TaldeNix;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;

using System.Windows.Forms.VisualStyles;
using TaldeNix.Forms;
using System.Windows;
using System.Windows.Media;

namespace TaldeNix
{
    public class CBalans
    {
        public class EPriemnik
        {
            public int indrow = 0;
            public int indcol = 0;
            public string name;
            public double powerUst = 0;
            public int nFaz = 0;
            public double cosFi = 0;

            public double tokAll = 0;
            public double L1tok = 0;
            public double L2tok = 0;
            public double L3tok = 0;
            public double razBalans = 0;

            //PRow/ TRow/ ARow/

            public string tipRow;

            public List<EPriemnik> nexts;
            public EPriemnik prev;
        }

        /// <summary>
        /// Tree node used at all three levels: a board holds stands in nexts, a stand holds
        /// receivers, and prev points back up. Receivers get myELSE, stands get formStojak, and
        /// only boards fill allElems.
        /// </summary>
        public class balansElement
        {
            public string tip;
            public string name;
            public string klassifNagr;//=Р/ АД/ Блок/и т.д

            public MyELSE myELSE = null;

            public double Prasch = 0;
            public int nFazQty = 0;
            public int nFazNumber = 0;
            public double cosf = 0;

            /// <summary>
            /// Per-phase currents: for a receiver, its own share of current; for a stand or a
            /// board, the running sums of its children.
            /// </summary>
            public double L1tok = 0;
            public double L2tok = 0;
            public double L3tok = 0;
            public double procRazbalans = 0;

            //***************************************
            public List<balansElement> allElems; //по RP/только без коробок

            /// <summary>
            /// Grid row of this board's or stand's L1/L2/L3 total.
            /// </summary>
            public int nRowItogL1L2L3 = 0; //тут itog dlya stolba

            public List<balansElement> nexts = new List<balansElement>();
            public balansElement prev = null;

            /// <summary>
            /// Grid row where this stand or receiver is shown; SaveBalansSettings reads a
            /// receiver's phase cells from this row.
            /// </summary>
            public int nRow = 0;

            public PSStoyak formStojak;
        }



        /// <summary>
        /// Board trees after grid layout, with nRow and nRowItogL1L2L3 filled in;
        /// SaveBalansSettings walks this list, and a board's position in it gives its column
        /// suffix.
        /// </summary>
        public static List<balansElement> BalansRPs;


        /// <summary>
        /// Board trees as built from the model data, before layout; the grid is filled in this
        /// order.
        /// </summary>
        public static List<balansElement> BalansRPs2;


        /// <summary>
        /// Form whose dataGridView1 holds the table; SaveBalansSettings reads this same grid back.
        /// </summary>
        public static FormBalans balansForm;
        /// <summary>
        /// Builds the table and shows it as a modal dialog, returning when the form is closed.
        /// </summary>
        public void Run(List<FormCurRP> rps) 
        {
            PrepFormBalance(rps).ShowDialog();
        }
        /// <summary>
        /// Recreates the form and both static lists on every call, so earlier results are dropped.
        /// It first counts rows to size the grid, then adds columns, then builds the trees with
        /// currents, and last writes each board block.
        /// </summary>
        public static FormBalans PrepFormBalance(List<FormCurRP> rps)
        {
            balansForm = new FormBalans();
            BalansRPs = new List<balansElement>();


            BalansRPs2 = new List<balansElement>();

            // Fallback phases for single-phase receivers with no phase set. k walks 1,2,3,3,2,1
            // and wraps, shared across all boards and stands, so four such receivers in a row get
            // 1,2,3,3.
            List<int> fazlist = new List<int>() { 1, 2, 3, 3, 2, 1 };
            int nfaz = fazlist.Count - 1;
            int k = 0;

            // This first pass builds throwaway trees only to count the rows each board needs.
            int maxRow = 0;
            foreach (FormCurRP rp in rps)
            {
                int currRow = 0;
                var bRP = new balansElement();
                bRP.allElems = new List<balansElement>();
                foreach (PSStoyak st in rp.sts)
                {
                    balansElement bSt = new balansElement();
                    bSt.tip = st.classifNagr;
                    bRP.nexts.Add(bSt);
                    if (PSHelper.Iss.isClassifEtagPanel(bSt.tip, null))
                    {
                        foreach (MyELSE mk in st.myELSEs)
                        {
                            foreach (MyELSE mp in mk.nexts)
                            {
                                balansElement bLast = new balansElement();
                                bSt.nexts.Add(bLast);
                            }
                        }
                    }
                    else
                    {
                        foreach (MyELSE mp in st.myELSEs)
                        {
                            balansElement bLast = new balansElement();
                            bSt.nexts.Add(bLast);
                        }
                    }
                }
                // Rows per block: the name row, one summary row per stand, and the board total
                // row. Then each stand adds a header, one row per receiver, and a total. Two
                // stands with 3 and 4 receivers give 1+2+1+(1+3+1)+(1+4+1) = 15 rows.
                currRow++;
                currRow += bRP.nexts.Count;
                currRow++;

                foreach (var st in bRP.nexts)
                {
                    currRow++;
                    currRow += st.nexts.Count;
                    currRow++;
                }

                // All blocks share the same rows side by side, so the grid gets as many rows as
                // the tallest block.
                if (currRow > maxRow) maxRow = currRow;

            }
            var dgv = balansForm.dataGridView1;

            // Adds one suffixed set of 10 columns for each board after the first. The first board
            // uses the unsuffixed names such as TokL1 and razbal, which must already exist in the
            // grid in this same order.
            for (int i = 1; i < rps.Count; i++)
            {
                var ii = i.ToString();
                int ic = dgv.Columns.Add("Col" + ii, "");
                dgv.Columns[ic].Width = 10;

                ic = dgv.Columns.Add("Column1" + ii, "");
                dgv.Columns[ic].Width = 100;

                ic = dgv.Columns.Add("ElectroPr" + ii, "Электроприемник");
                dgv.Columns[ic].Width = 130;

                ic = dgv.Columns.Add("PowerUst" + ii, "Pрасч, кВт");
                dgv.Columns[ic].Width = 70;

                ic = dgv.Columns.Add("FazQty" + ii, "Кол.фаз");
                dgv.Columns[ic].Width = 55;

                ic = dgv.Columns.Add("Cosfi" + ii, "Cosfi");
                dgv.Columns[ic].Width = 40;

                ic = dgv.Columns.Add("TokL1" + ii, "L1,А");
                dgv.Columns[ic].Width = 60;

                ic = dgv.Columns.Add("TokL2" + ii, "L2,А");
                dgv.Columns[ic].Width = 60;

                ic = dgv.Columns.Add("TokL3" + ii, "L3,А");
                dgv.Columns[ic].Width = 60;

                ic = dgv.Columns.Add("razbal" + ii, "");
                dgv.Columns[ic].Width = 60;

            }

            // Rows are created empty up front; the fill below indexes them directly.
            for (int i = 0; i < maxRow; i++)
                dgv.Rows.Add();
            //****************************
            foreach (var rp in rps)
            {
                balansElement bRP = new balansElement();
                bRP.allElems = new List<balansElement>();
                bRP.name = rp.myELSE.FSK_ID_obozn;
                foreach (var st in rp.sts)
                {
                    // Stands without elements are left out of the tree, which st.myELSEs[0] just
                    // below relies on.
                    if (st.myELSEs.Count == 0) continue;

                    balansElement bSt = new balansElement();
                    bSt.formStojak = st;
                    bSt.name = st.lineName;
                    bSt.tip = st.classifNagr;
                    bSt.nFazQty = st.myELSEs[0].nFazQty;
                    bSt.Prasch = Math.Round(st.PowerRasch_kW, 2);
                    bSt.cosf = st.cosFi;
                    bSt.prev = bRP;
                    bRP.nexts.Add(bSt);


                    // Floor panels have one more level: each element of the stand has its own
                    // receivers in nexts, and those become the receiver rows.
                    if (PSHelper.Iss.isClassifEtagPanel(bSt.tip, null))
                    {
                        foreach (var mk in st.myELSEs)
                        {
                            foreach (var mp in mk.nexts)
                            {
                                balansElement bLast = new balansElement();

                                // The receiver name comes from the fskID parameter of its family
                                // instance.
                                Helper.CSetGetParams.GetParamValue(mp.ModelFamInst, FSKParams.LookupParams.fskID, out string objName);
                                bLast.name = objName;
                                bLast.myELSE = mp;
                                bLast.nFazQty = st.nFazQty;
                                bLast.Prasch = 10;
                                bLast.cosf = st.cosFi;
                                bLast.prev = bSt;
                                double tokLast = 0;
                                bLast.L1tok = bLast.L2tok = bLast.L3tok = tokLast;

                                int fazBut = 0;
                                // Current from the receiver's power turned from kW into W,
                                // together with the stand's voltage, phase count and cosFi.
                                double tok = CCalculations.Tok4LinNapr(bLast.Prasch * 1000, st.napr_V, st.nFazQty, st.cosFi);
                                // A single-phase receiver takes its phase from the gsNomerFazy
                                // parameter; a missing parameter or 0 falls back to fazlist[k]. A
                                // phase number other than 1, 2 or 3 adds no current anywhere.
                                if (bLast.nFazQty == 1)
                                {
                                    if (Helper.CSetGetParams.GetParam(mp.ModelFamInst, FSKParams.LookupParams.gsNomerFazy, out Parameter prm))
                                    {
                                        fazBut = prm.AsInteger();
                                        if (fazBut == 0)
                                            fazBut = fazlist[k];
                                    }
                                    else
                                        fazBut = fazlist[k];

                                    if (fazBut == 1)
                                    {
                                        bLast.L1tok = tok;
                                        bSt.L1tok += tok;
                                    }
                                    else if (fazBut == 2)
                                    {
                                        bLast.L2tok = tok;
                                        bSt.L2tok += tok;
                                    }
                                    else if (fazBut == 3)
                                    {
                                        bLast.L3tok = tok;
                                        bSt.L3tok += tok;
                                    }
                                }
                                else
                                {
                                    // Any phase count other than 1 is split evenly: 30 A puts 10 A
                                    // on each of L1, L2 and L3.
                                    var tok13 = tok / 3;
                                    bLast.L1tok = tok13;
                                    bSt.L1tok += tok13;

                                    bLast.L2tok = tok13;
                                    bSt.L2tok += tok13;

                                    bLast.L3tok = tok13;
                                    bSt.L3tok += tok13;
                                }
                                bSt.nexts.Add(bLast);

                                // k advances after every receiver, single-phase or not, wrapping
                                // from 5 back to 0.
                                k = k < nfaz ? k + 1 : 0;
                            }
                        }
                    }
                    else
                    {
                        // For stands whose classification contains "(К)", this runs on the stand
                        // before any receiver is read, so values it changes are seen by the reads
                        // below.
                        if (bSt.tip.Contains("(К)")) 
                        {
                            PSHelper.SetPowerAndFazNom4KorobSt(RevitModel.doc, bSt.formStojak);
                        }
                        foreach (var mp in st.myELSEs)
                        {
                            balansElement bLast = new balansElement();
                            bLast.myELSE = mp;
                            bLast.name = mp.FSK_ID_obozn;
                            bLast.nFazQty = st.nFazQty;
                            // Here the receiver's own calculated power is used, passed through
                            // Helper.RR2 before the current is computed.
                            bLast.Prasch = Helper.RR2(mp.powerRasch_kW);
                            bLast.cosf = st.cosFi;
                            bLast.prev = bSt;
                            double tokLast = 0;
                            bLast.L1tok = bLast.L2tok = bLast.L3tok = tokLast;

                            int fazBut = 0;
                            double tok = CCalculations.Tok4LinNapr(bLast.Prasch * 1000, st.napr_V, st.nFazQty, st.cosFi);
                            if (bLast.nFazQty == 1)
                            {
                                // For a box element with children, the phase parameter is read
                                // from its first child instead of the box.
                                FamilyInstance fi = mp.ModelFamInst;
                                if (mp.isKorobka() && mp.nexts.Count > 0)
                                    fi = mp.nexts[0].ModelFamInst;

                                if (Helper.CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsNomerFazy, out Parameter prm))
                                {
                                    fazBut = prm.AsInteger();
                                    if (fazBut == 0)
                                        fazBut = fazlist[k];
                                }
                                else
                                    fazBut = fazlist[k];

                                if (fazBut == 1)
                                {
                                    bLast.L1tok = tok;
                                    bSt.L1tok += tok;
                                }
                                else if (fazBut == 2)
                                {
                                    bLast.L2tok = tok;
                                    bSt.L2tok += tok;
                                }
                                else if (fazBut == 3)
                                {
                                    bLast.L3tok = tok;
                                    bSt.L3tok += tok;
                                }
                            }
                            else
                            {
                                var tok13 = tok / 3;
                                bLast.L1tok = tok13;
                                bSt.L1tok += tok13;

                                bLast.L2tok = tok13;
                                bSt.L2tok += tok13;

                                bLast.L3tok = tok13;
                                bSt.L3tok += tok13;
                            }
                            bSt.nexts.Add(bLast);

                            k = k < nfaz ? k + 1 : 0;

                        }

                    }

                    // Board totals are the sums of its stand totals, added once each stand is
                    // complete.
                    bRP.L1tok += bSt.L1tok;
                    bRP.L2tok += bSt.L2tok;
                    bRP.L3tok += bSt.L3tok;
                }
                BalansRPs2.Add(bRP);
            }

            //************************************************************
            int col = 1; // данные блока щита - со второй его колонки (первая - отступ Col)
            int row = 0;
            for (int ii = 0; ii < BalansRPs2.Count; ii++)
            {
                var bRP = BalansRPs2[ii];
                var ii3 = (ii == 0) ? "" : ii.ToString(); //индекс для колонки ex: TokL1

                int currRow = 0;
                dgv.Rows[currRow].Cells[col].Value = bRP.name;
                dgv[col, currRow].Style.BackColor = PSParams.PSColors.colorInputParams;
                // The null for the board name row keeps allElems in step with the grid rows.
                bRP.allElems.Add(null);
                currRow++;

                // Stand summary rows are written by offset from col: col+1 is the name, col+2 to
                // col+4 are power, phase count and cosFi, and col+5 to col+7 are L1 to L3.
                foreach (var bSt in bRP.nexts)
                {
                    dgv.Rows[currRow].Cells[col].Value = "";
                    dgv.Rows[currRow].Cells[col + 1].Value = bSt.name;
                    dgv.Rows[currRow].Cells[col + 2].Value = Helper.RR2(bSt.Prasch);
                    dgv.Rows[currRow].Cells[col + 3].Value = bSt.nFazQty;
                    dgv.Rows[currRow].Cells[col + 4].Value = bSt.cosf;
                    dgv.Rows[currRow].Cells[col + 5].Value = Helper.RR2(bSt.L1tok);
                    dgv.Rows[currRow].Cells[col + 6].Value = Helper.RR2(bSt.L2tok);
                    dgv.Rows[currRow].Cells[col + 7].Value = Helper.RR2(bSt.L3tok);
                    bSt.nRow = currRow;
                    bRP.allElems.Add(bSt);
                    currRow++;
                }
                // The board total goes in the row after the stand summaries. It is addressed by
                // column name with this board's suffix so it lands in this block; coral marks the
                // total cells.
                var currRowItogoST = currRow;
                dgv["TokL1" + ii3, currRowItogoST].Value = Helper.RR2(bRP.L1tok);
                dgv["TokL2" + ii3, currRowItogoST].Value = Helper.RR2(bRP.L2tok);
                dgv["TokL3" + ii3, currRowItogoST].Value = Helper.RR2(bRP.L3tok);

                dgv["TokL1" + ii3, currRowItogoST].Style.BackColor = System.Drawing.Color.Coral;
                dgv["TokL2" + ii3, currRowItogoST].Style.BackColor = System.Drawing.Color.Coral;
                dgv["TokL3" + ii3, currRowItogoST].Style.BackColor = System.Drawing.Color.Coral;

                bRP.allElems.Add(null);
                bRP.nRowItogL1L2L3 = currRowItogoST;

                // Imbalance of the board total, as percent text in the razbal column.
                var perekos = PerekosFaz(bRP.L1tok, bRP.L2tok, bRP.L3tok);
                dgv["razbal" + ii3, currRowItogoST].Value = perekos;
                currRow++;

                //bls одного этажа щита
                foreach (var bSt in bRP.nexts)
                {
                    // Per-stand section: a header row with the stand name, its receiver rows, then
                    // a total row with its imbalance.
                    row = currRow;
                    dgv.Rows[row].Cells[col].Value = bSt.name;
                    dgv[col, row].Style.BackColor = PSParams.PSColors.colorInputParams;

                    bRP.allElems.Add(null);
                    currRow++;
                    //строки приемников
                    foreach (var bLast in bSt.nexts)
                    {
                        dgv.Rows[currRow].Cells[col].Value = "";
                        dgv.Rows[currRow].Cells[col + 1].Value = bLast.name;
                        dgv.Rows[currRow].Cells[col + 2].Value = Helper.RR2(bLast.Prasch);
                        dgv.Rows[currRow].Cells[col + 3].Value = bLast.nFazQty;
                        dgv.Rows[currRow].Cells[col + 4].Value = bLast.cosf;
                        dgv.Rows[currRow].Cells[col + 5].Value = Helper.RR2(bLast.L1tok);
                        dgv.Rows[currRow].Cells[col + 6].Value = Helper.RR2(bLast.L2tok);
                        dgv.Rows[currRow].Cells[col + 7].Value = Helper.RR2(bLast.L3tok);
                        // SaveBalansSettings later uses nRow to find this receiver's edited phase
                        // cells.
                        bLast.nRow = currRow;
                        bRP.allElems.Add(bLast);
                        currRow++;
                    }
                    //строка итогов
                    var currRowItogoST1 = currRow;
                    dgv["TokL1" + ii3, currRowItogoST1].Value = Helper.RR2(bSt.L1tok);
                    dgv["TokL2" + ii3, currRowItogoST1].Value = Helper.RR2(bSt.L2tok);
                    dgv["TokL3" + ii3, currRowItogoST1].Value = Helper.RR2(bSt.L3tok);

                    dgv["TokL1" + ii3, currRowItogoST1].Style.BackColor = System.Drawing.Color.Coral;
                    dgv["TokL2" + ii3, currRowItogoST1].Style.BackColor = System.Drawing.Color.Coral;
                    dgv["TokL3" + ii3, currRowItogoST1].Style.BackColor = System.Drawing.Color.Coral;

                    bRP.allElems.Add(null);
                    bSt.nRowItogL1L2L3 = currRowItogoST1;

                    var perekos1 = PerekosFaz(bSt.L1tok, bSt.L2tok, bSt.L3tok);
                    dgv["razbal" + ii3, currRowItogoST1].Value = perekos1;
                    currRow++;
                }

                // Boards are added in the same order as ii, so the save step can rebuild each
                // board's column suffix from its position.
                BalansRPs.Add(bRP);

                // The next board's block starts 10 columns to the right, matching the column set
                // added per board.
                col += 10;
            }
            return balansForm;
        }

        /// <summary>
        /// Imbalance is the largest pairwise difference of the three phase currents over their
        /// mean, in percent with one decimal. For 10, 12 and 8 A the differences are 2, 2 and 4 and
        /// the mean is 10, giving "40%". When Helper.Eq0 treats the mean as zero at tolerance
        /// 0.0001, the text "не опред." is returned instead of dividing.
        /// </summary>
        public static string PerekosFaz(double xx1z, double xx2z, double xx3z)
        {
            // The inputs go through Helper.RR2, as the shown current cells do, so the percent is
            // worked from the same figures the grid displays.
            double xx1 = Helper.RR2(xx1z);
            double xx2 = Helper.RR2(xx2z);
            double xx3 = Helper.RR2(xx3z);

            double x1x2 = System.Math.Abs(xx1 - xx2);
            double x1x3 = System.Math.Abs(xx1 - xx3);
            double x2x3 = System.Math.Abs(xx2 - xx3);

            double max = (new List<double>() { x1x2, x1x3, x2x3 }).Max(x => x);

            double avgTok = (xx1 + xx2 + xx3) / 3;

            var result = "не опред.";
            if (!Helper.Eq0(avgTok, 0.0001))
            {
                result = (Math.Round(max / avgTok * 100, 1)).ToString() + "%";
            }
            return result;

        }

        /// <summary>
        /// Writes the phase shown in the grid back to each single-phase receiver's gsNomerFazy
        /// parameter. L1 is chosen if its cell text is neither empty nor "0", else L2 by the same
        /// test, else phase 3. Needs PrepFormBalance to have filled BalansRPs and balansForm first.
        /// </summary>
        public static void SaveBalansSettings(Autodesk.Revit.DB.Document doc)
        {
            // All parameter changes go into one transaction, whose name is just a random number as
            // text.
            Transaction t4 = new Autodesk.Revit.DB.Transaction(doc, Guid.NewGuid().GetHashCode().ToString());
            try
            {
                t4.Start();
                int ii = 0;
                foreach (var bRP in BalansRPs)
                {
                    // Same suffix rule as the layout: the first board uses unsuffixed column
                    // names, later ones add their index.
                    var ii3 = (ii == 0) ? "" : ii.ToString();
                    foreach (var bSt in bRP.nexts)
                    {
                        foreach (var bLast in bSt.nexts)
                        {
                            // Multi-phase receivers are left unchanged.
                            if (bLast.nFazQty == 1)
                            {
                                int nFaz = 0;
                                var xx = balansForm.dataGridView1.Rows[bLast.nRow].Cells["TokL1" + ii3].Value;
                                var xx1 = (xx == null) ? "" : xx.ToString();
                                // When both L1 and L2 are empty or "0", phase 3 is chosen without
                                // looking at the L3 cell.
                                if (xx1 != "" && xx1 != "0")
                                    nFaz = 1;
                                else
                                {
                                    xx = balansForm.dataGridView1.Rows[bLast.nRow].Cells["TokL2" + ii3].Value;
                                    xx1 = (xx == null) ? "" : xx.ToString();
                                    if (xx1 != "" && xx1 != "0")
                                        nFaz = 2;
                                    else
                                        nFaz = 3;
                                }
                                //update elecPrieniki
                                if (bLast.myELSE != null)
                                {
                                    // A box with children has the phase written to every child
                                    // instance; otherwise the receiver's own instance is set.
                                    // Instances lacking the parameter are skipped.
                                    if (MyELSE.isKorobka(bLast.myELSE.ModelFamInst, false) && bLast.myELSE.nexts.Count > 0) 
                                    {
                                        foreach (var k in bLast.myELSE.nexts)
                                        {
                                            if (Helper.CSetGetParams.GetParam(k.ModelFamInst, FSKParams.LookupParams.gsNomerFazy, out Parameter prm))
                                                prm.Set(nFaz);
                                        }
                                    }
                                    else
                                    {
                                        if (Helper.CSetGetParams.GetParam(bLast.myELSE.ModelFamInst, FSKParams.LookupParams.gsNomerFazy, out Parameter prm))
                                            prm.Set(nFaz);
                                    }
                                }


                            }
                        }
                    }
                    ii++;
                }
                // Commit runs only when the whole loop has finished; on an exception the
                // transaction is disposed without being committed.
                t4.Commit();
            }
            finally
            {
                if (t4 != null) t4.Dispose();
            }

        }
    }


}
