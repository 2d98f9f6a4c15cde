using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TaldeNix
{
    /// <summary>
    /// Чтение и запись спецификаций плагина (GS_...), которые SettingProject.CheckLoad_Specifs_GSParams
    /// копирует из шаблона. Как и в KeySpecif, таблица читается из тела спецификации (первые строки -
    /// шапка); строка ключевой спецификации - элемент-ключ, ячейки - его параметры.
    /// </summary>
    public static class CScheduleUtils
    {
        static ViewSchedule FindSpec(Document doc, string specName)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().FirstOrDefault(x => x.Name == specName);
        }

        /// <summary>
        /// Строки тела спецификации без headerRows строк шапки, каждая - тексты ее ячеек. Пустой список,
        /// если в проекте нет такой спецификации.
        /// </summary>
        public static List<List<string>> GetDataFromAnySpecif(Document doc, string specName, int headerRows)
        {
            ViewSchedule spec = FindSpec(doc, specName);
            if (spec == null) return new List<List<string>>();
            TableSectionData body = spec.GetTableData().GetSectionData(SectionType.Body);
            return Enumerable.Range(headerRows, Math.Max(0, body.NumberOfRows - headerRows))
                .Select(r => Enumerable.Range(0, body.NumberOfColumns).Select(c => spec.GetCellText(SectionType.Body, r, c)).ToList()).ToList();
        }

        /// <summary>
        /// Пары (классификация нагрузок без "GS_" или группа элементов, база идентификатора GS_ID) из
        /// ключевой спецификации GS_BaseID.
        /// </summary>
        public static List<(string, string)> GetBaseIDFromSpec(Document doc)
        {
            return GetDataFromAnySpecif(doc, "GS_BaseID", 2).Select(x => (x[0], x[1])).ToList();
        }

        /// <summary>
        /// Записывает строки в ключевую спецификацию: первая ячейка - имя ключа (строки), следующие -
        /// значения полей спецификации по порядку. Ключи, которых в спецификации нет, пропускаются.
        /// </summary>
        public static void SaveDataIntoSpec(Document doc, List<List<string>> data, string specName)
        {
            ViewSchedule spec = FindSpec(doc, specName);
            List<Element> keys = new FilteredElementCollector(doc, spec.Id).WhereElementIsNotElementType().ToList();
            using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
            {
                tr.Start();
                foreach (List<string> row in data)
                {
                    Element key = keys.Find(x => x.Name == row[0]);
                    for (int i = 1; key != null && i < row.Count; i++)
                        Helper.CSetGetParams.SetParam(key, spec.Definition.GetField(i).GetName(), row[i]);
                }
                tr.Commit();
            }
        }
    }
}
