/*
 * Form that shows one index view's images. Assigning View stores the view and then calls
 * SetScreen, so the display follows each new view.
 */
using System;
using System.Windows.Forms;

namespace JalriTix.Windows.Forms.Index
{
  public partial class IndexImageComparer : Form
  {
    #region Fields

    private IndexViewObject view;

    private string startImagePath;

    private string endImagePath;
    private System.ComponentModel.IContainer components;
    private SplitContainer splitContainer1;
    private PictureBox pictureBox1;
    private PictureBox pictureBox2;

    #endregion Fields

    #region Properties

    public IndexViewObject View
    {
      get { return view; }

      set
      {
        view = value;

        // Runs after the field is set, so SetScreen sees the new view.
        SetScreen();
      }
    }

    #endregion Properties
  }
}
