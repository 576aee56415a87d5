/*
 * Creates, registers and unregisters two Revit dynamic model updaters: an area updater that
 * watches ducts and duct and pipe fittings, and a length updater that watches pipes and ducts.
 * Each instance is stored in a static field. The manual VOB commands read those fields to run the
 * same calculations on demand. Registration errors are logged instead of thrown.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalriTix.Cad.Rme.MEP.Vob;
using Belmevex.Suite.RVT.Services;

using System;
using System.Collections.Generic;

namespace Belmevex.Suite.RVT.Modules.Prefab.VOB
{
    using UI = Autodesk.Revit.UI;

    public class VOBUpdaterHandler : PluginBase
    {
        /// <summary>
        /// Set only by the Start methods and null before they run.
        /// </summary>
        private static UpdaterVOBAreaDuct m_updaterVOBDuct;
        private static VOBLengthPipeUpdater m_updaterVOBLenght;

        internal static UpdaterVOBAreaDuct UpdaterDuct => m_updaterVOBDuct;
        internal static VOBLengthPipeUpdater UpdaterLenght => m_updaterVOBLenght;

        internal static UI.Result StartDuctUpdater(UI.UIControlledApplication application)
        {
            try
            {
                m_updaterVOBDuct = new UpdaterVOBAreaDuct(application.ActiveAddInId, true);
                // The second argument registers the updater as optional, so documents it touched
                // can open without it.
                UpdaterRegistry.RegisterUpdater(UpdaterDuct, true);

                ElementClassFilter classFilterCreate = new ElementClassFilter(typeof(Duct));
                // Two triggers on the Duct class: one fires when a duct is added, the other on a
                // change to an existing duct.
                UpdaterRegistry.AddTrigger(UpdaterDuct.GetUpdaterId(), classFilterCreate, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(UpdaterDuct.GetUpdaterId(), classFilterCreate, Element.GetChangeTypeAny());

                // Both fitting categories are included, so pipe fittings also trigger the area
                // updater.
                BuiltInCategory[] bics = new List<BuiltInCategory>() { BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_PipeFitting }.ToArray();
                // With inverted set to false, the filter passes elements in the listed categories.
                ElementMulticategoryFilter categoryFilterCreate = new ElementMulticategoryFilter(bics, false);
                UpdaterRegistry.AddTrigger(UpdaterDuct.GetUpdaterId(), categoryFilterCreate, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(UpdaterDuct.GetUpdaterId(), categoryFilterCreate, Element.GetChangeTypeAny());
            }
            catch (Exception ex)
            {
                LogService.Log("VOB Duct Updater could not be registered. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Error);
            }
            // Succeeded is returned even after a logged error. If the constructor threw, the field
            // stays null and the area command later returns Failed.
            return UI.Result.Succeeded;
        }

        internal static UI.Result StartLengthUpdater(UI.UIControlledApplication application)
        {
            try
            {
                m_updaterVOBLenght = new VOBLengthPipeUpdater(application.ActiveAddInId, true);
                UpdaterRegistry.RegisterUpdater(UpdaterLenght, true);

                // Pipes and ducts each get an addition trigger and a change trigger.
                ElementClassFilter classFilterCreatePipes = new ElementClassFilter(typeof(Pipe));
                UpdaterRegistry.AddTrigger(UpdaterLenght.GetUpdaterId(), classFilterCreatePipes, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(UpdaterLenght.GetUpdaterId(), classFilterCreatePipes, Element.GetChangeTypeAny());
                ElementClassFilter classFilterCreateDucts = new ElementClassFilter(typeof(Duct));
                UpdaterRegistry.AddTrigger(UpdaterLenght.GetUpdaterId(), classFilterCreateDucts, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(UpdaterLenght.GetUpdaterId(), classFilterCreateDucts, Element.GetChangeTypeAny());
            }
            catch (Exception ex)
            {
                LogService.Log("VOB Length Updater could not be registered. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Error);
            }
            // Like the duct variant, this reports success whether or not registration worked.
            return UI.Result.Succeeded;
        }

        /// <summary>
        /// If the duct updater was never created, the null property throws, and the exception is
        /// logged and reported as Failed.
        /// </summary>
        internal static UI.Result StopDuctUpdater(UI.UIControlledApplication application)
        {
            try
            {
                UpdaterRegistry.UnregisterUpdater(UpdaterDuct.GetUpdaterId());
            }
            catch (Exception ex)
            {
                LogService.Log("VOB Duct Updater could not be stopped. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Error);
                return UI.Result.Failed;
            }
            return UI.Result.Succeeded;
        }

        /// <summary>
        /// Unlike StopDuctUpdater, this returns Succeeded even when unregistering throws.
        /// </summary>
        internal static UI.Result StopLengthUpdater(UI.UIControlledApplication application)
        {
            try
            {
                UpdaterRegistry.UnregisterUpdater(UpdaterLenght.GetUpdaterId());
            }
            catch (Exception ex)
            {
                LogService.Log("VOB Length Updater could not be registered. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Error);
            }
            return UI.Result.Succeeded;
        }
    }
}
