/*
 * Runs the circuit calculation for every panel and then rebuilds the 3D protective-device models
 * inside each panel cabinet. It also holds a Revit command that opens the settings window and
 * copies the accepted values into static calculation settings and the project. Raschet calls the
 * calculation and voltage-drop routines panel by panel, then InsZUIntoAllPanels. That method
 * deletes every existing device instance, splits each panel's devices into rows by module count,
 * and hands the rows to InsZUIntoOnePanel, which places the instances left to right and top to
 * bottom. Each deletion pass and each placed device uses its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using TaldeNix.Forms;
using static TaldeNix.ModelProvod;

namespace TaldeNix
{
    public class CFormOLS
    {
        /// <summary>
        /// Module count of the incoming breaker. It is always the first slot of the first row, so
        /// the row split and the placement both start from it.
        /// </summary>
        private const int vvodAvtPolusnost = 4; 
        /// <summary>
        /// zuH and zuW are the height and width of one module in Revit internal length units. They
        /// set how many modules fit in a panel and how far the insertion point advances.
        /// </summary>
        private static readonly double zuH = 0.27887139107611547;   //высота
        private static readonly double zuW = 0.0566010498687664;  //ширина

        /// <summary>
        /// Calculates every panel in COneLineShema.basePanels and fills the grid. It then lays out
        /// the device models and reports, in at most two message boxes, any circuits left without a
        /// device and any circuits that had no route.
        /// </summary>
        public static void Raschet(DataGridView dataGridView1)
        {
            string cheNeSwitched = "";
            bool haveLenZero = false;
            foreach (COneLineShema.BasePanel tp in COneLineShema.basePanels)
            {
                // Item1 is a non-empty list of circuit names when no protective device could be
                // chosen. Item2 is true when some length was zero.
                var temp = COneLineShema.CalcOLShema.CalcAllAndPut2Form(tp, dataGridView1);
                if (temp.Item1 != "") 
                    cheNeSwitched += $"\n щит {tp.baseME.FSK_ID_obozn}  цепи {temp.Item1}";

                // Once any panel reports a zero length, the flag stays set for the rest of the
                // loop.
                if (!haveLenZero) haveLenZero = temp.Item2;

                // The voltage drop is set for the panel just calculated, wrapped in a one-element
                // list.
                COneLineShema.CalcOLShema.SetPadenNaprForProvs(RevitModel.doc, new List<MyELSE> { tp.baseME });
            }

            // Runs once, after every panel has been calculated.
            InsZUIntoAllPanels(RevitModel.doc, COneLineShema.basePanels);
            
            if (cheNeSwitched != "") 
                MessageBox.Show("Не удалось подобрать защитное устройство для следующих цепей:" + cheNeSwitched);

            if (haveLenZero) MessageBox.Show("Расчет момента нагрузки и падения напряжения произведен только для построенных трасс");


        }


        /// <summary>
        /// Clears the old device models, works out each panel's module grid, and splits its devices
        /// into rows before placing them.
        /// </summary>
        public static void InsZUIntoAllPanels(Document doc, List<COneLineShema.BasePanel> allpanels)
        {
            //удаляем старые 
            var fec = new FilteredElementCollector(doc);
            // Matches by family name across the whole document, so devices in panels not listed in
            // allpanels are deleted too.
            var zus = fec.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == "GS_Защитное устройство 3D").ToList();
            // A transaction is opened only when there is something to delete.
            if (zus.Count > 0)
            {
                using (var tran = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    tran.Start();
                    zus.ForEach(x=> doc.Delete(x.Id));
                    tran.Commit();
                }
                
            }

            foreach (var panel in allpanels)
            {
                // The ADSK size parameter is tried first and the plain-named parameter second.
                // Both width and height are read from the panel type.
                if (!panel.baseME.ModelFamInst.Symbol.GetParamValue("ADSK_Размер_Высота", out double panelH))
                    panel.baseME.ModelFamInst.Symbol.GetParamValue("Высота", out panelH);

                if (!panel.baseME.ModelFamInst.Symbol.GetParamValue("ADSK_Размер_Ширина", out double panelW))
                    panel.baseME.ModelFamInst.Symbol.GetParamValue("Ширина", out panelW);

                // A height within 0.0001 of zero counts as missing. In that case the bounding box
                // supplies both height and width, replacing any width read above.
                if (Helper.Eqq(panelH, 0, 0.0001))
                {
                    //если h нет, считаем по энвелопу
                    var hw = CGeometry.GetHWByBBox(panel.baseME.ModelFamInst.Symbol);

                    panelW = hw.Item2;
                    panelH = hw.Item1;
                    
                }
                // These defaults stay for panels whose converted width is at least 340.
                int nZUinRow = 12;
                int nZUrows = 4;

                double panelW300 = panelW * GSmartConsts.ft2mm;
                if(panelW300 < 340) //в однорядном
                {
                    double panelH300 = panelH * GSmartConsts.ft2mm;
                    double zuW300 = zuW * GSmartConsts.ft2mm;
                    double zuH300 = zuH * GSmartConsts.ft2mm;

                    // The conversion factor cancels in the division. A panel 10.6 modules wide
                    // rounds to 11, and two are kept free, giving 9 per row. Rows are the whole
                    // number of module heights that fit.
                    nZUinRow = (int)(panelW300 / zuW300 + 0.5) - 2;
                    nZUrows = (int)(panelH300 / zuH300);    
                }

                //разбиение по волюснсти на ряды
                var polusnost = new List<List<int>>();
                var pol = new List<int>();
                // Each row list holds module counts. tPol is the running total of the row being
                // filled.
                int tPol = vvodAvtPolusnost; //первый модуль - вводной
                pol.Add(tPol);
                foreach (var c in panel.comps)
                {
                    int nep = c.polusQty;
                    // A circuit whose pole text contains "+N" takes one extra module for the
                    // neutral.
                    if (c.polusQty_s.Contains("+N"))
                        nep++;

                    // With 12 per row, the input breaker (4) plus devices of 4 and 4 fill row one
                    // exactly. A following 2-module device opens a new row holding [2].
                    if (tPol + nep <= nZUinRow)
                    {
                        tPol += nep;
                        pol.Add(nep);
                    }
                    else
                    {
                        polusnost.Add(pol);
                        pol = new List<int> { nep };
                        tPol = nep;
                    }
                }

                // Each reserve takes one module and follows the same overflow rule, after all real
                // devices.
                for (int i = 0; i < panel.nReserv; i++)  //пустые резервные (чтобы на следующем ряду их не размещать)
                {
                    if (tPol + 1 <= nZUinRow)
                    {
                        tPol++;
                        pol.Add(1);
                    }
                    else
                    {
                        polusnost.Add(pol);
                        pol = new List<int> { 1 };
                        tPol = 1;
                    }
                    
                }

                // The last, partly filled row is added here. polusnost always has at least one
                // row, starting with the input breaker.
                polusnost.Add(pol);

                //доб список в ряд
                InsZUIntoOnePanel(doc, panel.baseME.ModelFamInst, panelW, panelH, nZUinRow, nZUrows, polusnost, panel.comps, panel);
            }
        }

        /// <summary>
        /// Walks polusnost cell by cell in the same order it was built: input breaker, then comps
        /// in order, then reserves. A single cursor can therefore pick the matching component. Each
        /// cell places one family instance on the panel face.
        /// </summary>
        private static void InsZUIntoOnePanel(Document doc, FamilyInstance panel, double pW, double pH, int nZUinRow, int nZUrows, List<List<int>> polusnost, List<COneLineShema.BasePanel.Comp> comps, COneLineShema.BasePanel dpanel)
        {
            //высоты уже и так известны
            double gap = (pW - nZUinRow * zuW) / 2; //зазор слева и справа
            // The spare height is split into nZUrows + 1 equal gaps. For example, 4 rows give five
            // gaps: above, between and below.
            double gapH = (pH - nZUrows * zuH) / (nZUrows + 1); //зазор по вертикали (сверху, между рядами, снизу)
            var t = panel.GetTransform();
            var ipoint0 = CGeometry.GetOrigin(panel);

            //грани короба
            var facesOther = CGeometry.GetPanelFaces(doc, panel);
            Face f = null;
            // f is always null at this point, so the third face from GetPanelFaces is always used
            // as the host.
            if (f == null) f = facesOther[2].Item1;

            //Y - вглубь, дле размещения X - слево-направо если смотеть на щит
            BoundingBoxXYZ bbox = panel.get_BoundingBox(doc.ActiveView) ?? panel.get_BoundingBox(null); // скрытый на виде щит - по габариту модели
            //определяем высоту в bbox - почему-то ниже реальной
            var zz1 = bbox.Max.Z;
            // The origin is lifted to the bounding-box top when it lies lower, so rows are
            // measured down from the top of the cabinet.
            if (ipoint0.Z < zz1) ipoint0 = new XYZ(ipoint0.X, ipoint0.Y, zz1);

            var normInst = f.ComputeNormal(new UV(0, 0));
            // The panel's X axis is scaled by the face normal's Y component. This gives the
            // left-to-right step direction as seen from the front, with its sign following the
            // face orientation.
            var delta0 = normInst.Y * t.BasisX;
            // The start point moves from the centre by half the width minus the side gap, to the
            // left end of the usable width.
            var ipoint = ipoint0 - delta0 * (pW / 2 - gap); //левый верхний угол


            // One slot per module count 1 to 4, read as syms[qty - 1].
            List<FamilySymbol> syms = new List<FamilySymbol> { null, null, null, null };
            FamilySymbol sym = null;

            panel.GetParamValue(FSKParams.LookupParams.fskID, out string fskID);
            
            // -1 means the input breaker is not placed yet. Afterwards the value is the index of
            // the next component in comps.
            int cICurrentObjInArr = -1;
            for (int i = 0; i < polusnost.Count; i++)
            {
                List<int> row = polusnost[i];
                // Row i is lowered by (i + 1) steps of gap plus module height, so even the first
                // row sits one step below the top point.
                var ipoint1 = ipoint - XYZ.BasisZ * (gapH + zuH) * (i + 1);

                for (int j = 0; j < row.Count; j++)
                {
                    // True only for the first cell of the first row. That cell is the 4-module
                    // slot added for the input breaker.
                    if (cICurrentObjInArr == -1)
                    {
                        int qty = vvodAvtPolusnost;

                        sym = syms[qty - 1];
                        if (sym == null)
                        {
                            var m = qty == 1 ? "1 модуль" : $"{qty} модуля";
                            if (sym == null) sym = Helper.GetFamilySymbol(doc, "GS_Защитное устройство 3D", m);
                        }

                        // A using declaration, so the transaction is disposed when this branch
                        // block ends.
                        using var tran = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString());
                        tran.Start();

                        if (!sym.IsActive) sym.Activate();
                        //доб очередное
                        var instance = doc.Create.NewFamilyInstance(f, ipoint1, -XYZ.BasisZ, sym);
                        instance.SetParam(FSKParams.LookupParams.fskID, fskID);

                        instance.SetParam("GS_Количество полюсов", "3P+N");
                        instance.SetParam("GS_Группирование", "Защитное устройство");
                        if (instance.GetParam("GS_Завод изготовитель", out Helper.parr)) Helper.parr.Set(dpanel.vvodavt_avt_zavod);
                        if (instance.GetParam("GS_Код изделия", out Helper.parr)) Helper.parr.Set(dpanel.vvodavt_avt_codizd);
                        if (instance.GetParam("GS_Марка", out Helper.parr)) Helper.parr.Set(dpanel.vvodavt_avt_marka);
                        if (instance.GetParam(FSKParams.FamilyParams.annotGSNaimen, out Helper.parr)) Helper.parr.Set(dpanel.vvodavt_naimen);

                        tran.Commit();

                        // The point advances by the module width times the modules used, so the
                        // next device starts right after this one.
                        ipoint1 = ipoint1 + delta0 * zuW * qty;

                        cICurrentObjInArr = 0;
                    }
                    else
                    if (cICurrentObjInArr > comps.Count - 1) //резерв
                    {
                        // The cursor is past the last component, so the remaining cells are the
                        // one-module reserves.
                        var qty = 1; //резерв всегда 1
                        sym = syms[qty];
                        if (sym == null)
                        {
                            var m = qty == 1 ? "1 модуль" : $"{qty} модуля";
                            if (sym == null) sym = Helper.GetFamilySymbol(doc, "GS_Защитное устройство 3D", m);
                        }

                        using (var tran = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                        {
                            tran.Start();
                            if (!sym.IsActive) sym.Activate();
                            var instance = doc.Create.NewFamilyInstance(f, ipoint1, -XYZ.BasisZ, sym);
                            instance.SetParam(FSKParams.LookupParams.fskID, fskID);

                            instance.SetParam("GS_Количество полюсов", "1");

                            tran.Commit();
                        }

                        ipoint1 = ipoint1 + delta0 * zuW * qty;
                    }
                    else
                    {
                        // The module count comes from the row list, which already includes the
                        // extra neutral module.
                        var qty = row[j];  //3, 2, 1
                        sym = syms[qty - 1];
                        if (sym == null)
                        {
                            var m = qty == 1 ? "1 модуль" : $"{qty} модуля";
                            if (sym == null) sym = Helper.GetFamilySymbol(doc, "GS_Защитное устройство 3D", m);
                        }

                        using (var tran = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                        {
                            tran.Start();
                            if (!sym.IsActive) sym.Activate();
                            //доб очередное
                            var instance = doc.Create.NewFamilyInstance(f, ipoint1, -XYZ.BasisZ, sym);
                            instance.SetParam(FSKParams.LookupParams.fskID, fskID);

                            instance.SetParam("GS_Количество полюсов", comps[cICurrentObjInArr].polusQty_s);

                            var ces = comps[cICurrentObjInArr].me_circuit.electricalSystem;
                            // The pole text is also written to the circuit's electrical system, so
                            // the circuit and the model device carry the same value.
                            ces.SetParam("GS_Количество полюсов", comps[cICurrentObjInArr].polusQty_s);

                            instance.SetParam("GS_Группирование", "Защитное устройство");
                            if (instance.GetParam("GS_Завод изготовитель", out Helper.parr)) Helper.parr.Set(comps[cICurrentObjInArr].avt_zavod);
                            if (instance.GetParam("GS_Код изделия", out Helper.parr)) Helper.parr.Set(comps[cICurrentObjInArr].avt_codizd);
                            if (instance.GetParam("GS_Марка", out Helper.parr)) Helper.parr.Set(comps[cICurrentObjInArr].avt_marka);
                            if (instance.GetParam(FSKParams.FamilyParams.annotGSNaimen, out Helper.parr)) Helper.parr.Set(comps[cICurrentObjInArr].avt_naimenov);

                            tran.Commit();
                        }

                        ipoint1 = ipoint1 + delta0 * zuW * qty;

                        // Only real components advance the cursor. Reserves keep it past the end.
                        cICurrentObjInArr++;
                    }
                }
            }
            
        }
    }



    /// <summary>
    /// Manual mode lets the called methods open and commit their own transactions.
    /// </summary>
    [Autodesk.Revit.Attributes.TransactionAttribute(TransactionMode.Manual)]
    public class rbSettings : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            var uiapp = commandData.Application;
            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;

            // The command stops with Failed before touching the document when the licence check
            // fails.
            if (CAuthKeycloak.NoLic())
                return Autodesk.Revit.UI.Result.Failed;

            //проверяем готовность и строим необходимые сем-ва
            var bads = SettingProject.CheckPluginReady(doc);
            // A readiness result of 2 aborts the command. Other values continue.
            if (bads == 2)
            {
                return Autodesk.Revit.UI.Result.Failed;
            }

            //загружаем реестр (парам. из старых проектов)
            var reg = FSKRegister.LoadDataAll_FromRegister(doc);
            // A null first item from the register load also aborts the command.
            if (reg.Item1 == null)
            {
                return Autodesk.Revit.UI.Result.Failed;
            }

            //загружаем сем-ва (без впсл веток - если без сем-в, то VSActSetup не выч)
            SettingProject.CheckLoad_Specifs_GSParams(doc, 2);

            var formSettings = new Settings(doc, uidoc);
            DialogResult result = formSettings.ShowDialog();

            // Closing the window with anything but OK saves nothing, yet the command still returns
            // Succeeded.
            if (result == DialogResult.OK)
            {
                CSettings.SaveSettings(doc, formSettings);

                //переносим параметры сведений о расч. токе. для авто, для мопп  (и док-в обосн. мах мощности для КС), нужно для расчетов           
                SettingProject.CheckLoad_Families(doc, true);

                //создаем Классификатор нагр. до обработки "наборов" в фин стадии (нужно: в парам сем-ва "наборы" (GetZnachParamOfType))
                SettingProject.CheckCreate_ClassifNagr(doc);

                // Runs again with mode 0 after the families and classifier are in place, unlike
                // the mode-2 call made before the window.
                SettingProject.CheckLoad_Specifs_GSParams(doc, 0);

                //загружаем новые параметры (кол-во полюсов)
                CParamsMap.parmap.ReadMapping(doc);

            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
    /// <summary>
    /// Copies the values from the closed settings window into the static holders, then stores them
    /// in the project.
    /// </summary>
    public class CSettings : rbSettings
    {
        //после окна
        public static void SaveSettings(Document doc, Settings formSettings)
        {
            // int.Parse throws on empty or non-numeric text: the window closes with OK only when
            // these fields hold whole numbers (Settings.buttonOK_Click).
            ParamsForCalc.floorsQty = int.Parse(formSettings.tbFloors.Text);
            ParamsForCalc.liftsQty = int.Parse(formSettings.textBoxLiftsQty.Text);

            //max допустимая пот разность
            ParamsForCalc.padenNaprStojakProc = Helper.My_St2D(formSettings.textBoxMaxPadUMagistr.Text);
            ParamsForCalc.padenNaprKvartirProc = Helper.My_St2D(formSettings.textBoxMaxPadUPotreb.Text);

            // Cable length allowances go to CProvUdlin, parsed from text with Helper.My_St2D.
            CProvUdlin.ZapasKorobka = Helper.My_St2D(formSettings.textBoxZapasKorobka.Text);
            CProvUdlin.ZapasPanel = Helper.My_St2D(formSettings.textBoxZapasPanel.Text);
            CProvUdlin.ZapasOkonech = Helper.My_St2D(formSettings.textBoxZapasOkonech.Text);
            CProvUdlin.ZapasTotalLength = Helper.My_St2D(formSettings.textBoxZapasTotalLength.Text);

            //тип кабеля
            ParamsForCalc.cabTipMOPs = formSettings.comboBoxMarkCabKvart.Text;
            ParamsForCalc.sechLight = formSettings.cbOsvet.Text;
            ParamsForCalc.sechRozet = formSettings.cbRozet.Text;
            ParamsForCalc.sechPlita = formSettings.cbPlita.Text;
            ParamsForCalc.cabTipMOPs = formSettings.comboBoxTipCabMOPs.Text;
            ParamsForCalc.cabTipKvart = formSettings.comboBoxMarkCabKvart.Text;
            ParamsForCalc.cabSechMOPs = formSettings.comboBoxSechCabMOPs.Text;

            
            //защ ус-ва ВРУ
            FSKParams.proizvZaschUstrRP_AB = formSettings.comboBoxProizvZU.Text;
            FSKParams.proizvZaschUstrRP_BH = formSettings.comboBoxProizvZU2.Text;
            FSKParams.proizvZaschUstrRP_DIF = formSettings.comboBoxProizvZU3.Text;
            FSKParams.proizvZaschUstrRP_UZO = formSettings.comboBoxProizvZU_UZO_RP.Text;
            //защ ус-ва МОПС 
            FSKParams.proizvZaschUstr_AB = formSettings.comboBoxProizvZU_AB.Text;
            FSKParams.proizvZaschUstr_BH = formSettings.comboBoxProizvZU_BH.Text;
            FSKParams.proizvZaschUstr_DIF = formSettings.comboBoxProizvZU_DIF.Text;
            FSKParams.proizvZaschUstr_UZO = formSettings.comboBoxProizvZU_UZO.Text;
            FSKParams.TipZUvvod = formSettings.comboBoxTipZUvvod.Text;
            FSKParams.PUE_Gost = formSettings.comboBoxDocs4Sech.Text;
            
            // Written after all static fields are set, so the saved parameters carry this window's
            // values.
            FSKRegister.SaveDataParams_IntoFamily(doc);

            //сохр в спецификацию
            var p = new List<List<string>>();
            foreach (DataGridViewRow r in formSettings.dataGridView1.Rows)
            {
                // Each grid row becomes a pair made from its first two cell values as text. A row
                // with an empty cell makes ToString fail.
                p.Add(new List<string> { r.Cells[0].Value.ToString(), r.Cells[1].Value.ToString() });
            }

            // The pairs are saved into the schedule keyed by "GS_BaseID".
            CScheduleUtils.SaveDataIntoSpec(doc, p, "GS_BaseID");
        }
    }
}
