/*
 * Dialog that shows an index container and gives outside code the currently selected view and that
 * view's capture image paths. Assigning MyIndexContainer is the entry point and calls ShowUI.
 * CurrentView reads the property grid's selection. Both image-path properties build on CurrentView
 * and on the container's IsExternal, FilenamePac and Filename, and they return an empty string
 * until a view is selected. The menu-item properties hand out context menu entries so callers can
 * attach their own handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using JalriTix.Utils;

namespace JalriTix.Windows.Forms.Index
{
  public partial class IndexDLG : Form
  {
    #region Fields

    /// <summary>
    /// Container being shown; the image-path properties read it and need it non-null whenever a
    /// view is selected.
    /// </summary>
    private IndexContainer myIndexContainer;

    private List<IndexContainer> externalContainers;
    private IContainer components;
    private Button cmdOK;
    private SplitContainer splitContainer;
    private PropertyGrid propertyGridCurrentIndex;
    private Button buttonAddView;
    private TreeView treeViewIndices;
    private ContextMenuStrip contextMenuStrip;
    private ToolStripMenuItem viewProperties;
    private ContextMenuStrip contextMenuCTRLActionsTreeView;
    private ToolTip explorerToolTip;
    private ToolStripMenuItem unloadExternalXrefToolStripMenuItem;
    private ToolStripMenuItem loadExternalXrefToolStripMenuItem;
    private ToolStripMenuItem zoomToRangeToolStripMenuItem;
    private ToolStripMenuItem selectRangeToolStripMenuItem;
    private ToolStripMenuItem captureStartImageToolStripMenuItem;
    private ToolStripMenuItem captureEndImageToolStripMenuItem;
    private ToolStripSeparator toolStripSeparatorContextMenu;
    private ToolStripSeparator toolStripSeparatorContentMenu;
    private ToolStripSeparator toolStripSeparatorContect3;
    private ToolStripMenuItem showCaptureImagesToolStripMenuItem;
    private ToolStripMenuItem showPointsToolStripMenuItem;
    private ToolStripMenuItem regenerateToolStripMenuItem;
    private Button buttonRemoveView;
    private Button cmdRefresh;
    private ToolTip toolTipDLG;
    private Button cmdImageView;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Die externen Container
    /// </summary>
    public List<IndexContainer> ExternalContainers
    {
      get
      {
        return externalContainers;
      }

      set
      {
        externalContainers = value;
      }
    }

    /// <summary>
    /// Der Indexcontainer
    /// </summary>
    public IndexContainer MyIndexContainer
    {
      get
      {
        return myIndexContainer;
      }

      // The value is stored before ShowUI runs, so ShowUI sees the new container; assigning the
      // same container again still runs ShowUI.
      set
      {
        myIndexContainer = value;
        ShowUI();
      }
    }

    /// <summary>
    /// Die aktuelle ausgesuchte IndexView
    /// </summary>
    public IndexViewObject CurrentView
    {
      get
      {
        IndexViewObject temp = null;

        // The type check makes this return null instead of throwing when the grid shows nothing or
        // an object of another type.
        if(propertyGridCurrentIndex.SelectedObject is IndexViewObject)
        {
          temp = (IndexViewObject)propertyGridCurrentIndex.SelectedObject;
        }

        return temp;
      }
    }

    /// <summary>
    /// Der aktuelle Image Path des StartImages
    /// </summary>
    public string CurrentViewStartImgPath
    {
      get
      {
        // Start and end paths follow the same scheme and differ only in the _start/_end suffix.
        if(CurrentView != null)
        {
          if(!MyIndexContainer.IsExternal)
          {
            // For a local container FilenamePac must hold the full path; whether the file exists
            // is not checked here.
            FileInfo tempFile = new FileInfo(MyIndexContainer.FilenamePac);

            // Example: file A.B.dwg in folder P with view GUID
            // 0f8fad5b-d9cb-469f-a165-70867728950e gives P\Capture\, then the RemoveExtension
            // result with dots made underscores, then
            // _0f8fad5b_d9cb_469f_a165_70867728950e_start.png, so the only dot in the file name is
            // the one before png.
            return tempFile.DirectoryName + "\\Capture\\" + tempFile.Name.RemoveExtension().Replace('.', '_') + "_" + CurrentView.Myguid.ToString().Replace('-', '_') + "_start.png";
          }

          else
          {
            // An external container carries only a bare Filename, so its path is rebuilt under the
            // XrefsShown folder of WorkSupplies.Containerdirectory.
            string xrefPath = WorkSupplies.Containerdirectory + "\\XrefsShown\\" + MyIndexContainer.Filename;

            // If that file is missing, control falls through to the empty-string result instead of
            // throwing.
            if (File.Exists(xrefPath))
            {
              FileInfo tempFile = new FileInfo(xrefPath);

              return tempFile.DirectoryName + "\\Capture\\" + tempFile.Name.RemoveExtension().Replace('.', '_') + "_" + CurrentView.Myguid.ToString().Replace('-', '_') + "_start.png";
            }
          }
        }

        // An empty string means either no view is selected or the external file was not found.
        return "";
      }
    }

    /// <summary>
    /// Der aktuelle Image Path des EndImages
    /// </summary>
    public string CurrentViewEndImgPath
    {
      get
      {                
        if(CurrentView != null)
        {
          if(!MyIndexContainer.IsExternal)
          {
            FileInfo tempFile = new FileInfo(MyIndexContainer.FilenamePac);

            return tempFile.DirectoryName + "\\Capture\\" + tempFile.Name.RemoveExtension().Replace('.', '_') + "_" + CurrentView.Myguid.ToString().Replace('-', '_') + "_end.png";
          }

          else
          {
            string xrefPath = WorkSupplies.Containerdirectory + "\\XrefsShown\\" + MyIndexContainer.Filename;

            if(File.Exists(xrefPath))
            {
              FileInfo tempFile = new FileInfo(xrefPath);

              return tempFile.DirectoryName + "\\Capture\\" + tempFile.Name.RemoveExtension().Replace('.', '_') + "_" + CurrentView.Myguid.ToString().Replace('-', '_') + "_end.png";
            }          
          }
        }

        return "";
      }
    }

    /// <summary>
    /// Das MenuItem für DirectView
    /// </summary>
    public ToolStripMenuItem ZoomToRange
    {
      // These getters have no setter, so outside code can change the menu items' state or handlers
      // but cannot replace them.
      get
      {
        return zoomToRangeToolStripMenuItem;
      }
    }

    /// <summary>
    /// Das MenuItem für SelectView
    /// </summary>
    public ToolStripMenuItem SelectRange
    {
      get
      {
        return selectRangeToolStripMenuItem;
      }
    }

    /// <summary>
    /// Das MenuItem für StartView
    /// </summary>
    public ToolStripMenuItem CaptureStartImage
    {
      get
      {
        return captureStartImageToolStripMenuItem;
      }
    }

    /// <summary>
    /// Das MenuItem für das EndView
    /// </summary>
    public ToolStripMenuItem CaptureEndImage
    {
      get
      {
        return captureEndImageToolStripMenuItem;
      }
    }

    #endregion Properties
  }
}
