/*
 * MyELSE wraps either a Revit family instance or one of its electrical circuits into a single
 * record, copying identity, geometry, level, electrical values and classification from parameters.
 * MyElse is the shared filling routine for the FamilyInstance and document/id constructors, while
 * the ElectricalSystem constructor builds a load entry whose prev is the element it came from.
 * Static predicates classify elements by category, panel parameter and family-name substrings.
 * Instance methods collect cable trays around this element and run a breadth-first walk over
 * FSKCableTray links to build a tray route to a target panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace TaldeNix
{
    //•	элемент
    public class MyELSE
    {
        #region
        /// <summary>
        /// Integer form of the instance id; it is set only in MyElse, so circuit-based and empty
        /// objects keep 0.
        /// </summary>
        public int ModelId_int { get; set; }
        public string Name { get; set; }

        public bool filtrOK;
        public int idOrig = 0; //элементы новых тао строятся на базе оригинального.. в основной они могут иметь 0
        public int meTip = 0; //0-элемент 1-нагрузки
        /// <summary>
        /// MyElse fills this with every electrical system the instance's MEP model reports;
        /// electricalSystem is then chosen from this list.
        /// </summary>
        public List<ElectricalSystem> elSystems = new List<ElectricalSystem>(); //хотя допускаю ошибку построения нагрузок - исключительно для отладки.
        /// <summary>
        /// For a family instance, this is the first listed system not based on the instance itself,
        /// or null. For the circuit constructor, it is the circuit passed in.
        /// </summary>
        public ElectricalSystem electricalSystem;
        /// <summary>
        /// Falls back to the literal placeholder when the fskID parameter is not found or its
        /// string value is null.
        /// </summary>
        public string FSK_ID_obozn;        //построитель->обозначение
        public FamilyInstance ModelFamInst;
        public int tip = 0; // или тип
        public static class ELE_TYPE { public const int YZEL = 0; public const int GroupGS = 1; }
        /// <summary>
        /// Holds the family instance id in MyElse but the circuit's own id in the ElectricalSystem
        /// constructor, so it need not point at a FamilyInstance.
        /// </summary>
        public ElementId ModelFamInstId;

        public ElementId ShemaRoomId;
        public ElementId ShemaRoomWireId;

        public string famName;
        public string symbName;
        public Transform tf;
        public XYZ origPoint;
        public FSKCableTray myCableTray;

        public List<MyELSE> nexts = new List<MyELSE>();
        public List<MyELSE> nexts_c = new List<MyELSE>();
        public List<MyELSE> panelGroups = new List<MyELSE>();
        /// <summary>
        /// In the circuit constructor, this is the element the circuit was built from.
        /// </summary>
        public MyELSE prev;

        public System.Windows.Forms.TreeNode treeNode;
        public System.Windows.Forms.TreeNode treeNodeParent;
        //теперь то что связно с нагрузками
        public string CircuitNumber; //номер цепи из электрической системы
        public MyELSE group4Elem;//правда если все виды базируются на одной системе - то эта бессмысленно 
        public string grName;
        public string TraceName = null;

        public string CableType; //тип прокладки elect
        public string SechTypeDisplay; //просто тип провода или число*тип
        public double powerUstW;
        public double powerUstManual_W;//задана вручную через параметр gs_Мощность установленная
        public double powerRasch_kW;//электрик
        public double powerRaschProvod_kW;
        public double padenNaprRaschProvod; //ипп в процентах!!
        public double cosFI;
        public double coefSprosa; //electric

        public int nCabLinQty;//electric
        public int nFazQty;//electric
        public int nPolusQty;//electric
        public int nFazNumber;//гш число (realy)
        public string sGSPolusQty;//количество полюсов
        public int nomLevFromTop; // номер кабеля в лотке начиная сверху
        public int nomLevFromBottom; // номер кабеля в лотке начиная снизу
        public string classifNagrNoPrefix;//classif  без префикса gs. нагрузки
        public string LineName;//имя линии (кабеля или провода), например ЛАЙН1
        //gs_Стояк
        public FormData.RP.PSStoyak inputStoyak; //если есть вход. стояк - то ссылка будет тут, нужно для построения рез. шинки - или просто информация
        //відмітка рівня -и связность
        public ElementId LevelId;
        public Level level;
        public string LevelNameInRevit;  //GSЭтаж       
        public string LevelNameInForm;
        /// <summary>
        /// Takes the level elevation when the instance has a resolvable Level, else the Z of its
        /// location point; Zpos_m is derived from it at both places.
        /// </summary>
        public double LevelElev_f; //в футах
        public XYZ locationXYZ;
        public double Zpos_m; //в метрах лучше..
        public double lenProv2DownElem;
        public double Lmax;
        public string ProvodTip;
        public string ProvodSech;
        public double napryazhenieV;

        /// <summary>
        /// Holds the integer GS_Резерв value, or the count of '#'-separated pieces when that
        /// parameter is text; it stays 0 when the parameter is missing.
        /// </summary>
        public int nReserv;
        public string sReserv;


        //для учета групповой
        public double prevProvPower_kW;//суммарная подключенная мощность до этой нагрузки

        public List<ElementId> prevProvsIds;//идшники

        public List<(MyELSE, List<FamilyInstance>)> nexts2 = new List<(MyELSE, List<FamilyInstance>)>();
        public (MyELSE, List<FamilyInstance>) prev2;

        public List<(MyELSE, List<FamilyInstance>)> nexts_all = new List<(MyELSE, List<FamilyInstance>)>(); //nexts+nexts2 -для некоторых построений

        public bool isBase = false;
        public bool isProvPower = false;//признак наличия групповой нагрузки для готового варианта

        #endregion

        public MyELSE() { }
        public MyELSE(FamilyInstance fin)
        {
            // Delegates to MyElse; a null instance leaves every field at its initializer value.
            MyElse(fin);

        }
        //ИМ
        public MyELSE(ElectricalSystem ess, MyELSE me_fin)
        {
            // Marks the entry as circuit-based; phases, poles, voltage, power factor and runs come
            // from the circuit rather than from parameters of me_fin.
            meTip = 1;
            nexts = new List<MyELSE>();

            electricalSystem = ess;
            Name = ess.Name;
            prev = me_fin;
            nFazQty = ess.HotConductorsNumber;
            nPolusQty = ess.PolesNumber;
            // The circuit voltage is divided by PSParams.ValOnVolt before being stored.
            napryazhenieV = ess.Voltage / PSParams.ValOnVolt;
            cosFI = ess.PowerFactor;
            nCabLinQty = ess.RunsNumber;
            CircuitNumber = ess.CircuitNumber;
            ModelFamInstId = ess.Id;
            // The classification is read from the instance that me_fin wraps, so me_fin must have
            // been built from a FamilyInstance. The first non-empty value among the matching
            // parameters wins.
            IList<Parameter> pars = me_fin.ModelFamInst.GetParameters(FSKParams.LookupParams.gsClassifNagr);
            string sloadclassif = "";
            foreach (Parameter pc in pars)
            {
                sloadclassif = pc.AsValueString();
                if (sloadclassif != "")
                    break;
            }
            // With no non-empty value, the category decides: lighting fixtures first, then
            // electrical fixtures, otherwise the generic default string.
            if (sloadclassif == "")
            {
                if (me_fin.ModelFamInst.is_element_of_category(BuiltInCategory.OST_LightingFixtures))
                {
                    sloadclassif = "Освещение";
                }
                else if (me_fin.ModelFamInst.is_element_of_category(BuiltInCategory.OST_ElectricalFixtures))
                {
                    sloadclassif = "Розетка однофазная";
                }
                else
                    sloadclassif = "Прочее";
            }

            // Removes every occurrence of GS_, so a value GS_X becomes X.
            classifNagrNoPrefix = sloadclassif.Replace("GS_", "");



            // Only an empty string is replaced by 1P; any other value read from the circuit is
            // kept as is.
            Helper.CSetGetParams.GetParamValue(ess, "GS_Количество полюсов", out sGSPolusQty);
            if (sGSPolusQty == "")
                sGSPolusQty = "1P";

        }
        public MyELSE(Document doc, ElementId eId)
        {
            // A null id, or an element that is missing, invalid or not a FamilyInstance, leaves
            // the object with default field values and meTip 0.
            if (eId == null)
                return;
            //получить элемент
            Element ss = doc.GetElement(eId);
            FamilyInstance fin;
            if (ss != null && ss.IsValidObject)
                if ((fin = ss as FamilyInstance) != null)
                    MyElse(fin);
        }
        /// <summary>
        /// Fields are filled in a fixed order: identity and geometry first, then electrical
        /// systems. The electricalSystem chosen there is passed to the GetELParams calls below, so
        /// the system lookup must stay before them.
        /// </summary>
        private void MyElse(FamilyInstance fin)
        {
            if (fin == null)
                return;
            var doc = fin.Document;
            meTip = 0;
            ModelFamInst = fin;
            ModelFamInstId = fin.Id;
            ModelId_int = ModelFamInstId.IntegerValue;
            #region
            FamilySymbol fs = ModelFamInst.Symbol;
            symbName = fs.Name;
            famName = fs.FamilyName;
            Name = symbName;
            tf = ModelFamInst.GetTransform();
            origPoint = tf.Origin;

            //for cable creation logic
            ElectricalSystemSet ElectSset = fin.MEPModel.ElectricalSystems;
            // ElectricalSystemSet is non-generic, so it is walked with a plain enumerator and each
            // item is cast to ElectricalSystem.
            if (ElectSset != null)
            {
                System.Collections.IEnumerator ie = ElectSset.GetEnumerator();
                while (ie.MoveNext())
                    elSystems.Add(ie.Current as ElectricalSystem);
            }

            // For a panel, circuits it feeds have the panel as BaseEquipment, so this picks a
            // system the instance belongs to but is not the base of. Find returns null when the
            // list is empty or every system is based on this instance.
            electricalSystem = elSystems.Find(x => x.BaseEquipment == null || x.BaseEquipment.Id != ModelFamInstId);

            //выборка из парамеров

            string fskIdObozn = null;
            // Success is reported through the return value; the string itself can still be null,
            // which the ?? below handles.
            if (Helper.CSetGetParams.GetParamReadOnlyToo(fin, FSKParams.LookupParams.fskID, out Parameter par))
                fskIdObozn = par.AsString();
            FSK_ID_obozn = fskIdObozn ?? "не определено";

            //classif нагрузки
            IList<Parameter> pars = fin.GetParameters(FSKParams.LookupParams.gsClassifNagr);
            string sloadclassif = "";
            foreach (Parameter pc in pars)
            {
                sloadclassif = pc.AsValueString();
                // Unlike the circuit constructor, the (нет) value is also skipped here. If every
                // value is empty or (нет), the last one read remains.
                if (sloadclassif != "" && sloadclassif != "(нет)")
                    break;
            }
            // The category fallback runs only for an empty string, so a remaining (нет) is kept as
            // the classification.
            if (sloadclassif == "")
            {
                if (fin.is_element_of_category(BuiltInCategory.OST_LightingFixtures))
                {
                    sloadclassif = "Освещение";
                }
                else if (fin.is_element_of_category(BuiltInCategory.OST_ElectricalFixtures))
                {
                    sloadclassif = "Розетка однофазная";
                }
                else
                    sloadclassif = "Прочее";
            }

            classifNagrNoPrefix = sloadclassif.Replace("GS_", "");


            powerUstW = GetELParams.GetUstPower(fin);
            napryazhenieV = GetELParams.GetU(fin, electricalSystem);
            cosFI = GetELParams.GetCosFi(fin, electricalSystem);
            coefSprosa = GetELParams.GetCoefSprosa(fin);

            nFazQty = GetELParams.GetFazQty(fin, electricalSystem);
            // Helper.parr is a field used as the out target, so each lookup through it overwrites
            // the previous parameter. The phase number defaults to 1 when gs_Фаза is not found.
            if (Helper.CSetGetParams.GetParamReadOnlyToo(ModelFamInst, FSKParams.LookupParams.gsNomerFazy, out Helper.parr)) //gs_Фаза
                nFazNumber = Helper.parr.AsInteger();
            else
                nFazNumber = 1;

            nCabLinQty = GetELParams.GetCabLinQty(fin, electricalSystem);

            // idOrig and LineName take whatever the helper writes, replacing the initializer value
            // of idOrig.
            Helper.CSetGetParams.GetParamValue(ModelFamInst, "GS_IdOrig", out idOrig);
            Helper.CSetGetParams.GetParamValue(ModelFamInst, FSKParams.LookupParams.fskLineName, out LineName);

            LevelId = fin.LevelId;
            // Level elevation takes priority; the location point's Z below is used only when no
            // Level was resolved.
            if (LevelId != null)
            {
                level = doc.GetElement(LevelId) as Level;
                if (level != null)
                {
                    LevelNameInRevit = level.Name;
                    LevelElev_f = level.Elevation;//в футах!
                    Zpos_m = LevelElev_f * GSmartConsts.ft2m;
                }
            }
            // Only point-based instances get locationXYZ; for others the cast yields null and
            // location and elevation from it are skipped.
            LocationPoint location = (fin.Location as LocationPoint);
            if (location != null)
            {
                locationXYZ = location.Point;
                if (level == null)
                {
                    LevelElev_f = locationXYZ.Z;//в футах!
                    Zpos_m = LevelElev_f * GSmartConsts.ft2m;
                }
                //важно до построения
            }

            // Integer storage is copied directly. String storage counts '#'-separated entries:
            // a#b#c gives 3 and a single value gives 1, while a null or empty string gives 0 and
            // is normalised to an empty string. Other storage types leave nReserv unchanged.
            if (Helper.CSetGetParams.GetParam(ModelFamInst, "GS_Резерв", out Helper.parr))
            {
                if (Helper.parr.StorageType == StorageType.Integer)
                    nReserv = Helper.parr.AsInteger();
                else if (Helper.parr.StorageType == StorageType.String)
                {
                    sReserv = Helper.parr.AsString();
                    if (sReserv != null && sReserv != "")
                    {
                        var ss = sReserv.Split('#');
                        nReserv = ss.Count();
                    }
                    else
                    {
                        nReserv = 0;
                        sReserv = "";
                    }
                }
            }

            // Resets nexts to a fresh empty list at the end of filling.
            nexts = new List<MyELSE>();
            #endregion
        }
        /// <summary>
        /// An element counts as a panel when it is a FamilyInstance exposing the panel
        /// circuit-number parameter, whatever its category.
        /// </summary>
        public static bool isPanel(Element ee)
        {
            //электрик
            FamilyInstance fi;
            if ((fi = ee as FamilyInstance) != null)
            {
                Parameter p = fi.get_Parameter(FSKLookupBuiltInParameter.PANELS_CIRCUIT_NUMBER);
                return (p != null);
            }
            else return false;
        }
        /// <summary>
        /// With includPanel true, a conduit fitting qualifies only if its family name lacks провод,
        /// and panels also qualify. With false, every conduit fitting qualifies and panels are not
        /// tested separately.
        /// </summary>
        public static bool isRoomElem(FamilyInstance fi, bool includPanel = true)
        {
            int catoid = fi.Category.Id.IntegerValue;
            bool isRoomE = catoid == fskBuiltInCategory.nOST_LightingFixtures || catoid == fskBuiltInCategory.nOST_ElectricalFixtures || catoid == fskBuiltInCategory.nOST_LightingDevices;
            if (includPanel)
                return isRoomE || (catoid == fskBuiltInCategory.nOST_ConduitFitting && !isProvod(fi)) || isPanel(fi);
            else
                return isRoomE || catoid == fskBuiltInCategory.nOST_ConduitFitting;
        }
        /// <summary>
        /// Case-sensitive substring test on the family name.
        /// </summary>
        public static bool isProvod(FamilyInstance fi)
        {
            string fname = fi.Symbol.FamilyName;
            return fname.Contains("провод");
        }
        /// <summary>
        /// Accepts lighting fixtures and devices, electrical fixtures and equipment, conduit
        /// fittings, mechanical equipment or any panel. With inclProvod false, families whose name
        /// contains провод are rejected before the category test.
        /// </summary>
        public static bool isFSKElem(Element ee, bool inclProvod = true)
        {
            //гшэ
            if (!(ee is FamilyInstance fi))
            {
                return false;
            }
            if (!inclProvod)
                if (fi.Symbol.FamilyName.Contains("провод"))
                    return false;
            int catoid = fi.Category.Id.IntegerValue;
            bool isfskel = catoid == fskBuiltInCategory.nOST_LightingFixtures || catoid == fskBuiltInCategory.nOST_LightingDevices
                || catoid == fskBuiltInCategory.nOST_ElectricalFixtures || catoid == fskBuiltInCategory.nOST_ElectricalEquipment || catoid == fskBuiltInCategory.nOST_ConduitFitting
                 || catoid == (int)BuiltInCategory.OST_MechanicalEquipment
                 || isPanel(fi);
            return isfskel;
        }
        /// <summary>
        /// Broader than isFSKElem3: this adds cable tray fittings, panels and the CableTray,
        /// Conduit and Duct classes, but not mechanical equipment. Null elements and elements
        /// without a category return false.
        /// </summary>
        public static bool isFSKElem2(Element ee)
        {//gsz
            if (ee == null)
                return false;
            if (ee.Category == null)
                return false;
            int catoid = ee.Category.Id.IntegerValue;
            bool isfskel = catoid == fskBuiltInCategory.nOST_LightingFixtures || catoid == fskBuiltInCategory.nOST_ElectricalFixtures
                || catoid == fskBuiltInCategory.nOST_LightingDevices
                || catoid == fskBuiltInCategory.nOST_ConduitFitting || catoid == fskBuiltInCategory.nOST_CableTrayFitting
                || catoid == fskBuiltInCategory.nOST_ElectricalEquipment
                || isPanel(ee) || ee is CableTray || ee is Conduit || ee is Duct;
            return isfskel;
        }
        /// <summary>
        /// Category-only test with no panel or curve-element checks; mechanical equipment is
        /// included here.
        /// </summary>
        public static bool isFSKElem3(Element ee)
        {//нагрузки гш
            if (ee == null)
                return false;
            if (ee.Category == null)
                return false;
            int catoid = ee.Category.Id.IntegerValue;
            bool isfskel = catoid == fskBuiltInCategory.nOST_LightingFixtures || catoid == fskBuiltInCategory.nOST_ElectricalFixtures
                || catoid == fskBuiltInCategory.nOST_LightingDevices
                || catoid == fskBuiltInCategory.nOST_ConduitFitting
                || catoid == fskBuiltInCategory.nOST_ElectricalEquipment
                || catoid == (int)BuiltInCategory.OST_MechanicalEquipment;
            return isfskel;
        }
        /// <summary>
        /// Reads the family name from the live instance when present; famName is consulted only
        /// when ModelFamInst is null.
        /// </summary>
        public bool isKorobka() //лучше взять просто имена которые содержат _Коробка_ - и привязать поиск на структурной части.
        {
            if ((ModelFamInst) != null)
            {
                if (ModelFamInst.Symbol.FamilyName.Contains("_Коробка_"))
                    return true;
            }
            else if (famName != null)
            {
                if (famName.Contains("_Коробка_"))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Requires the conduit fitting category first, then any listed substring in the family
        /// name. The match is case-sensitive, so both the capitalised and lower-case forms are
        /// listed, and takeSjim adds Сжим.
        /// </summary>
        public static bool isKorobka(FamilyInstance fi, bool takeSjim = false)
        {
            //тоже от имен
            if (fi == null) return false;
            List<string> names = new List<string> { "_Коробка_", "коробка" };
            if (takeSjim) names.Add("Сжим");
            if (!fi.is_element_of_category(BuiltInCategory.OST_ConduitFitting))
                return false;
            var ele = names.Find(y => fi.Symbol.FamilyName.Contains(y));
            return ele != null;
        }
        /// <summary>
        /// Same test as the static isKorobka, for any Element; elements that are not FamilyInstance
        /// return false.
        /// </summary>
        public static bool isKorobkaElem(Element ee, bool takeSjim = false)
        {
            //тоже от имен   
            if (!(ee is FamilyInstance fi))
                return false;
            List<string> names = new List<string> { "_Коробка_", "коробка" };
            if (takeSjim) names.Add("Сжим");
            if (!ee.is_element_of_category(BuiltInCategory.OST_ConduitFitting))
                return false;
            string fam = fi.Symbol.FamilyName;
            var ele = names.Find(y => fam.Contains(y));
            return ele != null;
        }
        /// <summary>
        /// Grows the element's box by RevitModel.low_dist on every axis and collects the cable
        /// trays whose boxes intersect or touch it. Each hit is wrapped with this element as its
        /// finish panel, and its id is appended to the caller's idsExclude while ToList runs.
        /// </summary>
        public List<FSKCableTray> GetCableTraysNearFloorPanel(Document doc, List<ElementId> idsExclude)
        {
            // The box comes from the active view; where the element is not visible there, the
            // model box is taken.
            BoundingBoxXYZ localbb = ModelFamInst.get_BoundingBox(doc.ActiveView) ?? ModelFamInst.get_BoundingBox(null); //загрузим в перемнную ешьклатру
            double distlow = RevitModel.low_dist;
            XYZ dd = new XYZ(distlow, distlow, distlow); //от элемента отступ в футах 
            Outline outline = new Outline(localbb.Min - dd, localbb.Max + dd); //новый аутлайн - куда входит наш  
            //сам элемент и могут быть окружающие элементы, что подходят и для обязательной проверки на вхождение
            BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline); //фильтр : попадают(вход) или касаются 
            FilteredElementCollector filteredElementCollectorSS = new FilteredElementCollector(doc); //фильтр элементов
            // OfClass narrows the collector to CableTray before the box filter, so the Cast meets
            // only trays.
            var cabTrays = filteredElementCollectorSS.OfClass(typeof(CableTray))
                .WherePasses(bbfilter) //собираем все элементы(нагружаем список)по фильтру bbfilter - (место и клатра (возможно только нужные элементы)
                .Cast<CableTray>()
                .Select(x =>
                {
                    FSKCableTray x2 = new FSKCableTray(x);
                    x2.finishPanels.Add(this);
                    idsExclude.Add(x.Id);
                    return x2;
                }
                )
                .ToList(); //сделать все элементы одним экземпляром класса
            return cabTrays;
        }
        /// <summary>
        /// Runs the same box search with a fixed offset of 5000 / ft2mm and skips ids already in
        /// idsExclude. It then keeps only trays whose cabP1 lies higher than this element's origin,
        /// and unlike the floor variant it does not add to idsExclude.
        /// </summary>
        public List<FSKCableTray> GetCableTraysNearRoomPanel___(Document doc, List<ElementId> idsExclude)
        {
            #region
            List<FSKCableTray> lout = new List<FSKCableTray>();
            BoundingBoxXYZ localbb = ModelFamInst.get_BoundingBox(doc.ActiveView) ?? ModelFamInst.get_BoundingBox(null); //загрузим в перемнную ешьклатру
            double distlow = 5000 / GSmartConsts.ft2mm;
            XYZ dd = new XYZ(distlow, distlow, distlow); //от элемента отступ в футах 
            Outline outline = new Outline(localbb.Min - dd, localbb.Max + dd); //новый аутлайн - куда входит наш  
            //сам элемент и могут быть окружающие элементы, что подходят и для обязательной проверки на вхождение
            BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline); //фильтр : попадают(вход) или касаются 
            FilteredElementCollector filteredElementCollectorSS = new FilteredElementCollector(doc); //фильтр элементов
            var cabTrays = filteredElementCollectorSS.OfClass(typeof(CableTray)).Excluding(idsExclude) //исключаем старые (убираем зацикливание)
                .WherePasses(bbfilter)//соб30ираем все элементы(нагружаем список)по фильтру bbfilter - (место и клатра (возможно только нужные элементы)
                .Cast<CableTray>().Select(x =>
                {
                    FSKCableTray x2 = new FSKCableTray(x);
                    x2.finishPanels.Add(this);
                    return x2;
                    }
                ).ToList();//сделать все элементы одним экземпляром класса
            
            foreach(FSKCableTray item in cabTrays)
            {
                // нахоим только которые выше панели
                if (item.cabP1.Z > origPoint.Z)
                    lout.Add(item);
            }
            return lout;
            #endregion           
        }
 
        /// <summary>
        /// Returns b, sw or L from the first matching family-name substring, checked in that order;
        /// a panel overrides any of them with p. Non-instances and unmatched names give an empty
        /// string.
        /// </summary>
        public static string fskGetType(Element ee)
        {
            string ret = "";
            if (ee is FamilyInstance fin)
            {
                string fname = fin.Symbol.FamilyName;
                if (fname.Contains("_Коробка_"))
                    ret = "b";
                else if (fname.Contains("_Выключатель_"))
                    ret = "sw";
                else if (fname.Contains("_Светильник"))
                    ret = "L";
                if (isPanel(fin))
                    ret = "p";
            }
            return ret;
        }
        /// <summary>
        /// Breadth-first search over trays, starting from those near this element. targetTrays
        /// serves as a FIFO queue, and prev links are used to rebuild the route. The first route
        /// that passes the must-be check is returned.
        /// </summary>
        public List<FSKCableTray> OnePathFromMainToFloor_good___(Document doc, MyELSE targetPanel,
            RevitModel.TraceDefinition specifiedTrays)//список лотков от всех главных щитов на этаже
        {
            List<ElementId> idsExclude = new List<ElementId>();
            List<FSKCableTray> ress = new List<FSKCableTray>(); //готовый результат - ветви с лотками 
            List<FSKCableTray> cabTrays = GetCableTraysNearFloorPanel(doc, idsExclude); //лотки рядом с этой панелью
            // When one of the nearby trays is listed in mustbeTrays, the search starts from that
            // single tray instead of from all nearby ones.
            if (specifiedTrays != null)
            {
                FSKCableTray ff = cabTrays.Find(x => specifiedTrays.mustbeTrays.Contains(x.cabtId));
                if (ff != null)
                    cabTrays = new List<FSKCableTray>() { ff };
            }
            // targetTrays is the work queue. idsTracecTrays is handed to every
            // GetBackFromFloorPanel call. idsRezultTrays records each tray id met and feeds the
            // repeat counter n.
            List<FSKCableTray> targetTrays = new List<FSKCableTray>(cabTrays); //список обрабатываемых лотков 
            List<ElementId> idsTracecTrays = cabTrays.Select(x => x.cabtId).ToList(); //лотки проверенные 
            List<ElementId> idsRezultTrays = cabTrays.Select(x => x.cabtId).ToList(); //все лотки - нужен для избежения зацикливания
            int n = 0;
            while (targetTrays.Count > 0) //пока есть обрабатываемые 
            {
                var cur = targetTrays[0]; //берем текущий 
                targetTrays.RemoveAt(0); //и удаляем из обрабатываемых
                // isFind reports whether targetPanel was reached from cur; cabtr2 carries the
                // trays to visit next.
                bool isFind = cur.GetBackFromFloorPanel(doc,
                    out List<FSKCableTray> cabtr2, //найденные (до)лоткаи 
                    idsTracecTrays,      //уже просмотренные ці айдишникам 
                    targetPanel);          //стартовая панель - ее нельзя проверять - ее можно найти на следующем лотке

                if (isFind) //нашли верный вариант
                {
                    // The route is gathered by following prev from cur, so it runs from the tray
                    // at targetPanel back to a starting tray next to this element.
                    List<FSKCableTray> trays = new List<FSKCableTray>() { cur };

                    FSKCableTray currr = cur.prev;
                    while (currr != null)
                    {
                        trays.Add(currr);
                        currr = currr.prev;
                    }

                    bool ok = true;
                    if (specifiedTrays != null)
                    {
                        //найдем панель финишную.
                        MyELSE finelem = trays[trays.Count - 1].finishPanels[0];
                        // The last tray is a starting tray whose finish panel is this element.
                        // Only when that element is listed in finishElems must every mustbeTrays
                        // id lie on the route; otherwise the route is accepted as is.
                        int fi = specifiedTrays.finishElems.FindIndex(x => x == finelem.ModelFamInst.Id);
                        if (fi > -1) //если нашлась
                        {
                            foreach (ElementId need in specifiedTrays.mustbeTrays)
                            {
                                if(trays.Find(x => x.cabtId == need) == null)
                                {
                                    ok = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (ok)
                    {
                        ress.AddRange(trays);
                        break; //спасибо - получился путь
                    }
                }
                else //не нашли - придется искать дальше
                {
                    // Each next tray's prev is set to cur, so a tray reached again later is
                    // relinked to its newest parent. Queueing skips trays already waiting.
                    if (cabtr2.Count > 0) //если есть следующие лотки
                    {
                        cur.nexts.AddRange(cabtr2); //добавить
                        cabtr2.ForEach(x => x.prev = cur); //и указать
                        foreach (FSKCableTray t in cabtr2)
                        {
                            if (targetTrays.Find(x => x.cabtId == t.cabtId) == null) //если нет в списке (might betwin - для мятых путей)
                                targetTrays.Add(t); //просмотренные и может бтью снова - то же в просмотренные или просмотренные у предыдущих..
                        }

                        // n counts next trays already seen and resets whenever a new id appears.
                        // After more than 2000 such repeats, the search stops with a message and
                        // an empty list.
                        foreach (FSKCableTray t in cabtr2)
                        {
                            if (idsRezultTrays.Find(x => x == t.cabtId) == null)
                            {
                                n = 0;
                                idsRezultTrays.Add(t.cabtId); //ничтно
                            }
                            else
                                n++;
                        }
                    }
                    if (n > 2000)
                    {
                        System.Windows.Forms.MessageBox.Show("Лотки заданы неправильно");
                        return new List<FSKCableTray>();
                    }
                }
            }
            // Empty when the queue runs out without an accepted route.
            return ress; //нормальный результат или прервали за неимонием выбора - но трасса  сформирована (только финиша может не быть)
        }
        /// <summary>
        /// Runs the same breadth-first walk but does not stop at the first hit. Every accepted
        /// route is kept, and trays keep being expanded, including the one where the target was
        /// found.
        /// </summary>
        public List<FSKCableTray> OnePathFromMainToFloor___(Document doc, MyELSE targetPanel, RevitModel.TraceDefinition specifiedTrays)
        {
            List<ElementId> idsExclude = new List<ElementId>();
            List<FSKCableTray> ress = new List<FSKCableTray>();
            List<FSKCableTray> cabTrays = GetCableTraysNearFloorPanel(doc, idsExclude); 
            if (specifiedTrays != null)
            {
                FSKCableTray ff = cabTrays.Find(x => specifiedTrays.mustbeTrays.Contains(x.cabtId));
                if (ff != null)
                    cabTrays = new List<FSKCableTray>() { ff };
            }
            List<FSKCableTray> targetTrays = new List<FSKCableTray>(cabTrays);
            List<ElementId> idsTracecTrays = cabTrays.Select(x => x.cabtId).ToList(); 
            List<ElementId> idsRezultTrays = cabTrays.Select(x => x.cabtId).ToList();
            int n = 0;
            // Collects every accepted route, each ordered from the target end back to a starting
            // tray.
            List<List<FSKCableTray>> isFind2 = new List<List<FSKCableTray>>();
            while (targetTrays.Count > 0) 
            {
                var cur = targetTrays[0];
                targetTrays.RemoveAt(0);
                bool isFind = cur.GetBackFromFloorPanel(doc,                   
                    out List<FSKCableTray> cabtr2,
                    idsTracecTrays,            
                    targetPanel);
               
                if (isFind)                
                {                    
                    List<FSKCableTray> trays = new List<FSKCableTray>() { cur };    
                    FSKCableTray currr = cur.prev;
                    while (currr != null) 
                    {
                        trays.Add(currr);
                        currr = currr.prev;
                    }
                   
                    bool ok0 = true;
                    if (specifiedTrays != null)
                    {                       
                        MyELSE finelem = trays[trays.Count - 1].finishPanels[0];
                        int fi = specifiedTrays.finishElems.FindIndex(x => x == finelem.ModelFamInst.Id);
                        if (fi > -1) 
                        {
                            foreach (ElementId need in specifiedTrays.mustbeTrays)
                            {
                                if (trays.Find(x => x.cabtId == need) == null) 
                                    ok0 = false;
                            }
                        }
                    }

                    if (ok0) 
                        isFind2.Add(trays);                        
                }
                // Expansion happens whether or not cur reached the target, so longer or
                // alternative routes through it can still be found.
                if (cabtr2.Count > 0) 
                    {
                        cur.nexts.AddRange(cabtr2); 
                        cabtr2.ForEach(x => x.prev = cur);                        
                        foreach (FSKCableTray t in cabtr2)
                        {
                            if (targetTrays.Find(x => x.cabtId == t.cabtId) == null) //если нет в списке (might betwin - для мятых путей)
                                targetTrays.Add(t); //просмотренные и может бтью снова - то же в просмотренные или просмотренные у предыдущих..
                        }

                        foreach (FSKCableTray t in cabtr2)
                        {
                            if (idsRezultTrays.Find(x => x == t.cabtId) == null)
                            {
                                n = 0;
                                idsRezultTrays.Add(t.cabtId); //ничтно
                            }
                            else
                                n++;
                        }
                }
                // The repeat limit is checked on every pass here, not only after a miss.
                if (n > 2000)
                {
                    System.Windows.Forms.MessageBox.Show("Лотки заданы неправильно");
                    return new List<FSKCableTray>();
                }
            }
            // Picks the route with the fewest trays. For routes of 5, 3 and 3 trays, the strict
            // comparison keeps the first 3-tray route.
            if (isFind2.Count == 0)
                return ress;
            ress = isFind2[0];
            int imin = ress.Count();
            foreach (var f in isFind2)
            {
                int iff = f.Count();
                if(iff < imin)
                {
                    imin = iff;
                    ress = f;
                }
            }
            return ress; //кратчайшая из найденных трасс
        }
        /// <summary>
        /// Reads the integer tipFamily parameter of the instance's family, not of the instance.
        /// </summary>
        public static int fskGetTipDetali___(FamilyInstance fi)
        {
            var fam = fi.Symbol.Family;
            var prm = fam.get_Parameter(FSKParams.LookupParams.tipFamily);
            return prm.AsInteger();
        }
        /// <summary>
        /// Wraps a tray the same way as the search methods, with this element as its finish panel.
        /// </summary>
        private FSKCableTray ToFSKCableTray(CableTray x)
        {
            FSKCableTray x2 = new FSKCableTray(x);
            x2.finishPanels.Add(this);
            return x2;
        }
        /// <summary>
        /// Integer copies of BuiltInCategory values, so they can be compared with
        /// Category.Id.IntegerValue.
        /// </summary>
        private class fskBuiltInCategory
        {
            public static int nOST_LightingFixtures = (int)BuiltInCategory.OST_LightingFixtures;  //-2001120                   
            public static int nOST_ElectricalFixtures = (int)BuiltInCategory.OST_ElectricalFixtures; //- 2001060		
            public static int nOST_LightingDevices = (int)BuiltInCategory.OST_LightingDevices; //- 2008087 //"Выключатели СВЕТ
            public static int nOST_ConduitFitting = (int)BuiltInCategory.OST_ConduitFitting; // - 2008128 //"Фитинги кабелепровода"                                         
            public static int nOST_CableTrayFitting = (int)BuiltInCategory.OST_CableTrayFitting; // - 2008126 //"Соединительные детали кабельных лотков"                                         
            public static int nOST_ElectricalEquipment = (int)BuiltInCategory.OST_ElectricalEquipment;//	-2001040
        }
    }
}
