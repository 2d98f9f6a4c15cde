using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TaldeNix.Forms;

namespace TaldeNix
{
    /// <summary>
    /// Однолинейные схемы: щиты модели с их линиями (цепями) в форме FormOLS - расчет, подбор и
    /// размещение защитных устройств; по отмеченным щитам строятся листы схем.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class rbOneLineShema : IExternalCommand
    {
        /// <summary>
        /// Все провода модели (провод, IdBegin, IdEnd, IdTray); удаление трасс из формы убирает из него
        /// удаленные.
        /// </summary>
        public static List<(FamilyInstance, int, int, int)> allProvs_bid_eid_InModel;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            if (CAuthKeycloak.NoLic()) return Result.Cancelled;

            if (SettingProject.CheckPluginReady(doc) == 2) return Result.Cancelled;

            RevitModel.uidoc = uidoc;
            RevitModel.doc = doc;

            // справочники кабелей и защитных устройств, настройки (производители ЗУ, тип вводного)
            SettingProject.CheckLoad_Specifs_GSParams(doc, 0);
            FSKRegister.LoadDataAll_FromRegister(doc);
            if (CListTraces.cableData == null) KeySpecif.GetCableDataFromKeySpec(doc, out CListTraces.cableData, "GS_Справочник кабеля");

            allProvs_bid_eid_InModel = ModelProvod.GetAllProvodaInModelIds(doc);
            COneLineShema.basePanels = GetBasePanels(doc);

            FormOLS form = new FormOLS();
            List<string> cabTypes = KeySpecif.GetCableTypesFromKeySpec(doc);
            cabTypes.Insert(0, "не задано");
            ((DataGridViewComboBoxColumn)form.dataGridView1.Columns["tipprov"]).DataSource = cabTypes;
            COneLineShema.FormRedraw(form.dataGridView1);
            form.ShowDialog();

            if (form.exitCod == PSHelper.ExitCod.OLForm_DrawShems)
                new COneLineShema(doc).PrepAndDrawAllShems(COneLineShema.basePanels_checked);

            return Result.Succeeded;
        }

        /// <summary>
        /// Кнопка построения схем: отмеченные щиты становятся COneLineShema.basePanels_checked, и форма
        /// закрывается; без отмеченных щитов форма остается открытой.
        /// </summary>
        public static PSHelper.ExitCod AfterExitFromForm(FormOLS form)
        {
            List<object> ids = form.dataGridView1.Rows.Cast<DataGridViewRow>().Where(x => Equals(x.Cells[1].Value, "1")).Select(x => x.Cells["id1"].Value).ToList();
            COneLineShema.basePanels_checked = COneLineShema.basePanels.FindAll(x => ids.Contains(x.basePanelRevitId));
            if (COneLineShema.basePanels_checked.Count == 0)
            {
                MessageBox.Show("Отметьте щиты, для которых строятся однолинейные схемы");
                return PSHelper.ExitCod.none;
            }
            return PSHelper.ExitCod.OLForm_DrawShems;
        }

        /// <summary>
        /// Щиты структуры с цепями (RevitModel.GetRevitElectStructWithCircuits), от которых питается хоть
        /// один элемент; линия щита - его цепь с ее элементами.
        /// </summary>
        static List<COneLineShema.BasePanel> GetBasePanels(Document doc)
        {
            List<COneLineShema.BasePanel> res = new List<COneLineShema.BasePanel>();
            List<MyELSE> elems = RevitModel.GetRevitElectStructWithCircuits(doc);
            for (int i = 0; i < elems.Count; i++)
            {
                MyELSE panel = elems[i];
                List<MyELSE> circuits = panel.nexts_c.FindAll(x => x.nexts.Count > 0);
                circuits.ForEach(x => elems.AddRange(x.nexts));
                if (circuits.Count == 0) continue;
                COneLineShema.BasePanel bp = new COneLineShema.BasePanel
                {
                    baseME = panel,
                    basePanelOboznID = panel.FSK_ID_obozn,
                    basePanelRevitId = panel.ModelId_int,
                    napryazhenieV = panel.napryazhenieV,
                    nFazQty = panel.nFazQty,
                    classifNagr = panel.classifNagrNoPrefix,
                    nReserv = panel.nReserv
                };
                List<COneLineShema.CalcOLShema.cur2next> cur2nexts = COneLineShema.CalcOLShema.CursNexts(doc, panel.ModelId_int);
                foreach (MyELSE circuit in circuits) bp.comps.Add(NewComp(panel, circuit, cur2nexts));
                res.Add(bp);
            }
            return res;
        }

        /// <summary>
        /// Линия щита по цепи: нагрузка - сумма установленных мощностей ее элементов; классификация,
        /// маркировка (имя линии, иначе номер цепи) - по первому элементу; марка и сечение - провода, по
        /// трассе от щита (cur2nexts) приходящего к ее элементу; длина участка - по той же трассе.
        /// </summary>
        static COneLineShema.BasePanel.Comp NewComp(MyELSE panel, MyELSE circuit, List<COneLineShema.CalcOLShema.cur2next> cur2nexts)
        {
            MyELSE first = circuit.nexts[0];
            string classif = Helper.CSetGetParams.GetClassifNagrValue(first.ModelFamInst);
            if (classif == "") classif = first.classifNagrNoPrefix;
            COneLineShema.BasePanel.Comp comp = new COneLineShema.BasePanel.Comp
            {
                basePanel = panel,
                me_circuit = circuit,
                compElements = circuit.nexts,
                classifNagrNoPrefix = classif,
                classifNagrNoGS = classif.Replace("GS_", ""),
                markirovka = first.LineName != "" ? first.LineName : circuit.CircuitNumber,
                ustMoschn_kW = circuit.nexts.Sum(x => x.powerUstW) / 1000,
                cosFi = circuit.cosFI,
                napr = circuit.napryazhenieV,
                nFazQty = circuit.nFazQty,
                nFazNomer = circuit.nFazNumber,
                polusQty = circuit.nPolusQty,
                polusQty_s = circuit.sGSPolusQty
            };
            List<int> ids = circuit.nexts.Select(x => x.ModelId_int).ToList();
            COneLineShema.CalcOLShema.nextProvs toComp = cur2nexts.SelectMany(x => x.nexts).FirstOrDefault(x => ids.Contains(x.idnext));
            if (toComp != null)
            {
                Helper.CSetGetParams.GetParamValue(toComp.provstonext[0], FSKParams.LookupParams.gsTipCab, out comp.provtip);
                Helper.CSetGetParams.GetParamValue(toComp.provstonext[0], FSKParams.LookupParams.gsSechCab, out comp.provsech);
            }
            comp.lenUchast = COneLineShema.CalcOLShema.CalcLenUchast2(comp, cur2nexts);
            return comp;
        }

        /// <summary>
        /// Правка ячеек формы, доступная только двойным щелчком (ячейки только для чтения): переключения
        /// CPSForma.CFormQuickDo (NextPolusn / NextBCD) для линий щитов.
        /// </summary>
        public class EditForma
        {
            static COneLineShema.BasePanel.Comp FindComp(int rowIndex)
            {
                return COneLineShema.basePanels.SelectMany(x => x.comps).FirstOrDefault(x => x.rowIndex == rowIndex);
            }

            /// <summary>
            /// 1P ↔ 1P+N, 3P ↔ 3P+N (пусто - 1P); значение пишется и в "GS_Количество полюсов" цепи.
            /// </summary>
            public static void Polusn_Change(DataGridViewCell cell)
            {
                COneLineShema.BasePanel.Comp comp = FindComp(cell.RowIndex);
                if (comp == null) return;
                cell.Value = comp.polusQty_s = CPSForma.CFormQuickDo.NextPolusn(cell.Value.ToString());
                using (Transaction tr = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    tr.Start();
                    Helper.CSetGetParams.SetParam(comp.me_circuit.electricalSystem, FSKParams.LookupParams.polusqty, comp.polusQty_s);
                    tr.Commit();
                }
            }

            /// <summary>
            /// Характеристика B → C → D → B (пусто - C).
            /// </summary>
            public static void Charact_Change(DataGridViewCell cell)
            {
                COneLineShema.BasePanel.Comp comp = FindComp(cell.RowIndex);
                if (comp == null) return;
                cell.Value = comp.harakt_kaZU = CPSForma.CFormQuickDo.NextBCD(cell.Value.ToString());
            }
        }
    }
}
