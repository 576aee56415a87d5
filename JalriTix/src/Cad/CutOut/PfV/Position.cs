using System.Runtime.Serialization;
namespace Cad.CutOut.PfV {
#region data model
 [DataContract()]public partial class Position:System.IEquatable<Position> {[DataMember()]public double X{get;set;}[DataMember()]public double Y{get;set;}[DataMember()]public double Z{get;set;}}
#endregion
}
