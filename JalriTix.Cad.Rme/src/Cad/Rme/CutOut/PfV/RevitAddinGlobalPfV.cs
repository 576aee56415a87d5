/*
 * Keeps one shared PfVPresenter, created on the first read of Presenter and connected to a single
 * PfVViewDLG dialog.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

namespace JalriTix.Cad.Rme.CutOut.PfV
{
  public static class RevitAddinGlobalPfV
  {
    static private string m_currentDocPath;
    static private PfVPresenter m_pfvpresenter;
    static private global::Cad.CutOut.PfV.IPfVView m_dlg;
    static public PfVPresenter Presenter
    {
      get
      {
        if (m_pfvpresenter == null)
        {
          // The field is set before SetupView, which reads Presenter again, so that reentry finds
          // it non-null instead of recursing.
          m_pfvpresenter = new PfVPresenter();
          SetupView();
        }
        return m_pfvpresenter;
      }
      
    }
    static void SetupView()
    {
      if (m_dlg == null)
      {
        m_dlg = new JalriTix.Cad.CutOut.PfV.PfVViewDLG();
      }
      Presenter.ConnectView(m_dlg);
    }
  }
}
