/*
 * Gathers the electrical structure of the open Revit document into FormData, shows the form built
 * from it, and acts on how the dialog closes. Execute checks the licence and project readiness,
 * and loads families, parameters, register data and cable data into shared static state. It then
 * calls PrepStojaks. PrepStojaks attaches named box instances to the element found by their
 * GS_IdOrig, and groups the downstream elements of each "РП" or "Шкаф РП" element by circuit
 * number into PSStoyak objects. It then fills in line names and load classifications, appends
 * reserve lines, and merges lines that share a panel and a line name. The static formData it fills
 * is what CPSForma.PrepFormPS receives.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaldeNix
{
    /// <summary>
    /// Container handed to the form: RP objects with their Classif groups and PSStoyak lines, plus
    /// level and name/length lists; only rps and allMyELSEinForm are created by the constructor,
    /// and the other instance lists start as null.
    /// </summary>
    public class FormData
    {
        public List<MyELSE> allMyELSEinForm;
        /// <summary>
        /// Static, so it is shared by every FormData instance; PrepStojaks overwrites it on each
        /// run, and the lookups later in that method search this list.
        /// </summary>
        public static List<MyELSE> RevitStructWithoutCirc;
        public List<(double, ElementId, string)> levels;
        public List<(string, int)> rp_name_len;
        public List<(string, int)> cl_name_len;
        public List<List<String>> levelRows;
        public FormData()
        {
            rps = new List<RP>();
            allMyELSEinForm = new List<MyELSE>();
        }
        /// <summary>
        /// Per-panel data; each Classif in classifs can point back to its RP through the rp field.
        /// </summary>
        public class RP
        {
            public MyELSE rpMyELSE;
            public List<(string, int)> classifNagr;
            public List<Classif> classifs;
            public RP()
            {
                classifNagr = new List<(string name, int)>();
                classifs = new List<Classif>();
            }
            /// <summary>
            /// One outgoing line of a panel: the elements of one circuit, sorted by PrepStojaks
            /// from the highest level down, with the wiring, protective device and calculated
            /// electrical values the form works with.
            /// </summary>
            public class PSStoyak
            {
                public List<MyELSE> myELSEs = new List<MyELSE>();
                /// <summary>
                /// Set by PrepStojaks only on a "(К)" line that absorbed a line with the same name
                /// on the same panel; it holds that other line's elements.
                /// </summary>
                public List<MyELSE> hostMyELSE;
                /// <summary>
                /// First element after the descending elevation sort, so the one on the highest
                /// level.
                /// </summary>
                public MyELSE topMyELSE;
                public List<ModelProvod> provoda = new List<ModelProvod>();
                public List<((XYZ, XYZ), List<ElementId>)> provGroups;
                /// <summary>
                /// Circuit number the elements were grouped by; for boxes it is the line name
                /// followed by "к".
                /// </summary>
                public string revitCircuit;
                public string lineName;
                public bool isKorob = false;
                public bool isEtagn = false;
                public bool calcIsOK = false;
                public MyELSE rpMyELSE;
                public int nomerShinj;
                /// <summary>
                /// Holds the classification of the last element in myELSEs as set by PrepStojaks,
                /// or "Резерв" for lines made by ReservStojak; a "(К)" ending marks a value
                /// borrowed from another element with the same line name.
                /// </summary>
                public string classifNagr;
                public double predOtkl;
                public double TokUtechki;
                public string avtomatProizv;
                public string avtomatCodIzdel;
                public string avtomatKeyName;
                public double L1tok, L2tok, L3tok;
                public double L1napr_pad, L2napr_pad, L3napr_pad;
                public double cosFi;
                public int nFazQty;
                public double PowerRasch_kW, PowerUst_kW;
                public double coefSprosa;
                public double TokRasch, TokKZ;
                public double momentNagr;
                public int kolichKabLinij;
                public bool lenProvodOK;
                public double Lmax2Floor_m, Lmax2Room_m, Lmax2EndDevice_m;
                public double napr_V, padenNapr_V, padenNapr_proc;
                public string tipZaschUstr;
                public int nominZaschUstr;
                public string markProv;
                public string sechProv;
                public string provodSechInForm;
                public string udVes;
                public string udVesPE;
                public double ro, S;
                public int nJilnost;
                public string polusnost;
                public string characteristika;
                public string PE;
                public int n_correct;
                public string correct;
                public double Y_top;
                public double xright;
                public double width_mm;
                public FamilyInstance avtomat;
                public CPSForma.CZaschUstr avtomatUstr;
                public Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem;
                /// <summary>
                /// Maps each element to its ModelFamInst, keeping the order of myELSEs.
                /// </summary>
                public List<FamilyInstance> GetMyELSE_FIs()
                {
                    return myELSEs.Select(x => x.ModelFamInst).ToList();
                }
            }
            public class Classif
            {
                public string name;
                public List<PSStoyak> stoyaks;
                /// <summary>
                /// Stays 1 when the parameterless constructor is used.
                /// </summary>
                public double cosFi = 1;
                public RP rp;
                public Classif() { }
                public Classif(string name_, double cosfi)
                {
                    name = name_;
                    cosFi = cosfi;
                }
            }
        }
        public List<RP> rps;
        /// <summary>
        /// Filled by PrepStojaks with the lines of every qualifying panel, reserve lines included,
        /// before duplicate lines are merged.
        /// </summary>
        public List<RP.PSStoyak> allInputStojaks;
    }

    public class FormCurData
    {
        public List<CPSForma.FormCurRP> rps;
        public List<FormData.RP.PSStoyak> allCurStojaks;
        public FormCurData() { }
    }

    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class rbPSForma : IExternalCommand
    {
        /// <summary>
        /// Static output of PrepStojaks; Execute passes it to CPSForma.PrepFormPS, so PrepStojaks
        /// must run first.
        /// </summary>
        public static FormData formData;
        public static List<(FamilyInstance, int, int, int)> provsInModel;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            // The command cancels before touching the document when no licence is found.
            if (CAuthKeycloak.NoLic()) return Result.Cancelled;

            // A readiness code of 2 stops the command; any other code lets it continue.
            if (SettingProject.CheckPluginReady(doc) == 2)
                return Result.Cancelled;

            // Stored statically so that later helpers, including FormExit_Korobki, work on this
            // document.
            RevitModel.uidoc = uidoc;
            RevitModel.doc = doc;

            if (SettingProject.CheckLoad_Families(doc, false) != null) { }

            SettingProject.CheckCreate_ClassifNagr(doc);
            SettingProject.CheckLoad_Specifs_GSParams(doc, 0);

            FSKRegister.LoadDataAll_FromRegister(doc);

            // Cable data is kept in a static field across runs and is only read from the key
            // specification while it is still null.
            if (CListTraces.cableData == null) KeySpecif.GetCableDataFromKeySpec(doc, out CListTraces.cableData, "GS_Справочник кабеля");

            provsInModel = ModelProvod.GetAllProvodaInModelIds(doc);

            PSHelper.GetLevels(doc);

            CManagerID.SetIDFromIDbase(doc);

            // PrepStojaks must run before the form is built because it creates formData; a return
            // of 1 ends the command without showing the form.
            var retPrepStoj = PrepStojaks(doc);
            if (retPrepStoj == 1)
            {
                return Result.Succeeded;
            }

            CPSForma.formPS = CPSForma.PrepFormPS(uidoc, formData);
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.DialogResult.None;
            // If PrepFormPS returns null, dr stays None and neither exit action runs.
            if (CPSForma.formPS != null) dr = CPSForma.formPS.ShowDialog();
            // OK draws the schema named in the form, Abort runs the box action on the selected
            // columns, and any other result simply ends the command.
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                CPSForma.FormExit_DrawShema(CPSForma.formPS.out_shemaName);
            }
            if (dr == System.Windows.Forms.DialogResult.Abort)
            {
                CPSForma.FormExit_Korobki(RevitModel.doc, CPSForma.formPS.selColumns);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Резервная линия щита rp (без элементов и имени линии): автомат 3P, C, 50 А.
        /// </summary>
        public static FormData.RP.PSStoyak ReservStojak(MyELSE rp)
        {
            var CZaschUstr_i = new CPSForma.CZaschUstr() { kolichPolus = "3P", Charakter_ka = "C", tip = "АВ", nominTok = 50 };
            return new FormData.RP.PSStoyak() { rpMyELSE = rp, avtomatUstr = CZaschUstr_i, classifNagr = "Резерв" };
        }

        public static int PrepStojaks(Document doc)
        {
            //выгрузка элементов из доки и их разбор
            FormData.RevitStructWithoutCirc = RevitModel.GetRevitElectStruct(doc);
            // Order and reserve data is initialised from the fresh structure before the boxes
            // below are attached to it.
            CPSForma.CRPorderAndReserv.IniRP_order(FormData.RevitStructWithoutCirc);
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Keeps only box instances whose line name parameter is non-empty; unnamed boxes are
            // never attached to a panel.
            List<MyELSE> allKors = collector
                .OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x =>
                {
                    if (!MyELSE.isKorobka(x, false)) return false;
                    Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string _lin);
                    return _lin != "";
                })

                .Select(x => new MyELSE(x)).ToList();

            if (allKors.Count > 0)
            {
                //назначение коробкам линий и узлов в коробках
                foreach (MyELSE kor in allKors)
                {
                    Helper.CSetGetParams.GetParamValue(kor.ModelFamInst, FSKParams.LookupParams.fskLineName, out string lin);
                    // The "к" suffix gives a box a circuit number that differs from its plain line
                    // name, so the grouping below puts it in its own PSStoyak; for example, line
                    // "A1" gives circuit "A1к".
                    kor.CircuitNumber = lin + "к";
                    kor.LineName = lin;
                    // A box is linked only when GS_IdOrig can be read and matches the ModelId_int
                    // of an element in the structure; otherwise it stays out of every line.
                    if (Helper.CSetGetParams.GetParamValue(kor.ModelFamInst, "GS_IdOrig", out int GS_IdOrig))
                    {
                        MyELSE rpp = FormData.RevitStructWithoutCirc.Find(x => x.ModelId_int == GS_IdOrig);
                        if (rpp != null)
                        {
                            // Elements already downstream of that element on the same line and
                            // level become the box's own nexts; the search runs before the box is
                            // added, so it cannot find the box itself.
                            List<MyELSE> prevCors = rpp.nexts.FindAll(x => x.LineName == lin && x.LevelId == kor.LevelId);
                            if (prevCors.Count > 0)
                            {
                                kor.nexts = prevCors;
                            }
                            rpp.nexts.Add(kor);
                        }
                    }
                }
            }

            formData = new FormData();

            formData.allInputStojaks = new List<FormData.RP.PSStoyak>();

            foreach (MyELSE rp in FormData.RevitStructWithoutCirc)
            {
                // Only panels classified "Шкаф РП" or "РП" that feed at least one element produce
                // lines.
                if (rp.classifNagrNoPrefix != "Шкаф РП" && rp.classifNagrNoPrefix != "РП") continue;
                if (rp.nexts.Count == 0) continue;

                List<FormData.RP.PSStoyak> rpStoyaks = new List<FormData.RP.PSStoyak>();

                // Creates one PSStoyak for each distinct CircuitNumber among the panel's
                // downstream elements, keeping that group's members.
                var group = rp.nexts.GroupBy(x => x.CircuitNumber, (cn, cn_elems) => new { cn, cn_elems });
                
                foreach(var gr in group) rpStoyaks.Add(new FormData.RP.PSStoyak() { rpMyELSE = rp, revitCircuit = gr.cn, myELSEs = new List<MyELSE>( gr.cn_elems ) });

                foreach (var st in rpStoyaks)
                {
                    // Sorting by level elevation, highest first, makes index 0 the top element; a
                    // group always has at least one member, so [0] exists.
                    st.myELSEs = st.myELSEs.OrderByDescending(x => x.LevelElev_f).ToList();

                    st.topMyELSE = st.myELSEs[0];

                    st.isKorob = MyELSE.isKorobka(st.topMyELSE.ModelFamInst, false);

                    List<MyELSE> noname = new List<MyELSE>();
                    string linName = "";
                    // linName ends up as the last non-empty line name in sorted order, that is,
                    // from the lowest named element; noname collects the elements without one.
                    st.myELSEs.ForEach(x =>
                    {
                        Helper.CSetGetParams.GetParamValue(x.ModelFamInst, FSKParams.LookupParams.fskLineName, out string _lin);
                        if (_lin == "") noname.Add(x);
                        else linName = _lin;
                    });
                    // Falls back to the circuit number when no element carries a line name.
                    st.lineName = linName != ""  ? linName : st.revitCircuit;

                    // A transaction opens only when at least one element is unnamed, and it then
                    // writes the chosen name to every element of the line, not just the unnamed
                    // ones.
                    if (noname.Count>0)
                    using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        t.Start();
                        st.myELSEs.ForEach(x => { Helper.CSetGetParams.SetParam(x.ModelFamInst, FSKParams.LookupParams.fskLineName, st.lineName); x.LineName = st.lineName; });
                        t.Commit();
                    }
                }

                foreach(var stoyak in rpStoyaks)
                {
                    foreach (MyELSE mye in stoyak.myELSEs) 
                    {
                        string classifNagr = "";
                        // Category decides first: lighting fixtures, electrical fixtures and
                        // lighting devices get fixed classifications, and all other elements use
                        // their classification parameter.
                        if (Helper.is_element_of_category(mye.ModelFamInst, BuiltInCategory.OST_LightingFixtures))
                        {
                            classifNagr = "Освещение";
                            mye.classifNagrNoPrefix = classifNagr;
                        }
                        else if (Helper.is_element_of_category(mye.ModelFamInst, BuiltInCategory.OST_ElectricalFixtures)) 
                        {
                            classifNagr = "Розетка однофазная";
                            mye.classifNagrNoPrefix = classifNagr;
                        }
                        else if (Helper.is_element_of_category(mye.ModelFamInst, BuiltInCategory.OST_LightingDevices))
                        {
                            classifNagr = "Выключатель";
                            mye.classifNagrNoPrefix = classifNagr;
                        }
                        else
                        { 
                            bool isClassifNagr = Helper.CSetGetParams.GetClassifNagrIsParam(mye.ModelFamInst, FSKParams.LookupParams.gsClassifNagr, out classifNagr);
                            if (isClassifNagr)
                            {
                                // Both spellings of the floor panel name are mapped to one value,
                                // so any text containing "Щит этажный распределительный" becomes
                                // "Этажный распределительный щит".
                                if (classifNagr.Contains("Щит этажный распределительный") || classifNagr.Contains("Этажный распределительный щит")) classifNagr = "Этажный распределительный щит";
                                mye.classifNagrNoPrefix = classifNagr;
                            }
                            else
                            {
                                Helper.CSetGetParams.GetParamValue(mye.ModelFamInst, FSKParams.LookupParams.fskLineName, out string slin);
                                // An element without a classification parameter borrows one from
                                // the first downstream element anywhere in the structure that has
                                // the same line name, with the same category fallback.
                                List<MyELSE> rp_nexts = FormData.RevitStructWithoutCirc.SelectMany(x => x.nexts).Where(x => { Helper.CSetGetParams.GetParamValue(x.ModelFamInst, FSKParams.LookupParams.fskLineName, out string _lin); return _lin == slin; }).ToList();
                                string sClass = "";
                                if (rp_nexts.Count > 0)
                                {
                                    sClass = Helper.CSetGetParams.GetClassifNagrValue(rp_nexts[0].ModelFamInst);
                                    if (sClass == "")
                                    {
                                        if (Helper.is_element_of_category(rp_nexts[0].ModelFamInst, BuiltInCategory.OST_LightingFixtures)) sClass = "Освещение";
                                        else if (Helper.is_element_of_category(rp_nexts[0].ModelFamInst, BuiltInCategory.OST_ElectricalFixtures)) sClass = "Розетка однофазная";
                                    }
                                }
                                // Borrowed values get the " (К)" suffix, which the merge step
                                // below uses to tell the two lines of a pair apart; when nothing
                                // is found, classifNagr keeps whatever GetClassifNagrIsParam left
                                // in it.
                                if (sClass != "") classifNagr = sClass+" (К)";
                                mye.classifNagrNoPrefix = classifNagr;
                            }
                        }
                        // Overwritten for each element, so the line ends with the classification
                        // of its last element, which is the lowest one.
                        stoyak.classifNagr = classifNagr;
                    }
                }

                // Reserve lines go after the panel's real lines, one for each unit of nReserv; a
                // zero or negative nReserv adds none.
                for (int i = 0; i < rp.nReserv; i++)
                    rpStoyaks.Add(ReservStojak(rp));
                formData.allInputStojaks.AddRange(rpStoyaks);
            }



            // Groups non-reserve lines by panel designation and line name, giving keys such as
            // "X#A1", so a box line and an ordinary line with the same name on the same panel fall
            // into one group.
            var groupped_in_stoq = formData.allInputStojaks.Where(x => x.classifNagr != "Резерв").GroupBy(x => x.rpMyELSE.FSK_ID_obozn + "#" + x.lineName, (a, b) => new { a, b }).ToList();

            // Only keys shared by more than one line need merging.
            var removed_stoq = groupped_in_stoq.FindAll(x => x.b.Count() > 1);
            foreach(var rem_stoq in removed_stoq)
            {
                FormData.RP.PSStoyak nrml = null;
                FormData.RP.PSStoyak eto = null;
                foreach (var gr in rem_stoq.b)
                {
                    // When several lines in a group are of the same kind, the last one of that
                    // kind is kept.
                    if (gr.classifNagr.Contains("(К)")) eto = gr;
                    else nrml = gr;
                }
                // Groups with no "(К)" entry, or with no entry without it, are left as they are.
                // Both circuits stay in the list.
                if (eto == null || nrml == null) continue;
                // The "(К)" line keeps the other line's elements as hostMyELSE, and the other line
                // is dropped from the list the form receives.
                eto.hostMyELSE = nrml.myELSEs;
                formData.allInputStojaks.Remove(nrml);
            }

            return 0;
        }
    }
}
