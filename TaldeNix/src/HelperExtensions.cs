using System.Windows.Forms;
using System.Xml;
using Autodesk.Revit.DB;

namespace TaldeNix
{
    /// <summary>
    /// Вызовы в форме расширений (ee.GetParam(...), row.GetStringFromGrid(...)) передаются
    /// статическим методам Helper и MyELSE.
    /// </summary>
    public static class HelperExtensions
    {
        public static bool SetParam(this Element ee, string parname_, string value) => Helper.CSetGetParams.SetParam(ee, parname_, value);
        public static bool GetParam(this Element ee, string parname_, out Parameter par) => Helper.CSetGetParams.GetParam(ee, parname_, out par);
        public static bool GetParamValue(this Element ee, string parname_, out double value, bool adsk2gs = true) => Helper.CSetGetParams.GetParamValue(ee, parname_, out value, adsk2gs);
        public static bool GetParamValue(this Element ee, string parname_, out int value) => Helper.CSetGetParams.GetParamValue(ee, parname_, out value);
        public static bool GetParamValue(this Element ee, string parname_, out string value) => Helper.CSetGetParams.GetParamValue(ee, parname_, out value);
        public static double My_St2D(this string ss) => Helper.My_St2D(ss);
        public static string GetStringFromGrid(this DataGridViewRow dgvr, string sc) => Helper.GetGridValues.GetStringFromGrid(dgvr, sc);
        public static int GetIntFromGrid(this DataGridViewRow dgvr, string sc, string defVal = "0") => Helper.GetGridValues.GetIntFromGrid(dgvr, sc, defVal);
        public static bool isKorobkaElem(this Element ee, bool takeSjim = false) => MyELSE.isKorobkaElem(ee, takeSjim);
        public static bool is_element_of_category(this Element e, BuiltInCategory c) => Helper.is_element_of_category(e, c);
        public static string strAttr(this XmlElement xe, string name) => xe.GetAttribute(name);
    }
}
