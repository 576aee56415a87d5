using JalriTix.Mathematics;
using JalriTix.Mathematics.MEP;
using JalriTix.Mathematics.Units;

namespace JalriTix.Windows.Forms.MEP
{
  /// <summary>
  /// Sizing criteria: each operator decides how the airflow or speed value is compared.
  /// </summary>
  public class SIA_Sizing_Criteria
  {
    #region Fields

    private Operators operationAirflow;

    private Operators operationSpeed;

    private double airflow;

    private double maxspeed;
    #endregion Fields

    #region Properties
    /// <summary>
    /// Der Operator des Volumenstroms
    /// </summary>
    public Operators OperationAirflow
    {
      get { return operationAirflow; }
      set { operationAirflow = value; }
    }

    /// <summary>
    /// Der Operator der geschwindigkeit
    /// </summary>
    public Operators OperationSpeed
    {
      get { return operationSpeed; }
      set { operationSpeed = value; }
    }

    /// <summary>
    /// Der Zielvolumenstrom
    /// </summary>
    public double Airflow
    {
      // The target airflow; its unit is not fixed here.
      get { return airflow; }
      set { airflow = value; }
    }

    /// <summary>
    /// Die maximale Luftgeschwindigkeit
    /// </summary>
    public double Maxspeed
    {
      // The maximum air velocity that limits sizing.
      get { return maxspeed; }
      set { maxspeed = value; }
    }
    #endregion Properties
  }
}
