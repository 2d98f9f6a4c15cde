/*
 * Lets the user pick a drafting view that holds "GS_Расчетный участок" instances, then routes
 * wires from each matching model panel's base equipment to that panel, skipping pairs already
 * wired. dlgSelectPrincShema supplies the view that DrawWires4ShemaRoomPanel needs, so the dialog
 * runs first. Drawing switches to a 3D view while tracing and restores the chosen view afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using View = Autodesk.Revit.DB.View;

namespace TaldeNix
{
    /// <summary>
    /// Провода к квартирным щитам принципиальной схемы: от питающего этажного щита к каждому
    /// квартирному щиту схемы, у которого проводов еще нет
    /// </summary>
    public class CProvs4ShemaPanel
    {
        /// <summary>
        /// noPrincShema means no drafting view qualifies, Otmena means the dialog was cancelled or
        /// nothing was selected, and Vybrana means psview holds the chosen view.
        /// </summary>
        public enum SchemaResult { noPrincShema, Otmena, Vybrana }
        /// <summary>
        /// ProvodaOK means nothing is left to draw, Fail means no panel was found or every panel
        /// failed, and Postroeny means at least one panel got wires.
        /// </summary>
        public enum DrawProvodaResult { ProvodaOK, Fail, Postroeny }

        /// <summary>
        /// Выбор чертежного вида принципиальной схемы (виды с расчетными участками "GS_Расчетный участок")
        /// </summary>
        public SchemaResult dlgSelectPrincShema(Document doc, out View psview)
        {
            psview = null;
            // A drafting view qualifies only if it owns at least one of these instances.
            var ownerIds = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == "GS_Расчетный участок").Select(x => x.OwnerViewId.IntegerValue).ToList();
            var views = new FilteredElementCollector(doc).OfClass(typeof(ViewDrafting)).Cast<View>()
                .Where(x => ownerIds.Contains(x.Id.IntegerValue)).ToList();
            if (views.Count == 0) return SchemaResult.noPrincShema;

            var lb = new ListBox { Name = "listBoxShemas", Dock = DockStyle.Top, Height = 180 };
            views.ForEach(x => lb.Items.Add(x.Name));
            // FindIndex returns -1 when the saved name is absent, and Max turns that into 0, the
            // first view.
            lb.SelectedIndex = System.Math.Max(0, views.FindIndex(x => x.Name == FSKParams.draftViewShemaName));
            var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(130, 190) };
            var cancel = new Button { Name = "buttonCancel", Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(215, 190) };
            var dlg = new System.Windows.Forms.Form
            {
                Name = "SelectPrincShema", Text = "Принципиальная схема", ClientSize = new System.Drawing.Size(300, 220),
                FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen,
                MinimizeBox = false, MaximizeBox = false, AcceptButton = ok, CancelButton = cancel
            };
            dlg.Controls.AddRange(new Control[] { lb, ok, cancel });
            // Closing the dialog any way but OK, such as Esc through CancelButton, counts as
            // cancel.
            if (dlg.ShowDialog() != DialogResult.OK || lb.SelectedIndex < 0) return SchemaResult.Otmena;
            psview = views[lb.SelectedIndex];
            return SchemaResult.Vybrana;
        }

        /// <summary>
        /// Автоматически (по лоткам, NewTrace.BuildTraceAutoNew) строит nProvs проводов от питающего
        /// (этажного) щита к квартирным щитам схемы, к которым их еще нет. Щиты модели связаны со
        /// схемой по GS_ID = GS_Обозначение символа "Щит квартирный"
        /// </summary>
        public DrawProvodaResult DrawWires4ShemaRoomPanel(UIDocument uidoc, View psview, int nProvs)
        {
            Document doc = uidoc.Document;
            var shemaIds = new FilteredElementCollector(doc, psview.Id).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Name == "Щит квартирный")
                .Select(x => { Helper.CSetGetParams.GetParamValue(x, FSKParams.FamilyParams.annotGSObozn, out string s); return s; }).ToList();
            // A model panel qualifies only if isClassifKvartPanel accepts it and its fskID value
            // is among the schema designations.
            var rooms = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => PSHelper.Iss.isClassifKvartPanel("", x)
                    && Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskID, out string id) && shemaIds.Contains(id)).ToList();
            if (rooms.Count == 0)
            {
                MessageBox.Show("Квартирные щиты схемы не найдены в модели");
                return DrawProvodaResult.Fail;
            }
            // щиты, к которым от питающего щита провода еще не проложены
            var provs = ModelProvod.GetAllProvodaInModelIds(doc);
            // A panel with no electrical system or base equipment keeps floor null and stays in
            // the list, so it is reported as failed below.
            var todo = rooms.Select(x => new MyELSE(x)).Select(me => (me, floor: me.electricalSystem?.BaseEquipment))
                .Where(x => x.floor == null || ModelProvod.GetProvsWithBegEndIds(provs, x.floor.Id.IntegerValue, x.me.ModelId_int, true).Count == 0).ToList();
            if (todo.Count == 0)
            {
                MessageBox.Show("Провода ко всем квартирным щитам схемы уже построены");
                return DrawProvodaResult.ProvodaOK;
            }

            // поиск лотков идет по габаритам элементов на активном виде - нужен 3D вид
            uidoc.ActiveView = Helper.Get3DView(doc);
            var errs = new List<string>();
            foreach (var (me, floor) in todo)
            {
                // With no feeding panel there is nothing to trace from, so the empty list marks
                // the panel as failed.
                var fis = floor == null ? new List<FamilyInstance>() : NewTrace.BuildTraceAutoNew(doc, nProvs, new MyELSE(floor), me.ModelFamInstId).Item2;
                if (fis.Count == 0)
                {
                    errs.Add(me.FSK_ID_obozn);
                    continue;
                }
                // Each panel has its own transaction, so a later exception does not undo line
                // names already written.
                using (Transaction t = new Transaction(doc, "provoda shema"))
                {
                    t.Start();
                    fis.ForEach(x => Helper.CSetGetParams.SetParam(x, FSKParams.LookupParams.fskLineName, me.LineName));
                    t.Commit();
                }
            }
            uidoc.ActiveView = psview;
            if (errs.Count > 0) MessageBox.Show("Провода не построены к щитам: " + string.Join(", ", errs));
            // Fail only when no panel succeeded; for example, 3 panels to do with 1 error gives
            // Postroeny.
            return errs.Count == todo.Count ? DrawProvodaResult.Fail : DrawProvodaResult.Postroeny;
        }
    }
}
