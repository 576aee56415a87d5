/*
 * Holds the list of sheet objects.
 */
using System.Collections.Generic;
using JalriTix.Utils;

namespace JalriTix.Windows.Forms.Project
{
  public class SheetCollection
  {
    #region Fields

    private List<SheetObject> sheetObjects;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Die Sheets
    /// </summary>
    public List<SheetObject> SheetObjects
    {
      get
      {
        // Returns the same list instance that was assigned; it is null until set.
        return sheetObjects;
      }

      set
      {
        sheetObjects = value;
      }
    }

    #endregion Properties
  }
}
