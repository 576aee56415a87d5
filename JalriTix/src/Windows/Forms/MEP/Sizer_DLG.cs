using System.Windows.Forms;
using JalriTix.Mathematics;
using JalriTix.Mathematics.MEP;
using JalriTix.Utils;
using System.ComponentModel;

namespace JalriTix.Windows.Forms.MEP
{
  /// <summary>
  /// Ein Dialog für die Abfrage von Maßdaten
  /// </summary>
  public class Sizer_DLG : Form
  {
    #region Fields

    /// <summary>
    /// The duct sizer and SIA sizer controls sit in the two panels of the split container.
    /// </summary>
    private Sizer_Duct_CTL sizerCtl;

    private Sizer_SIA_CTL siaSizer;
    private IContainer components;
    private SplitContainer splitContainer;

    #endregion Fields

    /// <summary>
    /// Das Steuerungselemnt
    /// </summary>
    public Sizer_Duct_CTL SizerCTL
    {
      get { return sizerCtl; }
      set { sizerCtl = value; }
    }

    /// <summary>
    /// Die SIA Steurung
    /// </summary>
    public Sizer_SIA_CTL Sia_sizer
    {
      // Exposed so callers can read the SIA values and pass them to the duct sizer.
      get { return siaSizer; }
      set { siaSizer = value; }
    }
  }
}
