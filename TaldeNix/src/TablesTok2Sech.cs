/*
 * Static lookup tables pairing a conductor cross-section with a permissible continuous current.
 * They cover aluminium and copper, multi-core and single-core, each in a plain and a GOST variant.
 * Every list is sorted by cross-section, and the currents rise along with it, so a scan from the
 * start meets sections in increasing order.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace TaldeNix
{
    public class TablesTok2Sech
    {
        /// <summary>
        /// Nothing to set up: all tables are static and are filled before the class is first used.
        /// </summary>
        public TablesTok2Sech()
        {

        }
        /* Sourse http://www.electroby.ru/stati/otkrytaja_prokladka_kabelnih_linij/the_dependence_of_the_cable_cores_voltage_drop_from_the_cross_section_and_current/2018-05-07-100 */

        // (сечении, допуст_значен_тока_ДЛИТДОП.ТОКА)
        // НАГРУЗОЧНАЯ СПОСОБНОСТЬ РЕШТЕК,мостов, коробок
        // АЛЮМИНИЕВЫХ ЖИЛ ВВГ
        /// <summary>
        /// Sourse http://www.electroby.ru/stati/otkrytaja_prokladka_kabelnih_linij/the_dependence_of_the_cable_cores_voltage_drop_from_the_cross_section_and_current/2018-05-07-100
        /// </summary>
        public static List<(double, double)> Tok2Sech_Alum = new List<(double, double)>()
        {
            (2.5, 19), (4, 27), (6, 32), (10, 42), (16, 60), (25, 75), (35, 90), (50, 110), (70, 140), (95, 170), (120, 200), (150, 235), (185, 270), (240, 345)
        };

        /// <summary>
        /// GOST variant of the multi-core aluminium table. It starts at 2.5 like the plain one but
        /// runs on to 400, with higher currents at the same section, such as 50 instead of 42 at
        /// 10.
        /// </summary>
        public static List<(double, double)> Tok2Sech_AlumGOST = new List<(double, double)>()
        {
            (2.5, 21), (4, 29), (6, 37), (10, 50), (16, 67), (25, 87), (35, 106), (50, 126), (70, 161), (95, 197), (120, 229), (150, 261), (185, 302), (240, 359), (300, 424), (400, 501)
        };


        // АЛЮМИНИЕВЫЕ ЖИЛ АВВГ
        /// <summary>
        /// Sourse http://www.electroby.ru/stati/otkrytaja_prokladka_kabelnih_linij/the_dependence_of_the_cable_cores_voltage_drop_from_the_cross_section_and_current/2018-05-07-100
        /// </summary>
        public static List<(double, double)> Tok2Sech_Alum1wire = new List<(double, double)>()
        {
            (2.5, 23), (4, 31), (6, 38), (10, 60), (16, 75), (25, 105), (35,130), (50, 165), (70, 210), (95, 250), (120, 295), (150,340), (185, 390), (240, 465)
        };

        /// <summary>
        /// Single-core aluminium GOST table, the widest aluminium range, from 2.5 up to 1000; the
        /// first item is the section, the second the current.
        /// </summary>
        public static List<(double, double)> Tok2Sech_Alum1wireGOST = new List<(double, double)>()
        {
            (2.5, 22), (4, 30), (6, 37), (10, 50), (16, 68), (25, 92), (35,113), (50, 139), (70, 176), (95, 217), (120, 253), (150,290), (185, 336), (240, 401), (300, 464), (400, 544), (500, 636), (625, 744), (800, 858), (1000, 972)
        };

        // МЕДНЫХ ЖИЛ ВВГ
        /// <summary>
        /// Sourse http://www.electroby.ru/stati/otkrytaja_prokladka_kabelnih_linij/the_dependence_of_the_cable_cores_voltage_drop_from_the_cross_section_and_current/2018-05-07-100
        /// </summary>
        public static List<(double, double)> Tok2Sech_Cup = new List<(double, double)>()
        {
            (1.5, 19), (2.5, 25), (4, 35), (6, 42), (10, 55), (16, 75), (25,95), (35, 120), (50, 145), (70, 180), (95, 220), (120,260), (150, 305), (185, 350), (240, 440)
        };

        /// <summary>
        /// GOST copper table from 1.5 to 400; at 16 it gives 84, where the plain copper table gives
        /// 75.
        /// </summary>
        public static List<(double, double)> Tok2Sech_CupGOST = new List<(double, double)>()
        {
            (1.5, 21), (2.5, 27), (4, 36), (6, 46), (10, 63), (16, 84), (25,112), (35, 137), (50, 167), (70, 211), (95, 261), (120, 302), (150, 346), (185, 397), (240, 472), (300, 542), (400, 633)
        };
        // МЕДНЫХ ЖИЛ ВВГ
        /// <summary>
        /// Sourse http://www.electroby.ru/stati/otkrytaja_prokladka_kabelnih_linij/the_dependence_of_the_cable_cores_voltage_drop_from_the_cross_section_and_current/2018-05-07-100
        /// </summary>
        public static List<(double, double)> Tok2Sech_Cup1wire = new List<(double, double)>()
        {/* Sourse http://www.electroby.ru/stati/otkrytaja_prokladka_kabelnih_linij/the_dependence_of_the_cable_cores_voltage_drop_from_the_cross_section_and_current/2018-05-07-100 */
            (1.5, 23), (2.5, 30), (4, 41), (6, 50), (10, 80), (16, 100), (25,140), (35, 170), (50, 215), (70, 270), (95, 325), (120,385), (150, 440), (185, 510), (240, 605)
        };

        /// <summary>
        /// GOST single-core copper table from 1.5 up to 1000. At no shared section is it above the
        /// plain single-core copper values, such as 68 against 80 at 10.
        /// </summary>
        public static List<(double, double)> Tok2Sech_Cup1wireGOST = new List<(double, double)>()
        {/* Sourse http://www.electroby.ru/stati/otkrytaja_prokladka_kabelnih_linij/the_dependence_of_the_cable_cores_voltage_drop_from_the_cross_section_and_current/2018-05-07-100 */
            (1.5, 22), (2.5, 30), (4, 39), (6, 50), (10, 68), (16, 89), (25,121), (35, 147), (50, 179), (70, 226), (95, 280), (120,326), (150, 373), (185, 431), (240, 512), (300, 591), (400, 685), (500, 792), (625, 910), (800, 1030), (1000, 1143)
        };
    }
}
