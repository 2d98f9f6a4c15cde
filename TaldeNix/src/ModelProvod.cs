using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace TaldeNix
{
    /// <summary>
    /// Провод модели: экземпляр точечного семейства провода (имя семейства содержит "провод") между
    /// двумя элементами. Параметры экземпляра: IdBegin, IdEnd - id начального и конечного элементов,
    /// IdLength - длина (футы), IdTray - id лотка или трубы, по которому идет провод (0 - вне лотка).
    /// Провод идет от начала экземпляра вдоль его оси X, вертикальный ("Вертик" в имени семейства) - вдоль Z.
    /// </summary>
    public class ModelProvod
    {
        public const string famProvGor = "провод_Горизонтальный_фрагмент";
        public const string symbProvGor = "GS_Горизонтальный провод";
        public const string famProvVert = "провод_Вертикальный_фрагмент";
        public const string symbProvVert = "GS_Вертикальный провод";
        public const string famUdlin = "GS_Запас кабельной продукции";

        public FamilyInstance provFamInst;
        public FamilyInstance udlinBeg;
        public FamilyInstance udlinEnd;
        public int nIdBegin;
        public int nIdEnd;
        public int nIdTray;
        public int provsQty = 1; // сколько одинаковых проводов представляет этот
        public List<FamilyInstance> provsFIs;
        public double length_m;
        public XYZ p1;
        public XYZ p2;
        public string traceName;
        public string tipCab;
        public string tipSech;
        public double diam;
        public double ud_ves;

        public ModelProvod() { }

        /// <summary>
        /// Провод модели с его концами, лотком, длиной, именем линии, маркой и сечением из параметров
        /// </summary>
        public ModelProvod(FamilyInstance fi, int idBegin, int idEnd)
        {
            provFamInst = fi;
            nIdBegin = idBegin;
            nIdEnd = idEnd;
            provsFIs = new List<FamilyInstance> { fi };
            Helper.CSetGetParams.GetParamValue(fi, "IdTray", out nIdTray);
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.FamilyParams.famRazmerDlina, out double len, true);
            length_m = len * GSmartConsts.ft2m;
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.fskLineName, out traceName);
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.gsTipCab, out tipCab);
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.gsSechCab, out tipSech);
            (p1, p2) = GetProvEnds(fi);
        }

        /// <summary>
        /// Отрезок провода p1-p2; fi может быть null, пока провод не построен в модели
        /// </summary>
        public ModelProvod(FamilyInstance fi, XYZ p1_, XYZ p2_)
        {
            provFamInst = fi;
            p1 = p1_;
            p2 = p2_;
            length_m = p1.DistanceTo(p2) * GSmartConsts.ft2m;
        }

        /// <summary>
        /// Все провода модели для текущего документа
        /// </summary>
        public static List<(FamilyInstance, int, int, int)> AllModelProvsIds => GetAllProvodaInModelIds(RevitModel.doc);

        public static List<FamilyInstance> GetAllProvodaInModel(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName.Contains("провод")).ToList();
        }

        /// <summary>
        /// Провода модели: (провод, IdBegin, IdEnd, IdTray)
        /// </summary>
        public static List<(FamilyInstance provod, int idBegin, int idEnd, int idTray)> GetAllProvodaInModelIds(Document doc)
        {
            return GetAllProvodaInModel(doc).Select(x =>
            {
                var (idb, ide) = PSHelper.GetBegEnd(x);
                Helper.CSetGetParams.GetParamValue(x, "IdTray", out int idt);
                return (x, idb, ide, idt);
            }).ToList();
        }

        /// <summary>
        /// Запасы кабеля модели: (запас, IdBegin, IdEnd)
        /// </summary>
        public static List<(FamilyInstance, int, int)> GetAllUdlinInModel(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == famUdlin).Select(x =>
                {
                    var (idb, ide) = PSHelper.GetBegEnd(x);
                    return (x, idb, ide);
                }).ToList();
        }

        /// <summary>
        /// Провода (все модели при provs == null), собранные в группы по отрезку (концы в любом порядке)
        /// и по лотку: pt12, pt23 - концы отрезка, ContID - id лотка (трубы)
        /// </summary>
        public static List<(XYZ pt12, XYZ pt23, int ContID, List<ModelProvod>)> GetAllProvodaInModelWithGrouping(Document doc, List<FamilyInstance> provs)
        {
            var res = new List<(XYZ pt12, XYZ pt23, int ContID, List<ModelProvod>)>();
            foreach (FamilyInstance fi in provs ?? GetAllProvodaInModel(doc))
            {
                var (idb, ide) = PSHelper.GetBegEnd(fi);
                var mp = new ModelProvod(fi, idb, ide);
                int i = res.FindIndex(x => x.ContID == mp.nIdTray
                    && ((Helper.Eqq(x.pt12, mp.p1, 0.001) && Helper.Eqq(x.pt23, mp.p2, 0.001)) || (Helper.Eqq(x.pt12, mp.p2, 0.001) && Helper.Eqq(x.pt23, mp.p1, 0.001))));
                if (i == -1) res.Add((mp.p1, mp.p2, mp.nIdTray, new List<ModelProvod> { mp }));
                else res[i].Item4.Add(mp);
            }
            return res;
        }

        /// <summary>
        /// Концы провода: начало экземпляра и точка на длине IdLength вдоль его оси
        /// </summary>
        public static (XYZ, XYZ) GetProvEnds(FamilyInstance fi)
        {
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.FamilyParams.famRazmerDlina, out double len, true);
            Transform t = fi.GetTransform();
            return (t.Origin, t.Origin + (fi.Symbol.FamilyName.Contains("Вертик") ? t.BasisZ : t.BasisX) * len);
        }

        /// <summary>
        /// Провода между nBegId и nEndId; withEndIds - и провода, идущие в обратную сторону.
        /// allProvs == null - все провода модели
        /// </summary>
        public static List<FamilyInstance> GetProvsWithBegEndIds(Document doc, int nBegId, int nEndId, List<(FamilyInstance, int, int, int)> allProvs = null, bool withEndIds = false)
        {
            return GetProvsWithBegEndIds(allProvs ?? GetAllProvodaInModelIds(doc), nBegId, nEndId, withEndIds);
        }

        public static List<FamilyInstance> GetProvsWithBegEndIds(Document doc, List<(FamilyInstance, int, int, int)> allProvs, int nBegId, int nEndId, bool withEndIds = false)
        {
            return GetProvsWithBegEndIds(doc, nBegId, nEndId, allProvs, withEndIds);
        }

        public static List<FamilyInstance> GetProvsWithBegEndIds(List<(FamilyInstance, int, int, int)> allProvs, int nBegId, int nEndId, bool withEndIds = false)
        {
            return allProvs.FindAll(x => (x.Item2 == nBegId && x.Item3 == nEndId) || (withEndIds && x.Item2 == nEndId && x.Item3 == nBegId))
                .Select(x => x.Item1).ToList();
        }

        /// <summary>
        /// Провода, начало которых среди ids; withEndIds - и конец тоже среди ids
        /// </summary>
        public static List<FamilyInstance> GetProvsWithBegEndIds(List<(FamilyInstance, int, int, int)> allProvs, List<int> ids, bool withEndIds = false)
        {
            return allProvs.FindAll(x => ids.Contains(x.Item2) && (!withEndIds || ids.Contains(x.Item3))).Select(x => x.Item1).ToList();
        }

        /// <summary>
        /// Провода линии: между двумя элементами (в любую сторону) и от сжимов "GS_Сжим" этой линии к щитам
        /// </summary>
        public static List<FamilyInstance> GetProvsWithBegEndIds2(Document doc, List<(FamilyInstance, int, int, int)> allProvs, int nBegId, int nEndId, string lineName)
        {
            var sjIds = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == "GS_Сжим"
                    && Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string ln) && ln == lineName)
                .Select(x => x.Id.IntegerValue).ToList();
            var res = GetProvsWithBegEndIds(doc, nBegId, nEndId, allProvs, true);
            res.AddRange(allProvs.FindAll(x => sjIds.Contains(x.Item2) || sjIds.Contains(x.Item3)).Select(x => x.Item1));
            return res;
        }

        /// <summary>
        /// Запасы кабеля трассы между nBegId и nEndId (в любую сторону); udlins == null - все запасы модели
        /// </summary>
        public static List<FamilyInstance> GetUdlinsWithBegEndIds(Document doc, int nBegId, int nEndId, List<(FamilyInstance, int, int)> udlins = null)
        {
            return (udlins ?? GetAllUdlinInModel(doc))
                .FindAll(x => (x.Item2 == nBegId && x.Item3 == nEndId) || (x.Item2 == nEndId && x.Item3 == nBegId))
                .Select(x => x.Item1).ToList();
        }

        /// <summary>
        /// GS_ID тех элементов из elemsIDs, к которым подходит хотя бы один провод
        /// </summary>
        public static List<string> GetGS_IDsOfElemsWithProvoda(Document doc, List<ElementId> elemsIDs)
        {
            var provs = GetAllProvodaInModelIds(doc);
            return elemsIDs.Where(id => provs.Any(x => x.idBegin == id.IntegerValue || x.idEnd == id.IntegerValue))
                .Select(id =>
                {
                    Helper.CSetGetParams.GetParamValue(doc.GetElement(id), FSKParams.LookupParams.fskID, out string gsid);
                    return gsid;
                }).ToList();
        }

        /// <summary>
        /// Длина кабеля, м: провода и запасы кабеля на концах их трасс
        /// </summary>
        public static double ProvodaLen_m(Document doc, List<FamilyInstance> provs)
        {
            var ends = provs.Select(x => PSHelper.GetBegEnd(x)).ToList();
            var udlins = GetAllUdlinInModel(doc).FindAll(u => ends.Any(e => (u.Item2 == e.id1 && u.Item3 == e.id2) || (u.Item2 == e.id2 && u.Item3 == e.id1)));
            return provs.Concat(udlins.Select(u => u.Item1)).Sum(x =>
            {
                Helper.CSetGetParams.GetParamValue(x, FSKParams.FamilyParams.famRazmerDlina, out double len, true);
                return len;
            }) * GSmartConsts.ft2m;
        }

        /// <summary>
        /// Строит nQty одинаковых проводов p1-p2 в одной транзакции
        /// </summary>
        public static List<ModelProvod> CreateProvods(Document doc, int nQty, XYZ p1, XYZ p2, int nIdBegin, int nIdEnd, ElementId idTray)
        {
            var res = new List<ModelProvod>();
            using (Transaction t = new Transaction(doc, "provoda"))
            {
                t.Start();
                Helper.DisWarn(t);
                for (int i = 0; i < nQty; i++)
                {
                    var mp = NewProvod(doc, p1, p2, nIdBegin, nIdEnd, idTray);
                    if (mp != null) res.Add(mp);
                }
                t.Commit();
            }
            return res;
        }

        /// <summary>
        /// Строит nQty проводов от элемента fi1 до fi2 без лотков: по вертикали на высоту fi2, затем
        /// по прямой к нему
        /// </summary>
        public static List<ModelProvod> CreateProvod3(Document doc, FamilyInstance fi1, FamilyInstance fi2, int nQty)
        {
            XYZ o1 = CGeometry.GetOrigin(fi1);
            XYZ o2 = CGeometry.GetOrigin(fi2);
            XYZ o12 = new XYZ(o1.X, o1.Y, o2.Z);
            var res = new List<ModelProvod>();
            using (Transaction t = new Transaction(doc, "provod3"))
            {
                t.Start();
                Helper.DisWarn(t);
                for (int i = 0; i < nQty; i++)
                {
                    foreach (var (a, b) in new[] { (o1, o12), (o12, o2) })
                    {
                        var mp = NewProvod(doc, a, b, fi1.Id.IntegerValue, fi2.Id.IntegerValue, null);
                        if (mp != null) res.Add(mp);
                    }
                }
                t.Commit();
            }
            return res;
        }

        /// <summary>
        /// Строит один провод p1-p2; null - когда концы совпадают. Id концов, если не заданы, ставятся
        /// потом (Trace.SetBegEnd4Provoda)
        /// </summary>
        public static ModelProvod CreateOneProvod(Document doc, XYZ p1, XYZ p2, int? nIdBegin, int? nIdEnd, ElementId idTray)
        {
            ModelProvod mp;
            using (Transaction t = new Transaction(doc, "provod"))
            {
                t.Start();
                Helper.DisWarn(t);
                mp = NewProvod(doc, p1, p2, nIdBegin, nIdEnd, idTray);
                t.Commit();
            }
            return mp;
        }

        /// <summary>
        /// Экземпляр провода p1-p2 в открытой транзакции. Вертикальный отрезок - семейством
        /// вертикального провода от нижнего конца, остальные - горизонтальным, повернутым по отрезку
        /// </summary>
        static ModelProvod NewProvod(Document doc, XYZ p1, XYZ p2, int? nIdBegin, int? nIdEnd, ElementId idTray)
        {
            if (Helper.Eqq(p1, p2, 0.001)) return null;
            XYZ dir = p2 - p1;
            bool isVert = Helper.Eq0(dir.X, 0.001) && Helper.Eq0(dir.Y, 0.001);
            FamilySymbol fs = isVert ? Helper.GetFamilySymbol(doc, famProvVert, symbProvVert) : Helper.GetFamilySymbol(doc, famProvGor, symbProvGor);
            if (!fs.IsActive) fs.Activate();
            XYZ orig = isVert && p2.Z < p1.Z ? p2 : p1;
            FamilyInstance fi = doc.Create.NewFamilyInstance(orig, fs, StructuralType.NonStructural);
            if (!isVert) Helper.RotateElementDir2Dir(doc, fi, orig, XYZ.BasisX, dir.Normalize());
            Helper.CSetGetParams.SetParam(fi, FSKParams.FamilyParams.famRazmerDlina, dir.GetLength());
            if (nIdBegin != null) Helper.CSetGetParams.SetParam(fi, "IdBegin", nIdBegin.Value);
            if (nIdEnd != null) Helper.CSetGetParams.SetParam(fi, "IdEnd", nIdEnd.Value);
            if (idTray != null) Helper.CSetGetParams.SetParam(fi, "IdTray", idTray.IntegerValue);
            return new ModelProvod(fi, p1, p2) { nIdBegin = nIdBegin ?? 0, nIdEnd = nIdEnd ?? 0, nIdTray = idTray == null ? 0 : idTray.IntegerValue };
        }

        /// <summary>
        /// Запас кабельной продукции на концах трассы (экземпляры "GS_Запас кабельной продукции")
        /// </summary>
        public class CProvUdlin
        {
            /// <summary>
            /// Запасы, м: в коробке (сжиме), в щите, у оконечного элемента
            /// </summary>
            public static double ZapasKorobka = 0.2;
            public static double ZapasPanel = 1.0;
            public static double ZapasOkonech = 0.3;
            /// <summary>
            /// Запас на всю длину трассы, %; делится поровну между двумя концами
            /// </summary>
            public static double ZapasTotalLength = 2;

            /// <summary>
            /// Ставит запас на элемент elem трассы begId-endId (в открытой транзакции). dlina - длина
            /// проводов трассы; famSym == null - тип ищется в документе
            /// </summary>
            public static FamilyInstance InsProvUdlinOnElem(Document doc, int begId, int endId, FamilyInstance elem, FamilySymbol famSym, double dlina)
            {
                FamilySymbol fs = famSym ?? Helper.GetFamilySymbol(doc, famUdlin);
                if (!fs.IsActive) fs.Activate();
                FamilyInstance fi = doc.Create.NewFamilyInstance(CGeometry.GetOrigin(elem), fs, StructuralType.NonStructural);
                double zapas_m = MyELSE.isKorobka(elem, true) ? ZapasKorobka : MyELSE.isPanel(elem) ? ZapasPanel : ZapasOkonech;
                Helper.CSetGetParams.SetParam(fi, "IdBegin", begId);
                Helper.CSetGetParams.SetParam(fi, "IdEnd", endId);
                Helper.CSetGetParams.SetParam(fi, FSKParams.FamilyParams.famRazmerDlina, zapas_m / GSmartConsts.ft2m + dlina * ZapasTotalLength / 200);
                return fi;
            }
        }
    }
}
