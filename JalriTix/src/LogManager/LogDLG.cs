/*
 * Holds log entries as rows of a details list view and hands the caller the selected entry's
 * handle. AddLogEntry turns the level into text and keeps the handle in the row's Tag.
 * GetCurrentHandle reads that Tag back, so a zoom action hooked to ZoomButton can find the object
 * of the selected row.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JalriTix.LogManager
{
    /// <summary>
    /// The weight of a log entry. ERROR and FEHLER are other spellings of Error.
    /// </summary>
    public enum LogLevel
    {
        Information,
        Warning,
        Error,
        /// <summary>
        /// These have the same value as Error, so LevelText shows "Error" and the row turns red for
        /// them too.
        /// </summary>
        ERROR = Error,
        FEHLER = Error
    }

    /// <summary>
    /// Collects the log entries of a command (message, level and the handle of the object it is
    /// about) and lists them; the zoom button lets the caller zoom to the selected entry's object.
    /// </summary>
    public class LogDLG : Form
    {
        private ListView listViewLog;
        private ColumnHeader columnLevel;
        private ColumnHeader columnMessage;
        private ColumnHeader columnHandle;
        private Button buttonZoom;
        private Button buttonClose;

        public LogDLG()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The button the caller hooks its zoom action to
        /// </summary>
        public Button ZoomButton
        {
            get { return buttonZoom; }
        }

        public void AddLogEntry(string message, LogLevel level)
        {
            AddLogEntry(message, level, null);
        }

        public void AddLogEntry(string message, LogLevel level, string handle)
        {
            ListViewItem item = new ListViewItem(LevelText(level));
            item.SubItems.Add(message);
            item.SubItems.Add(handle ?? string.Empty);
            // The Tag keeps the real handle, null included, while the shown column uses empty
            // text.
            item.Tag = handle;
            if (level == LogLevel.Error) item.ForeColor = Color.Red;
            listViewLog.Items.Add(item);
        }

        public bool HasLogEntries()
        {
            return listViewLog.Items.Count > 0;
        }

        public void EraseLog()
        {
            listViewLog.Items.Clear();
        }

        /// <summary>
        /// The handle of the selected entry, or null when none is selected or it has no handle
        /// </summary>
        public string GetCurrentHandle()
        {
            if (listViewLog.SelectedItems.Count == 0) return null;
            // MultiSelect is off, so at most one item is selected.
            return listViewLog.SelectedItems[0].Tag as string;
        }

        private static string LevelText(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Information: return "Information";
                case LogLevel.Warning: return "Warning";
                // Also takes values outside the named members, e.g. (LogLevel)5.
                default: return "Error";
            }
        }

        /// <summary>
        /// Close returns OK and is the AcceptButton, so Enter closes the dialog; no handler is
        /// attached to the zoom button here.
        /// </summary>
        private void InitializeComponent()
        {
            this.listViewLog = new ListView();
            this.columnLevel = new ColumnHeader();
            this.columnMessage = new ColumnHeader();
            this.columnHandle = new ColumnHeader();
            this.buttonZoom = new Button();
            this.buttonClose = new Button();
            this.SuspendLayout();
            // 
            // listViewLog
            // 
            this.listViewLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listViewLog.Columns.AddRange(new ColumnHeader[] { this.columnLevel, this.columnMessage, this.columnHandle });
            this.listViewLog.FullRowSelect = true;
            this.listViewLog.HideSelection = false;
            this.listViewLog.Location = new Point(12, 12);
            this.listViewLog.MultiSelect = false;
            this.listViewLog.Name = "listViewLog";
            this.listViewLog.Size = new Size(660, 300);
            this.listViewLog.View = View.Details;
            this.columnLevel.Text = "Level";
            this.columnLevel.Width = 90;
            this.columnMessage.Text = "Message";
            this.columnMessage.Width = 460;
            this.columnHandle.Text = "Handle";
            this.columnHandle.Width = 90;
            // 
            // buttonZoom
            // 
            this.buttonZoom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonZoom.Location = new Point(12, 322);
            this.buttonZoom.Name = "buttonZoom";
            this.buttonZoom.Size = new Size(90, 27);
            this.buttonZoom.Text = "Zoom";
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.DialogResult = DialogResult.OK;
            this.buttonClose.Location = new Point(582, 322);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(90, 27);
            this.buttonClose.Text = "Close";
            // 
            // LogDLG
            // 
            this.AcceptButton = this.buttonClose;
            this.ClientSize = new Size(684, 361);
            this.Controls.Add(this.listViewLog);
            this.Controls.Add(this.buttonZoom);
            this.Controls.Add(this.buttonClose);
            this.Name = "LogDLG";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Log";
            this.ResumeLayout(false);
        }
    }
}
