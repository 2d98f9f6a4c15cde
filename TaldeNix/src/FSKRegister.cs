/*
 * Stores the plugin's project settings and a tree of MyELSE elements as one XML string in the
 * "Register Сonfiguration" parameter of the "GS_Register" family type, and reads them back. On
 * save, SaveDataAll_IntoFamily turns the static settings into a "params" node and mirrors each
 * MyELSE tree into TFSKData nodes. ConvertData_2XML then writes those nodes as nested elements
 * under a "fskdata" root, and SaveData_IntoFamily sets the parameter inside a transaction. On
 * load, LoadDataAll_FromRegister reads the string and ConvertXML_2MyELSE parses it, after which
 * each known short key is copied into the static settings classes, with defaults for some missing
 * keys. Both directions share those static fields, so a load overwrites whatever the session held.
 */
using static TaldeNix.ModelProvod;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace TaldeNix
{
	public class FSKRegister
	{
		/// <summary>
		/// Node of the write-side tree: one XML element's attributes plus links to its parent and
		/// children. A node whose dataTip is "params" is written as a flat settings element, and
		/// any other dataTip value makes ConvertData_2XML treat it as the root of an element tree.
		/// </summary>
		public class TFSKData
		{
			/// <summary>
			/// Element written for this node; ConvertData_2XML sets it so that the node's children
			/// can be appended under it.
			/// </summary>
			public XmlNode xmlNode = null;

			/// <summary>
			/// Element this node is appended to; it is set during the parent's pass in
			/// ConvertData_2XML, before the node itself is written.
			/// </summary>
			public XmlNode parXmlNode = null;

			/// <summary>
			/// Parent node in the tree built by SaveDataAll_IntoFamily; null for roots.
			/// ConvertData_2XML does not read it.
			/// </summary>
			public TFSKData prev = null;

			/// <summary>
			/// Source element whose own nexts drive the breadth-first mirroring in
			/// SaveDataAll_IntoFamily.
			/// </summary>
			public MyELSE myELSE = null;

			public string dataTip = "";

			/// <summary>
			/// Attribute name/value pairs written in list order. A repeated name overwrites the
			/// earlier value, because SetAttribute replaces an existing attribute.
			/// </summary>
			public List<(string, string)> fskParams = new List<(string, string)>();

			public List<TFSKData> nexts = new List<TFSKData>();
		}

		public static (List<FSKParams.TWiresData>, string) allFSKData;

		public static List<FSKParams.TWiresData> WiresFromModel;

		/// <summary>
		/// Builds the XML string from a list of top-level nodes. The version is fixed at "2.0", so
		/// the branch below always runs.
		/// </summary>
		public static string ConvertData_2XML(List<TFSKData> fskData)
		{
			string t = "2.0";
			XmlDocument xmlDocument = new XmlDocument();
			XmlElement xmlElement = xmlDocument.CreateElement("fskdata");
			xmlElement.SetAttribute("Ver", t);
			xmlDocument.AppendChild(xmlElement);
			if (t == "2.0")
			{
				using List<TFSKData>.Enumerator enumerator = fskData.GetEnumerator();
				while (enumerator.MoveNext())
				{
					TFSKData current = enumerator.Current;
					// A params node becomes a flat element of attributes directly under the root;
					// its nexts are ignored.
					if (current.dataTip == "params")
					{
						XmlElement xmlElement2 = xmlDocument.CreateElement("params");
						foreach (var (item, text2) in current.fskParams)
						{
							xmlElement2.SetAttribute(item, text2);
						}
						current.xmlNode = xmlElement.AppendChild(xmlElement2);
						continue;
					}
					// Any other node becomes a "pars" element under the root, and its subtree is
					// written breadth first below.
					XmlElement xmlElement3 = xmlDocument.CreateElement("pars");
					foreach (var (item2, text3) in current.fskParams)
					{
						xmlElement3.SetAttribute(item2, text3);
					}
					current.xmlNode = xmlElement.AppendChild(xmlElement3);
					List<TFSKData> nexts = current.nexts;
					// Each child learns its parent element before it is dequeued, so AppendChild
					// below nests it correctly. Breadth-first order ensures the parent is always
					// written first.
					nexts.ForEach(delegate(TFSKData x)
					{
						x.parXmlNode = current.xmlNode;
					});
					int num = 0;
					// The walk uses current.nexts itself as the queue, and each visited node's
					// children are appended to it, so after the call the root's nexts lists all
					// its descendants in breadth-first order. Example: root R with child A, and A
					// with child B: the queue grows from [A] to [A, B], and B is written under A's
					// element.
					while (nexts.Count > num)
					{
						TFSKData cur = nexts[num];
						num++;
						xmlElement3 = xmlDocument.CreateElement("pars");
						foreach (var (item3, text4) in cur.fskParams)
						{
							xmlElement3.SetAttribute(item3, text4);
						}
						cur.xmlNode = cur.parXmlNode.AppendChild(xmlElement3);
						cur.nexts.ForEach(delegate(TFSKData x)
						{
							x.parXmlNode = cur.xmlNode;
						});
						nexts.AddRange(cur.nexts);
					}
				}
			}
			// No XML declaration was added, so OuterXml is just the root element, e.g. <fskdata
			// Ver="2.0"><params .../><pars .../></fskdata>.
			return xmlDocument.OuterXml;
		}

		/// <summary>
		/// Writes the serialized list into the "Register Сonfiguration" parameter of the
		/// "GS_Register" type. It returns false for a null or empty list, when the user cancels
		/// loading, or when GetParam finds no parameter, and true after the transaction commits.
		/// The list is serialized before any lookup or loading takes place.
		/// </summary>
		private static bool SaveData_IntoFamily(Autodesk.Revit.DB.Document doc, List<TFSKData> fskDataList)
		{
			if (fskDataList == null || fskDataList.Count == 0)
			{
				return false;
			}
			string text = ConvertData_2XML(fskDataList);
			Autodesk.Revit.DB.FilteredElementCollector filteredElementCollector = new Autodesk.Revit.DB.FilteredElementCollector(doc);
			Autodesk.Revit.DB.FamilySymbol familySymbol = filteredElementCollector.OfClass(typeof(Autodesk.Revit.DB.FamilySymbol)).Cast<Autodesk.Revit.DB.FamilySymbol>().FirstOrDefault((Autodesk.Revit.DB.FamilySymbol x) => x.Name == "GS_Register");
			// When the type is missing, the user is asked first; families, the load
			// classification, schedules and the parameter mapping are loaded only after OK, and
			// the type is then looked up again.
			if (familySymbol == null)
			{
				DialogResult dialogResult = MessageBox.Show("Загрузить семейства, параметры и спецификации, необходимые для работы плагина?", "", MessageBoxButtons.OKCancel);
				if (dialogResult == DialogResult.Cancel)
				{
					return false;
				}
				SettingProject.CheckLoad_Families(doc, false);
				SettingProject.CheckCreate_ClassifNagr(doc);
				SettingProject.CheckLoad_Specifs_GSParams(doc, 0);
				CParamsMap.parmap.ReadMapping(doc);
				familySymbol = new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.FamilySymbol)).Cast<Autodesk.Revit.DB.FamilySymbol>().FirstOrDefault((Autodesk.Revit.DB.FamilySymbol x) => x.Name == "GS_Register");
			}
			if (Helper.CSetGetParams.GetParam(familySymbol, "Register Сonfiguration", out var pp))
			{
				// Changing a parameter needs a Revit transaction, named here with the hash of a
				// new GUID. The finally block disposes it even if Start, Set or Commit throws.
				Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, Guid.NewGuid().GetHashCode().ToString());
				try
				{
					transaction.Start();
					pp.Set(text);
					transaction.Commit();
				}
				finally
				{
					if (transaction != null)
					{
						transaction.Dispose();
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rewrites the stored settings from the current session values while keeping the element
		/// tree already stored in the register. Loading overwrites the static settings, so each one
		/// is copied to a local first and put back afterwards, and the tree returned by the load is
		/// then saved with them.
		/// </summary>
		public static void SaveDataParams_IntoFamily(Autodesk.Revit.DB.Document doc)
		{
			string paramAuto = FSKParams.paramAuto;
			string paramTipCab = ParamsForCalc.paramTipCab;
			int floorsQty = ParamsForCalc.floorsQty;
			int liftsQty = ParamsForCalc.liftsQty;
			double padenNaprStojakProc = ParamsForCalc.padenNaprStojakProc;
			double padenNaprKvartirProc = ParamsForCalc.padenNaprKvartirProc;
			double zapasKorobka = CProvUdlin.ZapasKorobka;
			double zapasPanel = CProvUdlin.ZapasPanel;
			double zapasOkonech = CProvUdlin.ZapasOkonech;
			double zapasTotalLength = CProvUdlin.ZapasTotalLength;
			int lightManual = ParamsForCalc.lightManual;
			string sechLight = ParamsForCalc.sechLight;
			string sechRozet = ParamsForCalc.sechRozet;
			string sechPlita = ParamsForCalc.sechPlita;
			string cabTipMOPs = ParamsForCalc.cabTipMOPs;
			string cabTipKvart = ParamsForCalc.cabTipKvart;
			string cabSechMOPs = ParamsForCalc.cabSechMOPs;
			string defUnit = FSKParams.defUnit;
			int defCosFI_kvSchitCB = FSKParams.defCosFI_kvSchitCB;
			double defCosFI_kvSchit = FSKParams.defCosFI_kvSchit;
			double defCosFI_osvMOP = FSKParams.defCosFI_osvMOP;
			double defCosFI_lift = FSKParams.defCosFI_lift;
			string proizvZaschUstrRP_AB = FSKParams.proizvZaschUstrRP_AB;
			string proizvZaschUstrRP_BH = FSKParams.proizvZaschUstrRP_BH;
			string proizvZaschUstrRP_DIF = FSKParams.proizvZaschUstrRP_DIF;
			string proizvZaschUstrRP_UZO = FSKParams.proizvZaschUstrRP_UZO;
			string proizvZaschUstr_AB = FSKParams.proizvZaschUstr_AB;
			string proizvZaschUstr_BH = FSKParams.proizvZaschUstr_BH;
			string proizvZaschUstr_DIF = FSKParams.proizvZaschUstr_DIF;
			string proizvZaschUstr_UZO = FSKParams.proizvZaschUstr_UZO;
			string tipZUvvod = FSKParams.TipZUvvod;
			string pUE_Gost = FSKParams.PUE_Gost;
			string savedOrder = CPSForma.CRPorderAndReserv.savedOrder;
			(List<(string, string)> item, List<MyELSE> listMyELSE) = LoadDataAll_FromRegister(doc);
			FSKParams.paramAuto = paramAuto;
			ParamsForCalc.paramTipCab = paramTipCab;
			ParamsForCalc.floorsQty = floorsQty;
			ParamsForCalc.liftsQty = liftsQty;
			ParamsForCalc.padenNaprStojakProc = padenNaprStojakProc;
			ParamsForCalc.padenNaprKvartirProc = padenNaprKvartirProc;
			CProvUdlin.ZapasKorobka = zapasKorobka;
			CProvUdlin.ZapasPanel = zapasPanel;
			CProvUdlin.ZapasOkonech = zapasOkonech;
			CProvUdlin.ZapasTotalLength = zapasTotalLength;
			ParamsForCalc.lightManual = lightManual;
			ParamsForCalc.sechLight = sechLight;
			ParamsForCalc.sechRozet = sechRozet;
			ParamsForCalc.sechPlita = sechPlita;
			ParamsForCalc.cabTipMOPs = cabTipMOPs;
			ParamsForCalc.cabTipKvart = cabTipKvart;
			ParamsForCalc.cabSechMOPs = cabSechMOPs;
			FSKParams.proizvZaschUstrRP_AB = proizvZaschUstrRP_AB;
			FSKParams.proizvZaschUstrRP_BH = proizvZaschUstrRP_BH;
			FSKParams.proizvZaschUstrRP_DIF = proizvZaschUstrRP_DIF;
			FSKParams.proizvZaschUstrRP_UZO = proizvZaschUstrRP_UZO;
			FSKParams.proizvZaschUstr_AB = proizvZaschUstr_AB;
			FSKParams.proizvZaschUstr_BH = proizvZaschUstr_BH;
			FSKParams.proizvZaschUstr_DIF = proizvZaschUstr_DIF;
			FSKParams.proizvZaschUstr_UZO = proizvZaschUstr_UZO;
			FSKParams.TipZUvvod = tipZUvvod;
			FSKParams.PUE_Gost = pUE_Gost;
			CPSForma.CRPorderAndReserv.savedOrder = savedOrder;
			FSKParams.defUnit = defUnit;
			FSKParams.defCosFI_kvSchitCB = defCosFI_kvSchitCB;
			FSKParams.defCosFI_kvSchit = defCosFI_kvSchit;
			FSKParams.defCosFI_osvMOP = defCosFI_osvMOP;
			FSKParams.defCosFI_lift = defCosFI_lift;
			// The SP sign flags and the defCosFI_*1 values are not in the snapshot, so they keep
			// what the load just set. As a result, the signs written for cf, cfmop and cflift
			// follow the stored flags.
			SaveDataAll_IntoFamily(doc, listMyELSE);
		}

		/// <summary>
		/// Builds the write-side tree: first a "params" node holding every setting under a short
		/// key, then one root node per listMyELSE entry, with descendants mirrored through
		/// MyELSE.nexts. Only roots go into the list; descendants hang off their parents' nexts.
		/// Numbers use ToString() with no format provider, so they follow the current culture.
		/// </summary>
		public static void SaveDataAll_IntoFamily(Autodesk.Revit.DB.Document doc, List<MyELSE> listMyELSE)
		{
			TFSKData tFSKData = new TFSKData();
			// Each key here must match the one LoadDataAll_FromRegister searches for; a renamed
			// key is not found on load, and the setting then keeps its previous value or takes a
			// default.
			tFSKData.fskParams.Add(("ap", FSKParams.paramAuto));
			tFSKData.fskParams.Add(("tipc", ParamsForCalc.paramTipCab));
			tFSKData.fskParams.Add(("fq", ParamsForCalc.floorsQty.ToString()));
			tFSKData.fskParams.Add(("lifts", ParamsForCalc.liftsQty.ToString()));
			tFSKData.fskParams.Add(("pus", ParamsForCalc.padenNaprStojakProc.ToString()));
			tFSKData.fskParams.Add(("puk", ParamsForCalc.padenNaprKvartirProc.ToString()));
			tFSKData.fskParams.Add(("zapk", CProvUdlin.ZapasKorobka.ToString()));
			tFSKData.fskParams.Add(("zapp", CProvUdlin.ZapasPanel.ToString()));
			tFSKData.fskParams.Add(("zapo", CProvUdlin.ZapasOkonech.ToString()));
			tFSKData.fskParams.Add(("zapl", CProvUdlin.ZapasTotalLength.ToString()));
			tFSKData.fskParams.Add(("mp", ParamsForCalc.lightManual.ToString()));
			tFSKData.fskParams.Add(("sl", ParamsForCalc.sechLight));
			tFSKData.fskParams.Add(("sr", ParamsForCalc.sechRozet));
			tFSKData.fskParams.Add(("sp", ParamsForCalc.sechPlita));
			tFSKData.fskParams.Add(("tmop", ParamsForCalc.cabTipMOPs));
			tFSKData.fskParams.Add(("tkvart", ParamsForCalc.cabTipKvart));
			tFSKData.fskParams.Add(("smop", ParamsForCalc.cabSechMOPs));
			tFSKData.fskParams.Add(("un", FSKParams.defUnit));
			// "0.##" keeps at most two decimals, so 0.955 is stored as "0.96" and 1.0 as "1". An SP
			// flag of "1" is stored as the sign: the value is negated, as the loader reads it.
			tFSKData.fskParams.Add(("cf", ((FSKParams.defCosFI_kvSchitSP == "1" ? -1 : 1) * FSKParams.defCosFI_kvSchit).ToString("0.##")));
			tFSKData.fskParams.Add(("cf1", FSKParams.defCosFI_kvSchitCB.ToString()));
			tFSKData.fskParams.Add(("cfmop", ((FSKParams.defCosFI_osvMOPSP == "1" ? -1 : 1) * FSKParams.defCosFI_osvMOP).ToString("0.##")));
			tFSKData.fskParams.Add(("cflift", ((FSKParams.defCosFI_liftSP == "1" ? -1 : 1) * FSKParams.defCosFI_lift).ToString("0.##")));
			tFSKData.fskParams.Add(("prZU", FSKParams.proizvZaschUstrRP_AB));
			tFSKData.fskParams.Add(("prZU2", FSKParams.proizvZaschUstrRP_BH));
			tFSKData.fskParams.Add(("prZU3", FSKParams.proizvZaschUstrRP_DIF));
			tFSKData.fskParams.Add(("pruzorp", FSKParams.proizvZaschUstrRP_UZO));
			tFSKData.fskParams.Add(("prZUa", FSKParams.proizvZaschUstr_AB));
			tFSKData.fskParams.Add(("prZU2a", FSKParams.proizvZaschUstr_BH));
			tFSKData.fskParams.Add(("prZU3a", FSKParams.proizvZaschUstr_DIF));
			tFSKData.fskParams.Add(("pruzo", FSKParams.proizvZaschUstr_UZO));
			tFSKData.fskParams.Add(("zuvv", FSKParams.TipZUvvod));
			tFSKData.fskParams.Add(("pue", FSKParams.PUE_Gost));
			tFSKData.fskParams.Add(("rps", CPSForma.CRPorderAndReserv.savedOrder));
			tFSKData.dataTip = "params";
			List<TFSKData> list = new List<TFSKData>
			{
				tFSKData
			};
			// Null means settings only; an empty list also writes only the params node.
			if (listMyELSE != null)
			{
				foreach (MyELSE listMyELSE2 in listMyELSE)
				{
					// Each node carries Name, Id (ModelId_int) and tip, the three attributes
					// ConvertXML_2MyELSE parses back.
					TFSKData tFSKData2 = new TFSKData();
					tFSKData2.fskParams.Add(("Name", listMyELSE2.Name));
					tFSKData2.fskParams.Add(("Id", listMyELSE2.ModelId_int.ToString()));
					tFSKData2.fskParams.Add(("tip", listMyELSE2.tip.ToString()));
					tFSKData2.myELSE = listMyELSE2;
					List<TFSKData> list2 = new List<TFSKData>();
					// Direct children are created here with prev pointing to the root; list2 then
					// serves as a breadth-first queue for deeper levels.
					foreach (MyELSE next in listMyELSE2.nexts)
					{
						TFSKData tFSKData3 = new TFSKData();
						tFSKData3.prev = tFSKData2;
						tFSKData3.fskParams.Add(("Name", next.Name));
						tFSKData3.fskParams.Add(("Id", next.ModelId_int.ToString()));
						tFSKData3.fskParams.Add(("tip", next.tip.ToString()));
						tFSKData3.myELSE = next;
						list2.Add(tFSKData3);
						tFSKData2.nexts.Add(tFSKData3);
					}
					list.Add(tFSKData2);
					int num = 0;
					// The queue grows while it is read: each dequeued node gets one child per
					// entry in its source's nexts, and those children go to the end. Example: R ->
					// A -> B: list2 starts as [A], visiting A adds B, and B then adds nothing. The
					// MyELSE links must form a tree, because a cycle would keep the queue growing.
					while (list2.Count > num)
					{
						TFSKData tFSKData4 = list2[num];
						num++;
						foreach (MyELSE next2 in tFSKData4.myELSE.nexts)
						{
							TFSKData tFSKData5 = new TFSKData();
							tFSKData5.prev = tFSKData4;
							tFSKData5.fskParams.Add(("Name", next2.Name));
							tFSKData5.fskParams.Add(("Id", next2.ModelId_int.ToString()));
							tFSKData5.fskParams.Add(("tip", next2.tip.ToString()));
							tFSKData5.myELSE = next2;
							tFSKData4.nexts.Add(tFSKData5);
						}
						list2.AddRange(tFSKData4.nexts);
					}
				}
			}
			SaveData_IntoFamily(doc, list);
		}

		/// <summary>
		/// Reads the stored XML, applies every known key to the static settings, and returns the
		/// raw key/value pairs with the root MyELSE elements. It returns (null, null) when the user
		/// cancels or GetParam finds no parameter, and an empty list with a null tree when the type
		/// had to be loaded or the stored string is empty.
		/// </summary>
		public static (List<(string, string)> item, List<MyELSE> listMyELSE) LoadDataAll_FromRegister(Autodesk.Revit.DB.Document doc)
		{
			(List<(string, string)> item, List<MyELSE> listMyELSE) result = (item: null, listMyELSE: null);
			Autodesk.Revit.DB.FilteredElementCollector filteredElementCollector = new Autodesk.Revit.DB.FilteredElementCollector(doc);
			Autodesk.Revit.DB.FamilySymbol familySymbol = filteredElementCollector.OfClass(typeof(Autodesk.Revit.DB.FamilySymbol)).Cast<Autodesk.Revit.DB.FamilySymbol>().FirstOrDefault((Autodesk.Revit.DB.FamilySymbol x) => x.Name == "GS_Register");
			if (familySymbol == null)
			{
				DialogResult dialogResult = MessageBox.Show("Загрузить семейства, параметры и спецификации, необходимые для работы плагина?", "", MessageBoxButtons.OKCancel);
				if (dialogResult == DialogResult.Cancel)
				{
					return result;
				}
				SettingProject.CheckLoad_Families(doc, false);
				SettingProject.CheckCreate_ClassifNagr(doc);
				SettingProject.CheckLoad_Specifs_GSParams(doc, 0);
				// After the families are loaded no stored data exists, so the manufacturer fields
				// are cleared and TipZUvvod gets "АВ". The method returns without looking the type
				// up again.
				FSKParams.proizvZaschUstrRP_AB = "";
				FSKParams.proizvZaschUstrRP_BH = "";
				FSKParams.proizvZaschUstrRP_DIF = "";
				FSKParams.proizvZaschUstrRP_UZO = "";
				FSKParams.proizvZaschUstr_AB = "";
				FSKParams.proizvZaschUstr_BH = "";
				FSKParams.proizvZaschUstr_DIF = "";
				FSKParams.proizvZaschUstr_UZO = "";
				FSKParams.TipZUvvod = "АВ";
				return (item: new List<(string, string)>(), listMyELSE: null);
			}
			string xmlfromparam = "";
			if (Helper.CSetGetParams.GetParam(familySymbol, "Register Сonfiguration", out var pp))
			{
				xmlfromparam = pp.AsString();
			}
			else
			{
				return result;
			}
			// An empty parameter means nothing has been saved yet, and the settings are left as
			// they are.
			if (xmlfromparam == "")
			{
				return (item: new List<(string, string)>(), listMyELSE: null);
			}
			// FindIndex returns the first pair with a key, so if several params elements were
			// stored, the first one wins. An absent key leaves its setting unchanged unless a
			// default is assigned below.
			result = ConvertXML_2MyELSE(doc, xmlfromparam);
			int num = result.item.FindIndex(x => x.Item1 == "ap");
			if (num > -1)
			{
				FSKParams.paramAuto = result.item[num].Item2;
			}
			num = result.item.FindIndex(x => x.Item1 == "tipc");
			if (num > -1)
			{
				ParamsForCalc.paramTipCab = result.item[num].Item2;
			}
			num = result.item.FindIndex(x => x.Item1 == "fq");
			if (num > -1)
			{
				// int.Parse throws on a non-integer value, which stops the rest of the load.
				ParamsForCalc.floorsQty = int.Parse(result.item[num].Item2);
			}
			num = result.item.FindIndex(x => x.Item1 == "lifts");
			if (num > -1)
			{
				ParamsForCalc.liftsQty = int.Parse(result.item[num].Item2);
			}
			num = result.item.FindIndex(x => x.Item1 == "pus");
			if (num > -1)
			{
				ParamsForCalc.padenNaprStojakProc = result.item[num].Item2.My_St2D();
			}
			num = result.item.FindIndex(x => x.Item1 == "puk");
			if (num > -1)
			{
				ParamsForCalc.padenNaprKvartirProc = result.item[num].Item2.My_St2D();
			}
			num = result.item.FindIndex(x => x.Item1 == "zapk");
			if (num > -1)
			{
				CProvUdlin.ZapasKorobka = result.item[num].Item2.My_St2D();
			}
			num = result.item.FindIndex(x => x.Item1 == "zapp");
			if (num > -1)
			{
				CProvUdlin.ZapasPanel = result.item[num].Item2.My_St2D();
			}
			num = result.item.FindIndex(x => x.Item1 == "zapo");
			if (num > -1)
			{
				CProvUdlin.ZapasOkonech = result.item[num].Item2.My_St2D();
			}
			num = result.item.FindIndex(x => x.Item1 == "zapl");
			if (num > -1)
			{
				CProvUdlin.ZapasTotalLength = result.item[num].Item2.My_St2D();
			}
			num = result.item.FindIndex(x => x.Item1 == "mp");
			if (num > -1)
			{
				ParamsForCalc.lightManual = int.Parse(result.item[num].Item2);
			}
			num = result.item.FindIndex(x => x.Item1 == "sl");
			if (num > -1)
			{
				ParamsForCalc.sechLight = result.item[num].Item2;
			}
			num = result.item.FindIndex(x => x.Item1 == "sr");
			if (num > -1)
			{
				ParamsForCalc.sechRozet = result.item[num].Item2;
			}
			num = result.item.FindIndex(x => x.Item1 == "sp");
			if (num > -1)
			{
				ParamsForCalc.sechPlita = result.item[num].Item2;
			}
			num = result.item.FindIndex(x => x.Item1 == "tmop");
			if (num > -1)
			{
				ParamsForCalc.cabTipMOPs = result.item[num].Item2;
			}
			num = result.item.FindIndex(x => x.Item1 == "tkvart");
			if (num > -1)
			{
				ParamsForCalc.cabTipKvart = result.item[num].Item2;
			}
			num = result.item.FindIndex(x => x.Item1 == "smop");
			if (num > -1)
			{
				ParamsForCalc.cabSechMOPs = result.item[num].Item2;
			}
			// Unlike most keys, a missing "un" does not leave the setting as it was: the unit is
			// reset to "кВт".
			num = result.item.FindIndex(x => x.Item1 == "un");
			if (num > -1)
			{
				FSKParams.defUnit = result.item[num].Item2;
			}
			else
			{
				FSKParams.defUnit = "кВт";
			}
			// For each manufacturer key, an absent key keeps the current value. An empty result,
			// whether stored or kept, becomes "ABB".
			num = result.item.FindIndex(x => x.Item1 == "prZU");
			if (num > -1)
			{
				FSKParams.proizvZaschUstrRP_AB = result.item[num].Item2;
			}
			if (FSKParams.proizvZaschUstrRP_AB == "")
			{
				FSKParams.proizvZaschUstrRP_AB = "ABB";
			}
			num = result.item.FindIndex(x => x.Item1 == "prZU2");
			if (num > -1)
			{
				FSKParams.proizvZaschUstrRP_BH = result.item[num].Item2;
			}
			if (FSKParams.proizvZaschUstrRP_BH == "")
			{
				FSKParams.proizvZaschUstrRP_BH = "ABB";
			}
			num = result.item.FindIndex(x => x.Item1 == "prZU3");
			if (num > -1)
			{
				FSKParams.proizvZaschUstrRP_DIF = result.item[num].Item2;
			}
			if (FSKParams.proizvZaschUstrRP_DIF == "")
			{
				FSKParams.proizvZaschUstrRP_DIF = "ABB";
			}
			num = result.item.FindIndex(x => x.Item1 == "pruzorp");
			if (num > -1)
			{
				FSKParams.proizvZaschUstrRP_UZO = result.item[num].Item2;
			}
			if (FSKParams.proizvZaschUstrRP_UZO == "")
			{
				FSKParams.proizvZaschUstrRP_UZO = "ABB";
			}
			num = result.item.FindIndex(x => x.Item1 == "prZUa");
			if (num > -1)
			{
				FSKParams.proizvZaschUstr_AB = result.item[num].Item2;
			}
			if (FSKParams.proizvZaschUstr_AB == "")
			{
				FSKParams.proizvZaschUstr_AB = "ABB";
			}
			num = result.item.FindIndex(x => x.Item1 == "prZU2a");
			if (num > -1)
			{
				FSKParams.proizvZaschUstr_BH = result.item[num].Item2;
			}
			if (FSKParams.proizvZaschUstr_BH == "")
			{
				FSKParams.proizvZaschUstr_BH = "ABB";
			}
			num = result.item.FindIndex(x => x.Item1 == "prZU3a");
			if (num > -1)
			{
				FSKParams.proizvZaschUstr_DIF = result.item[num].Item2;
			}
			if (FSKParams.proizvZaschUstr_DIF == "")
			{
				FSKParams.proizvZaschUstr_DIF = "ABB";
			}
			num = result.item.FindIndex(x => x.Item1 == "pruzo");
			if (num > -1)
			{
				FSKParams.proizvZaschUstr_UZO = result.item[num].Item2;
			}
			if (FSKParams.proizvZaschUstr_UZO == "")
			{
				FSKParams.proizvZaschUstr_UZO = "ABB";
			}
			num = result.item.FindIndex(x => x.Item1 == "zuvv");
			if (num > -1)
			{
				FSKParams.TipZUvvod = result.item[num].Item2;
			}
			// Same rule as the manufacturer fields, with "АВ" as the fallback.
			if (FSKParams.TipZUvvod == "")
			{
				FSKParams.TipZUvvod = "АВ";
			}
			num = result.item.FindIndex(x => x.Item1 == "pue");
			if (num > -1)
			{
				FSKParams.PUE_Gost = result.item[num].Item2;
			}
			num = result.item.FindIndex(x => x.Item1 == "rps");
			// "rps" is always assigned, and a missing key clears the saved order.
			CPSForma.CRPorderAndReserv.savedOrder = ((num > -1) ? result.item[num].Item2 : "");
			// A negative stored value encodes the SP flag. "-0.9" gives defCosFI_kvSchit 0.9 and
			// SP "1", leaving defCosFI_kvSchit1 untouched, while "0.9" gives SP "0" and copies 0.9
			// into defCosFI_kvSchit1. Without "cf", cf1 is not read either, and SP "1", 1.0 and
			// 0.98 apply.
			num = result.item.FindIndex(x => x.Item1 == "cf");
			if (num > -1)
			{
				int cf1Index = result.item.FindIndex(x => x.Item1 == "cf1");
				if (cf1Index != -1)
				{
					FSKParams.defCosFI_kvSchitCB = int.Parse(result.item[cf1Index].Item2);
				}
				FSKParams.defCosFI_kvSchit = result.item[num].Item2.My_St2D();
				if (FSKParams.defCosFI_kvSchit < 0.0)
				{
					FSKParams.defCosFI_kvSchit = 0.0 - FSKParams.defCosFI_kvSchit;
					FSKParams.defCosFI_kvSchitSP = "1";
				}
				else
				{
					FSKParams.defCosFI_kvSchitSP = "0";
					FSKParams.defCosFI_kvSchit1 = FSKParams.defCosFI_kvSchit;
				}
			}
			else
			{
				FSKParams.defCosFI_kvSchitSP = "1";
				FSKParams.defCosFI_kvSchit = 1.0;
				FSKParams.defCosFI_kvSchit1 = 0.98;
			}
			// Same encoding as cf, but a negative value also sets defCosFI_osvMOP1 to 0.95. "-0.9"
			// gives 0.9, SP "1" and 0.95, while "0.9" gives SP "0" and osvMOP1 0.9. A stored 0
			// counts as non-negative.
			num = result.item.FindIndex(x => x.Item1 == "cfmop");
			if (num > -1)
			{
				FSKParams.defCosFI_osvMOP = result.item[num].Item2.My_St2D();
				if (FSKParams.defCosFI_osvMOP < 0.0)
				{
					FSKParams.defCosFI_osvMOP = 0.0 - FSKParams.defCosFI_osvMOP;
					FSKParams.defCosFI_osvMOPSP = "1";
					FSKParams.defCosFI_osvMOP1 = 0.95;
				}
				else
				{
					FSKParams.defCosFI_osvMOPSP = "0";
					FSKParams.defCosFI_osvMOP1 = FSKParams.defCosFI_osvMOP;
				}
			}
			else
			{
				FSKParams.defCosFI_osvMOPSP = "1";
				FSKParams.defCosFI_osvMOP1 = 0.95;
				FSKParams.defCosFI_osvMOP = 1.0;
			}
			// Same scheme as cfmop, with 0.65 as the second value for a negative or missing key.
			num = result.item.FindIndex(x => x.Item1 == "cflift");
			if (num > -1)
			{
				FSKParams.defCosFI_lift = result.item[num].Item2.My_St2D();
				if (FSKParams.defCosFI_lift < 0.0)
				{
					FSKParams.defCosFI_lift = 0.0 - FSKParams.defCosFI_lift;
					FSKParams.defCosFI_liftSP = "1";
					FSKParams.defCosFI_lift1 = 0.65;
				}
				else
				{
					FSKParams.defCosFI_liftSP = "0";
					FSKParams.defCosFI_lift1 = FSKParams.defCosFI_lift;
				}
			}
			else
			{
				FSKParams.defCosFI_liftSP = "1";
				FSKParams.defCosFI_lift1 = 0.65;
				FSKParams.defCosFI_lift = 1.0;
			}
			return result;
		}

		/// <summary>
		/// Parses the stored XML into the flat settings pairs and a MyELSE forest. LoadXml throws
		/// on malformed text. Root children named "params" contribute their attributes, every other
		/// root child becomes a root MyELSE, and nested elements become descendants linked through
		/// prev and nexts. Only the roots are returned in the list.
		/// </summary>
		public static (List<(string item1, string item2)> item, List<MyELSE> listMyELSE) ConvertXML_2MyELSE(Autodesk.Revit.DB.Document docRevit, string xmlfromparam)
		{
			List<(string item1, string item2)> item = new List<(string, string)>();
			List<MyELSE> list = new List<MyELSE>();
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(xmlfromparam);
			XmlElement documentElement = xmlDocument.DocumentElement;
			List<(MyELSE, List<XmlElement>)> list2 = new List<(MyELSE, List<XmlElement>)>();
			// Cast<XmlElement> needs every child node to be an element, so a text or comment node
			// would throw InvalidCastException.
			List<XmlElement> list3 = documentElement.ChildNodes.Cast<XmlElement>().ToList();
			foreach (XmlElement item2 in list3)
			{
				if (item2.Name == "params")
				{
					foreach (XmlAttribute attribute in item2.Attributes)
					{
						item.Add((attribute.Name, attribute.Value));
					}
					continue;
				}
				MyELSE myELSE = new MyELSE();
				myELSE.Name = item2.strAttr("Name");
				// Parse errors are swallowed: a bad tip or Id skips the rest of the block, leaving
				// later fields unset, but the element is still added. Id 0 skips the model lookup,
				// and the as cast leaves ModelFamInst null when the element is not a
				// FamilyInstance.
				try
				{
					myELSE.tip = int.Parse(item2.strAttr("tip"));
					myELSE.ModelId_int = int.Parse(item2.strAttr("Id"));
					if (myELSE.ModelId_int != 0)
					{
						myELSE.ModelFamInstId = new Autodesk.Revit.DB.ElementId(myELSE.ModelId_int);
						myELSE.ModelFamInst = docRevit.GetElement(myELSE.ModelFamInstId) as Autodesk.Revit.DB.FamilyInstance;
					}
				}
				catch
				{
				}
				list.Add(myELSE);
				if (item2.ChildNodes != null && item2.ChildNodes.Count > 0)
				{
					// Elements with children are queued together with their XML child elements for
					// the breadth-first pass.
					list2.Add((myELSE, item2.ChildNodes.Cast<XmlElement>().ToList()));
				}
			}
			// Taking from index 0 and appending at the end makes list2 a FIFO queue, so the tree
			// is rebuilt level by level, with siblings in XML order.
			while (list2.Count > 0)
			{
				var temp = list2[0];
				list2.RemoveAt(0);
				foreach (XmlElement item3 in temp.Item2)
				{
					MyELSE myELSE2 = new MyELSE();
					myELSE2.Name = item3.strAttr("Name");
					try
					{
						myELSE2.tip = int.Parse(item3.strAttr("tip"));
						myELSE2.ModelId_int = int.Parse(item3.strAttr("Id"));
						if (myELSE2.ModelId_int != 0)
						{
							myELSE2.ModelFamInstId = new Autodesk.Revit.DB.ElementId(myELSE2.ModelId_int);
							myELSE2.ModelFamInst = docRevit.GetElement(myELSE2.ModelFamInstId) as Autodesk.Revit.DB.FamilyInstance;
						}
						else
						{
							myELSE2.grName = myELSE2.Name;
						}
					}
					catch
					{
					}
					// prev must be set before the grName copy below, which reads it.
					myELSE2.prev = temp.Item1;
					temp.Item1.nexts.Add(myELSE2);
					// Only a tip 5 node keeps its own grName; any other node inherits its
					// parent's, overwriting what was set above. Example: parent "G1"; a tip 5
					// child with Id 0 and Name "G2" gets "G2", and its tip 3 child inherits "G2".
					if (myELSE2.tip != 5)
					{
						myELSE2.grName = myELSE2.prev.grName;
					}
					if (item3.ChildNodes != null && item3.ChildNodes.Count > 0)
					{
						list2.Add((myELSE2, item3.ChildNodes.Cast<XmlElement>().ToList()));
					}
				}
			}
			return (item: item, listMyELSE: list);
		}

		/// <summary>
		/// Turns a TreeView subtree into XElements recursively, naming each element by its node
		/// text. A node with exactly one descendant becomes a text element holding that child's
		/// text, and any other node recurses, so a childless node becomes an empty element.
		/// Example: a &gt; b &gt; c gives &lt;a&gt;&lt;b&gt;c&lt;/b&gt;&lt;/a&gt;. Node texts must
		/// be valid XML names, or the XName conversion throws.
		/// </summary>
		private static List<XElement> CreateXmlElement(TreeNodeCollection treeViewNodes)
		{
			List<XElement> list = new List<XElement>();
			foreach (TreeNode treeViewNode in treeViewNodes)
			{
				XElement xElement = new XElement(treeViewNode.Text);
				if (treeViewNode.GetNodeCount(includeSubTrees: true) == 1)
				{
					xElement.Value = treeViewNode.Nodes[0].Text;
				}
				else
				{
					xElement.Add(CreateXmlElement(treeViewNode.Nodes));
				}
				list.Add(xElement);
			}
			return list;
		}
	}
}
