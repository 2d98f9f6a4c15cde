using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TaldeNix
{
    /// <summary>
    /// Подсветка на 3D виде элементов модели, выбранных на принципиальной схеме: символы щитов и
    /// квартир схемы (MyELSE.ShemaRoomId) дают свои элементы, линии квартир (MyELSE.ShemaRoomWireId) -
    /// провода между этажным щитом и квартирой. Связи оставляет построение схемы в этом сеансе.
    /// Предыдущая такая подсветка (RevitModel.markFromShemaIds) снимается.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class rbShemaMarkInModel : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            if (CAuthKeycloak.NoLic()) return Result.Cancelled;

            if (SettingProject.CheckPluginReady(doc) == 2) return Result.Cancelled;

            if (CPrincShemaDraw.rpsFromShemaForm == null)
            {
                MessageBox.Show("Принципиальная схема в этом сеансе не строилась");
                return Result.Cancelled;
            }

            List<ElementId> sel = Helper.Prompt4Select_Many(uidoc, "Укажите элементы на принципиальной схеме");
            if (sel == null) return Result.Cancelled;

            List<ElementId> ids = new List<ElementId>();
            foreach (MyELSE me in CPrincShemaDraw.rpsFromShemaForm.SelectMany(x => x.sts).SelectMany(x => x.myELSEs))
            {
                if (sel.Contains(me.ShemaRoomId)) ids.Add(me.ModelFamInstId);
                foreach (MyELSE room in me.nexts)
                {
                    if (sel.Contains(room.ShemaRoomId)) ids.Add(room.ModelFamInstId);
                    if (sel.Contains(room.ShemaRoomWireId))
                        ids.AddRange(CPrincShemaDraw.allWires.Where(x => (x.roomid == room.ModelId_int && x.floorId == me.ModelId_int)
                            || (x.floorId == room.ModelId_int && x.roomid == me.ModelId_int)).Select(x => x.fi.Id));
                }
            }
            if (ids.Count == 0)
            {
                MessageBox.Show("Для выбранного на схеме элементы модели не найдены");
                return Result.Succeeded;
            }

            View3D view = Helper.Get3DView(doc);
            uidoc.ActiveView = view;
            if (RevitModel.markFromShema)
                using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    tr.Start();
                    RevitModel.markFromShemaIds.FindAll(x => doc.GetElement(x) != null).ForEach(x => view.SetElementOverrides(x, new OverrideGraphicSettings()));
                    tr.Commit();
                }
            Helper.SetColor(doc, ids, new Color(255, 0, 255), view);
            RevitModel.markFromShemaIds = ids;
            RevitModel.markFromShema = true;
            return Result.Succeeded;
        }
    }
}
