/*
 * Checks with a regular expression whether a string is an unsigned number with an optional dot
 * decimal separator.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows;
using Autodesk.Revit.DB;
using System.Text.RegularExpressions;

namespace TaldeNix
{
    public class Develop
    {
        public static bool CheckStringIsDouble(string strd)
        {
            // Accepts "12", "1.5" and ".5"; rejects "5.", signs, commas and empty strings.
            Regex curRegex = new Regex(@"^[0-9]*\.?[0-9]+$");
            return curRegex.IsMatch(strd);
        }
    }
}
