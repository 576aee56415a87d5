/*
 * Process-wide wing and level lists, shared by every caller in the program.
 */
using System.Collections.Generic;
using JalriTix.Utils;

namespace JalriTix.Windows.Forms.Project
{
  public static class PropertiesProjectDirCTRLStaticVars
  {
    #region Fields

    private static List<MyString> wingList;

    private static List<MyString> levelList;

    #endregion Fields

    #region Properties

    public static List<MyString> WingList
    {
      // Static, so one assignment is seen everywhere; null until set.
      get; set;
    }

    public static List<MyString> LevelList
    {
      get; set;
    }

    #endregion Properties
  }
}
