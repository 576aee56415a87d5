/*
 * Revit updater that merges the added and modified element ids of each run and passes them to
 * CommandHandler.UpdateModel. If any of those ids is already in CommandHandler.addedIds, where
 * UpdateModel's writes are recorded, it clears that set and returns without updating.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belmevex.Suite.RVT.Modules.Prefab.Calc.Updater
{
    public class CalcUpdater : IUpdater
    {
        private AddInId _addInId;
        private UpdaterId _updaterId;
        private const string _name = "CalcUpdater";
        private Document _doc;
        public string updaterGuid = "A20FA46D-A029-4CFB-9393-91DEB6182089";

        public CalcUpdater(AddInId id)
        {
            _addInId = id;
            _updaterId = new UpdaterId(_addInId, new Guid(updaterGuid));
            // Every construction replaces the shared list, dropping any ids recorded so far.
            CommandHandler.addedIds = new List<ElementId>();
        }

        public void Execute(UpdaterData upData)
        {
            _doc = upData.GetDocument();
            ICollection<ElementId> addedElements = new List<ElementId>();

            addedElements = upData.GetAddedElementIds();
            foreach (ElementId eId in upData.GetModifiedElementIds())
            {
                addedElements.Add(eId);
            }

            // Example: if UpdateModel wrote element 42, a later run that reports 42 among its
            // changes clears the set and skips every reported element, including any others in
            // that run.
            if (CommandHandler.addedIds.Intersect(addedElements).ToList().Count > 0)
            {
                CommandHandler.addedIds.Clear();
                return;
            }

            CommandHandler.UpdateModel(_doc, addedElements);
        }


        public string GetAdditionalInformation()
        {
            return _name;
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.RoomsSpacesZones;
        }

        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public string GetUpdaterName()
        {
            return _name;
        }
    }
}
