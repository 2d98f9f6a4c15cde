/*
 * Revit external command that checks the license and plugin readiness, loads shared cable
 * reference data once, shows a trace list dialog and, on OK, draws wires from the static
 * SelectedTraces list. TraceParams carries the data for one trace.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using static TaldeNix.rbListTraces;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace TaldeNix
{
    public class TraceParams
    {
        public string linName;
        public FamilyInstance fi1;
        public FamilyInstance fi2;
        public int id1;
        public int id2;
        public string tipCab;
        public string sechCab;
        public int nProvsInCabLin;
        public int nCabLinsInLin;
        public int nProvs;

        public TraceParams() { }

		/// <summary>
		/// Sets only tipCab, sechCab and linName; the other fields keep their defaults (null or
		/// zero).
		/// </summary>
		public TraceParams(string o, string n, string lin)
        {
			tipCab = o;
			sechCab = n;
			linName = lin;
        }
    }

    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class rbListTraces : IExternalCommand
    {
        /// <summary>
        /// Static, so its value outlives a single command run; this class never assigns it.
        /// </summary>
        public static List<TraceParams> SelectedTraces = null;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            #region AuthCheck
            if (CAuthKeycloak.NoLic()) return Result.Cancelled;
            #region Проверка готовности и настроек для плагина
            // Only a return value of 2 cancels; any other value lets the command continue.
            if (SettingProject.CheckPluginReady(doc) == 2) return Result.Cancelled;
            // Any non-null result is treated as a family loading failure.
            if (SettingProject.CheckLoad_Families(doc, false) != null)
            {
                MessageBox.Show("Ошибка загрузки семейств");
                return Result.Cancelled;
            }
            #endregion

            RevitModel.doc = doc;
            RevitModel.uidoc = uidoc;

            // Loaded only while null, so later runs in the session reuse the first load.
            if (CListTraces.cableData == null) KeySpecif.GetCableDataFromKeySpec(doc, out CListTraces.cableData, "GS_Справочник кабеля");

            FormfTraces form = CListTraces.PrepListOfTraces(doc);
            DialogResult res = form.ShowDialog();
            if (res == DialogResult.OK)
            {
                // Cancelling the dialog skips drawing entirely.
                CListTraces.DrawManualWiresAndSjimy(doc, SelectedTraces);
            }
            form.Dispose(); // ShowDialog не освобождает форму при закрытии
            #endregion

            // Succeeded is returned whether or not the dialog was confirmed.
            return Result.Succeeded;
        }
    }
}
