/*
 * Backs the riser form of the panel-schedule tool. Each grid column after the first stands for one
 * riser (PSStoyak) of rbPSForma.formData.allInputStojaks. The cell handlers in CFormQuickDo check
 * an edit, store it on that riser and write it to Revit parameters of the riser's elements through
 * GetSetStParams, each write in its own transaction. PrepFormPS runs before the form is shown: it
 * reads the same parameters back into the risers, fills defaults for missing values, and gathers
 * each riser's wires and wire groups through GetProvodaInStojaks. Changing the conductor type or
 * the cable brand also edits the wire instances, and the box, rename and panel-order dialogs
 * rebuild the data and the form afterwards. One parameter packs two choices as tens and units
 * digits, which CorrectChange, TipZaschUstrChange and PrepFormPS must read and write the same way.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TaldeNix.Forms;
using TaldeNix.Forms.SmallForms;
using System;
using KeycloakCsharpAuthLib;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TaldeNix
{
    /// <summary>
    /// Static container: the nested classes and static methods are called from the form's event
    /// handlers and keep no per-instance state, and formPS below is replaced each time
    /// FormExit_Korobki rebuilds the form.
    /// </summary>
    public class CPSForma
    {
        /// <summary>
        /// Order matters: CorrectChange stores the index of the chosen item (0, 1 or 2) as the
        /// units digit of the packed correction parameter, and PrepFormPS reads it back as that
        /// digit.
        /// </summary>
        public static List<string> correctItems = new List<string>() { "характеристика", "номинал", "сечение" };
        /// <summary>
        /// Per-column data for one riser; the cell handlers and PrepFormPS here work on
        /// FormData.RP.PSStoyak instead, while GetSetStParams also keeps overloads for this type.
        /// </summary>
        public class FormStojak//клетка в строке формы , она же стояк
        {
            public int indexInInput;//index in list of input forms
            public string lineName;
            public string circuit;
            public List<MyELSE> myELSEs;
            public List<((XYZ, XYZ), List<ElementId>)> provGroups; // не заполнен 
            public MyELSE topMyELSE;
            public MyELSE rpMyELSE;
            public string classifName;
            public double cosFi;
            public int fazQty;
            public double U_V;
            public string provodSech;
            public double ro;
            public double S;
            public double padenNapr_V;
            public double padenNapr_proc;
            public int index;
            public int kolichKabLin;
            public int jilnostTip;
            public string sJilnost;
            public string PE;
            public int nominTok;
            public double L1tok, L2tok, L3tok;
            public double L1napr_pad, L2napr_pad, L3napr_pad;
            public double PowerRasch_kW;
            public double PowerUst_kW;
            public double TokRasch;
            public double TokKZ;
            public double momentNagr;
            public double Lmax2Floor_m;
            public double Lmax2Room_m;
            public double Lmax2EndDevice_m;
            #region Авт_сброс
            public string markProvValue;
            public List<string> markProvSource;
            public string tipCorrecCur;
            public double coefSprosa;
            #endregion Авт_сброс
            public int nomerShiny;

            #region Динамика_вкладки_Формы
            public double width_mm, xright, Y_top;

            /// <summary>
            /// Returns the model instances of the riser's elements, skipping any that Revit no
            /// longer holds as valid, such as ones deleted since the list was built, so the setters
            /// never touch a dead instance.
            /// </summary>
            public List<FamilyInstance> GetMyELSE_FIs()
            {
                return myELSEs
                       .Where(x => x.ModelFamInst.IsValidObject)
                       .Select(x => x.ModelFamInst).ToList();
            }

            public FamilyInstance cabLin, avtomat;
            public CZaschUstr avtomatUstr;
            public int mater;
            public bool lenProvodOK;
            public string characterist;
            public string polusnost;
            public int nominalZaschUstr;
            public double predOtkl;
            public double TokUtechki;
            public string avtomatProizv;
            public string avtomatCodIzdel;
            public string avtomatKeyName;//KeySpecifGS.item_name                    
            public string tipZaschUstr = "";
            #endregion Динамика_вкладки_Формы
            public List<ModelProvod> provoda = new List<ModelProvod>();//все провода, входящие в линию от рп до верхней коробки включительно
        }
        /// <summary>
        /// Pairs a panel element with the risers fed from it.
        /// </summary>
        public class FormCurRP
        {
            public MyELSE myELSE;
            public List<FormData.RP.PSStoyak> sts;
        }
        /// <summary>
        /// Reads and writes one named parameter across the elements of a riser. Every setter starts
        /// and commits its own transaction, so it must be called while no other transaction is
        /// open, and each call is a separate undo step; elements that lack the parameter are
        /// skipped without notice.
        /// </summary>
        public class GetSetStParams
        {
            public static void SetStojak_sParam(Document doc, string paramName, string paramValue, List<FamilyInstance> elems)
            {
                // A transaction name only has to be non-empty text; the GUID hash gives a new
                // number on each call.
                using (Transaction tran = new Transaction(doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    tran.Start();
                    foreach (FamilyInstance elem in elems)
                        if (Helper.CSetGetParams.GetParam(elem, paramName, out Parameter par))
                            par.Set(paramValue);
                    tran.Commit();
                }
            }

            /// <summary>
            /// Overload for a FormStojak: only instances still valid in the model are written,
            /// through GetMyELSE_FIs.
            /// </summary>
            public static void SetStojak_sParam(Document doc, string paramName, string paramValue, FormStojak st)
            {
                var elems = st.GetMyELSE_FIs();
                using (Transaction tran = new Transaction(doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    tran.Start();
                    foreach (FamilyInstance elem in elems)
                        if (Helper.CSetGetParams.GetParam(elem, paramName, out Parameter par))
                            par.Set(paramValue);
                    tran.Commit();
                }
            }

            /// <summary>
            /// Integer variant that takes any sequence of instances and writes to them as given.
            /// </summary>
            public static void SetStojak_nParam(Document doc, string paramName, int paramValue, IEnumerable<FamilyInstance> elems)
            {
                using (Transaction tran = new Transaction(doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    tran.Start();
                    foreach (FamilyInstance elem in elems)
                        if (Helper.CSetGetParams.GetParam(elem, paramName, out Parameter par))
                            par.Set(paramValue);
                    tran.Commit();
                }
            }

            public static void SetStojak_nParam(Document doc, string paramName, int paramValue, FormStojak st)
            {
                var elems = st.GetMyELSE_FIs();
                using (Transaction tran = new Transaction(doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    tran.Start();
                    foreach (FamilyInstance elem in elems)
                        if (Helper.CSetGetParams.GetParam(elem, paramName, out Parameter par))
                            par.Set(paramValue);
                    tran.Commit();
                }
            }

            /// <summary>
            /// Overload used by the cell handlers; the PSStoyak supplies its own instances through
            /// GetMyELSE_FIs.
            /// </summary>
            public static void SetStojak_sParam(Document doc, string paramName, string paramValue, FormData.RP.PSStoyak st)
            {                                
                var elems = st.GetMyELSE_FIs();
                using (Transaction tran = new Transaction(doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    tran.Start();
                    foreach (FamilyInstance elem in elems)
                    {
                        // The cable type is not set as a plain parameter: for gsTipCab each
                        // element goes through Tools.SetNaim, so callers pass gsTipCab here and
                        // get that routing.
                        if (paramName == FSKParams.LookupParams.gsTipCab)
                        {
                            Tools.SetNaim(elem, paramValue);
                        }
                        else
                        if (Helper.CSetGetParams.GetParam(elem, paramName, out Parameter par))
                            par.Set(paramValue);
                    }
                    tran.Commit();
                }
            }

            public static void SetStojak_nParam(Document doc, string paramName, int paramValue, FormData.RP.PSStoyak st)
            {
                var elems = st.GetMyELSE_FIs();
                using (Transaction tran = new Transaction(doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    tran.Start();
                    foreach (FamilyInstance elem in elems)
                        if (Helper.CSetGetParams.GetParam(elem, paramName, out Parameter par))
                            par.Set(paramValue);
                    tran.Commit();
                }
            }

            /// <summary>
            /// The value goes to Parameter.Set(double) unchanged, so it must already be in the
            /// parameter's internal unit; power factor and demand factor are unitless.
            /// </summary>
            public static void SetStojak_dParam(Document doc, string paramName, double paramValue, FormData.RP.PSStoyak st)
            {                
                var elems = st.GetMyELSE_FIs();
                using (Transaction tran = new Transaction(doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    tran.Start();
                    foreach (FamilyInstance elem in elems)
                        if (Helper.CSetGetParams.GetParam(elem, paramName, out Parameter par))
                            par.Set(paramValue);
                    tran.Commit();
                }
            }

            /// <summary>
            /// Reads the first element only and treats the riser as uniform; an empty riser or a
            /// missing parameter gives an empty string.
            /// </summary>
            public static string GetStojak_sParam(string paramName, FormStojak st)
            {
                string _res = "";
                if (st.myELSEs.Count > 0)
                    if (Helper.CSetGetParams.GetParamReadOnlyToo(st.myELSEs[0].ModelFamInst, paramName, out Parameter par))
                        _res = par.AsString();
                return _res;
            }

            /// <summary>
            /// Same rule for integers: 0 when there are no elements or no such parameter, so a
            /// stored 0 and a missing value look alike to callers.
            /// </summary>
            public static int GetStojak_nParam(string paramName, FormStojak st)
            {
                int _res = 0;
                if (st.myELSEs.Count > 0)
                    if (Helper.CSetGetParams.GetParamReadOnlyToo(st.myELSEs[0].ModelFamInst, paramName, out Parameter par))
                        _res = par.AsInteger();
                return _res;
            }

            public static string GetStojak_sParam(string paramName, FormData.RP.PSStoyak st)
            {
                string _res = "";
                // Takes the first element that is still valid rather than simply the first one,
                // and maps a null AsString result (a parameter with no value) to an empty string
                // so callers can compare with "" directly.
                MyELSE mye = st.myELSEs.Find(x => x.ModelFamInst.IsValidObject);
                if (mye != null)
                    if (Helper.CSetGetParams.GetParamReadOnlyToo(mye.ModelFamInst, paramName, out Parameter par))
                        _res = par.AsString();
                if (_res == null)
                    _res = "";
                return _res;
            }

            /// <summary>
            /// Returns the raw AsDouble value, or 0 when the riser has no elements or the parameter
            /// is missing; PrepFormPS turns values below FSKParams.min_double into 1.
            /// </summary>
            public static double GetStojak_dParam(string paramName, FormData.RP.PSStoyak st)
            {
                double _res = 0;
                if (st.myELSEs.Count > 0)
                    if (Helper.CSetGetParams.GetParamReadOnlyToo(st.myELSEs[0].ModelFamInst, paramName, out Parameter par))
                        _res = par.AsDouble();
                return _res;
            }

            /// <summary>
            /// PrepFormPS uses this reader for bus number, cable-line count, conductor type and the
            /// packed correction code, each with 0 meaning unset.
            /// </summary>
            public static int GetStojak_nParam(string paramName, FormData.RP.PSStoyak st)
            {
                int _res = 0;
                if (st.myELSEs.Count > 0)
                    if (Helper.CSetGetParams.GetParamReadOnlyToo(st.myELSEs[0].ModelFamInst, paramName, out Parameter par))
                        _res = par.AsInteger();
                return _res;
            }
        }
        public static FormCurData formData;
        /// <summary>
        /// Static form state; FormExit_Korobki replaces formPS each time it rebuilds and shows the
        /// form.
        /// </summary>
        public static FormPS formPS;

        /// <summary>
        /// Handlers for edits in the riser columns. Each one finds its riser as
        /// allInputStojaks[ColumnIndex - 1], because column 0 holds the row captions, so they only
        /// work for columns from 1 on and with the riser list in the same order as the grid
        /// columns.
        /// </summary>
        public class CFormQuickDo
        {
            public static void ShinaChange(DataGridViewCell cell)
            {
                string sNew = cell.Value?.ToString() ?? "";
                // An empty cell or text becomes 0 and is rejected below with any number below 1.
                // The cell is reset to 1 and nothing is written to the model.
                int shinNom = int.TryParse(sNew, out int n) ? n : 0;
                if (shinNom <= 0)
                {
                    cell.Value = 1;
                    System.Windows.Forms.MessageBox.Show("Номер шины должен быть целым числом больше 0");
                    return;
                }
                // Only a valid number gets this far; the riser field and the model parameter
                // change together, so PrepFormPS reads the same value when the form is rebuilt.
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                st.nomerShinj = shinNom;
                GetSetStParams.SetStojak_nParam(RevitModel.doc, "GS_Распределение по шинам", shinNom, st);
            }

            public static void KolLinesChange(DataGridViewCell cell)
            {
                string sNew = cell.Value?.ToString() ?? "";
                // An empty cell, text or a number below 1 is rejected. At least one cable line is
                // required, and the default is 1.
                int _nKolKabLinij = int.TryParse(sNew, out int n) ? n : 0;
                if (_nKolKabLinij <= 0)
                {
                    cell.Value = 1;
                    System.Windows.Forms.MessageBox.Show("Количество кабельных линий должно быть целым числом больше 0");
                    return;
                }
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                st.kolichKabLinij = _nKolKabLinij;
                // JilnostChange later uses this count to decide how many wires per segment to keep
                // or copy.
                GetSetStParams.SetStojak_nParam(RevitModel.doc, "GS_Количество кабельных линий", _nKolKabLinij, st);
            }            
            public static void CosfiChange(DataGridViewCell cell)
            {
                string sCoSfi = cell.Value?.ToString() ?? "";
                // Text that is not a number, or a number outside (0, 1], resets the cell to 1 and
                // writes nothing: 0.85 is stored, while 0 or 1.2 are rejected.
                bool isCorrect = Develop.CheckStringIsDouble(sCoSfi);
                double dCoSfi = 1;
                if (isCorrect) 
                {
                    dCoSfi = Helper.My_St2D(sCoSfi);
                    isCorrect = dCoSfi <= 1d && dCoSfi > 0;
                }
                if (!isCorrect)
                {
                    cell.Value = 1;
                    System.Windows.Forms.MessageBox.Show("Значение коэффициента мощности должно быть числом больше 0 и не больше 1");
                    return;
                }
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                st.cosFi = dCoSfi;
                GetSetStParams.SetStojak_dParam(RevitModel.doc, "GS_Коэффициент мощности", dCoSfi, st);
            }
            public static void CoefsprosaChange(DataGridViewCell cell)
            {
                string sCoef = cell.Value?.ToString() ?? "";
                // Same range as the power factor, 0 < value ≤ 1: 0.7 is kept, 1.5 resets the cell
                // to 1 with a message and leaves the model unchanged.
                bool isCorrect = Develop.CheckStringIsDouble(sCoef);
                double dCoef = 1;
                if (isCorrect)
                {
                    dCoef = Helper.My_St2D(sCoef);
                    isCorrect = dCoef <= 1d && dCoef > 0;
                }
                if (!isCorrect)
                {
                    cell.Value = 1;
                    System.Windows.Forms.MessageBox.Show("Значение коэффициента спроса должно быть числом больше 0 и не больше 1");
                    return;
                }
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                st.coefSprosa = dCoef;
                GetSetStParams.SetStojak_dParam(RevitModel.doc, "GS_Коэффициент спроса", dCoef, st);
            } 
            /// <summary>
            /// A click advances the pole count through NextPolusn and writes it at once to the
            /// cell, the riser and the GS_Количество полюсов parameter of every valid element of
            /// the riser.
            /// </summary>
            public static void PolusnChange(DataGridViewCell cell)
            {
                // The cell must hold a value here; an empty string moves to 1P.
                string newPolusn = NextPolusn(cell.Value.ToString());

                cell.Value = newPolusn;
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                st.polusnost = newPolusn;
                GetSetStParams.SetStojak_sParam(RevitModel.doc, "GS_Количество полюсов", newPolusn, st);
            }

		    /// <summary>
		    /// A click steps the curve characteristic B → C → D → B, and an empty cell goes to C.
		    /// The riser takes the new value; the model has no parameter for it.
		    /// </summary>
		    public static void BCD_Change(DataGridViewCell cell)
			{
			    //B C D
				string newBCD = NextBCD(cell.Value.ToString());

				cell.Value = newBCD;
				FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
				// Because nothing is saved in the model, PrepFormPS sets C again whenever the form
				// is rebuilt.
				st.characteristika = newBCD;
			}

            /// <summary>
            /// Следующее значение полюсности по щелчку (1P ↔ 1P+N, 3P ↔ 3P+N, пусто - 1P).
            /// </summary>
            public static string NextPolusn(string newPolusn)
            {
                //1P  1P+N  3P  3P+N 
                if (newPolusn == "1P")
                    newPolusn = "1P+N";
                else if (newPolusn == "1P+N" || newPolusn == "")
                    newPolusn = "1P";
                else if (newPolusn == "3P")
                    newPolusn = "3P+N";
                else if (newPolusn == "3P+N")
                    newPolusn = "3P";
                // Any other text, such as 2P, is returned unchanged, so the cell stays as it was;
                // clicking never crosses between the single-phase and three-phase values.
                return newPolusn;
            }

            /// <summary>
            /// Следующая характеристика по щелчку (B → C → D → B, пусто - C).
            /// </summary>
            public static string NextBCD(string newBCD)
            {
				if (newBCD == "B" || newBCD == "")
					newBCD = "C";
				else if (newBCD == "C")
					newBCD = "D";
				else if (newBCD == "D")
					newBCD = "B";
                // Any value other than B, C, D or the empty string is returned as given.
                return newBCD;
            }

            /// <summary>
            /// Applies a new conductor choice: stores the code on the riser, writes it to the
            /// element parameters and, when the riser has wires, reshapes the wire instances to
            /// match, then rebuilds the riser's wires and groups.
            /// </summary>
            public static void JilnostChange(DataGridViewCell cell)
            {
                string skat = cell.Value.ToString();
                // Code 2 is for the text многожильная, 3 for any text containing PE, 1 for
                // everything else; for example a choice ending in PE16 gives 3.
                int nJ_New = skat == "многожильная" ? 2 : (skat.Contains("PE")) ? 3 : 1; 
                string peVal = "";
                if (nJ_New == 3)
                    peVal = skat.Substring(skat.IndexOf("PE") + 2);

                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                st.nJilnost = nJ_New;

                // Box risers keep no conductor-code parameter; the code is carried by the PE
                // section alone, as PrepFormPS decodes it: empty means 2, 0 means 1, any other
                // text means 3 with that section.
                if (st.isKorob)
                {
                    if (nJ_New == 1)
                        peVal = "0";
                    else if (nJ_New == 2)
                        peVal = "";
                    GetSetStParams.SetStojak_sParam(RevitModel.doc, FSKParams.LookupParams.fskPE, peVal, st);
                }
                else
                {
					// Other risers store the code and the PE section separately; PrepFormPS reads
					// the PE section back only when the code is 3.
					GetSetStParams.SetStojak_nParam(RevitModel.doc, FSKParams.LookupParams.nJilnost, nJ_New, st);
                    GetSetStParams.SetStojak_sParam(RevitModel.doc, FSKParams.LookupParams.fskPE, peVal, st); 
                }

                // Wires are edited only when the riser has any; the groups come from the last
                // GetProvodaInStojaks run and so must describe the model as it is now.
                if (st.provoda.Count > 0)
                {
                    using (Transaction zt = new Transaction(RevitModel.doc, System.Guid.NewGuid().GetHashCode().ToString()))
                    {
                        zt.Start();
                        Helper.DisWarn(zt);
                        // Code 2 reduces each segment to one wire per cable line; codes 1 and 3
                        // expand or relabel the segment's wires.
                        if (nJ_New == 2)
                        {
                            foreach (var (_, w) in st.provGroups)
                            {
                                // Going to multi-core keeps one wire per cable line on each
                                // segment and deletes the rest. For example, 10 wires with 2 lines
                                // deletes the first 8 and keeps w[8] and w[9]. A segment with fewer
                                // wires than lines keeps them all.
                                int nn = Math.Max(0, w.Count - st.kolichKabLinij);
                                for (int i = 0; i < nn; i++)
                                    RevitModel.doc.Delete(w[i]);
                                // The section is read from the first kept wire, index nn; 1х
                                // becomes 5х, so a text like 1х10 is written to the group as 5х10.
                                Helper.CSetGetParams.GetParamValue(RevitModel.doc.GetElement(w[nn]), FSKParams.LookupParams.gsSechCab, out string s);
                                s = s.Replace("1х", "5х");
                                foreach (var eid in w)
                                {
                                    Element elem = RevitModel.doc.GetElement(eid);
                                    Helper.CSetGetParams.SetParam(elem, FSKParams.LookupParams.gsSechCab, s);
                                }
                            }
                        }
                        else
                        foreach (var (_, w) in st.provGroups)
                        {
                            // A segment with exactly one wire per cable line is still in the
                            // multi-core layout and is expanded; segments with any other count are
                            // treated as already split, and only their PE wires are relabelled.
                            if (w.Count == st.kolichKabLinij)
                            {
                                List<ElementId> nlist = new List<ElementId>();
                                // Four copies in place give five wires per cable line: with 2
                                // lines the 2 originals plus 8 copies make 10 on the segment.
                                for (int j = 0; j < 4; j++)
                                    nlist
                                        .AddRange(ElementTransformUtils.CopyElements(RevitModel.doc, w, XYZ.Zero)
                                                                       .ToList());

                                // All copies take the first copy's section with 5х changed back to
                                // 1х and are coloured red within the same open transaction.
                                Helper.CSetGetParams.GetParamValue(RevitModel.doc.GetElement(nlist[0]), FSKParams.LookupParams.gsSechCab, out string s);
                                s = s.Replace("5х", "1х");
                                foreach (var eid in nlist)
                                {
                                    Element elem = RevitModel.doc.GetElement(eid);
                                    Helper.CSetGetParams.SetParam(elem, FSKParams.LookupParams.gsSechCab, s);
                                }
                                Helper.SetColorNoTran(RevitModel.doc, nlist, new Color(255, 0, 0), null, 0);
                                // The originals then become the PE conductors by taking the PE
                                // section; with an empty peVal they keep their section.
                                if (peVal != "")
                                    foreach (var eid in w)
                                    {
                                        Element elem = RevitModel.doc.GetElement(eid);
                                        Helper.CSetGetParams.SetParam(elem, FSKParams.LookupParams.gsSechCab, peVal);
                                    }
                            }
                            else
                            {
                                var items = w.Select(x => (RevitModel.doc.GetElement(x), ""))
                                             .Select(x =>
                                             {
                                                 Helper.CSetGetParams.GetParamValue(x.Item1, FSKParams.LookupParams.gsSechCab, out string ss);
                                                 return (x.Item1, ss);
                                             }).ToList();
                                // The distinct sections on the segment tell phase wires from PE
                                // wires: with two or more, the wires of the first and of the
                                // second section are counted and the smaller set takes the PE
                                // section, a tie going to the second set. For example, 8 wires at
                                // one section and 2 at another relabels the 2.
                                List<string> distsech = items.Select(x => x.ss).Distinct().ToList();
                                if (distsech.Count() > 1)
                                {
                                    var bbs = items.Where(x => x.ss == distsech[0]);
                                    var bbss = items.Where(x => x.ss == distsech[1]);
                                    if (bbs.Count() < bbss.Count())
                                        foreach (var elem in bbs)
                                            Helper.CSetGetParams.SetParam(elem.Item1, FSKParams.LookupParams.gsSechCab, peVal);
                                    else
                                        foreach (var elem in bbss)
                                            Helper.CSetGetParams.SetParam(elem.Item1, FSKParams.LookupParams.gsSechCab, peVal);
                                }
                                else
                                    for (int i = 0; i < st.kolichKabLinij && i < items.Count; i++)
                                        Helper.CSetGetParams.SetParam(items[i].Item1, FSKParams.LookupParams.gsSechCab, peVal);
                            }
                        }
                        zt.Commit();
                    }
                }
                // Wires were deleted or copied above, so this riser's wires and groups are rebuilt
                // from the whole model.
                GetProvodaInStojaks(null, null, st);
            }
            /// <summary>
            /// Applies a cable brand picked for a riser: gathers the riser's wires, stores the
            /// brand on the riser and its elements, then sets each wire's designation and, where
            /// the cable schedule allows, its section and mass.
            /// </summary>
            public static void MarkaProvChange(DataGridViewCell cell)
            {
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                List<ModelProvod> mProvs = new List<ModelProvod>();
                // Risers whose classification carries the (К) suffix, which FormExit_Korobki gives
                // to boxes, take their wires from PSHelper.AllProvs4KorobStojak, each built from
                // the instance's IdBegin and IdEnd parameters; other risers reuse the wires found
                // by GetProvodaInStojaks.
                if (!st.classifNagr.Contains(" (К)"))
                {
                    if (st.provoda.Count > 0)
                        mProvs = st.provoda;
                }
                else
                {
                    var provsFI = PSHelper.AllProvs4KorobStojak(ModelProvod.AllModelProvsIds, st);
                    foreach (FamilyInstance fi in provsFI)
                    {
                        Helper.CSetGetParams.GetParamValue(fi, "IdBegin", out int Id_Begin);
                        Helper.CSetGetParams.GetParamValue(fi, "IdEnd", out int Id_End);
                        mProvs.Add(new ModelProvod(fi, Id_Begin, Id_End));
                    }
                }
                // With no wires the edit is dropped: neither the riser nor the model takes the new
                // brand.
                if (mProvs.Count == 0)
                    return;

                string tipCab = (cell.Value == null) ? "" : cell.Value.ToString();
                st.markProv = tipCab;
                if (!st.isKorob)
                    GetSetStParams.SetStojak_sParam(RevitModel.doc, FSKParams.LookupParams.gsTipCab, tipCab, st);
                else
                    GetSetStParams.SetStojak_sParam(RevitModel.doc, FSKParams.LookupParams.gsTipCab, tipCab, st);

                using (Transaction zt = new Transaction(RevitModel.doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    // Clearing the brand empties the designation, name and mass text of every wire
                    // and stops; the using block disposes the committed transaction.
                    if (tipCab == "")
                    {
                        zt.Start();
                        foreach (var prov in mProvs)
                        {
                            Tools.SetOboznNaim(prov.provFamInst, "", "");
                            Helper.CSetGetParams.SetParam(prov.provFamInst, FSKParams.LookupParams.gsMassaText, "");
                        }
                        zt.Commit();
                        return;
                    }
                    zt.Start();                    
                    int nn = 0;
                    string sech = "";
                    bool isNew = false;
                    // Rows of the GS_Справочник кабеля schedule as string lists; below, column 2
                    // is matched against the brand, column 3 against the section, and column 5 is
                    // taken as the mass text.
                    KeySpecif.GetCableDataFromKeySpec(RevitModel.doc, out List<List<string>> cableData, "GS_Справочник кабеля");
                    foreach (ModelProvod prov in mProvs)
                    {
                        // Only the first wire decides the section for the whole riser. If the
                        // brand has no row with that section, the section falls back to the brand's
                        // first row of the schedule and is written to every wire.
                        if (nn == 0)
                        {
                            nn++;
                            Helper.CSetGetParams.GetParamValue(prov.provFamInst, FSKParams.LookupParams.gsSechCab, out sech);
                            if (sech != "")
                            {
                                var rr = cableData.Find(x => x[2] == tipCab && x[3] == sech);
                                if (rr == null)
                                {
                                    // A brand without rows keeps the wire's section.
                                    var r0 = cableData.Find(x => x[2] == tipCab);
                                    if (r0 != null)
                                    {
                                        sech = r0[3];
                                        isNew = true;
                                    }
                                }
                            }
                        }
                        // "0" marks a mass that was not found, and then the wire's mass text is
                        // left as it was; the placeholder не задано in brand or section also skips
                        // the lookup.
                        string m = "0";
                        if (tipCab != "не задано" && sech != "не задано" && sech != "")
                        {
                            var rr = cableData.Find(x => x[2] == tipCab && x[3] == sech);
                            if (rr != null)
                                m = rr[5];
                        }
                        // Every wire gets the brand as its designation, even when no schedule row
                        // matches.
                        Tools.SetObozn(prov.provFamInst, tipCab);
                        if (isNew) 
                            Helper.CSetGetParams.SetParam(prov.provFamInst, FSKParams.LookupParams.gsSechCab, sech);
                        if (m != "0") 
                            Helper.CSetGetParams.SetParam(prov.provFamInst, FSKParams.LookupParams.gsMassaText, m);
                    }
                    zt.Commit();
                }
            }
            /// <summary>
            /// Stores the chosen correction item in the units digit of the packed parameter and
            /// keeps the tens digit, which holds the protection device type; for example, a stored
            /// 21 and the third item (index 2) give 22.
            /// </summary>
            public static void CorrectChange(DataGridViewCell cell)
            {
                string newItem = cell.Value.ToString();
                int newVal = correctItems.IndexOf(newItem);
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                // The previous value comes from the riser's first valid element; a missing one
                // reads as 0, which keeps tens 0, the first device type.
                int prev_stat = GetSetStParams.GetStojak_nParam("GS_Тип корректировки результатов", st);
                int pp = prev_stat / 10;
                int packed = pp * 10 + newVal;
                // The riser keeps only the unpacked units digit.
                st.n_correct = newVal;
                GetSetStParams.SetStojak_nParam(RevitModel.doc, "GS_Тип корректировки результатов", packed, st);
            }
        }


        /// <summary>
        /// Loads the stored riser settings into formInputData before FormPS is built: one caption
        /// row per level, then for each riser with elements the values read from its first element,
        /// with defaults for what is missing, then the wires of every riser. Reserve risers without
        /// elements get only fixed defaults.
        /// </summary>
        public static FormPS PrepFormPS(UIDocument uiDoc, FormData formInputData)
        {
            //заполняем классификацию для DataGridViewKlasifN для первой колонки в форме
            formInputData.levelRows = new List<List<string>>();
            // Rows follow PSHelper.levelsHighToLow, so the first row is the highest level.
            foreach (D_Level lev in PSHelper.levelsHighToLow)
            {
                List<string> s = new List<string>() { lev.LevNameInForm };
                formInputData.levelRows.Add(s);
            }

            //let's continue form filling
            foreach (FormData.RP.PSStoyak st in formInputData.allInputStojaks)
                if (st.myELSEs.Count > 0)
                {
                    // The first element stands for the whole riser: every parameter below is read
                    // from it through GetSetStParams.
                    MyELSE myELSExemplar = st.myELSEs[0];
                    st.classifNagr = myELSExemplar.classifNagrNoPrefix;
                    st.isEtagn = PSHelper.Iss.isClassifEtagPanel(st.classifNagr);
                    st.nomerShinj = CPSForma.GetSetStParams.GetStojak_nParam("GS_Распределение по шинам", st);
                    st.kolichKabLinij = CPSForma.GetSetStParams.GetStojak_nParam("GS_Количество кабельных линий", st);
                    // 0 means no parameter or no value; at least one cable line is assumed,
                    // matching what KolLinesChange allows.
                    if (st.kolichKabLinij == 0)
                        st.kolichKabLinij = 1;
					if (!st.isKorob)
                    {
					    st.nJilnost = CPSForma.GetSetStParams.GetStojak_nParam("GS_Тип кабеля. Жильность", st);
					    // An unset conductor code defaults to 2, the multi-core case in
					    // JilnostChange.
					    if (st.nJilnost == 0)
						    st.nJilnost = 2;
					    if (st.nJilnost == 3)
						    st.PE = CPSForma.GetSetStParams.GetStojak_sParam("GS_Сечение PE", st);
				    }
                    else
                    {
                        //для коробки наличие PE и его сечение более важная учетная единица, поэтому:
					    st.PE = CPSForma.GetSetStParams.GetStojak_sParam("GS_Сечение PE", st);
					    // This is the inverse of the encoding JilnostChange writes for boxes.
					    if (st.PE == "")
						    st.nJilnost = 2;
					    else if (st.PE == "0")
						    st.nJilnost = 1;
					    else
						    st.nJilnost = 3;
                    }

                    st.markProv = "";
                    // The brand is taken from the first wire in rbPSForma.provsInModel whose begin
                    // or end id equals the first element; with no such wire it stays empty.
                    var q = rbPSForma.provsInModel.FindIndex(x => x.Item2 == myELSExemplar.ModelId_int || x.Item3 == myELSExemplar.ModelId_int);
                    if (q != -1)
                    {
                        Helper.CSetGetParams.GetParamValue(rbPSForma.provsInModel[q].Item1, FSKParams.LookupParams.gsTipCab, out st.markProv);
                    }

                    st.cosFi = CPSForma.GetSetStParams.GetStojak_dParam("GS_Коэффициент мощности", st);
                    // A value below FSKParams.min_double, including a missing 0, becomes 1; the
                    // demand factor below gets the same treatment.
                    if (st.cosFi < FSKParams.min_double) st.cosFi = 1;

                    st.coefSprosa = CPSForma.GetSetStParams.GetStojak_dParam("GS_Коэффициент спроса", st);
                    if (st.coefSprosa < FSKParams.min_double) st.coefSprosa = 1;

                    // The packed code is split: the units digit is the correction item, the tens
                    // digit an index into CZaschUstr.TipyZaschUstr. For example, 31 gives
                    // correction 1 and УЗО, and 0 gives correction 0 and АВ.
                    int nnn = CPSForma.GetSetStParams.GetStojak_nParam("GS_Тип корректировки результатов", st);
                    st.n_correct = nnn % 10;
                    st.tipZaschUstr = CZaschUstr.TipyZaschUstr[nnn / 10]; 

                    // The characteristic is not stored in the model, so every rebuild starts from
                    // C.
                    st.characteristika = "C";
                    st.polusnost = CPSForma.GetSetStParams.GetStojak_sParam("GS_Количество полюсов", st);
                    // An unset pole count defaults to 1P for boxes and 3P for other risers.
                    if (st.polusnost == "")                    
						if (st.isKorob) 
                            st.polusnost = "1P";
						else
                            st.polusnost = "3P";
                    
                    // Boxes count as single-phase; other risers take the phase count of their
                    // first element.
                    if (st.isKorob)
                    {
                        st.nFazQty = 1;
                    }
                    else
                    {
						st.nFazQty = myELSExemplar.nFazQty;
                    }

                    // The voltage comes from the electrical system of the box's first host
                    // element, or of the riser's first element otherwise, divided by
                    // PSParams.ValOnVolt; without a system, napr_V keeps its previous value.
                    MyELSE rr = null;
                    if (st.isKorob)
                        rr = st.hostMyELSE[0];
                    else
                        rr = myELSExemplar;
                    if (rr != null)
                    {
                        var es = rr.electricalSystem;
                        if (es != null)
                            st.napr_V = es.Voltage / PSParams.ValOnVolt;
                    }
                }
                else if (st.classifNagr == "Резерв")
                {
                    // A reserve riser has no elements to read from, so it gets three poles and
                    // characteristic C.
                    st.polusnost = "3P";
                    st.characteristika = "C";
                }                

            //подготавливаем провода в стояках для panelScheme                         
            var d1 = DateTime.Now;
            // Wires are gathered once for all risers from rbPSForma.provsInModel, and the elapsed
            // seconds are logged.
            GetProvodaInStojaks(rbPSForma.provsInModel, formInputData);
            Logger.log($"провода для стояков = {(DateTime.Now - d1).TotalSeconds} сек", "");

            
            // The form is built only after every riser field above is set.
            return new FormPS(formInputData, uiDoc);
        }

        /// <summary>
        /// Finds the wires of each riser and groups them by segment. allprovs_ holds (instance,
        /// begin id, end id, …) tuples and is loaded from the model when null; passing st_ limits
        /// the work to that one riser, and formInputData is then not used. For every non-reserve
        /// riser it sets provoda, aligns the endpoints of wires on the same segment to one
        /// orientation, and stores the groups in provGroups.
        /// </summary>
        public static void GetProvodaInStojaks(List<(FamilyInstance, int, int, int)> allprovs_, FormData formInputData, FormData.RP.PSStoyak st_ = null)
        {
            List<(FamilyInstance, int, int, int)> allprovs =
                allprovs_ ?? ModelProvod.GetAllProvodaInModelIds(RevitModel.doc);

            List<FormData.RP.PSStoyak> hh;
            if (st_ != null)
            {
                hh = new List<FormData.RP.PSStoyak>();
                hh.Add(st_);
            }
            else
                hh = formInputData.allInputStojaks;

            var bbb = hh.FindAll(x => x.classifNagr != "Резерв");
            foreach (FormData.RP.PSStoyak st in bbb)
            {
                // A riser whose top element is a box takes every wire whose two ends both lie on
                // its own elements or its panel.
                if (MyELSE.isKorobka(st.topMyELSE.ModelFamInst, false))
                {
                    // The list is recreated, so wires from an earlier run are dropped.
                    st.provoda = new List<ModelProvod>();
                    var mes = st.myELSEs.Select(x => x.ModelId_int).ToList();
                    mes.Add(st.rpMyELSE.ModelId_int);
                    // For example, with elements 11 and 12 and panel 10, a wire from 10 to 11 or
                    // from 11 to 12 is taken, while one from 12 to 13 is not.
                    var rr = allprovs.FindAll(x => mes.Contains(x.Item2) && mes.Contains(x.Item3)).ToList();
                    if (rr.Count > 0)
                    {
                        foreach (var z in rr)
                            st.provoda.Add(new ModelProvod(z.Item1, z.Item2, z.Item3));
                    }
                }
                else
                {
                    // Other risers take the wires between the panel and the top element from
                    // ModelProvod.GetProvsWithBegEndIds.
                    var provFIs = ModelProvod.GetProvsWithBegEndIds(allprovs, st.rpMyELSE.ModelId_int, st.topMyELSE.ModelId_int, true);
                    // With no such wires the riser is skipped, so its provoda and provGroups stay
                    // as they were.
                    if (provFIs.Count == 0)
                        continue;
                    // Each ModelProvod gets the panel id as begin and the top element id as end.
                    st.provoda = provFIs.Select(x => new ModelProvod(x, st.rpMyELSE.ModelId_int, st.topMyELSE.ModelId_int)).ToList();

                    // Floor-panel risers also take any wire that touches one of their other
                    // elements, excluding the top element, once also when it joins two of them.
                    if (st.isEtagn)
                    {
                        int tipId = st.topMyELSE.ModelId_int;
                        List<(FamilyInstance, int, int)> shorts = new List<(FamilyInstance, int, int)>();
                        st.myELSEs.Where(x => x.ModelId_int != tipId).ToList().ForEach(x =>
                        {
                            var rr = allprovs.FindAll(z => z.Item2 == x.ModelId_int || z.Item3 == x.ModelId_int);
                            shorts.AddRange(rr.Select(y => (y.Item1, y.Item2, y.Item3)));
                        });
                        foreach ((FamilyInstance, int, int) z in shorts.Distinct())
                        {
                            var (fi, i2, i3) = z;
                            st.provoda.Add(new ModelProvod(fi, i2, i3));
                        }
                    }
                }
                // pp collects the distinct segments seen so far for this riser, in their stored
                // orientation.
                List<(XYZ, XYZ)> pp = new List<(XYZ, XYZ)>();
                int k = 0;
                foreach (ModelProvod mprov in st.provoda)
                {
                    if (k++ == 0)
                    {
                        Helper.CSetGetParams.GetParamValue(mprov.provFamInst, FSKParams.LookupParams.ProvodMarka, out string _markaProv);
                    }
                    // A wire's end is its origin plus its length along local Z for families whose
                    // name contains Вертик, and along local X otherwise.
                    Helper.CSetGetParams.GetParamValue(mprov.provFamInst, FSKParams.FamilyParams.famRazmerDlina, out double length, true);
                    string famname = mprov.provFamInst.Symbol.FamilyName;
                    bool isVert = famname.Contains("Вертик");
                    Transform t = mprov.provFamInst.GetTransform();
                    var p1 = t.Origin;
                    var p01 = isVert ? t.BasisZ : t.BasisX;
                    var p2 = p1 + (p01 * length);
                    // The orientation is aligned with segments already seen: the same endpoints
                    // stay as they are, reversed endpoints are swapped to the stored order, and a
                    // new segment is stored. Two wires drawn A→B and B→A thus both get p1 = A and
                    // p2 = B and fall into one group.
                    if (pp.Contains((p1, p2), new ComparePP()))
                    {
                        mprov.p1 = p1;
                        mprov.p2 = p2;
                    }
                    else if (pp.Contains((p2, p1), new ComparePP()))
                    {
                        mprov.p1 = p2;
                        mprov.p2 = p1;
                    }
                    else
                    {
                        mprov.p1 = p1;
                        mprov.p2 = p2;
                        pp.Add((p1, p2));
                    }
                }    

                //собираем провода в группы
                 st.provGroups = st.provoda.GroupBy(x => (x.p1, x.p2), (key, mprovs)
                      => (key, mprovs.Select(y => y.provFamInst.Id).ToList()), new ComparePP()).ToList();
                     
            }
        }

        /// <summary>
        /// Single-riser variant: finds the wires between the top element and the panel, sets their
        /// aligned endpoints and groups, and returns 0; with no wires it returns 1 and leaves
        /// provoda and provGroups unchanged.
        /// </summary>
        public static int GetProvsInStojak(List<(FamilyInstance, int, int, int)> allprovs, FormData.RP.PSStoyak st)
        {
            List<(FamilyInstance, int, int, int)> provs = allprovs ?? ModelProvod.GetAllProvodaInModelIds(RevitModel.doc);
            // Here the top element is passed before the panel, and each ModelProvod gets the top
            // element id as its begin id.
            var provFIs = ModelProvod.GetProvsWithBegEndIds(provs, st.topMyELSE.ModelId_int, st.rpMyELSE.ModelId_int, true);
            if (provFIs.Count == 0)
                return 1;

            st.provoda = new List<ModelProvod>();
            st.provoda.AddRange(provFIs.Select(x => new ModelProvod(x, st.topMyELSE.ModelId_int, st.rpMyELSE.ModelId_int)));
            List<(XYZ, XYZ)> pp = new List<(XYZ, XYZ)>();
            int k = 0;
            foreach (ModelProvod mprov in st.provoda)
            {
                if (k++ == 0)
                {
                    Helper.CSetGetParams.GetParamValue(mprov.provFamInst, FSKParams.LookupParams.ProvodMarka, out string _markaProv);
                }
                Helper.CSetGetParams.GetParamValue(mprov.provFamInst, FSKParams.FamilyParams.famRazmerDlina, out double length, true);
                bool isVert = mprov.provFamInst.Symbol.FamilyName.Contains("Вертик");
                Transform t = mprov.provFamInst.GetTransform();
                var pBeg = t.Origin;
                var pEnd = pBeg + ((isVert ? t.BasisZ : t.BasisX) * length);
                // A wire is flipped only when its reversed segment is already stored and its own
                // order is not; otherwise it keeps its order, which is stored once.
                if (pp.Contains((pEnd, pBeg), new ComparePP()) && !pp.Contains((pBeg, pEnd), new ComparePP()))
                {
                    mprov.p1 = pEnd;
                    mprov.p2 = pBeg;
                }
                else
                {
                    mprov.p1 = pBeg;
                    mprov.p2 = pEnd;
                    if (!pp.Contains((pBeg, pEnd), new ComparePP()))
                        pp.Add((pBeg, pEnd));
                }
            }

            //собираем провода в группы
            st.provGroups = st.provoda.GroupBy(x => (x.p1, x.p2), (key, mprovs)
                 => (key, mprovs.Select(y => y.provFamInst.Id).ToList()), new ComparePP()).ToList();
            return 0;
        }

        /// <summary>
        /// Compares two segments endpoint by endpoint, each within 0.001 by Helper.Eqq, so A→B and
        /// B→A are different keys.
        /// </summary>
        private class ComparePP : IEqualityComparer<(XYZ, XYZ)>
        {
            public bool Equals((XYZ, XYZ) x, (XYZ, XYZ) y)
            {
                return Helper.Eqq(x.Item1, y.Item1, 0.001) && Helper.Eqq(x.Item2, y.Item2, 0.001);
            }
            /// <summary>
            /// Equality within a tolerance cannot be hashed consistently, so every segment gets
            /// hash 0; Contains and GroupBy then rely on Equals for every pair, which keeps results
            /// correct but costs time quadratic in the number of wires.
            /// </summary>
            public int GetHashCode((XYZ, XYZ) zz) => 0;
        }

        /// <summary>
        /// Draws the principal schematic from rbPSForma.formData into the drafting view named by
        /// draftName.
        /// </summary>
        public static void FormExit_DrawShema(string draftName)
        {
            new CPrincShemaDraw(RevitModel.doc).DrawPrincShemaBegin(RevitModel.uidoc, draftName, rbPSForma.formData);
        }

        /// <summary>
        /// Lets the user pick boxes for the riser of the first selected column, tags them with the
        /// panel id and line name, then rebuilds the risers and shows the form again. The new
        /// form's result is handled the same way: OK draws the schematic, and Abort comes back here
        /// with its selected columns.
        /// </summary>
        public static void FormExit_Korobki(Document doc, List<int> selCols)
        {
            Tools.ClearSelection(RevitModel.uidoc);
            List<MyELSE> elecStruct = RevitModel.GetRevitElectStruct(RevitModel.doc);
            // selCols[0] indexes allInputStojaks directly, without the minus one the cell handlers
            // use.
            FormData.RP.PSStoyak curSt = rbPSForma.formData.allInputStojaks[selCols[0]];
            ElementId rp_id = curSt.rpMyELSE.ModelFamInstId;
            // While the user picks, the panel is shown magenta and the line and riser elements
            // blue; all of them, and the picked elements, are coloured black again before the
            // selection is checked.
            Helper.SetColor(doc, rp_id, new Color(255, 0, 255), null, 0);

            //подсвечиваем элементы линии и стояка
            var lineElems = elecStruct.Where(x => x.ModelFamInstId == rp_id)
                                      .SelectMany(x => x.nexts)
                                      .Where(x => x.LineName == curSt.lineName);
            Helper.SetColor(doc, lineElems.Select(x => x.ModelFamInstId).ToList(), new Color(0, 0, 255), null, -1, null, false);
            List<ElementId> stIds = curSt.myELSEs.Select(x => x.ModelFamInstId).ToList();
            Helper.SetColor(doc, stIds, new Color(0, 0, 255), null, -1, null, false);

            List<ElementId> selIds = Helper.Prompt4Select_Many(RevitModel.uidoc, "Укажите коробки", false);

            Helper.SetColor(doc, lineElems.Select(x => x.ModelFamInstId).ToList(), new Color(0, 0, 0), null, -1, null, false);
            Helper.SetColor(doc, rp_id, new Color(0, 0, 0), null, 0);
            Helper.SetColor(doc, selIds, new Color(0, 0, 0), null, -1, null, false);
            Helper.SetColor(doc, stIds, new Color(0, 0, 0), null, -1, null, false);
            // Cancelling or picking nothing ends here, with the colours already reset.
            if (selIds == null || selIds.Count == 0)
                return;

            List<MyELSE> korobki = new List<MyELSE>();
            foreach (ElementId eid in selIds)
            {
                FamilyInstance fi = RevitModel.doc.GetElement(eid) as FamilyInstance;
                // Picked elements that are not boxes are ignored.
                if (MyELSE.isKorobka(fi, false))
                    korobki.Add(new MyELSE(fi));
            }
            // Boxes are processed in order of level elevation.
            korobki = korobki.OrderBy(x => x.LevelElev_f).ToList();

            using (Transaction zt = new Transaction(doc, System.Guid.NewGuid().GetHashCode().ToString()))
            {
                zt.Start();
                foreach (MyELSE kor in korobki)
                {
                    // Each box gets the panel's integer id in GS_IdOrig and the riser's line name
                    // in the line-name parameter; a parameter the box lacks is skipped.
                    if (Helper.CSetGetParams.GetParam(kor.ModelFamInst, "GS_IdOrig", out Helper.parr))
                        Helper.parr.Set(rp_id.IntegerValue);
                    if (Helper.CSetGetParams.GetParam(kor.ModelFamInst, FSKParams.LookupParams.fskLineName, out Helper.parr))
                        Helper.parr.Set(curSt.lineName);
                    kor.CircuitNumber = curSt.lineName;
                    kor.classifNagrNoPrefix = curSt.classifNagr;
                    // The (К) suffix marks box risers for MarkaProvChange and LineNameChange; it
                    // is appended only once.
                    if (!kor.classifNagrNoPrefix.Contains(" (К)"))
                        kor.classifNagrNoPrefix += " (К)";
                }
                zt.Commit();
            }

            //формируем форму заново
            int res = rbPSForma.PrepStojaks(doc);
            // PrepStojaks rebuilds the risers from the model; a result of 1 stops without showing
            // the form.
            if (res == 1)
                return;
            formPS = PrepFormPS(RevitModel.uidoc, rbPSForma.formData);
            DialogResult rs = DialogResult.None;
            if (formPS != null)
                rs = formPS.ShowDialog();
            if (rs == DialogResult.OK)
                FormExit_DrawShema(formPS.out_shemaName);
            // Abort starts another round of box picking, by recursion, for the columns selected in
            // the new form.
            if (rs == DialogResult.Abort)
                FormExit_Korobki(RevitModel.doc, formPS.selColumns);
        }

        public class CRenameLine
        {
            /// <summary>
            /// Asks for a new line name and, on OK, writes it in one transaction to the line-name
            /// parameter of every riser element, of the host elements for box risers, and of every
            /// wire; the in-memory names, the cell and the riser follow. Cancel changes nothing,
            /// and the text is taken as typed, an empty one included.
            /// </summary>
            public static void LineNameChange(DataGridViewCell cell)
            {
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                GetText dlg = new GetText();
                dlg.Text = "Имя линии";
                dlg.label1.Text = "Новое имя линии";
                dlg.textBox1.Text = st.lineName;
                DialogResult rs = dlg.ShowDialog();
                if (rs == DialogResult.OK)
                {
                    string newName = dlg.textBox1.Text;
                    using (Transaction zt = new Transaction(RevitModel.doc, System.Guid.NewGuid().GetHashCode().ToString()))
                    {
                        zt.Start();
                        foreach (var mel in st.myELSEs)
                            if (Helper.CSetGetParams.GetParam(mel.ModelFamInst, FSKParams.LookupParams.fskLineName, out Helper.parr))
                            {
                                Helper.parr.Set(newName);
                                mel.LineName = newName;
                            }
                        if (st.classifNagr.Contains("(К)"))
                        {
                            foreach (var melHost in st.hostMyELSE)
                                if (Helper.CSetGetParams.GetParam(melHost.ModelFamInst, FSKParams.LookupParams.fskLineName, out Helper.parr))
                                {                                    
                                    Helper.parr.Set(newName);
                                    melHost.LineName = newName;
                                }
                        }
                        foreach (var mprov in st.provoda)
                            if (Helper.CSetGetParams.GetParam(mprov.provFamInst, FSKParams.LookupParams.fskLineName, out Parameter par))
                                par.Set(newName);
                        zt.Commit();
                    }
                    cell.Value = newName;
                    st.lineName = newName;
                }
            }
        }
        /// <summary>
        /// Keeps the display order and reserve counts of distribution panels. savedOrder holds
        /// panel indexes joined by #, and curOrder is its parsed form; both index into rps and
        /// orderInRevitStruct, which IniRP_order fills in parallel.
        /// </summary>
        public class CRPorderAndReserv
        {
            public static string savedOrder = "";
            public static List<string> orderInRevitStruct = null;//сохранять в проект после переименования/переорганизации              
            public static List<int> curOrder = null;//сохранять в проект после переименования/переорганизации            
            public static List<MyELSE> rps = null;//сохранять в проект после переименования/переорганизации  
            /// <summary>
            /// Collects the panels whose classification contains РП and that feed at least one
            /// element, then derives curOrder from savedOrder. The loop takes its count from the
            /// argument and its elements from FormData.RevitStructWithoutCirc.
            /// </summary>
            public static void IniRP_order(List<MyELSE> RevitElecStruct)
            {
                int l = RevitElecStruct.Count;
                orderInRevitStruct = new List<string>();
                rps = new List<MyELSE>();
                for (int i = 0; i < l; i++)
                {
                    MyELSE mel = FormData.RevitStructWithoutCirc[i];
                    if (!mel.classifNagrNoPrefix.Contains("РП"))
                        continue;
                    if (mel.nexts.Count > 0)
                    {
                        orderInRevitStruct.Add(mel.FSK_ID_obozn);
                        rps.Add(mel);
                    }
                }
                curOrder = new List<int>();
                int cnt = rps.Count;
                // With no saved order, the natural order 0, 1, 2, … is used.
                if (savedOrder == "")
                {
                    for (int i = 0; i < cnt; i++)
                        curOrder.Add(i);
                }
                else
                {
                    string[] aa = savedOrder.Split('#');
                    int aaf = aa.Count();
                    // A saved order with the same count is used as is; a shorter one gets the
                    // missing trailing indexes appended, so 1#0 with three panels gives 1, 0, 2; a
                    // longer one is dropped for the natural order. Every entry must parse as an
                    // integer.
                    if (aaf == cnt)
                    {
                        foreach (string sa in aa)
                            curOrder.Add(int.Parse(sa));
                    }
                    else if (aaf < cnt)
                    {
                        foreach (string sa in aa)
                            curOrder.Add(int.Parse(sa));
                        for (int i = aaf; i < cnt; i++)
                            curOrder.Add(i);
                    }
                    else
                    {
                        for (int i = 0; i < cnt; i++)
                            curOrder.Add(i);
                    }
                }                
            }
            private static FormPS formPS;
            /// <summary>
            /// Keeps the form for Dlg_OK, fills the RPorder dialog with one row per panel in
            /// curOrder order, designation first and then reserve count, and shows it modally.
            /// </summary>
            public static void Dlg_PrepAndShow(FormPS formPS_)
            {
                formPS = formPS_;
                var dlg = new RPorder();
                //1 колонка - обозначение ИД (СП)
                //2 колонка - резерв                
                int cnt = curOrder.Count();
                for (int i = 0; i < cnt; i++)
                {
                    MyELSE mel = rps[curOrder[i]];
                    string oboz = mel.FSK_ID_obozn;
                    int res = mel.nReserv;
                    dlg.dataGridView1.Rows.Add(new object[] { oboz, res });
                }
                dlg.ShowDialog();
            }
            /// <summary>
            /// Takes the panel order and reserve counts from the dialog rows. Each row's
            /// designation is looked up in orderInRevitStruct to rebuild curOrder and savedOrder,
            /// and its reserve is written to the panel's GS_Резерв parameter, all in one
            /// transaction. Afterwards it saves the data parameters and clears and redraws every
            /// grid of the form.
            /// </summary>
            public static void Dlg_OK(DataGridView dgv)
            {
                curOrder = new List<int>();
                savedOrder = "";
                using (Transaction zt = new Transaction(RevitModel.doc, System.Guid.NewGuid().GetHashCode().ToString()))
                {
                    zt.Start();
                    foreach (DataGridViewRow row in dgv.Rows)
                    {
                        string id_rp = row.Cells[0].Value.ToString(); 
                        // For example, with orderInRevitStruct A, B and rows B, A, curOrder
                        // becomes 1, 0 and savedOrder 1#0.
                        int n = orderInRevitStruct.IndexOf(id_rp); // узнаем RevitStruct
                        curOrder.Add(n); //меняем порядок рп в RevitStruct
                        savedOrder = (savedOrder == "") ? n.ToString() : savedOrder + "#" + n.ToString(); //сохраняем порядок открытия рп при открытии Реестра Электро чтобы в 3дмоделе картинка соответствовала формам.                      
                        MyELSE myelse = rps.Find(x => x.FSK_ID_obozn == id_rp);
                        System.Diagnostics.Debug.Assert(myelse != null);
                        if (myelse != null)
                        {
                            string st = row.Cells[1].Value.ToString();
                            // Text or a number below 0 is no reserve count: the panel keeps its own.
                            int nr = int.TryParse(st, out int r) && r >= 0 ? r : myelse.nReserv;
                            myelse.nReserv = nr;
                            if (Helper.CSetGetParams.GetParam(myelse.ModelFamInst, "GS_Резерв", out Helper.parr))
                            {
                                // An integer GS_Резерв takes the count; a text one takes one entry
                                // per reserve, numbered from 91, so 2 gives 91:50:C:АВ#92:50:C:АВ
                                // and 0 gives an empty string, and sReserv keeps the same text.
                                if (Helper.parr.StorageType == StorageType.Integer)
                                    Helper.parr.Set(nr);
                                else
                                {
                                    string nn = "";
                                    for (int i = 1; i <= nr; i++)
                                        nn += (nn == "") ? (90 + i).ToString() + ":50:C:АВ" : "#" + (90 + i).ToString() + ":50:C:АВ";
                                    Helper.parr.Set(nn);
                                    myelse.sReserv = nn;
                                }
                            }
                        }
                    }
                    zt.Commit();
                }

                FSKRegister.SaveDataParams_IntoFamily(RevitModel.doc);
                //формируем форму заново                            
                while (formPS.dataGridViewKlasifN.Columns.Count > 1) formPS.dataGridViewKlasifN.Columns.RemoveAt(1);
                // Every grid loses all rows and every column but the caption column before
                // RedrawForm fills it again from rbPSForma.formData.
                formPS.dataGridViewKlasifN.Rows.Clear();

                formPS.dataGridView1.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                while (formPS.dataGridView1.Columns.Count > 1) formPS.dataGridView1.Columns.RemoveAt(1);
                formPS.dataGridView1.Rows.Clear();

                while (formPS.dataGridViewCorrect.Columns.Count > 1) formPS.dataGridViewCorrect.Columns.RemoveAt(1);
                formPS.dataGridViewCorrect.Rows.Clear();

                while (formPS.dataGridViewCosFi.Columns.Count > 1) formPS.dataGridViewCosFi.Columns.RemoveAt(1);
                formPS.dataGridViewCosFi.Rows.Clear();

                while (formPS.dataGridViewC_tokUtech.Columns.Count > 1) formPS.dataGridViewC_tokUtech.Columns.RemoveAt(1);
                formPS.dataGridViewC_tokUtech.Rows.Clear();

                while (formPS.dataGridViewGilnost.Columns.Count > 1) formPS.dataGridViewGilnost.Columns.RemoveAt(1);
                formPS.dataGridViewGilnost.Rows.Clear();

                while (formPS.dataGridViewKolKabLin.Columns.Count > 1) formPS.dataGridViewKolKabLin.Columns.RemoveAt(1);
                formPS.dataGridViewKolKabLin.Rows.Clear();

                while (formPS.dataGridViewKSpros.Columns.Count > 1) formPS.dataGridViewKSpros.Columns.RemoveAt(1);
                formPS.dataGridViewKSpros.Rows.Clear();

                while (formPS.dataGridViewMarkProv.Columns.Count > 1) formPS.dataGridViewMarkProv.Columns.RemoveAt(1);
                formPS.dataGridViewMarkProv.Rows.Clear();

                while (formPS.dataGridViewRaschRes.Columns.Count > 1) formPS.dataGridViewRaschRes.Columns.RemoveAt(1);
                formPS.dataGridViewRaschRes.Rows.Clear();

                while (formPS.dataGridViewRP.Columns.Count > 1) formPS.dataGridViewRP.Columns.RemoveAt(1);
                formPS.dataGridViewRP.Rows.Clear();

                while (formPS.dataGridViewShina.Columns.Count > 1) formPS.dataGridViewShina.Columns.RemoveAt(1);
                formPS.dataGridViewShina.Rows.Clear();

                formPS.RedrawForm(rbPSForma.formData, true);
            }
        }
        /// <summary>
        /// Describes one protective device for the schematic and handles changes of device type in
        /// the form; the position of a code in TipyZaschUstr is what the tens digit of the packed
        /// correction parameter stores.
        /// </summary>
        public class CZaschUstr
        {
            /// <summary>
            /// The order must not change: indexes 0 to 3 are stored as the tens digit, so ВН, at
            /// index 2, is stored as 20 plus the correction digit.
            /// </summary>
            public static List<string> TipyZaschUstr = new List<string>() { "АВ", "ДИФ", "ВН", "УЗО" }; //АВ (автоматический выключатель) Диф.автомат (дифференциальный автоматический выключатель) ВН (выключатель нагрузки) УЗО (устройство защитного отключения)
            //annot symbol
            public static string annotFamNameUstr = "GS_Устройство";
            public static string kolichPolusPar = "Количество полюсов";
            public static string Charakter_kaPar = "Характеристика";
            public static string n3fazasPar = "3 фазы";
            public static string nominTokPar = "Номинальный ток";
            public static string predOtklSposParam = "Номинальная отключающая способность";
            public static double Y = 0.07729330708661418;
            //end annot symbol

            public string tip, Charakter_ka;
            public FamilySymbol annotSymbolUstr;
            public FamilyInstance famInstance;
            public string kolichPolus;
            public int nominTok;
            public double predOtklSpos;
            public double X;
            public FormData.RP.PSStoyak stFromForm;

            /// <summary>
            /// Maps the short code to the full type name used to look up the annotation symbol in
            /// family GS_Устройство; an unknown code leaves tip null for that lookup. The other
            /// arguments are stored as given.
            /// </summary>
            public CZaschUstr(Document doc, string tipZaschUstr, FormData.RP.PSStoyak stFromForm_, string kolichPolus0, string Charakter_ka0, double predOtklSpos0, int nominTok0, double X0)
            {
                switch (tipZaschUstr)
                {
                    case "АВ":
                        tip = "Автоматический выключатель";
                        break; //АВ (автоматический выключатель)
                    case "ДИФ":
                        tip = "Дифференциалный автомат";
                        break; //ДИФ (дифференциальный автоматический выключатель)
                    case "ВН":
                        tip = "Выключатель нагрузки";
                        break; //ВН (выключатель нагрузки)
                    case "УЗО":
                        tip = "УЗО";
                        break; // УЗО (устройство защитного отключения)
                }
                stFromForm = stFromForm_;
                annotSymbolUstr = Helper.GetFamilySymbol(doc, annotFamNameUstr, tip, "");
                kolichPolus = kolichPolus0;
                Charakter_ka = Charakter_ka0;
                predOtklSpos = predOtklSpos0;
                nominTok = nominTok0;
                X = X0;
            }
            /// <summary>
            /// Leaves every field at its default.
            /// </summary>
            public CZaschUstr()
            {
            }
            /// <summary>
            /// Stores the chosen device type on the riser and, when the riser has elements, in the
            /// tens digit of the packed parameter, keeping the units digit; for example, a stored
            /// 12 and УЗО (index 3) give 32.
            /// </summary>
            public static void TipZaschUstrChange(DataGridViewCell cell)
            {
                string newTip = cell.Value.ToString();
                int ZU_Nom = TipyZaschUstr.IndexOf(newTip);
                FormData.RP.PSStoyak st = rbPSForma.formData.allInputStojaks[cell.ColumnIndex - 1];
                st.tipZaschUstr = newTip;
                if (st.myELSEs.Count > 0)
                {
                    // The current code is read from the first element directly, while
                    // SetStojak_nParam writes it to every valid element.
                    Helper.CSetGetParams.GetParamValue(st.myELSEs[0].ModelFamInst, "GS_Тип корректировки результатов", out int n);
                    int x = n % 10;
                    int newV = ZU_Nom * 10 + x;
                    GetSetStParams.SetStojak_nParam(RevitModel.doc, "GS_Тип корректировки результатов", newV, st);
                }                
            }
        }
    }
}
