using System.IO;

namespace JalriTix.Windows.Forms.ExplorerTree
{
    /// <summary>
    /// Tag for one tree node. Path starts null and Dir starts false, so an unset tag reads as a
    /// file with no path.
    /// </summary>
    public class TRNodeTag
    {
        #region Fields
        private string myPath;
        private bool myisDir;
        #endregion

        #region Properties

        
        /// <summary>
        /// Der Pfad der Datei oder des Verzeichnisses
        /// </summary>
        public string Path { get { return this.myPath; } set { this.myPath = value; } }
        /// <summary>
        /// Gibt an ob es sich um ein Verzeichnis handelt
        /// </summary>
        public bool Dir { get { return this.myisDir; } set { this.myisDir = value; } }
        #endregion
    }
}
