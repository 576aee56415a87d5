using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.MEP.Vob
{
    /// <summary>
    /// What the VOB updaters share: their id and name, and on a change the calculation of the added
    /// and changed elements while the updater is active.
    /// </summary>
    public abstract class VobUpdater : IUpdater
    {
        private readonly string _name;
        private readonly UpdaterId _updaterId;
        private readonly bool _isActive;

        protected VobUpdater(AddInId id, Guid updaterGuid, string name, bool isActive)
        {
            _updaterId = new UpdaterId(id, updaterGuid);
            _name = name;
            _isActive = isActive;
        }

        /// <summary>
        /// Writes the VOB value into the elements; the caller has a transaction open.
        /// </summary>
        protected abstract void Calculate(Document doc, List<ElementId> ids);

        public void Execute(UpdaterData data)
        {
            if (_isActive)
            {
                Calculate(data.GetDocument(), data.GetAddedElementIds().Concat(data.GetModifiedElementIds()).ToList());
            }
        }

        public string GetAdditionalInformation() => _name;

        public ChangePriority GetChangePriority() => ChangePriority.MEPFixtures;

        public UpdaterId GetUpdaterId() => _updaterId;

        public string GetUpdaterName() => _name;
    }
}
