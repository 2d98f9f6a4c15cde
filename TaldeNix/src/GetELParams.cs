/*
 * Reads electrical values for a family instance, trying instance parameters first, then the
 * instance's type or its electrical system, with some methods falling back to a fixed default when
 * nothing gives a positive value.
 */
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TaldeNix
{
    public class GetELParams
    {
        public static double GetUstPower(FamilyInstance fi)
        {
            double ustUst = 0;

            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.gsUstanMoshn, out ustUst);

            // Each later lookup runs only while the value is still below min_double, so the first
            // positive value found wins.
            if (ustUst < FSKParams.min_double) Helper.CSetGetParams.GetParamValue(fi.Symbol, FSKParams.LookupParams.gsUstanMoshn, out ustUst);

            if (ustUst < FSKParams.min_double) Helper.CSetGetParams.GetParamValue(fi, "ADSK_Номинальная мощность", out ustUst);
            if (ustUst < FSKParams.min_double) Helper.CSetGetParams.GetParamValue(fi.Symbol, "ADSK_Номинальная мощность", out ustUst);

            // The unit division is applied only to a positive result, so a missing power stays
            // zero.
            if (ustUst > FSKParams.min_double) ustUst = ustUst / PSParams.ValOnWatt;

            return ustUst;

        }
        public static double GetU(FamilyInstance fi, ElectricalSystem es)
        {
            double res = 0;

            if (es != null) res = es.Voltage / PSParams.ValOnVolt;
            if (res < FSKParams.min_double)
            {
                // The type's voltage is used only when the system is null or its voltage comes out
                // below min_double; if this lookup fails the result stays 0.
                if (Helper.CSetGetParams.GetParamValue(fi.Symbol, FSKParams.LookupParams.gsNapr, out double voltage)) res = voltage / PSParams.ValOnVolt;
            }
            return res;
        }
        public static double GetCosFi(FamilyInstance fi, ElectricalSystem es)
        {
            double res = 0;

            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.gsCoefMoschnost, out res);
            if (res < FSKParams.min_double)
                if (es != null) res = es.PowerFactor;
            // With neither the parameter nor a system, the power factor defaults to 1.
            if (res < FSKParams.min_double) res = 1;
            return res;
        }
        public static double GetCoefSprosa(FamilyInstance fi)
        {
            double res = 0;
            Helper.CSetGetParams.GetParamValue(fi, "Усредненный коэффициент спроса", out  res);
            if (Helper.Eq0(res)) Helper.CSetGetParams.GetParamValue(fi, "GS_Коэффициент спроса", out  res);

            if (Helper.Eq0(res)) res = 1;
            return res;
        }
        public static int GetCabLinQty(FamilyInstance fi, ElectricalSystem es)
        {
            int res = 0;
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.fskCabLinQty, out  res);
            // Unlike the other getters there is no default here, so 0 can be returned.
            if (res == 0) if (es != null) res = es.RunsNumber;
            return res;
        }

        public static int GetFazQty(FamilyInstance fi, ElectricalSystem es)
        {
            int res = 0;
            Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.ProvodFazQty, out  res);
            if (res == 0)
                if (es != null) res = es.HotConductorsNumber;
            // Three phases are assumed when neither the parameter nor the system gives a count.
            if (res == 0) res = 3;
            return res;
        }
    }
}
