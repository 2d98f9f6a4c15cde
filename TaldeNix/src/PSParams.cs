/*
 * Holds power-supply calculation defaults as static members: drawing sizes, assumed powers per
 * load type, voltages, and a load-classification enum with a table that maps family or
 * specification names to it. It also holds family-name constants and RGB colours for the UI. Apart
 * from the consts, the enum and the colours' construction, every value is a mutable static shared
 * across the process, so a change made by one caller is seen by all.
 */
using TaldeNix;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;
using TextBox = System.Windows.Controls.TextBox;

namespace TaldeNix
{
    /// <summary>
    /// Instances carry no state; every member is static.
    /// </summary>
    public class PSParams
    {
        public PSParams() { }
        //минимальная ширина колонки щитка на эпюре
        public static double minColumnWidth = 23;
        //высота строки в таблице нагрузок
        public static double yMiddleCell = 13.25;

        //Для получения PT_POWER_DENSITY_LPM и дальнейшего расчета
        public static double ValOnWatt = 10.7639104167097;

        /// <summary>
        /// The ...PowerW and ...Power fields are in watts, so divide by 1000 to compare them with
        /// kW values; for example, FSKParams.roomPanelPower_kW 10.0 corresponds to roomPowerW 10000
        /// here.
        /// </summary>
        public static double roomPowerW = 10000.0; //тип щита с максимальной нагрузкой 10 кВт
        public static double roomPowerGazW = 10000.0; //10 кВт
        public static double liftPowerW = 25000.0; //25 кВт
        public static double ISPower = 25000; //25 кВт
        public static double mopPower = 5000.0; //5 кВт
        public static double obsch_koridPower = 5000.0; //5 кВт
        public static double hoz_nasosPower = 25000.0; //25 кВт
        public static double holodPower1 = 25000.0; //25 кВт
        public static double holodPower1_4 = 25000.0; //25 кВт
        public static double holodPower4 = 25000.0; //25 кВт
        public static double vychisltilMashPowerW = 10000; //10 кВт


        public static double lampLuminPowerW = 100; //для прокладки расчета нагрузок - 100Вт - лампа люминесцентная
        public static double lampNakalPowerW = 70; //для прокладки расчета нагрузок - 70Вт - лампа накаливания

        /// <summary>
        /// This and the two lamp values above are per-device watt figures, not per-panel totals
        /// like the fields before them.
        /// </summary>
        public static double rozPowerW = 60; //для прокладки расчета нагрузок - 60Вт

        //Для получения PT_APPARENT_POWER_DENSITY и дальнейшего расчета
        public static double ValOnVolt = 10.7639104167097;
        /// <summary>
        /// floorVolt, roomVolt and naprTokKZ1faza all default to 220, but they are separate fields
        /// that can diverge.
        /// </summary>
        public static double floorVolt = 220.0;
        public static double roomVolt = 220.0;

        //классификация нагрузок
        public enum classifNagr
        {
            /// <summary>
            /// Members take consecutive values from none = 0, so floor is 1 and vykluch is 12.
            /// Inserting a member mid-list renumbers every member after it, which changes any
            /// stored integer form.
            /// </summary>
            none = 0, floor, avarOsv, IS_Pogar, RP,
            YATP, nagrElem, akkum, lift, BKT,
            svet, rozet, vykluch
        }
        /// <summary>
        /// Each entry maps a name, held in the first field, to a classification, two numbers and a
        /// description. The tuple fields are unnamed, so readers use Item1 to Item5, and reordering
        /// the fields silently shifts their meaning. Several names map to classifNagr.none, and
        /// IS_Pogar and lift appear in no entry. The list is a mutable static, so entries added at
        /// run time are visible to every reader.
        /// </summary>
        public static List<(string, classifNagr, double, double, string)> classifNagr_obozn = new List<(string, classifNagr, double, double, string)>
        {
            ("GS_Шкаф РП", classifNagr.RP, -1, 10000, "Шкаф, панель, пульт, щиток одностороннего обслуживания, пост местного управления"),
            ("GS_Щит этажный распределительный_тип 1", classifNagr.floor, -1, 10000, "Шкаф распределительный"),
            ("GS_Щит этажный распределительный_тип 2", classifNagr.floor, -1, 10000, "Шкаф распределительный"),
            ("GS_Щит квартирный", classifNagr.none, .98, 10000, "Щит квартирный"),
            ("GS_Щит ЯТП", classifNagr.YATP, -1, 1000, "Ящик ЯТП"),
            ("GS_Щит БКТ", classifNagr.BKT, -1, 10000, "Щит БКТ"),
            ("GS_Нагревательный элемент", classifNagr.nagrElem, -1, 20000, "Нагревательный элемент"),
            ("GS_Батарея аккумуляторная", classifNagr.akkum, -1, 5000, "Батарея аккумуляторная"),
            ("GS_Щит лифтовых установок", classifNagr.none, .65, 20000, "Ящик управления"),
            ("GS_Щит ИОС", classifNagr.none, -1, 20000, "Шкаф распределительный"),
            ("GS_Шкаф управления", classifNagr.none, -1, 20000, "Ящик управления"),
            ("GS_Щит аварийного освещения", classifNagr.avarOsv, -1, 10000, "Щиток групповой аварийного освещения"),
            ("GS_Щит освещения", classifNagr.none, -1, 100, "Щиток групповой рабочего освещения"),
            //файл спецификации
            ("Освещение", classifNagr.svet, 1, 60, "Осветительный прибор"),
            ("Рабочее освещение", classifNagr.svet, 1, 60, "Осветительный прибор"),
            ("Розетка однофазная", classifNagr.rozet, 1, 100, "Розетка двухполюсная открытой установки"),
            ("GS_Розетка для электроплиты", classifNagr.rozet, 1, 1000, "Розетка двухполюсная открытой установки"),
            ("GS_Выключатель IP23 однополюсный", classifNagr.vykluch, 1, 100, "Выключатель IP23 однополюсный"),
            ("GS_Выключатель IP23 однополюсный скрытой установки", classifNagr.vykluch, 1, 100, "Выключатель IP23 однополюсный скрытой установки"),
            ("GS_Выключатель IP44 однополюсный", classifNagr.vykluch, 1, 100, "Выключатель IP44 однополюсный"),
            ("GS_Розетка двухполюсная отк.установки", classifNagr.rozet, 1, 100, "Розетка двухполюсная отк. установки"),
            ("GS_Розетка двухполюсная отк.установки с защ.контактом", classifNagr.rozet, 1, 100, "Розетка двухполюсная отк. установки с защ. контактом"),
            ("GS_Розетка двухполюсная скрытой установки", classifNagr.rozet, 1, 100, "Розетка двухполюсная скрытой установки"),
            ("GS_Розетка двухполюсная скрытой установки с защитным контактом", classifNagr.rozet, 1, 100, "Розетка двухполюсная скрытой установки с защитным контактом"),
            ("GS_Розетка двухполюсная со степенью защиты не ниже IP44", classifNagr.rozet, 1, 100, "Розетка двухполюсная со степенью защиты не ниже IP44"),
            ("GS_Розетка двухполюсная со степенью защиты не ниже IP44 с защ.контактором", classifNagr.rozet, 1, 100, "Розетка двухполюсная со степенью защиты не ниже IP44 с защ. контактом"),
            ("GS_Светильник высокого давления", classifNagr.svet, 1, 60, "Светильник высокого давления"),
            ("GS_Светильник линейный люминесцентный", classifNagr.svet, 1, 60, "Светильник линейный люминесцентный"),
            ("GS_Светильник линейный светодиодный", classifNagr.svet, 1, 60, "Светильник линейный светодиодный"),
            ("GS_Светильник с лампой накаливания", classifNagr.svet, 1, 60, "Светильник с лампой накаливания"),
            ("GS_Светильник с люминесцентными лампами", classifNagr.svet, 1, 60, "Светильник с люминесцентными лампами"),
            ("GS_Светильник светодиодный", classifNagr.svet, 1, 60, "Светильник светодиодный")
        };

        /// <summary>
        /// Each constant repeats the first field of a classifNagr_obozn entry, except clnagrPower,
        /// whose value has no entry there; renaming a family means changing both places.
        /// </summary>
        public const string clnagrFloor = "GS_Щит этажный распределительный_тип 1";
        public const string clnagrFloor2 = "GS_Щит этажный распределительный_тип 2";
        public const string clnagrMOP = "GS_Щит освещения";
        public const string clnagrPower = "GS_ИС";
        public const string clnagrLift = "GS_Щит лифтовых установок";
        public const string clnagrAvarOsvesch = "GS_Щит аварийного освещения";
        public const string clnagrRP = "GS_Шкаф РП";
        public const string clnagrKvart = "GS_Щит квартирный";
        public const string clnagrShkafUpr = "GS_Шкаф управления";
        public const string clnagrIOS = "GS_Щит ИОС";
        public const string clnagrYATP = "GS_Щит ЯТП";
        public const string clnagrBKT = "GS_Щит БКТ";
        public const string clnagrNagrElem = "GS_Нагревательный элемент";
        public const string clnagrBatarAkum = "GS_Батарея аккумуляторная";

        public static string prefixPE = "одножил PE";
        public static double naprTokKZ1faza = 220.0;//напряжение в питающей сети, расчитываем ток КЗ для однофазной нагрузки

        /// <summary>
        /// Each colour is built with FromArgb(r, g, b) and so is fully opaque. colorSelectLine and
        /// colorZaschUstr share the same RGB value but are separate fields, so changing one does
        /// not change the other.
        /// </summary>
        public class PSColors
        {
            public PSColors() { }
            public static Color colorInputParams = Color.FromArgb(217, 226, 243);
            public static Color colorRaschResult = Color.FromArgb(255, 243, 202);
            public static Color colorPadenNapr = Color.FromArgb(244, 176, 132);
            public static Color colorZaschUstr = Color.FromArgb(226, 239, 217);
            //выделение записи в списке локальных щитков/без линии
            public static Color colorSelectLine = Color.FromArgb(226, 239, 217);
            public static Color colorLightGray = Color.FromArgb(240, 240, 240);
        }
    }
}
