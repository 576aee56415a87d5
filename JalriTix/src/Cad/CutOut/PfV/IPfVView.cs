namespace Cad.CutOut.PfV
{
    /// <summary>
    /// The PfV dialog: shows the data of the PfV picked and asks whether its cutout is to be placed.
    /// </summary>
    public interface IPfVView
    {
        bool ConfirmCutout(string pfvData);
    }
}
