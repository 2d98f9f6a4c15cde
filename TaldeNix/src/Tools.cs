/*
 * Revit helpers that clear the UI selection, find open documents matching the current document's
 * Revit links by path, and write text parameters on a family instance. The parameter setters all
 * fetch parameters through CSetGetParams and also write the same fixed unit text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using _RDBApp = Autodesk.Revit.ApplicationServices.Application;

using static TaldeNix.Helper;

namespace TaldeNix
{
    public class Tools
    {
        public static bool ClearSelection(UIDocument uiDoc)
        {
            // When the selection object is not valid, nothing is changed and false is returned.
            bool isSelected = uiDoc.Selection.IsValidObject;
            if (isSelected)
            {
                var ids = new List<ElementId>();
                ids.Add(ElementId.InvalidElementId);
                uiDoc.Selection.SetElementIds(ids);
            }
            return isSelected;
        }

        public static List<Document> GetLinkedDocuments(Document _document)
        {
            IEnumerable<ExternalFileReference> refLinks = GetRevitLinkTypeElements(_document);
            // Each link reference becomes a user-visible path string, which is then compared
            // against open documents.
            List<string> linkedFileNames = refLinks.Select(x => ModelPathUtils.ConvertModelPathToUserVisiblePath(x.GetAbsolutePath())).ToList();
            List<Document> result = _document.Application.Documents.Cast<Document>()
                .Where(doc => linkedFileNames.Any(fileName => doc.PathName.Equals(fileName))).ToList();
            return result;
        }

        //поиск связанных документов
        internal static IEnumerable<ExternalFileReference> GetRevitLinkTypeElements(Document doc)
        {
            var collector = new FilteredElementCollector(doc);
            // References are collected per link type, not per placed link instance.
            List<ExternalFileReference> refLinks = collector.OfCategory(BuiltInCategory.OST_RvtLinks)
                    .OfClass(typeof(RevitLinkType))
                    .Cast<RevitLinkType>()
                    .Select(x => x.GetExternalFileReference())
                    .ToList();

            return refLinks.ToList();
        }

        public static void SetObozn(FamilyInstance fi, string obozn)
        {
            // Each write happens only when GetParam reports the parameter was found; missing
            // parameters are skipped silently.
            if (CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsTipCab, out parr)) parr.Set(obozn);
            if (CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsEdIsm, out parr)) parr.Set("м");
        }

        public static void SetNaim(FamilyInstance fi, string naim)
        {
            if (CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsSechCab, out parr)) parr.Set(naim);
            if (CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsEdIsm, out parr)) parr.Set("м");
        }

        public static void SetOboznNaim(FamilyInstance fi, string obozn, string naim)
        {
            // This combines SetObozn and SetNaim into one call, so the unit parameter is written
            // once instead of twice.
            if (CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsTipCab, out parr)) parr.Set(obozn);
            if (CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsSechCab, out parr)) parr.Set(naim);
            if (CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsEdIsm, out parr)) parr.Set("м");
        }

    }
}
