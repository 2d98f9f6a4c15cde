/*
 * Revit dynamic model updater that copies a just-changed parameter's value into another fixed
 * parameter on the same family instance. Its application and updater ids are static, so every
 * instance shares them and each constructor call overwrites them. Execute does nothing until the
 * static active flag is set, which the registering code does after adding triggers. Reading and
 * writing the values go through helper methods, and the value is carried between them as a string.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Security.Permissions;

namespace DMU
{
    public class ParamsUpdater : IUpdater
    {
        static AddInId m_appId;
        /// <summary>
        /// GetUpdaterId returns this shared value, so it always reflects the id built by the most
        /// recent constructor call.
        /// </summary>
        static UpdaterId m_updaterId;

        public static Boolean m_updateActive = false;


        public ParamsUpdater(AddInId id)
        {
            m_appId = id;
            m_updaterId = new UpdaterId(m_appId, new Guid("0C8DB7CB-869D-4143-8A54-CFE48F53CD6A"));

        }

        /// <summary>
        /// Only one value is copied per call: the first modified family instance that has a
        /// triggered parameter, and the first such parameter in its Parameters order.
        /// </summary>
        public void Execute(UpdaterData data)
        {
            if (!m_updateActive)
                return;

            Document doc = data.GetDocument();

            Parameter modParam = null;
            FamilyInstance fInst = null;
            IList<ElementId> ids = data.GetModifiedElementIds();
            foreach (ElementId el_id in ids)
            {
                // Only family instances are handled; any other element (e.g. a type) is skipped.
                fInst = doc.GetElement(el_id) as FamilyInstance;
                if (fInst == null) continue;
                foreach (Parameter par in fInst.Parameters)
                {
                    if (data.IsChangeTriggered(el_id, Element.GetChangeTypeParameter(par))) { modParam = par; break; }
                }
                // Breaking here keeps fInst on the instance that owns modParam. Without it, later
                // ids would overwrite fInst.
                if (modParam != null) break;
            }
            string val = null;
            // No family instance with a triggered parameter: nothing to copy.
            if (modParam == null) return;
            TaldeNix.Helper.CSetGetParams.GetParamValue(fInst, modParam.Definition.Name, out val);
            // The target is set by a fixed parameter name. A null val from the getter is passed on
            // as is.
            TaldeNix.Helper.CSetGetParams.SetParam(fInst, "ADSK_Примечание", val);
        }

        public string GetAdditionalInformation()
        {
            return "Parameters Updater example: react on parameters changing";
        }

        public ChangePriority GetChangePriority()
        {
            // MEPFabrication sets where this updater runs relative to other updaters in Revit's
            // priority order.
            return ChangePriority.MEPFabrication;
        }

        public UpdaterId GetUpdaterId()
        {
            return m_updaterId;
        }

        public string GetUpdaterName()
        {
            return "Parameters Updater";
        }
    }
}
