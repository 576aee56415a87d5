using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Opens an object for write for the length of a using block; an object that was only open for
    /// read is put back to read on Dispose.
    /// </summary>
    public sealed class Upgrader : IDisposable
    {
        private readonly DBObject _obj;
        private readonly bool _upgraded;

        public Upgrader(DBObject obj)
        {
            _obj = obj;
            if (!obj.IsWriteEnabled)
            {
                obj.UpgradeOpen();
                _upgraded = true;
            }
        }

        public void Dispose()
        {
            if (_upgraded)
                _obj.DowngradeOpen();
        }
    }
}
