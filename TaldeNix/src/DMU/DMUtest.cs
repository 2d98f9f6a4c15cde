/*
 * Registers one parameter updater for the session and subscribes it to parameter changes on
 * electrical equipment. The static updater field makes registration happen only once: later calls
 * collect instances but add nothing. Triggers are built from the parameters of the instances
 * present at the first call, and the updater's active flag is switched on only after all triggers
 * exist.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DMU
{
    

    public class DMUtest
    {
        public static ParamsUpdater updater = null;

        public static void test(UIControlledApplication application, Document doc)
        {
            List<FamilyInstance> fOs = new FilteredElementCollector(doc)
            .OfClass(typeof(FamilyInstance))
            .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
            .OfType<FamilyInstance>().ToList();

            // Only the first call registers and adds triggers, so parameters that appear on
            // equipment after that call never fire the updater.
            if (updater == null)
            {
                updater = new ParamsUpdater(application.ActiveAddInId);
                UpdaterRegistry.RegisterUpdater(updater);
                List<string> names = new List<string>();
                ElementCategoryFilter catFilter = new ElementCategoryFilter(BuiltInCategory.OST_ElectricalEquipment);
                foreach (FamilyInstance fo in fOs)
                {
                    // Instances whose type has the same name contribute their parameters once; the
                    // first instance found for each type name supplies the list.
                    if (names.Contains(fo.Symbol.Name)) continue;
                    names.Add(fo.Symbol.Name);
                    foreach (Parameter par in fo.Parameters)
                    {
                        // The filter is the whole category, so a change to this parameter on any
                        // electrical equipment element fires the updater, not just on this
                        // instance.
                        UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), catFilter, Element.GetChangeTypeParameter(par));
                    }
                }
                ParamsUpdater.m_updateActive = true;
            }
        }
    }
}
