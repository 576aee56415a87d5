namespace JalriTix {
 /// <summary>
 /// Static flags shared by the whole process; both are false until set.
 /// </summary>
 public static class JALRITIXSettings {
  /// <summary>
  /// Are the <see cref="Opening"/>-Objects be used to calculate the length of <see cref="VirtualOpening"/>
  /// </summary>
  public static bool VOBLength {get;set;}
  /// <summary>
  /// Are the <see cref="Opening"/>-Objects be used to calculate the area of  <see cref="VirtualOpening"/>
  /// </summary>
  public static bool VOBArea {get;set;}
 }
}
