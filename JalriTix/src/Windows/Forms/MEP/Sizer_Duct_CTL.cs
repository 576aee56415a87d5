/*
 * User control for duct sizing input and results. Sizer_DLG holds it next to a Sizer_SIA_CTL.
 * Outside code reaches its button through ButtonGetValues and its data through MySizeData. That
 * button is where airflow and speed values taken from the SIA side come in.
 */
using System.ComponentModel;
using System.Windows.Forms;
using JalriTix.Mathematics.MEP;
using JalriTix.Mathematics;
using JalriTix.Mathematics.Units;
using JalriTix.Mathematics.Roundings;
using JalriTix.Mathematics.Fitter;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace JalriTix.Windows.Forms.MEP
{
  public class Sizer_Duct_CTL : UserControl
  {
    #region Fields

    private SizingData mySizeData;

    private IContainer components;
    private TextBox txtWidthFinal;
    private Label lblWidthFinal;
    private TextBox txtHeightFinal;
    private Label lblHeightFinal;
    private Label lblInformationRadialDown;
    private TextBox txtDiameterFinal;
    private Label lblDiameterFinal;
    private TextBox txtDiameterI;
    private RadioButton radioButtonRadialDown;
    private RadioButton radioButtonRadialUp;
    private GroupBox groupBoxRadial;
    private RadioButton radioButtonRect;
    private TextBox txtWidthI;
    private Label lblWidthI;
    private TextBox txtHeightI;
    private Label lblHeightI;
    private TextBox txtInformationRect;
    private Label lblInformationRect;
    private GroupBox groupBoxBox;
    private RadioButton radioButtonCircle;
    private RadioButton radioButtonDynamic;
    private TextBox txtFlow;
    private Label lblFlow;
    private Label lblVelocity;
    private TextBox txtVelocity;
    private Button buttonGetValues;
    private ToolTip toolTipButton;
    private TextBox txtVelocityResult;

    #endregion Fields

    /// <summary>
    /// Der Button zum Setzen der Airflowwerte von Speed und Airflow aus den SIA Systemen
    /// </summary>
    public Button ButtonGetValues
    {
      // Read-only, so a host can hook the button's Click but cannot swap the button out.
      get { return buttonGetValues; }
    }

    /// <summary>
    /// Die Sizingdaten
    /// </summary>
    public SizingData MySizeData {
      // Auto-property that stays null until a caller assigns sizing data.
      get; set;
    }
  }
}
