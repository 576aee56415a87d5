/*
 * Sets up an AutoCAD project from directory configuration files found in the project's folders.
 * For every configured wing and level it creates construct and view drawings, naming each one by
 * filling placeholders in a naming template. It then inserts the matching constructs of other
 * trades into each drawing as scaled xref overlays. SetUp runs first in each public entry point:
 * it opens the current project into the static _proj, shared by all instances, and rebuilds
 * _parameterColl, which the generation loops extend with wing, level and configuration values
 * before each name is built. Most errors are collected in a LogDLG and shown at the end, and a
 * second group of helpers offers command-driven navigation of the project folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using JalriTix.Cad.Acd.RegDL;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.LogManager;
using JalriTix.ObjectXmlSerializer;
using JalriTix.Utils;
using JalriTix.Windows.Forms.Index;
using JalriTix.Windows.Forms.Project;
using ProjectNamespace = Autodesk.Aec.Project;
using JalriTix.Mathematics.Units;
using System.Collections.Specialized;
using System.Collections.Generic;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace JalriTix.Cad.Aca.Utils.Project.Manager
{
    /// <summary>
    /// Class <c>ProjectStartup</c>
    /// An instance of class <c>ProjectStartup</c> contains all functions that are neesssary
    /// to startup a project.
    /// </summary>
    public partial class ProjectStartup
    {
        /// <summary>
        /// Flag to determine wether generation mode is "automatic" or not
        /// </summary>
        private bool _automode;

        /// <summary>
        /// Instance of class ParameterCollection to hold all project specific parameters
        /// as defien in SpecParameters.xml
        /// </summary>
        private ParameterCollection _parameterColl;

        /// <summary>
        /// Number which determines the start of file numbers
        /// </summary>
        private int _baseNumberRun;

        /// <summary>
        /// Reference to manager for all projects; singleton class (Autodesk standard!)
        /// </summary>
        private Autodesk.Aec.Project.ProjectBaseManager _mgr = Autodesk.Aec.Project.ProjectBaseServices.Service.ProjectManager;

        /// <summary>
        /// Constructor class <c>ProjectStartup</c>
        /// </summary>
        public ProjectStartup()
        {
            // --------------------------------------------
            // Register Assemblies for contextmenu support
            // --------------------------------------------
            RegisterMyContextmenu.RegisterAssemblyForContext(GetType().Assembly);
        }

        /// <summary>
        /// Method <c>SetUp()</c>
        /// Method <c>SetUp()</c> Setup stuff for the process
        /// </summary>
        private bool SetUp()
        {
            // SetUp reports success only after the project is open and the parameter collection
            // has been rebuilt; every generation entry point checks this result and does nothing
            // when it is false.
            bool retVal = false;

            try
            {
                // Without a current project in the project manager there is nothing to open, so
                // the user is told and false is returned.
                if (!_mgr.HasCurrentProject)
                {
                    // --------------------
                    // No current project!
                    // --------------------
                    MessageBox.Show(string.Format("No actual project found"));
                }
                else
                {
                    // ---------------------------------------------------------
                    // Get directory and name of project and build project path
                    // ---------------------------------------------------------
                    if (_mgr.CurrentProjectFileName.Directory != _currentPath || _proj == null)
                    {
                        // The project is reopened only when the current project's directory
                        // differs from the cached _currentPath or nothing is cached yet; because
                        // _proj and _currentPath are static, another instance working on the same
                        // project reuses the already opened project and skips this slow step.
                        _currentFullPath = _mgr.CurrentProjectFileName.Path;
                        _currentPath = Path.GetDirectoryName(_currentFullPath);
                        // _name is later combined with _currentPath and the .apj extension by the
                        // mode, upgrade and downgrade commands to find the project file whose lock
                        // is checked.
                        _name = _mgr.CurrentProjectFileName.Name;

                        // -------------------------------
                        // Open project in read mode --> takes always some time!
                        // -------------------------------
                        _proj = _mgr.OpenProject(OpenMode.ForRead, _currentFullPath, true);
                    }

                    // A fresh collection on every call drops wing, level and configuration values
                    // left from an earlier run, so only the project-wide values are present until
                    // the generation loops add the others.
                    _parameterColl = new ParameterCollection();

                    // ------------------------------------
                    // Add all project wide parameters
                    // ------------------------------------
                    AddParametersProject();

                    retVal = true;
                }
            }
            catch (Exception e)
            {
                // Any failure while opening or reading the project is shown to the user and SetUp
                // returns false, which cancels the calling generation step.
                MessageBox.Show(string.Format("Project {0}\n, Path {1}\n throws Message:\n{2}", _name, _currentPath, e.Message));
            }
            return retVal;
        }

        /// <summary>
        /// Method <c>GetWings()</c>
        /// Method <c>GetWings()</c> Gets all wings defined in project
        /// </summary>
        private List<MyString> GetWings()
        {
            // Collects the ScheduleId of each wing in the order the project configuration
            // enumerates them; these are the same ids that directory configurations name as target
            // wings.
            List<MyString> allWings = new List<MyString>();
            
    
            foreach (ProjectNamespace.ProjectWing projectWing in _proj.Configuration.Wings)
            {
                allWings.Add(new MyString(projectWing.ScheduleId));
            }

            return allWings;
        }


        /// <summary>
        /// Method <c>GetLevels()</c>
        /// Method <c>GetLevels()</c> Gets all levels defined in project
        /// </summary>
        private List<MyString> GetLevels()
        {
            // Same as GetWings but for levels, giving the ScheduleIds that directory
            // configurations use as target levels.
            List<MyString> allLevels = new List<MyString>();

            foreach (ProjectNamespace.ProjectLevel projectLevel in _proj.Configuration.Levels)
            {
                allLevels.Add(new MyString(projectLevel.ScheduleId));
            }

            return allLevels;
        }

        /// <summary>
        /// Generates all constructs of the project and assigns the xref overlays
        /// </summary>
        public void GenerateConstructs()
        {
            // Nothing happens when SetUp fails; the user has already seen its message box.
            if (SetUp() && _proj != null)
            {
                // Any exception escaping the passes' own handlers is swallowed by the empty catch
                // below, so the caller sees no error and the log dialog is not shown in that case.
                try
                {
                    // Errors from both passes are collected in this dialog, which is only shown at
                    // the end when it has entries.
                    LogDLG logDlg = new LogDLG();
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();

                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Constructs will be created, please wait !!\n");

                    // The construct folder and all its subfolders are searched for configuration
                    // files; each file describes the constructs to create in its own folder.
                    DirectoryInfo constructDir = new DirectoryInfo(_proj.Configuration.ConstructLocation);
                    if (constructDir.Exists)
                    {
                        FileInfo[] dirConfFiles = constructDir.GetFiles("*" + DirectoryConfFileManager.GetFileExtension(), SearchOption.AllDirectories);

                        // The creation pass must come first, because the overlay pass only opens
                        // constructs whose .dwg file already exists next to their .xml.
                        GenerateConstructsInitialRun(dirConfFiles, logDlg);
                        GenerateConstructsAddXrefOverlayRun(dirConfFiles, logDlg);

                        stopwatch.Stop();
                        // In automatic mode the confirmation box is suppressed so that
                        // GenerateAllForMe can continue without user interaction.
                        if (!_automode)
                            MessageBox.Show("Constructs created + Xrefs overlays assigned! Please refresh projectnavigator!", "ProjectStartup", MessageBoxButtons.OK);
                    }

                    // Elapsed.Minutes and Elapsed.Seconds are time components while
                    // TotalMilliseconds is the whole span, so 65.5 seconds prints minutes = 1,
                    // seconds = 5, miliseconds = 65500. This line also runs when the construct
                    // folder does not exist, reporting the time spent until then.
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Execution time constructs : minutes = {0}; seconds = {1}; miliseconds = {2}",
                        stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.TotalMilliseconds);

                    if (logDlg.HasLogEntries())
                        logDlg.ShowDialog();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Generates all views of the project, assigns the xref attachments and imports the named views
        /// </summary>
        public void GenerateViews()
        {
            // Views need both the view folder and the construct folder, because the second pass
            // reads the construct configurations to find which drawings to overlay into each view.
            if (SetUp() && _proj != null)
            {
                // Unlike GenerateConstructs there is no catch around these steps, so an exception
                // thrown outside the passes' own handlers reaches the caller.
                LogDLG logDlg = new LogDLG();
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Views will be created, please wait !!\n");

                DirectoryInfo viewDir = new DirectoryInfo(_proj.Configuration.ViewLocation);
                DirectoryInfo constructDir = new DirectoryInfo(_proj.Configuration.ConstructLocation);
                if (viewDir.Exists && constructDir.Exists)
                {
                    FileInfo[] dirConfFilesViews = viewDir.GetFiles("*" + DirectoryConfFileManager.GetFileExtension(), SearchOption.AllDirectories);
                    FileInfo[] dirConfFilesConstructs = constructDir.GetFiles("*" + DirectoryConfFileManager.GetFileExtension(), SearchOption.AllDirectories);

                    // Order matters: views are created first, then constructs are overlaid into
                    // the now existing view drawings, then the named-view step runs over the same
                    // view configuration files.
                    GenerateViewsInitialRun(dirConfFilesViews, logDlg);
                    GenerateViewsAddXrefAttachmentRun(dirConfFilesViews, dirConfFilesConstructs, logDlg);
                    GenerateViewsImportNamedViews(dirConfFilesViews, logDlg);

                    stopwatch.Stop();
                    // Suppressed in automatic mode, as in GenerateConstructs.
                    if (!_automode)
                        MessageBox.Show("Views created + Xrefs attachments assigned + named views generated! Please refresh projectnavigator!", "ProjectStartup", MessageBoxButtons.OK);
                }

                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Execution time views : minutes = {0}; seconds = {1}; miliseconds = {2}",
                    stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.TotalMilliseconds);

                if (logDlg.HasLogEntries())
                    logDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Generates all sheets of the project
        /// </summary>
        public void GenerateSheets()
        {
            // Sheets require the sheet and view folders to exist; when either is missing only the
            // timing line is written.
            if (SetUp() && _proj != null)
            {
                LogDLG logDlg = new LogDLG();
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Sheets will be created, please wait !!\n");

                DirectoryInfo sheetDir = new DirectoryInfo(_proj.Configuration.SheetLocation);
                DirectoryInfo viewDir = new DirectoryInfo(_proj.Configuration.ViewLocation);
                DirectoryInfo constructDir = new DirectoryInfo(_proj.Configuration.ConstructLocation);
                if (sheetDir.Exists && viewDir.Exists)
                {
                    viewDir.GetFiles("*" + DirectoryConfFileManager.GetFileExtension(), SearchOption.AllDirectories);
                    sheetDir.GetFiles("*" + DirectoryConfFileManager.GetFileExtension(), SearchOption.AllDirectories);
                    constructDir.GetFiles("*" + DirectoryConfFileManager.GetFileExtension(), SearchOption.AllDirectories);
                    new SheetCollection();

                    stopwatch.Stop();
                    // When called from GenerateAllForMe, _automode is false at this point, so this
                    // box appears at the end of a full run.
                    if (!_automode)
                        MessageBox.Show("Sheets created! Please refresh projectnavigator!", "ProjectStartup", MessageBoxButtons.OK);
                }

                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Execution time sheets : minutes = {0}; seconds = {1}; miliseconds = {2}",
                    stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.TotalMilliseconds);

                if (logDlg.HasLogEntries())
                    logDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Generates constructs, views and sheets in one run
        /// </summary>
        public void GenerateAllForMe()
        {
            // Runs the three generation steps in dependency order, constructs before views before
            // sheets, each with its own SetUp call and log dialog.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // Setting _automode suppresses the per-step confirmation boxes; it is reset to false
            // before the sheets so that the final step and any later single-step calls show their
            // message again.
            _automode = true;
            GenerateConstructs();
            _automode = true;
            GenerateViews();
            _automode = false;
            GenerateSheets();

            stopwatch.Stop();
            // The combined duration is always shown, whatever the individual steps did, in the
            // same component-versus-total format as the single steps.
            MessageBox.Show(string.Format("Setting up the complete project took minutes :{0};seconds :{1};miliseconds :{2}",
                stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.TotalMilliseconds));
        }

        /// <summary>
        /// Creates a construct for every target wing and level of each active directory configuration
        /// </summary>
        internal void GenerateConstructsInitialRun(FileInfo[] files, LogDLG _logdlg)
        {
            // For each configuration file, every active configuration with a trade creates one
            // construct per combination of a project wing and a project level whose ScheduleIds
            // appear in the configuration's target lists. A construct whose .dwg already exists is
            // left alone, so a rerun adds only the missing ones.
            foreach (FileInfo confFile in files)
            {
                // A file that cannot be loaded as a configuration collection yields null and is
                // skipped.
                DirectoryConfColl dirConfColl = DirectoryConfFileManager.DirConfLoad(confFile.FullName);
                if (dirConfColl == null)
                    continue;

                foreach (DirectoryConf dirConf in dirConfColl)
                {
                    // Configurations without a trade, or marked inactive, produce no constructs.
                    if (dirConf.TradeDirectory == Trades.None || !dirConf.ConfIsActive)
                        continue;

                    // The try surrounds one configuration, so a failure is logged and the loop
                    // continues with the next configuration in the same file.
                    try
                    {
                        // Wings are matched by ScheduleId against each target string; a target
                        // that matches no wing is ignored, and a wing listed twice as a target is
                        // processed twice.
                        foreach (ProjectNamespace.ProjectWing wing in _proj.Configuration.Wings)
                        {
                            foreach (string targetWing in dirConf.GetTargetWings())
                            {
                                if (wing.ScheduleId != targetWing)
                                    continue;

                                // The wing parameters are set before the level loop, because every
                                // construct name built below for this wing uses them.
                                AddParametersWing(wing);

                                foreach (ProjectNamespace.ProjectLevel level in _proj.Configuration.Levels)
                                {
                                    foreach (string targetLevel in dirConf.GetTargetLevels())
                                    {
                                        if (level.ScheduleId != targetLevel)
                                            continue;

                                        // Level and configuration parameters are written just
                                        // before the template is filled, so the collection holds
                                        // the current wing, level and configuration when
                                        // ReplaceParameterPlaceholder runs.
                                        AddParametersLevel(level);
                                        AddParametersDirConf(dirConf);

                                        // The construct name is the configuration's naming
                                        // template after ReplaceParameterPlaceholder has processed
                                        // it with the values set above.
                                        string constructName = _parameterColl.ReplaceParameterPlaceholder(dirConf.GetNamingTemplate());
                                        // The drawing lives in the same folder as the
                                        // configuration file, and its existence is the test for
                                        // skipping.
                                        string dwgPath = Path.Combine(Path.GetDirectoryName(confFile.FullName), constructName + ".dwg");
                                        if (File.Exists(dwgPath))
                                            continue;

                                        // The project file entry points at an .xml file with the
                                        // construct's name; AddConstruct receives this entry
                                        // together with a template drawing.
                                        ProjectNamespace.ProjectFile projectFile = new ProjectNamespace.ProjectFile(_proj);
                                        projectFile.FileName = Path.Combine(Path.GetDirectoryName(confFile.FullName), constructName + ".xml");
                                        projectFile.FileCategory = ProjectNamespace.FileCategory.Construct;
                                        projectFile.Name = constructName;
                                        projectFile.Description = constructName + " autogenerated by JalriTix ProjectManager";

                                        ProjectNamespace.ProjectRegion region = new ProjectNamespace.ProjectRegion();
                                        // Each construct gets one region pairing the current level
                                        // id with the current wing id; the overlay passes later
                                        // read these ids through OnWing and OnLevel to decide
                                        // which drawings belong together.
                                        region.Add(new ProjectNamespace.RegionPair(Convert.ToUInt32(level.Id), Convert.ToUInt32(wing.Id)));
                                        projectFile.Regions.Add(region);

                                        // An empty or null DrawingTemplate falls back to the
                                        // project's system template.
                                        if (string.IsNullOrEmpty(dirConf.DrawingTemplate))
                                            _proj.AddConstruct(projectFile, _proj.Configuration.SystemTemplate);
                                        else
                                            _proj.AddConstruct(projectFile, dirConf.DrawingTemplate);

                                        // IndexLoad is called on the new .dwg path only for
                                        // configurations that request an index, with true as its
                                        // second argument.
                                        if (dirConf.GenerateIndexPac)
                                            IndexFileManager.IndexLoad(dwgPath, true);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged, without the name of the
                        // configuration or drawing involved.
                        _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                    }
                }
            }
        }

        /// <summary>
        /// Overlays the constructs of the included trades into each construct
        /// </summary>
        internal void GenerateConstructsAddXrefOverlayRun(FileInfo[] files, LogDLG _logdlg)
        {
            _proj.GetConstructs();

            // Hosts are the constructs of every active configuration whose trade is not
            // Architecture, Structure or None; Architecture and Structure constructs never receive
            // overlays here but can still be overlaid into other trades.
            foreach (FileInfo confFile in files)
            {
                DirectoryConfColl dirConfColl = DirectoryConfFileManager.DirConfLoad(confFile.FullName);
                if (dirConfColl == null)
                    continue;

                foreach (DirectoryConf dirConf in dirConfColl)
                {
                    if (dirConf.TradeDirectory == Trades.Architecture || dirConf.TradeDirectory == Trades.Structure ||
                        dirConf.TradeDirectory == Trades.None || !dirConf.ConfIsActive)
                        continue;

                    try
                    {
                        // Hosts are the .xml entries directly in the folder of the collection's
                        // file (FilenamePac), not in its subfolders, and only those with a sibling
                        // .dwg are processed.
                        DirectoryInfo hostDir = new DirectoryInfo(Path.GetDirectoryName(dirConfColl.FilenamePac));
                        foreach (FileInfo hostXml in hostDir.GetFiles("*.xml", SearchOption.TopDirectoryOnly))
                        {
                            string hostDwg = Path.ChangeExtension(hostXml.FullName, ".dwg");
                            if (!File.Exists(hostDwg))
                                continue;

                            // The current working database is remembered so it can be restored
                            // before saving; the host is read into a side database with no
                            // document, so it can be changed without opening it in the editor.
                            Database workingDb = HostApplicationServices.WorkingDatabase;
                            using (Database hostDb = new Database(false, true))
                            {
                                try
                                {
                                    // OpenForReadAndWriteNoShare opens the file for writing
                                    // without sharing it; CloseInput(true) loads the whole drawing
                                    // into memory before it is changed. The host becomes the
                                    // working database while the xrefs are added.
                                    hostDb.ReadDwgFile(hostDwg, FileOpenMode.OpenForReadAndWriteNoShare, true, "");
                                    hostDb.CloseInput(true);
                                    HostApplicationServices.WorkingDatabase = hostDb;
                                }
                                catch (Exception ex)
                                {
                                    _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                                    // A host that cannot be read ends the whole method after
                                    // logging, not only this file, so the remaining hosts and
                                    // configuration files are not processed.
                                    return;
                                }

                                try
                                {
                                    RemoveRootInfo(hostDwg);
                                    // The host's project file entry supplies the regions, that is
                                    // the wing and level ids, that decide which xrefs belong in
                                    // it.
                                    ProjectNamespace.ProjectFile hostFile = _proj.GetFile(hostDwg);

                                    // Every configuration file is scanned again as a possible xref
                                    // source, including the host's own file, which the condition
                                    // below then excludes.
                                    foreach (FileInfo xrefConfFile in files)
                                    {
                                        DirectoryConfColl xrefConfColl = DirectoryConfFileManager.DirConfLoad(xrefConfFile.FullName);
                                        if (xrefConfColl == null)
                                            continue;

                                        foreach (DirectoryConf xrefConf in xrefConfColl)
                                        {
                                            // A source configuration qualifies when it comes from
                                            // a different configuration file and has a trade; HVAC
                                            // sources must also be active, while sources of other
                                            // trades are used even when inactive.
                                            if (!((xrefConf != null && xrefConfFile.FullName != confFile.FullName && xrefConf.TradeDirectory != Trades.None) &&
                                                  (xrefConf.TradeDirectory != Trades.Hvac || xrefConf.ConfIsActive)))
                                                continue;

                                            // A source is used only when its trade shortcut
                                            // exactly equals one of the host configuration's
                                            // trades to include; empty entries in that list never
                                            // match.
                                            foreach (string tradeToInclude in dirConf.GetTradesToInclude())
                                            {
                                                if (xrefConf.TradeShortCut != tradeToInclude || string.IsNullOrEmpty(tradeToInclude))
                                                    continue;

                                                try
                                                {
                                                    DirectoryInfo xrefDir = new DirectoryInfo(Path.GetDirectoryName(xrefConfColl.FilenamePac));
                                                    // Every construct with a .dwg in the source
                                                    // configuration's folder is a candidate; the region
                                                    // checks below decide whether it is overlaid.
                                                    foreach (FileInfo xrefXml in xrefDir.GetFiles("*.xml", SearchOption.TopDirectoryOnly))
                                                    {
                                                        string xrefDwg = Path.ChangeExtension(xrefXml.FullName, ".dwg");
                                                        if (!File.Exists(xrefDwg))
                                                            continue;

                                                        RemoveRootInfo(xrefDwg);
                                                        ProjectNamespace.ProjectFile xrefFile = _proj.GetFile(xrefDwg);
                                                        new ProjectNamespace.ProjectFileName(xrefXml.FullName);
                                                        ObjectXMLSerializer<FileXML>.Load(Path.ChangeExtension(hostDwg, ".xml"));

                                                        // A candidate is overlaid when it lies on some wing
                                                        // and some level of a host region. Because the level
                                                        // loop runs for each matching level, AddXref can be
                                                        // called several times for the same drawing, and its
                                                        // duplicate check stops the later calls from
                                                        // inserting it again.
                                                        foreach (ProjectNamespace.ProjectRegion region in hostFile.Regions)
                                                        {
                                                            foreach (uint wingId in region.WingIds)
                                                            {
                                                                if (!xrefFile.OnWing((int)wingId))
                                                                    continue;

                                                                foreach (uint levelId in region.LevelIds)
                                                                {
                                                                    if (xrefFile.OnLevel((int)levelId))
                                                                    {
                                                                        // The scale converts from the source trade's unit
                                                                        // into the host trade's unit, so constructs drawn in
                                                                        // different units line up around the origin.
                                                                        double scale = GetScale(xrefConf.TradeUnit, dirConf.TradeUnit);
                                                                        // Overlays are inserted at the origin with an
                                                                        // absolute path (useRelative false); the block name
                                                                        // is the drawing's file name without extension, to
                                                                        // which AddXref appends _Xref.
                                                                        AddXref(hostDb, hostDwg, xrefDwg, Path.GetFileNameWithoutExtension(xrefDwg), false, new Point3d(0d, 0d, 0d), scale, true, _logdlg);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // A failure for one trade of one source is logged,
                                                    // and the remaining trades to include are still
                                                    // tried.
                                                    _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                                }

                                // The original working database is restored before saving on both
                                // the success path and the logged-error path, so the editor keeps
                                // working on its own drawing.
                                HostApplicationServices.WorkingDatabase = workingDb;
                                // The host is saved over its own file in the AC1032 format, even
                                // when errors were logged while adding xrefs, keeping whatever was
                                // added.
                                hostDb.SaveAs(hostDwg, DwgVersion.AC1032);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch covers listing the host folder and saving; a failure here
                        // ends processing of the current configuration only.
                        _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the scale factor to insert a drawing of one unit into a drawing of another unit
        /// </summary>
        private double GetScale(Unit.UnitType unitTypeXref, Unit.UnitType unitTypeTarget)
        {
            // The factor defaults to 1, which is also the result when either unit type is not one
            // of the six handled cases and so leaves its Unit null.
            double scale = 1d;

            Unit unitXref = null;
            // Each unit type is mapped to its Unit class so that Unit.Convert can perform the
            // conversion.
            switch (unitTypeXref)
            {
                case Unit.UnitType.Centimeter:
                    unitXref = new UnitCentimeter();
                    break;
                case Unit.UnitType.Decimeter:
                    unitXref = new UnitDecimeter();
                    break;
                case Unit.UnitType.Foot:
                    unitXref = new UnitFoot();
                    break;
                case Unit.UnitType.Inch:
                    unitXref = new UnitInch();
                    break;
                case Unit.UnitType.Meter:
                    unitXref = new UnitMeter();
                    break;
                case Unit.UnitType.Millimeter:
                    unitXref = new UnitMillimeter();
                    break;
            }

            Unit unitTarget = null;
            switch (unitTypeTarget)
            {
                case Unit.UnitType.Centimeter:
                    unitTarget = new UnitCentimeter();
                    break;
                case Unit.UnitType.Decimeter:
                    unitTarget = new UnitDecimeter();
                    break;
                case Unit.UnitType.Foot:
                    unitTarget = new UnitFoot();
                    break;
                case Unit.UnitType.Inch:
                    unitTarget = new UnitInch();
                    break;
                case Unit.UnitType.Meter:
                    unitTarget = new UnitMeter();
                    break;
                case Unit.UnitType.Millimeter:
                    unitTarget = new UnitMillimeter();
                    break;
            }

            // The factor is the value Convert gives for one xref unit in the target unit; AddXref
            // scales the inserted reference by it around its insertion point.
            if (unitXref != null && unitTarget != null)
                scale = unitXref.Convert(1f, unitTarget);

            return scale;
        }

        /// <summary>
        /// Creates a view with a default general view for every target wing and level of each active directory configuration
        /// </summary>
        internal void GenerateViewsInitialRun(FileInfo[] viewConffiles, LogDLG _logdlg)
        {
            // Works like the construct creation pass, but only for active view configurations of
            // trades other than None, Architecture, Structure and Other, and each new view also
            // receives a default general view in its .xml file.
            foreach (FileInfo confFile in viewConffiles)
            {
                DirectoryConfColl dirConfColl = DirectoryConfFileManager.DirConfLoad(confFile.FullName);
                if (dirConfColl == null)
                    continue;

                foreach (DirectoryConf dirConf in dirConfColl)
                {
                    // DwgSubType must be View, so configurations of other subtypes found in the
                    // view folders are left out.
                    if (dirConf.TradeDirectory == Trades.None || dirConf.TradeDirectory == Trades.Architecture ||
                        dirConf.TradeDirectory == Trades.Structure || dirConf.TradeDirectory == Trades.Other ||
                        !dirConf.ConfIsActive || dirConf.DwgSubType != DWGSubType.View)
                        continue;

                    try
                    {
                        foreach (ProjectNamespace.ProjectWing wing in _proj.Configuration.Wings)
                        {
                            foreach (string targetWing in dirConf.GetTargetWings())
                            {
                                if (wing.ScheduleId != targetWing)
                                    continue;

                                AddParametersWing(wing);

                                foreach (ProjectNamespace.ProjectLevel level in _proj.Configuration.Levels)
                                {
                                    foreach (string targetLevel in dirConf.GetTargetLevels())
                                    {
                                        if (level.ScheduleId != targetLevel)
                                            continue;

                                        AddParametersLevel(level);
                                        AddParametersDirConf(dirConf);

                                        // The view name is built from the same parameters as
                                        // construct names, so views and constructs for one wing
                                        // and level can use similar templates.
                                        string viewName = _parameterColl.ReplaceParameterPlaceholder(dirConf.GetNamingTemplate());
                                        string xmlPath = Path.Combine(Path.GetDirectoryName(confFile.FullName), viewName + ".xml");
                                        // As with constructs, an existing .dwg with this name
                                        // means the view already exists and nothing is changed.
                                        if (File.Exists(Path.Combine(Path.GetDirectoryName(confFile.FullName), viewName + ".dwg")))
                                            continue;

                                        ProjectNamespace.ProjectFile projectFile = new ProjectNamespace.ProjectFile(_proj);
                                        projectFile.FileName = xmlPath;
                                        projectFile.FileCategory = ProjectNamespace.FileCategory.View;
                                        projectFile.Name = viewName;
                                        projectFile.Description = viewName + " autogenerated by JalriTix ProjectManager";

                                        ProjectNamespace.ProjectRegion region = new ProjectNamespace.ProjectRegion();
                                        // The region pair ties the view to exactly one level and
                                        // one wing, which the attachment pass compares with the
                                        // construct regions.
                                        region.Add(new ProjectNamespace.RegionPair(Convert.ToUInt32(level.Id), Convert.ToUInt32(wing.Id)));
                                        projectFile.Regions.Add(region);

                                        // An empty or null DrawingTemplate again falls back to the
                                        // project's system template.
                                        if (string.IsNullOrEmpty(dirConf.DrawingTemplate))
                                            _proj.AddView(projectFile, _proj.Configuration.SystemTemplate);
                                        else
                                            _proj.AddView(projectFile, dirConf.DrawingTemplate);

                                        // ------------------------------------
                                        // Add a default general view
                                        // ------------------------------------
                                        FileXML fileXml = ObjectXMLSerializer<FileXML>.Load(xmlPath);
                                        // The .xml written by AddView has just been loaded; one
                                        // FileView is appended and the file is saved back as UTF-8
                                        // with its own namespace.
                                        FileView fileView = new FileView();
                                        // The view includes constructs, uses drawing scale 0 and
                                        // the view type GeneralView; GenerateDefaultView then
                                        // fills the remaining settings before the view is added.
                                        fileView.IncludeConstructs = "Yes";
                                        fileView.DrawingScale = "0";
                                        fileView.ViewType = "GeneralView";
                                        fileView.GenerateDefaultView();
                                        fileXml.View.Add(fileView);
                                        ObjectXMLSerializer<FileXML>.Save(fileXml, xmlPath, Encoding.UTF8, fileXml.xmlns);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing configuration is logged and the loop continues with the next
                        // one.
                        _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the constructs of the included trades into each view
        /// </summary>
        internal void GenerateViewsAddXrefAttachmentRun(FileInfo[] dirConfFilesViews, FileInfo[] dirConfFilesConstructs, LogDLG _logdlg)
        {
            // Each existing view drawing of an active view configuration receives the constructs
            // of the trades it includes. Unlike the construct pass, the sources come only from the
            // construct configuration files, and they may be Architecture or Structure constructs.
            foreach (FileInfo viewConfFile in dirConfFilesViews)
            {
                DirectoryConfColl viewConfColl = DirectoryConfFileManager.DirConfLoad(viewConfFile.FullName);
                if (viewConfColl == null)
                    continue;

                foreach (DirectoryConf viewConf in viewConfColl)
                {
                    // Same filter as the view creation pass, so only views that could have been
                    // generated there are processed.
                    if (viewConf.TradeDirectory == Trades.Architecture || viewConf.TradeDirectory == Trades.Structure ||
                        viewConf.TradeDirectory == Trades.None || viewConf.TradeDirectory == Trades.Other ||
                        !viewConf.ConfIsActive || viewConf.DwgSubType != DWGSubType.View)
                        continue;

                    try
                    {
                        DirectoryInfo viewDir = new DirectoryInfo(Path.GetDirectoryName(viewConfColl.FilenamePac));
                        foreach (FileInfo viewXml in viewDir.GetFiles("*.xml", SearchOption.TopDirectoryOnly))
                        {
                            string viewDwg = Path.ChangeExtension(viewXml.FullName, ".dwg");
                            if (!File.Exists(viewDwg))
                                continue;

                            // Same side-database pattern as the construct pass: remember the
                            // working database, read the view with no document, make it the
                            // working database, and restore it before saving.
                            Database workingDb = HostApplicationServices.WorkingDatabase;
                            using (Database viewDb = new Database(false, true))
                            {
                                try
                                {
                                    viewDb.ReadDwgFile(viewDwg, FileOpenMode.OpenForReadAndWriteNoShare, true, "");
                                    viewDb.CloseInput(true);
                                    HostApplicationServices.WorkingDatabase = viewDb;
                                }
                                catch (Exception ex)
                                {
                                    _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                                    // A view that cannot be read ends the whole method after
                                    // logging, so later views are not processed.
                                    return;
                                }

                                try
                                {
                                    foreach (FileInfo constructConfFile in dirConfFilesConstructs)
                                    {
                                        DirectoryConfColl constructConfColl = DirectoryConfFileManager.DirConfLoad(constructConfFile.FullName);
                                        if (constructConfColl == null)
                                            continue;

                                        foreach (DirectoryConf constructConf in constructConfColl)
                                        {
                                            // Construct configurations without a trade, of trade
                                            // Other or inactive are never sources for views.
                                            if (constructConf.TradeDirectory == Trades.None || constructConf.TradeDirectory == Trades.Other || !constructConf.ConfIsActive)
                                                continue;

                                            foreach (string tradeToInclude in viewConf.GetTradesToInclude())
                                            {
                                                // Matching uses Contains, so an entry to include
                                                // that is part of the construct's shortcut also
                                                // matches; for example an entry E matches a shortcut
                                                // EL.
                                                if (!constructConf.TradeShortCut.Contains(tradeToInclude) || string.IsNullOrEmpty(tradeToInclude))
                                                    continue;

                                                try
                                                {
                                                    DirectoryInfo constructDir = new DirectoryInfo(Path.GetDirectoryName(constructConfColl.FilenamePac));
                                                    foreach (FileInfo constructXml in constructDir.GetFiles("*.xml", SearchOption.TopDirectoryOnly))
                                                    {
                                                        string constructDwg = Path.ChangeExtension(constructXml.FullName, ".dwg");
                                                        if (!File.Exists(constructDwg))
                                                            continue;

                                                        // Both project file entries are looked up for each
                                                        // candidate; their regions are compared below.
                                                        ProjectNamespace.ProjectFile viewFile = _proj.GetFile(viewDwg);
                                                        ProjectNamespace.ProjectFile constructFile = _proj.GetFile(constructDwg);

                                                        // A construct is overlaid when it lies on a wing and
                                                        // a level of one of the view's regions; repeated
                                                        // calls for the same construct are stopped by
                                                        // AddXref's duplicate check.
                                                        foreach (ProjectNamespace.ProjectRegion region in viewFile.Regions)
                                                        {
                                                            foreach (uint wingId in region.WingIds)
                                                            {
                                                                if (!constructFile.OnWing((int)wingId))
                                                                    continue;

                                                                foreach (uint levelId in region.LevelIds)
                                                                {
                                                                    if (constructFile.OnLevel((int)levelId))
                                                                    {
                                                                        double scale = GetScale(constructConf.TradeUnit, viewConf.TradeUnit);
                                                                        // The overlay flag is true, so constructs enter the
                                                                        // view as overlays rather than attachments, scaled
                                                                        // from the construct trade's unit into the view
                                                                        // trade's unit.
                                                                        AddXref(viewDb, viewDwg, constructDwg, Path.GetFileNameWithoutExtension(constructDwg), false, new Point3d(0d, 0d, 0d), scale, true, _logdlg);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                                }

                                // Restoring the working database before SaveAs keeps the editor on
                                // its own drawing; the view is saved over its file in the AC1032
                                // format.
                                HostApplicationServices.WorkingDatabase = workingDb;
                                viewDb.SaveAs(viewDwg, DwgVersion.AC1032);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logdlg.AddLogEntry(ex.Message, LogLevel.Error, null);
                    }
                }
            }
        }

        /// <summary>
        /// Adds all project wide parameters to the parameter collection
        /// </summary>
        private void AddParametersProject()
        {
            // Add is used for the project-wide keys, which are created once per SetUp because the
            // collection is recreated there; the wing, level and configuration keys use the
            // indexer instead, so they are overwritten on each loop pass.
            _parameterColl.Add("[PROJ_NAME]", _proj.Configuration.Name);
            _parameterColl.Add("[PROJ_NUMBER]", _proj.Configuration.Number);
            _parameterColl.Add("[PROJ_DESCRIPTION]", _proj.Description);

            foreach (ProjectNamespace.ProjectStringProperty stringProperty in _proj.Configuration.StringProperties)
            {
                foreach (Autodesk.Aec.DatabaseServices.StringPair stringPair in stringProperty.StringPairs)
                {
                    // Every pair of every project string property becomes a key from the
                    // upper-cased property and pair names, with spaces turned into underscores; a
                    // property Site Info with an entry Street No becomes
                    // [PROJ_DETAIL_SITE_INFO_STREET_NO], holding the pair's right-hand value.
                    string key = string.Format("[PROJ_DETAIL_{0}_{1}]", stringProperty.Name.ToUpper(), stringPair.Left.ToUpper());
                    key = key.Replace(" ", "_");
                    _parameterColl.Add(key, stringPair.Right);
                }
            }
        }

        /// <summary>
        /// Adds the parameters of the given level to the parameter collection
        /// </summary>
        private void AddParametersLevel(ProjectNamespace.ProjectLevel level)
        {
            // Called for each matching level inside the loops, so the three level keys hold the
            // level currently being generated.
            _parameterColl["[PROJ_LEVEL]"] = level.ScheduleId;
            _parameterColl["[PROJ_LEVEL_NAME]"] = level.Name;
            _parameterColl["[PROJ_LEVEL_DESCRIPTION]"] = level.Description;
        }

        /// <summary>
        /// Adds the parameters of the given wing to the parameter collection
        /// </summary>
        private void AddParametersWing(ProjectNamespace.ProjectWing wing)
        {
            // Set once per matching wing, before its level loop runs.
            _parameterColl["[PROJ_WING]"] = wing.ScheduleId;
            _parameterColl["[PROJ_WING_NAME]"] = wing.Name;
            _parameterColl["[PROJ_WING_DESCRIPTION]"] = wing.Description;
        }

        /// <summary>
        /// Adds the parameters of the given directory configuration to the parameter collection
        /// </summary>
        private void AddParametersDirConf(DirectoryConf dirconfSheet)
        {
            // Set per configuration just before a name is built, giving the naming template access
            // to the trade shortcut and SheetNumberBase.
            _parameterColl["[DIRCONF_TRADESC]"] = dirconfSheet.TradeShortCut;
            _parameterColl["[DIRCONF_BASENUMBER]"] = dirconfSheet.SheetNumberBase;
            _parameterColl["[DIRCONF_RUNNUMBER]"] = dirconfSheet.SheetNumberBase;
        }

        /// <summary>
        /// Checks whether both regions share a wing
        /// </summary>
        private bool CompareRegions(ProjectNamespace.ProjectRegion currentregion, ProjectNamespace.ProjectRegion xrefregion)
        {
            // Returns true when any wing id occurs in both regions; level ids are not compared,
            // and regions without wings give false. The break leaves only the inner loop, which
            // does not change the result.
            bool retVal = false;
            try
            {
                foreach (uint currentWingId in currentregion.WingIds)
                {
                    foreach (uint xrefWingId in xrefregion.WingIds)
                    {
                        if (currentWingId == xrefWingId)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Replaces the drive of the given path by a backslash
        /// </summary>
        private static string RemoveRootInfo(string path)
        {
            // The first logical drive found anywhere in the path is replaced by a backslash; with
            // drive C:\ the path C:\Proj\a.dwg becomes \Proj\a.dwg. A path on no listed drive
            // comes back unchanged.
            string[] drives = Directory.GetLogicalDrives();
            try
            {
                foreach (string drive in drives)
                {
                    if (path.Contains(drive))
                    {
                        path = path.Replace(drive, "\\");
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return path;
        }

        /// <summary>
        /// Attaches or overlays the given drawing as xref into the given database
        /// </summary>
        private static void AddXref(Database db, string pathToHostDwg, string fileNameXref, string blockName, bool useRelative, Point3d insertionpoint, double scale, bool overlay, LogDLG _logdlg)
        {
            // Nothing is inserted when the host drawing file is missing on disk, even though its
            // database is already in memory.
            if (!File.Exists(pathToHostDwg))
                return;

            // An xref is not added twice: an external-reference block record with the same path or
            // the same name counts as already present, which makes the repeated calls from the
            // region loops harmless.
            if (DbContainsXref(db, fileNameXref, blockName))
                return;

            ObjectId xrefId = ObjectId.Null;
            string xrefPath;
            // With useRelative the stored path is made relative to the host drawing by
            // RelativePath; every call in this document passes false, so absolute paths are
            // stored.
            if (useRelative)
                xrefPath = RelativePath(pathToHostDwg, fileNameXref);
            else
                xrefPath = fileNameXref;

            // The block definition is named after the file with _Xref appended, so a drawing A-01
            // gives the block A-01_Xref.
            blockName += "_Xref";

            try
            {
                // An existing block definition with that name is reused; any failure of the lookup
                // is treated as not found.
                xrefId = Blocks.GetIdForBlockDefinition(db, blockName);
            }
            catch (Exception)
            {
            }

            if (xrefId == ObjectId.Null)
            {
                try
                {
                    // Overlaid references are not carried into drawings that in turn reference
                    // this host, while attached ones are; a failure is logged as a warning with
                    // the path, and nothing is inserted.
                    if (overlay)
                        xrefId = db.OverlayXref(xrefPath, blockName);
                    else
                        xrefId = db.AttachXref(xrefPath, blockName);
                }
                catch (Exception ex)
                {
                    _logdlg.AddLogEntry(string.Format("{0} for drawing {1}", ex.Message, xrefPath), LogLevel.Warning, null);
                    return;
                }
            }

            if (xrefId != ObjectId.Null)
            {
                // The reference is placed on layer 0, with the database's defaults for its other
                // properties.
                using (BlockReference blockRef = new BlockReference(insertionpoint, xrefId))
                {
                    blockRef.SetDatabaseDefaults(db);
                    blockRef.Layer = "0";
                    try
                    {
                        // An open-close transaction opens the objects directly; the reference is
                        // appended to model space first and then scaled about its own position, so
                        // with the origin as insertion point it grows or shrinks around the
                        // origin.
                        using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            try
                            {
                                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                                BlockTableRecord modelSpace = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                                modelSpace.AppendEntity(blockRef);
                                blockRef.TransformBy(Matrix3d.Scaling(scale, blockRef.Position));
                                tr.Commit();
                            }
                            catch (Exception ex)
                            {
                                // On failure the transaction is aborted, leaving model space
                                // unchanged, and the error is logged as a warning.
                                tr.Abort();
                                _logdlg.AddLogEntry(ex.Message, LogLevel.Warning, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logdlg.AddLogEntry(ex.Message, LogLevel.Warning, null);
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the database already contains the xref by path or block name
        /// </summary>
        private static bool DbContainsXref(Database db, string filename, string blockname)
        {
            // Walks every block table record read-only and stops at the first xref whose PathName
            // equals the file name as an exact string, or whose name equals the block name. The
            // transaction is always aborted because nothing is changed, and any error gives false.
            bool found = false;
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    foreach (ObjectId id in bt)
                    {
                        BlockTableRecord btr = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                        if (btr != null && btr.IsFromExternalReference)
                        {
                            if (btr.PathName == filename || btr.Name == blockname)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    tr.Abort();
                }
                catch (Exception)
                {
                    tr.Abort();
                }
            }
            return found;
        }

        /// <summary>
        /// Gets the path of the file relative to the target path
        /// </summary>
        private static string RelativePath(string targetPath, string fileName)
        {
            // MakeRelativeUri gives a relative URI with forward slashes; for a host
            // C:\P\Views\v.dwg and a file C:\P\Constructs\c.dwg it yields ../Constructs/c.dwg, and
            // UnescapeDataString turns escapes such as %20 back into spaces. Both arguments must
            // be absolute paths, otherwise the Uri constructor throws.
            Uri targetUri = new Uri(targetPath);
            Uri fileUri = new Uri(fileName);
            return Uri.UnescapeDataString(targetUri.MakeRelativeUri(fileUri).ToString());
        }

        /// <summary>
        /// Printing string to command line
        /// </summary>
        private void Print(string msg)
        {
            // Each message ends in a line break so the next command-line output starts on a new
            // line; an active document is required.
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg + "\n");
        }

        /// <summary>
        /// Copying directories (Helper)
        /// </summary>
        private void CopyDir(string src, string dest)
        {
            // Copies src into dest recursively, creating dest when needed and overwriting existing
            // files; the trailing separator lets child names be appended by plain string
            // concatenation.
            if (dest[dest.Length - 1] != Path.DirectorySeparatorChar)
                dest += Path.DirectorySeparatorChar;
            if (!Directory.Exists(dest)) Directory.CreateDirectory(dest);

            string[] dirEntries = Directory.GetFileSystemEntries(src);
            foreach (string entry in dirEntries)
            {
                if (Directory.Exists(entry)) CopyDir(entry, dest + Path.GetFileName(entry));
                else
                {
                    File.Copy(entry, dest + Path.GetFileName(entry), true);

                    // -- to delete read-only attribute
                    FileAttributes attribute = File.GetAttributes(entry);
                    // The copy keeps the source's attributes except ReadOnly, so later runs can
                    // overwrite it.
                    attribute &= ~FileAttributes.ReadOnly;
                    File.SetAttributes(dest + Path.GetFileName(entry), attribute);
                }
            }
        }

        //--------------------------------
        // Autodesk default helper methods
        //--------------------------------
        #region Helpers

        /// <summary>
        /// List Files on console (Autodesk)
        /// </summary>
        private void ListAll()
        {
            // Lists the entries of the current folder numbered as the navigation commands expect:
            // 1 and 2 are always the . and .. entries, and each shown entry takes the next number
            // from 3 on, in the order GetFileSystemEntries returns them.
            string[] entries = Directory.GetFileSystemEntries(_currentPath);
            _proj.GetCategory(_currentPath);

            Print("1. <CATEGORY>       .");
            Print("2. <CATEGORY>       ..");

            int i = 2;
            foreach (string entry in entries)
            {
                ProjectNamespace.FileCategory filter = _proj.GetFileCategory(entry);

                // An entry is shown when the project gives it a file category; a file also needs a
                // project file entry whose drawing exists and an .xml extension, so the .dwg files
                // themselves are not listed, only their .xml descriptions.
                bool b = false;
                string type = null;
                if (filter != ProjectNamespace.FileCategory.None)
                {
                    b = true;
                    if (Directory.Exists(entry))
                    {
                        type = ". <CATEGORY>       ";
                    }
                    else
                    {
                        type = ". <DWGFILE>        ";
                        ProjectNamespace.ProjectFile file = _proj.GetFile(entry);
                        ProjectNamespace.ProjectFileName filename = new ProjectNamespace.ProjectFileName(entry);
                        if (file == null || !file.DwgExists || filename.Extension.ToLower() != ".xml")
                            b = false;
                    }
                }

                if (b)
                {
                    i++;
                    // The shown name is the entry without the current folder prefix, and the last
                    // four characters are dropped when .xml appears in it, so Level01.xml is shown
                    // as Level01.
                    string name = entry.Substring(_currentPath.Length);
                    // -----------------------
                    // Cut of .xml extension
                    // -----------------------
                    if (name.ToLower().Contains(".xml"))
                        name = name.Substring(0, name.Length - 4);

                    Print(i + type + name);
                }
            }
        }


        /// <summary>
        /// Valid folder (Autodesk)
        /// </summary>
        private bool IsValidFolder(string name)
        {
            // The name is appended to _currentPath by concatenation, so _currentPath is expected
            // to end with a separator, as Update ensures; the result is true only for an existing
            // directory.
            string path = _currentPath + name;

            // Check to see whether the path components with a trailing backslash
            if (path[path.Length - 1] != Path.DirectorySeparatorChar)
                path += Path.DirectorySeparatorChar;

            if (Directory.Exists(path))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Update current path with new subfolder
        /// </summary>
        private void Update(string name)
        {
            // Make sure the current path component with a trailing backslash
            if (_currentPath[_currentPath.Length - 1] != Path.DirectorySeparatorChar)
                _currentPath += Path.DirectorySeparatorChar;

            // The separators before and after keep _currentPath ending in a separator; for C:\P
            // and the name Views the result is C:\P\Views\.
            _currentPath += name; // add subfolder

            // Make sure the current path component with a trailing backslash
            if (_currentPath[_currentPath.Length - 1] != Path.DirectorySeparatorChar)
                _currentPath += Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Gets Fullpath, performs some analysis on it. Returns a fullpath back.
        /// </summary>
        private string GetFullPath(int index)
        {
            // Turns a number printed by ListAll back into a path: numbers from 3 on recount the
            // listable entries by the same rules as ListAll and return the entry with that number.
            // Any index below 3, or one with no matching entry, returns the current folder.
            string path = _currentPath;

            // ---------------------------
            // only go deeper if index is 
            // greater than 2!
            // ---------------------------
            if (index == 2)
            {
                // ----------------------------
                // Make sure it is not root !!
                // ----------------------------
                if (path != _currentPath)
                {
                    path = path.Remove(path.Length - 1);
                    int pos = path.LastIndexOf(Path.DirectorySeparatorChar);
                    path = path.Substring(0, pos + 1);
                }
            }
            else if (index > 2)
            {
                // ---------------
                // Go deeper !!
                // ---------------
                string[] entries = Directory.GetFileSystemEntries(path);
                // The counter starts at 2 so the first listable entry gets 3, matching ListAll;
                // for entries a (listable), b (not listable) and c (listable), index 4 selects c.
                int i = 2;
                foreach (string entry in entries)
                {
                    ProjectNamespace.FileCategory filter = _proj.GetFileCategory(entry);
                    bool b = false;
                    if (filter != ProjectNamespace.FileCategory.None)
                    {
                        b = true;
                        if (!Directory.Exists(entry))
                        {
                            ProjectNamespace.ProjectFile file = _proj.GetFile(entry);
                            ProjectNamespace.ProjectFileName filename = new ProjectNamespace.ProjectFileName(entry);
                            if (file == null || !file.DwgExists || filename.Extension.ToLower() != ".xml")
                                b = false;
                        }
                    }

                    if (b)
                        i++;

                    if (i == index)
                    {
                        // ----------------
                        // Go deeper!
                        // ----------------
                        path = entry;
                        break;
                    }
                }
            }

            // ------------------------------------------
            // Append directory separator if required !!
            // ------------------------------------------
            if (Directory.Exists(path) && path[path.Length - 1] != Path.DirectorySeparatorChar)
                path += Path.DirectorySeparatorChar;
            // A directory result always ends with a separator, which the cd command then stores as
            // the new _currentPath.
            return path;
        }

        /// <summary>
        /// Opens projectfile in Autocad
        /// </summary>
        private void Open(string path)
        {
            // The drawing is opened read-only in the editor when the project file reports that its
            // .dwg exists; otherwise a notice is printed.
            ProjectNamespace.ProjectFile file = _proj.GetFile(path);
            if (file.DwgExists)
            {
                Application.DocumentManager.Open(file.DrawingFullPath, true);
            }
            else
            {
                Print(path + " does not exist!");
            }
        }

        /// <summary>
        /// Compare paths (for case sensitivity problems?!)
        /// </summary>
        private bool IsSamePath(string path1, string path2)
        {
            // Both paths are lowered before comparing, so C:\A.dwg and c:\a.dwg count as the same
            // drawing.
            return path1.ToLower() == path2.ToLower();
        }

        /// <summary>
        /// Gets Database for given drawing file
        /// </summary>
        /// <returns>database</returns>
        private Database GetDbForFile(string dwgFullPath)
        {
            // The database of an already open document is returned as is and stays owned by that
            // document; otherwise a new side database is read from the file, its xrefs are
            // resolved, and the caller owns it.
            DocumentCollection oDwgs = Application.DocumentManager;
            Document oDoc = null;

            foreach (Document oTempDwg in oDwgs)
            {
                if (IsSamePath(oTempDwg.Database.Filename, dwgFullPath))
                {
                    oDoc = oTempDwg;
                    break;
                }
            }

            if (oDoc != null)
            {
                // ------------------------------------------------
                // This file is opened, so return its database
                // ------------------------------------------------
                return oDoc.Database;
            }
            else
            {
                // -------------------------------------------------
                // This file is not opened, read the drawing into
                // a database object, resolve its xrefs and return it
                // -------------------------------------------------
                Database db = new Database(false, true);
                db.ReadDwgFile(dwgFullPath, FileShare.Read, false, null);
                db.ResolveXrefs(false, true);
                return db;
            }
        }

        /// <summary>
        /// Lists the xrefs referenced by the given file
        /// </summary>
        private void Check(string path)
        {
            // Prints the names of all xref block records in the chosen file's drawing, numbered
            // from 1, or a note when there are none.
            ProjectNamespace.ProjectFile file = _proj.GetFile(path);
            if (file.DwgExists)
            {
                string fullPath = file.DrawingFullPath;
                Database db = GetDbForFile(fullPath);

                if (db != null)
                {
                    ObjectId id = db.BlockTableId;
                    // The transaction is only read from and never committed; on an error it is
                    // aborted, and in every case it is disposed.
                    Transaction tr = db.TransactionManager.StartTransaction();
                    try
                    {
                        BlockTable bt = tr.GetObject(id, OpenMode.ForRead, false) as BlockTable;

                        StringCollection filelist = new StringCollection();

                        foreach (ObjectId oid in bt)
                        {
                            BlockTableRecord btr = tr.GetObject(oid, OpenMode.ForRead) as BlockTableRecord;
                            if (btr.IsFromExternalReference)
                                filelist.Add(btr.Name);
                        }

                        if (filelist.Count == 0)
                            Print("<" + file.FileName + "> references no other dwg files.");
                        else
                        {
                            Print("<" + file.FileName + "> references the following dwg files:");
                            int i = 0;
                            foreach (string fileName in filelist)
                            {
                                Print(++i + ". " + fileName);
                            }
                        }
                    }
                    catch
                    {
                        tr.Abort();
                    }
                    finally
                    {
                        tr.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Executes the given navigation command
        /// </summary>
        private void Handler(string cmd)
        {
            // Dispatches one typed command, and unknown commands do nothing. The number prompts
            // use the numbers printed by ls, so ls should run in the same folder before cd, open
            // or check.
            switch (cmd)
            {
                case "ls":
                    ListAll();
                    break;
                case "cd":
                    PromptIntegerOptions ops = new PromptIntegerOptions("Input Folder Number");
                    // cd accepts only a number that resolves to an existing directory; anything
                    // else, including a cancelled prompt, prints the invalid-folder message.
                    PromptIntegerResult res = ed.GetInteger(ops);
                    if (res.Status == PromptStatus.OK)
                    {
                        string path = GetFullPath(res.Value);
                        if (Directory.Exists(path))
                        {
                            _currentPath = path;
                            break;
                        }
                    }
                    Print("You have chosen an invalid folder");
                    break;
                case "open":
                    PromptIntegerOptions ops2 = new PromptIntegerOptions("Input File Number");
                    // open and check accept only numbers that resolve to something other than a
                    // directory; anything else prints the invalid-file message.
                    PromptIntegerResult res2 = ed.GetInteger(ops2);
                    if (res2.Status == PromptStatus.OK)
                    {
                        string path = GetFullPath(res2.Value);
                        if (!Directory.Exists(path))
                        {
                            Open(path); // get full path and open it
                            break;
                        }
                    }
                    Print("You have chosen an invalid file");
                    break;
                case "check":
                    PromptIntegerOptions ops3 = new PromptIntegerOptions("Input File Number");
                    PromptIntegerResult res3 = ed.GetInteger(ops3);
                    if (res3.Status == PromptStatus.OK)
                    {
                        string path = GetFullPath(res3.Value);
                        if (!Directory.Exists(path))
                        {
                            Check(path);
                            break;
                        }
                    }
                    Print("You have chosen an invalid file");
                    break;
                case "pwd":
                    string samplePath = @"\Sample" + @"\" + _currentPath.Substring(_currentPath.Length);
                    Print(samplePath);
                    break;
                case "mode":
                    // The lock is checked on the .apj file built from _currentPath and _name, so
                    // the result depends on _currentPath being the project folder with a trailing
                    // separator.
                    if (_mgr.IsProjectLockedForWrite(_currentPath + _name + @".apj"))
                    {
                        Print("This project is opened in write mode.");
                    }
                    else
                    {
                        Print("This project is opened in read-only mode.");
                    }
                    break;
                case "upgrade":
                    // Upgrading switches the open project to write access only while no write lock
                    // exists; downgrading does the reverse and needs an existing write lock.
                    if (!_mgr.IsProjectLockedForWrite(_currentPath + _name + @".apj"))
                    {
                        _mgr.UpgradeOpen(_proj);
                        Print("Upgraded open succesfully.");
                    }
                    else
                    {
                        Print("This project is already opened in write mode.");
                    }
                    break;
                case "downgrade":
                    if (_mgr.IsProjectLockedForWrite(_currentPath + _name + @".apj"))
                    {
                        _mgr.DowngradeOpen(_proj);
                        Print("Downgrade open succesfully.");
                    }
                    else
                    {
                        Print("This project is already opened in read mode.");
                    }
                    break;
            }
        }
        #endregion Helpers



        /// <summary>
        /// Class variables
        /// </summary>
        #region Variables

        static private String _currentPath = @"C:\temp\Sample Project\";
        /// <summary>
        /// These fields are static, so the opened project and the navigation folder are shared by
        /// every ProjectStartup instance; SetUp replaces the initial sample values once a current
        /// project exists.
        /// </summary>
        static private String _currentFullPath = "";
        static private String _name = "Sample Project";
        static private ProjectNamespace.Project _proj = null;
        /// <summary>
        /// The editor is taken from the active document when the class is first used, so an active
        /// document must exist then, and later document switches do not change it.
        /// </summary>
        static Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

        static PromptKeywordOptions topOpts = new PromptKeywordOptions("Commands");
        #endregion Variables
    }
}
