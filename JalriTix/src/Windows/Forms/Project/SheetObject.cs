/*
 * One sheet, with its name, number and file path, all plain strings.
 */
using System.IO;
using JalriTix.Utils;

namespace JalriTix.Windows.Forms.Project
{
  public class SheetObject
  {
    #region Fields

    private string filepath;

    private string name;

    private string number;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Der Name des Sheets (Blattname)
    /// </summary>
    public string Name
    {
      get
      {
        return name;
      }

      set
      {
        name = value;
      }
    }

    /// <summary>
    /// Der Projektpfad
    /// </summary>
    public string Filepath
    {
      get
      {
        return filepath;
      }

      set
      {
        filepath = value;
      }
    }

    public string Number
    {
      get
      {
        return number;
      }

      set
      {
        number = value;
      }
    }

    /// <summary>
    /// Schuesselt den Dateinamen
    /// </summary>
    public string SubSet
    {
      get
      {
        // SubSet is only the file name from the path: plans\A-101.dwg gives A-101.dwg, and a null
        // Filepath gives an empty string.
        if(Filepath != null)
        {
          return new FileInfo(Filepath).Name;
        }

        else return "";
      }
    }

    #endregion Properties
  }
}
