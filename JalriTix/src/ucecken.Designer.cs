using System.Windows.Forms;

internal class ucecken : System.Windows.Forms.UserControl
{
    public double CornerValue;
    private int cornerA;
    private int cornerB;
    private int cornerC;
    private int cornerD;
}
