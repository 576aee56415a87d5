namespace Cad.CutOut.PfV {
 public partial class Position {
  /// <summary>
  /// Positions are equal when all three coordinates are equal.
  /// </summary>
  public bool Equals(Position other) {return other!=null&&X==other.X&&Y==other.Y&&Z==other.Z;}
  public override bool Equals(object obj) {return Equals(obj as Position);}
  public override int GetHashCode() {return X.GetHashCode()^(Y.GetHashCode()*397)^(Z.GetHashCode()*7919);}
 }
}
