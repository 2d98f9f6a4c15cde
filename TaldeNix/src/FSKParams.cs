/*
 * Holds the add-in's shared configuration as static members: Revit parameter and family-parameter
 * names, cable and protective-device defaults, calculation inputs, a wire-run record type, and the
 * file locations worked out at start-up. Almost everything is a public static or const on classes
 * that carry no instance state, so all code in the process reads, and may overwrite, the same
 * values. FSKPathsIni must run before anything reads the path fields or AssemblyVersion, because
 * those stay null until it does.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace TaldeNix
{
    /// <summary>
    /// Maps the name PANELS_CIRCUIT_NUMBER onto Revit's built-in electrical circuit-number
    /// parameter; the field is static and writable, so reassigning it changes the value for every
    /// reader.
    /// </summary>
    public static class FSKLookupBuiltInParameter
    {
        public static BuiltInParameter PANELS_CIRCUIT_NUMBER = BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER;
    }
    public static class GSmartConsts
    {
        /// <summary>
        /// A length in feet times ft2m gives metres and times ft2mm gives millimetres, e.g. 10 ft
        /// gives 3.048 m or 3048 mm.
        /// </summary>
        public const double ft2m = 0.3048;
        public const double ft2mm = 304.8;
    }
    /// <summary>
    /// The public constructor creates an object with no state of its own; every member is static,
    /// so all callers share one set of calculation inputs.
    /// </summary>
    public class ParamsForCalc
    {
        public ParamsForCalc() { }
        /// <summary>
        /// Percent values start at 2. The string fields start empty and units and lightManual start
        /// at 0 until something assigns them.
        /// </summary>
        public static double padenNaprStojakProc = 2;
        public static double padenNaprKvartirProc = 2;
        public static string paramTipCab = "ВВГнг(А)-LS";
        public static int floorsQty = 12;
        public static int liftsQty = 3;
        public static int units = 0;
        public static int lightManual = 0;
        public static string sechLight = "";
        public static string sechRozet = "";
        public static string sechPlita = "";
        public static string cabTipMOPs = "";
        public static string cabTipKvart = "";
        public static string cabSechMOPs = "";
    }

    public class FSKParams
    {
        public static string RevitVersion;
        public static string AssemblyVersion;
        public const string fskName = "G-SMART";

        //revit
        public const string keySpecifCable = "GS_Справочник кабеля";
        /// <summary>
        /// These three fields are initialised from paramTiporazm, which is declared further down.
        /// That works because paramTiporazm is a const. A static non-const field would still be
        /// null here, because static initialisers run in textual order.
        /// </summary>
        public static string curDefParamName = paramTiporazm;
        public static string paramAuto = paramTiporazm;
        public static string paramListStruct = paramTiporazm;
        public class FamilyParams
        {
            /// <summary>
            /// Const members are compiled into the assemblies that use them, while static strings
            /// can change at run time; keep this in mind before switching a member from one kind to
            /// the other.
            /// </summary>
            public const string annotGSObozn = "GS_Обозначение";
            public static string famRazmerDlina = "IdLength";
            public static string annotGSNaimen = "GS_Наименование";
            public const string annotGSFazQty = "GS_Количество фаз";
            public const string annotGSNapr = "GS_Напряжение";
            public const string annotGSNominMoschnost = "GS_Номинальная мощность";
            public static string annotProvodMarka = "Марка, сечение проводника";
        }
        public class LookupParams
        {
            /// <summary>
            /// Some names repeat values held elsewhere: gsTipCab equals FamilyParams.annotGSObozn
            /// and gsUstanMoshn equals annotGSNominMoschnost. A lookup by either identifier
            /// therefore finds the same Revit parameter.
            /// </summary>
            public const string OrigId = "GS_IdOrig";
            public static string gsClassifNagr = "GS_Классификация нагрузок";
            public static string gsUstanMoshn = "GS_Номинальная мощность";
            public static string gsTipCab = "GS_Обозначение";
            public static string gsSechCab = "GS_Наименование";
            public static string gsEdIsm = "GS_Единица измерения";
            public const string charact = "GS_Характеристика";
            public static string gsNapr = "GS_Напряжение";
            public static string gsCoefMoschnost = "GS_Коэффициент мощности";
            public static string gsRazmerDlina = "GS_Размер_Длина";
            public static string gsPos = "GS_Позиция";
            public static string gsNomSec = "GS_Номер секции";
            public static string gsMassaText = "GS_Масса_Текст";
            public static string gsEtag = "GS_Этаж";
            public static string fskID = "GS_ID";
            public static string fskID_base = "GS_ID Base";
            public static string fskLineName = "GS_Имя линии(Маркировка)";
            public static string fskPE = "GS_Сечение PE";
            public static string fskCabLinQty = "GS_Количество кабельных линий";
            public static string nJilnost = "GS_Тип кабеля. Жильность";
            public static string fskElemTipCab = "GS_Тип кабеля. Марка проводника";
            public static string gsNomerFazy = "GS_Номер фазы";
            public const string reserv = "GS_Резерв";
            public const string polusqty = "GS_Количество полюсов";
            public static string ProvodFazQty = "Количество фаз";
            public static string ProvodMarka = "Марка, сечение проводника";
            /// <summary>
            /// Holds a BuiltInParameter enum value rather than a name string like its neighbours.
            /// </summary>
            public static BuiltInParameter tipFamily = BuiltInParameter.FAMILY_CONTENT_PART_TYPE;
        }

        //кабели и параметры
        public const string paramTiporazm = "_Типоразмер";
        /// <summary>
        /// Manufacturer defaults for protective devices, with separate RP_ variants. They all start
        /// as the same value but are independent fields.
        /// </summary>
        public static string proizvZaschUstrRP_AB = "ABB";
        public static string proizvZaschUstrRP_BH = "ABB";
        public static string proizvZaschUstrRP_DIF = "ABB";
        public static string proizvZaschUstrRP_UZO = "ABB";
        public static string proizvZaschUstr_AB = "ABB";
        public static string proizvZaschUstr_BH = "ABB";
        public static string proizvZaschUstr_DIF = "ABB";
        public static string proizvZaschUstr_UZO = "ABB";
        /// <summary>
        /// Describes one wire run between a main element and a finish element. Each end is kept as
        /// a string id, an ElementId, an Int32 and a FamilyInstance, and nothing in this class
        /// keeps those forms in step. ProvodaIds starts as an empty list, groupName and TraceName
        /// start null, and the other strings start empty.
        /// </summary>
        public class TWiresData
        {
            public string groupName;
            public string CableType = "";
            public string SechType = "";
            public string SechTypeReal = "";
            public string SechTypeZazem = "";
            //сечение для вывода в таблицу
            public string SechTypeDisplay = "";
            public string nameBeg = "";
            public string tipBeg = "";
            public string nameEnd = "";
            public string tipEnd = "";

            public string TraceName;
            public string sMainId;
            public string sFinishId;
            public ElementId MainId;
            public ElementId FinishId;
            public FamilyInstance MainFamInst;
            public FamilyInstance FinishFamInst;
            public List<ElementId> ProvodaIds = new List<ElementId>();
            public Int32 nMainId;
            public Int32 nFinishId;
            public int nWireOrder;
        }
        public class SpravSpecif
        {
            /// <summary>
            /// spravochnikCable holds the same string as keySpecifCable.
            /// </summary>
            public const string spravochnikCable = "GS_Справочник кабеля";
            public const string spravZaschUstr = "GS_Справочник защитных устройств";
        }

        /// <summary>
        /// These readonly statics cannot change after type initialisation, unlike the writable
        /// defaults below.
        /// </summary>
        public static readonly double roomPanelPower_kW = 10.0;
        public static readonly string draftViewShemaName = "Принципиальная схема";
        public static readonly double minRowHeight = 50.0;

        /// <summary>
        /// Each defCosFI_ group has a string field and double fields that start with equal values;
        /// nothing here links them, so updating one leaves the others unchanged.
        /// </summary>
        public static string defCosFI_kvSchitSP = "1";
        public static double defCosFI_kvSchit = 1.0;
        public static double defCosFI_kvSchit1 = 1.0;
        public static int defCosFI_kvSchitCB = 0;
        public static string defCosFI_osvMOPSP = "1";
        public static double defCosFI_osvMOP = 1.0;
        public static double defCosFI_osvMOP1 = 1.0;
        public static string defCosFI_liftSP = "1";
        public static double defCosFI_lift = 1.0;
        public static double defCosFI_lift1 = 1.0;
        public static string defUnit = "кВт";
        public static string TipZUvvod = "ВН";
        public static string PUE_Gost = "1";

        public static double min_double = 0.001;
    }

    public class FSKPaths
    {
        public static string thisAssemblyPathAndName = null;
        public static string thisAssemblyPath = null;
        public static string path_FSK_Data = null;
        public static string path_FSK_Families = null;
        public static string path_FSK_Template = null;
        public static string pathLogFile = null;

        /// <summary>
        /// Fills the path fields from the running assembly's location and the revit_ver suffix.
        /// With TELRARO_DATA unset and revit_ver "2022", the families folder becomes
        /// C:\ProgramData\G-SMART\Families2022\ and the template becomes
        /// C:\ProgramData\G-SMART\GS_R2022.rvt. The parts are joined by plain concatenation, so a
        /// TELRARO_DATA value needs a trailing backslash.
        /// </summary>
        public static void FSKPathsIni(string revit_ver)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            thisAssemblyPathAndName = thisAssembly.Location;
            thisAssemblyPath = Path.GetDirectoryName(thisAssemblyPathAndName);
            path_FSK_Data = Environment.GetEnvironmentVariable("TELRARO_DATA") ?? @"C:\ProgramData\G-SMART\";
            path_FSK_Families = path_FSK_Data + "Families" + revit_ver + "\\";
            path_FSK_Template = path_FSK_Data + "GS_R" + revit_ver + ".rvt";

            // AssemblyVersion is set here from the file's product version; RevitVersion is not
            // assigned by this method.
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(thisAssembly.Location);
            FSKParams.AssemblyVersion = fvi.ProductVersion;

            // Creates the telraro folder under the roaming application-data folder if it is
            // missing; only the folder is created, and the log.txt path is merely stored.
            string path_myDoc = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string pathFSK = Path.Combine(path_myDoc, "telraro");
            if (!Directory.Exists(pathFSK)) Directory.CreateDirectory(pathFSK);
            pathLogFile = Path.Combine(path_myDoc, "telraro", "log.txt");
        }
    }
}
