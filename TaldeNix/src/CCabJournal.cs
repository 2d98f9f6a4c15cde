/*
 * Turns the rows of a cable grid into a cable journal workbook, and prepares grouped wire data for
 * such a grid. The two Create methods use each row whose status is "построена" and which has a
 * brand and a section. For each row they find the model wires between the row's two element ids,
 * add up their length in metres, and make one or two journal records; the tray variant also
 * gathers the trays and conduits those wires refer to. Both pass their records to CableList2Excel,
 * which fills a template workbook and lets the user save a copy. The two Prep methods group model
 * wires by begin id, end id, type and section.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Microsoft.Office.Interop.Excel;
using System;
using KeycloakCsharpAuthLib;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace TaldeNix
{
	/// <summary>
	/// Holds only static methods with no shared fields, so each call reads the document and the
	/// grid afresh.
	/// </summary>
	public class CCabJournal
	{
		/// <summary>
		/// One output line of the journal. The export writes only its string fields into cells, so
		/// lengths are stored as text that is already formatted.
		/// </summary>
		public class CabJournalData {
			public int idB;
			public int idE;

			public string OboznCable;
			public string TraceBegin;
			public string TraceEnd;

			public string PipeObozn;
			public string PipeDiam;
			public double dPipeLength;
			/// <summary>
			/// Length in metres formatted with "0.##"; the tray export leaves the cell empty when
			/// this text is exactly "0".
			/// </summary>
			public string PipeLength;

			public string TrayObozn;
			public string TraySize;
			public string TrayLength;
			public double dTrayLength;

			public string WireProjMarka;
			public string WireProjSech;
			public string WireProjLength;
			public double dWireProjLength;
		}

		public static void CreateCabJ_witoutTrays(Document doc, DataGridView dataGridView) {
			List<CabJournalData> cabJournalDatas = new List<CabJournalData>();

			// Fetched once for the whole grid, so every row filters the same list of model wires.
			var modelProvs = ModelProvod.GetAllProvodaInModelIds(doc);

			foreach (DataGridViewRow row in dataGridView.Rows) {
				#region Check strstus, and marka, seh for empty
				string sLineStatus = row.GetStringFromGrid("linestatus");
				// Only rows whose status equals "построена" go into the journal; any other text,
				// empty included, skips the row.
				if (sLineStatus != "построена") continue;

				string sMarka = row.GetStringFromGrid("Column4");
				// The section is taken as the displayed text (FormattedValue), and a null cell
				// value counts as empty.
				string sSeh = row.Cells["Column5"].Value == null ? "" : row.Cells["Column5"].FormattedValue.ToString();
				if (sMarka == "" || sMarka == "не задано") continue;
				if (sSeh == "" || sSeh == "не задано") continue;
				#endregion

				string sTraceName = row.GetStringFromGrid("TraceName");
				string razv_begElem = row.GetStringFromGrid("razv_begElem");
				string razv_endElem = row.GetStringFromGrid("razv_endElem");
				int iRazvCabQTU = row.GetIntFromGrid("razv_cabQty", "0");
				int id1 = row.GetIntFromGrid("razv_id1", "0");
				int id2 = row.GetIntFromGrid("razv_id2", "0");

				List<FamilyInstance> provs = null;
				// The end element id2 decides the lookup: a korobka element uses the PSHelper line
				// lookup, and anything else takes wires whose begin and end ids match id1 and id2.
				Element b = doc.GetElement(new ElementId(id2));
				if (b.isKorobkaElem(false)) provs = PSHelper.GetKorobLineProvs(modelProvs, id1, id2);
				else provs = ModelProvod.GetProvsWithBegEndIds(modelProvs, id1, id2, true);
				//провода только с id1 id2(или id2 id1)

				double fileLength = provs.Sum(x => {
					// Each wire's length parameter is read in feet and summed; the total is
					// converted to metres once, after the sum.
					x.GetParamValue(FSKParams.FamilyParams.famRazmerDlina, out double d, true);
					return d;
				});
				fileLength *= GSmartConsts.ft2m;//feet->meter

				// A section containing "+" is split by ConvertSechWithPE into two records on the
				// same route. The total is divided by 5 and by the cable count, then the first
				// record gets four fifths and the second one fifth. Example: 100 m over 2 cables
				// gives 100/5/2 = 10, so the records get 10*4*2 = 80 m and 10*2 = 20 m.
				if (sSeh.Contains("+")) {
					var QTPE = PSHelper.ConvertSechWithPE(sSeh);
					fileLength /= 5;
					fileLength /= iRazvCabQTU;//кабель/точка задания

					// First record: the Item1 section written as four conductors, "4(...)".
					CabJournalData journalData1 = new CabJournalData() {
						OboznCable = sTraceName,
						TraceBegin = razv_begElem,
						TraceEnd = razv_endElem,
						WireProjMarka = sMarka,
						WireProjSech = "4(" + QTPE.Item1 + ")",
						WireProjLength = (fileLength * 4f * iRazvCabQTU).ToString("0.##")
					};
					cabJournalDatas.Add(journalData1);
					// Second record: the Item2 section with the remaining fifth of the length.
					CabJournalData journalData2 = new CabJournalData() {
						OboznCable = sTraceName,
						TraceBegin = razv_begElem,
						TraceEnd = razv_endElem,
						WireProjMarka = sMarka,
						WireProjSech = QTPE.Item2,
						WireProjLength = (fileLength * iRazvCabQTU).ToString("0.##")
					};
					cabJournalDatas.Add(journalData2);
				}
				else {
					// Without "+" the whole summed length goes into a single record, and it is not
					// divided by the cable count.
					CabJournalData journalData = new CabJournalData() {
						OboznCable = sTraceName,
						TraceBegin = razv_begElem,
						TraceEnd = razv_endElem,
						WireProjMarka = sMarka,
						WireProjSech = sSeh,
						WireProjLength = fileLength.ToString("0.##")
					};
					cabJournalDatas.Add(journalData);
				}
			}

			// Flag 0 selects the plain template and the column layout without trays.
			CableList2Excel(cabJournalDatas, 0);

		}

		/// <summary>
		/// Uses the same row filtering, wire lookup and length split as CreateCabJ_witoutTrays. It
		/// adds tray and conduit fields, which are copied unchanged into every record of the row.
		/// </summary>
		public static void CreateCabJournal_withTrays(Document doc, DataGridView dataGridView) {
			List<CabJournalData> cabJournalDatas = new List<CabJournalData>();

			var modelProvs = ModelProvod.GetAllProvodaInModelIds(doc);


			foreach (DataGridViewRow row in dataGridView.Rows) {
				#region Check strstus, and marka, seh for empty
				string sLineStatus = row.GetStringFromGrid("linestatus");
				if (sLineStatus != "построена") continue;

				string sMarka = row.GetStringFromGrid("Column4");
				string sSeh = row.Cells["Column5"].Value == null ? "" : row.Cells["Column5"].FormattedValue.ToString();
				if (sMarka == "" || sMarka == "не задано") continue;
				if (sSeh == "" || sSeh == "не задано") continue;
				#endregion

				string sTraceName = row.GetStringFromGrid("TraceName");
				string razv_begElem = row.GetStringFromGrid("razv_begElem");
				string razv_endElem = row.GetStringFromGrid("razv_endElem");
				int iRazvCabQTU = row.GetIntFromGrid("razv_cabQty", "0");
				int id1 = row.GetIntFromGrid("razv_id1", "0");
				int id2 = row.GetIntFromGrid("razv_id2", "0");

				List<FamilyInstance> provs = null;
				Element razv_element1 = doc.GetElement(new ElementId(id2));
				if (razv_element1.isKorobkaElem(false)) provs = PSHelper.GetKorobLineProvs(modelProvs, id1, id2);
				else provs = ModelProvod.GetProvsWithBegEndIds(modelProvs, id1, id2, true);
				//провода только с id1 id2(или id2 id1)

				List<(int idtrays, double length)> traysIds_Length = new List<(int, double)>();
				// Collects each distinct nonzero IdTray once. The length kept for a tray is that
				// of the first wire naming it, in metres, so later wires on the same tray add
				// nothing.
				foreach (var _provs in provs) {
					_provs.GetParamValue("IdTray", out int idtray);
					if (idtray != 0 && (traysIds_Length.FindIndex(x => x.idtrays == idtray)) == -1) {
						_provs.GetParamValue(FSKParams.FamilyParams.famRazmerDlina, out double lComponent, true);
						traysIds_Length.Add((idtray, lComponent * GSmartConsts.ft2m));//feet->meter
					}
				}

				// Per-row summaries: each later tray or conduit overwrites the name, so the last
				// one found wins, while the sizes accumulate.
				string sTray_Obozn = "";
				string sTray_Size = "";
				string sTray_Trubi_Obozn = "";
				string sTray_Trubi_Size = "";
				double dTrayLen = 0;
				double dPipeLen = 0;
				foreach (var tray in traysIds_Length) {
					Element _tray = doc.GetElement(new ElementId(tray.idtrays));
					// Height and width are read in feet and converted to millimetres for a "HxW"
					// size text.
					if (_tray is CableTray) {//лоток
						_tray.GetParamValue("Высота", out double dHt, true);
						_tray.GetParamValue("Ширина", out double dWd, true);
						dHt *= GSmartConsts.ft2mm;
						dWd *= GSmartConsts.ft2mm;

						sTray_Obozn = _tray.Name;
						var sSize = $"{dHt}x{dWd}";
						// Sizes are deduplicated by substring match on the joined text, so a size
						// already contained in it is not added again; new sizes are joined with ",
						// ".
						if (!sTray_Size.Contains(sSize))
							sTray_Size = sTray_Size == "" ? sSize : sTray_Size + ", " + sSize;
						dTrayLen += tray.length;
					}
					else if (_tray is Conduit) {//труба
						// The size text is cut one character before "мм"; e.g. "20 мм" has "мм" at
						// index 3 and becomes "20". Conduit sizes are joined with "," and no
						// space.
						_tray.GetParamValue("Размер", out string sDiameter);
						if (sDiameter != "" && sDiameter.Contains("мм"))
							sDiameter = sDiameter.Substring(0, sDiameter.IndexOf("мм") - 1);

						sTray_Trubi_Obozn = _tray.Name;
						if (!sTray_Trubi_Size.Contains(sDiameter))
							sTray_Trubi_Size = sTray_Trubi_Size == "" ? sDiameter : sTray_Trubi_Size + "," + sDiameter;
						dPipeLen += tray.length;
					}
				}

				// The cable length is the sum over all of the row's wires, independent of the
				// per-tray lengths gathered above.
				double fileLength = provs.Sum(x => {
					x.GetParamValue(FSKParams.FamilyParams.famRazmerDlina, out double d, true);
					return d;
				});
				fileLength *= GSmartConsts.ft2m;//feet -> meter

				// Same 4:1 split as the plain journal, with the tray and pipe texts repeated on
				// both records.
				if (sSeh.Contains("+")) {
					var QTPE = PSHelper.ConvertSechWithPE(sSeh);
					fileLength /= 5;
					fileLength /= iRazvCabQTU;//кабель/точка задания

					var journalData1 = new CabJournalData() {
						OboznCable = sTraceName,
						TraceBegin = razv_begElem,
						TraceEnd = razv_endElem,
						WireProjMarka = sMarka,
						WireProjSech = "4(" + QTPE.Item1 + ")",
						WireProjLength = (fileLength * 4f * iRazvCabQTU).ToString("0.##"),
						TrayObozn = sTray_Obozn,
						TraySize = sTray_Size,
						TrayLength = dTrayLen.ToString("0.##"),
						PipeObozn = sTray_Trubi_Obozn,
						PipeDiam = sTray_Trubi_Size,
						PipeLength = dPipeLen.ToString("0.##")
					};
					cabJournalDatas.Add(journalData1);
					var journalData2 = new CabJournalData() {
						OboznCable = sTraceName,
						TraceBegin = razv_begElem,
						TraceEnd = razv_endElem,
						WireProjMarka = sMarka,
						WireProjSech = QTPE.Item2,
						WireProjLength = (fileLength * iRazvCabQTU).ToString("0.##"),
						TrayObozn = sTray_Obozn,
						TraySize = sTray_Size,
						TrayLength = dTrayLen.ToString("0.##"),
						PipeObozn = sTray_Trubi_Obozn,
						PipeDiam = sTray_Trubi_Size,
						PipeLength = dPipeLen.ToString("0.##")
					};
					cabJournalDatas.Add(journalData2);
				}
				else {
					var journalData = new CabJournalData() {
						OboznCable = sTraceName,
						TraceBegin = razv_begElem,
						TraceEnd = razv_endElem,
						WireProjMarka = sMarka,
						WireProjSech = sSeh,
						WireProjLength = fileLength.ToString("0.##"),
						TrayObozn = sTray_Obozn,
						TraySize = sTray_Size,
						TrayLength = dTrayLen.ToString("0.##"),
						PipeObozn = sTray_Trubi_Obozn,
						PipeDiam = sTray_Trubi_Size,
						PipeLength = dPipeLen.ToString("0.##")
					};
					cabJournalDatas.Add(journalData);
				}
			}

			// Flag 1 selects the tray template, a wider formatted range and the tray column
			// layout.
			CableList2Excel(cabJournalDatas, 1);
		}

		/// <summary>
		/// Within each grouping, wires are grouped by begin id, end id, cable type and section.
		/// Each group yields its wire count and the length of its first wire in metres, not a sum
		/// over the group; the points and ContID pass through unchanged.
		/// </summary>
		public static List<(XYZ pt12, XYZ pt23, int ContID, List<(int bi, int ei, string marka, string sech, int cabQty, double cabLength)>)> PrepCabJournal(Document doc) {
			List<(FamilyInstance, int, int, int)> modelProvs = ModelProvod.GetAllProvodaInModelIds(doc);
			// The grouping call receives only the FamilyInstance part of each tuple.
			var provList = ModelProvod.GetAllProvodaInModelWithGrouping(doc, modelProvs.Select(x => x.Item1).ToList());

			var cabJournalToDataGrid = provList.Select(x => {
				var right = x.Item4.GroupBy(
					y => (y.nIdBegin, y.nIdEnd, y.tipCab, y.tipSech),
					(key, mprovs) => {
						mprovs.First().provFamInst.GetParamValue(FSKParams.FamilyParams.famRazmerDlina, out double d, true);
						return (key.nIdBegin, key.nIdEnd, key.tipCab, key.tipSech, mprovs.Count(), d * GSmartConsts.ft2m);
					}
				).ToList();
				return (x.pt12, x.pt23, x.ContID, right);
			}
			).ToList();

			return cabJournalToDataGrid;
		}

		/// <summary>
		/// Builds the same result as PrepCabJournal; only the tuple element names in the return
		/// type differ.
		/// </summary>
		public static List<(XYZ pt12, XYZ pt23, int ContID, List<(int idb, int ide, string marka, string sech, int cabQty, double cabLength)>)> PrepCabJournal4Lotki(Document doc) {
			List<(FamilyInstance, int, int, int)> modelProvs = ModelProvod.GetAllProvodaInModelIds(doc);
			var provList = ModelProvod.GetAllProvodaInModelWithGrouping(doc, modelProvs.Select(x => x.Item1).ToList());

			var cabJournalToDataGrid = provList.Select(x => {
				var right = x.Item4.GroupBy(
					y => (y.nIdBegin, y.nIdEnd, y.tipCab, y.tipSech),
					(key, mprovs) => {
						mprovs.First().provFamInst.GetParamValue(FSKParams.FamilyParams.famRazmerDlina, out double d, true);
						return (key.nIdBegin, key.nIdEnd, key.tipCab, key.tipSech, mprovs.Count(), d * GSmartConsts.ft2m);
					}
				).ToList();
				return (x.pt12, x.pt23, x.ContID, right);
			}
			).ToList();

			return cabJournalToDataGrid;
		}

		static void CableList2Excel(List<CabJournalData> cabJournalDatas, int nWithLotki) {
			// The template is opened from the data folder and closed with SaveChanges 0 (false),
			// so the only saved output is the copy written through the dialog.
			string path = nWithLotki == 0 ? FSKPaths.path_FSK_Data + "Журнал.xlsx" : FSKPaths.path_FSK_Data + "Журнал с лотком.xlsx";

			Microsoft.Office.Interop.Excel.Application excelapp = null;
			Workbook workbook = null;
			try {
				// Excel runs hidden; both the normal path and the catch close the workbook and
				// quit Excel.
				excelapp = new Microsoft.Office.Interop.Excel.Application {
					Visible = false
				};
				Logger.log("excelapp");

				Workbooks wbooks = excelapp.Workbooks;
				wbooks.Open(path);
				// Index 1 is the workbook just opened, because the new Excel instance has no other
				// workbook.
				workbook =wbooks[1];
				Logger.log("excelWorkbook");

				Sheets workSheets = workbook.Worksheets;
				Worksheet workSheet = workSheets[1];
				Logger.log("excelworksheet");

				workSheet.Activate();

				int cableCount = cabJournalDatas.Count;
				dynamic r1 = excelapp.Sheets[1];
				// Last formatted column: 13 for the plain layout, 17 for the tray layout.
				int col2 = nWithLotki == 0 ? 13 : 17;

				var r2 = excelapp.Sheets[1].Cells[4, 1];
				// The formatted block has one row per record, starting at row 4; with an empty
				// list the corners are rows 4 and 3, so those two rows get formatted.
				var r3 = excelapp.Sheets[1].Cells[4 + cableCount - 1, col2];
				Range range = r1.Range[r2, r3];
				Logger.log("Range");
				
				range.Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;
				range.Cells.WrapText = true;
				range.Borders.LineStyle = XlLineStyle.xlContinuous;
				range.Borders.Weight = XlBorderWeight.xlThin;

				// Records are written in list order from the same first row as the formatted
				// block.
				int rowstart = 4;
				if (nWithLotki == 0) {
					foreach (var t in cabJournalDatas) {
						// Columns not written here keep whatever the template holds.
						workSheet.Cells[rowstart, 1] = t.OboznCable;//Обозначение кабеля
						workSheet.Cells[rowstart, 2] = t.TraceBegin; //От...
						workSheet.Cells[rowstart, 3] = t.TraceEnd; //До...
						workSheet.Cells[rowstart, 6] = t.PipeLength;//Труба. Длина.

						workSheet.Cells[rowstart, 8] = t.WireProjMarka;//Расчетный/проектный кабель. Марка
						workSheet.Cells[rowstart, 9] = t.WireProjSech;//Расчетный/проектный кабель. Сечение
						workSheet.Cells[rowstart, 10] = t.WireProjLength;//Расчетный/проектный кабель. Длина.
						rowstart++;
					}
				}
				else {
					foreach (var t in cabJournalDatas) {
						workSheet.Cells[rowstart, 1] = t.OboznCable;//Обозначение кабеля
						workSheet.Cells[rowstart, 2] = t.TraceBegin; //От...
						workSheet.Cells[rowstart, 3] = t.TraceEnd; //До...
						workSheet.Cells[rowstart, 4] = t.PipeObozn; //Наименование трубопровода 
						workSheet.Cells[rowstart, 5] = t.PipeDiam; //Диаметр 
						// A pipe length of "0", the text produced when a row has no conduits,
						// leaves the cell empty; tray length has no such check and shows "0".
						workSheet.Cells[rowstart, 6] = t.PipeLength == "0" ? "" : t.PipeLength;//Длина.

						workSheet.Cells[rowstart, 8] = t.TrayObozn;//Лоток/короб. Наименование
						workSheet.Cells[rowstart, 9] = t.TraySize;//Лоток/короб. Размер
						workSheet.Cells[rowstart, 10] = t.TrayLength;//Лоток/короб. Длина.

						workSheet.Cells[rowstart, 12] = t.WireProjMarka;//Расчетный/проектный кабель. Марка
						workSheet.Cells[rowstart, 13] = t.WireProjSech;//Расчетный/проектный кабель. Сечение
						workSheet.Cells[rowstart, 14] = t.WireProjLength;//Расчетный/проектный кабель. Длина.
						rowstart++;
					}
				}

				var savefile = new SaveFileDialog() {
					Filter = "Excel files (*.xlsx)|*.xlsx",
					RestoreDirectory = true
				};

				if (savefile.ShowDialog() == DialogResult.OK) {
					// An existing file at the chosen path is deleted first, so SaveAs writes a
					// fresh file there.
					if (System.IO.File.Exists(savefile.FileName))
						System.IO.File.Delete(savefile.FileName);
					workbook.SaveAs(savefile.FileName);
				}

				// Runs whether or not the user saved; cancelling the dialog simply discards the
				// filled workbook.
				workbook.Close(0);
				excelapp.Quit();
			}
			catch (Exception ex) {
				// Any Excel failure is logged and shown; the workbook is closed without saving
				// and the hidden Excel process quits.
				Logger.log("Excel catch:\n" + ex.Message);
				workbook?.Close(0);
				excelapp?.Quit();
				MessageBox.Show("Журнал не создан:\n" + ex.Message);
				return;
			}

		}
	}
}
