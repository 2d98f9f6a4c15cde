using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace TaldeNix
{
    /// <summary>
    /// Параметры-двойники: параметр плагина и параметр с тем же смыслом в семействах проекта
    /// (например, GS_Номинальная мощность и ADSK_Номинальная мощность). Helper.CSetGetParams.SetParam
    /// пишет значение в оба. Пары - строки спецификации шаблона "GS_Соответствие параметров"
    /// (две колонки), которую SettingProject.CheckLoad_Specifs_GSParams копирует в проект.
    /// </summary>
    public class CParamsMap
    {
        public static CParamsMap parmap;
        private Dictionary<string, string> twins = new Dictionary<string, string>();

        /// <summary>
        /// Перечитывает пары из документа; строки с пустой ячейкой пар не дают.
        /// </summary>
        public void ReadMapping(Document doc)
        {
            twins = new Dictionary<string, string>();
            foreach (List<string> row in CScheduleUtils.GetDataFromAnySpecif(doc, "GS_Соответствие параметров", 2))
            {
                if (row[0] == "" || row[1] == "") continue;
                twins[row[0]] = row[1];
                twins[row[1]] = row[0];
            }
        }

        /// <summary>
        /// Имя двойника параметра (в какой бы колонке он ни стоял); "" - двойника нет.
        /// </summary>
        public string IsParamInOtherMap(string parName)
        {
            return twins.TryGetValue(parName, out string twin) ? twin : "";
        }
    }
}
