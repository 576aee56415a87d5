/*
 * Defines the nominal diameter, material and type shared by the model's items, and builds a text
 * key from them for grouping.
 */
using System.ComponentModel;

namespace belmevex.Cutter.Model
{
    public interface IBaseInfo
    {
        #region Properties

        string Material { get; set; }
        int NominalDiameter { get; set; }
        string Typ { get; set; }

        #endregion Properties

        #region Methods

        string GetGroupKey();

        #endregion Methods
    }

    public class BaseInfo : IBaseInfo
    {
        #region Properties

        [DisplayName("NominalDiameter")]
        public int NominalDiameter { get; set; }

        [DisplayName("Material")]
        public string Material { get; set; }

        [DisplayName("Typ")]
        public string Typ { get; set; }

        #endregion Properties

        #region Methods

        public string GetGroupKey()
        {
            // A null Typ or Material joins in as empty text; for example, diameter 50, Typ "T" and
            // Material "S" give "DN 50 _ T _ S".
            return "DN " + NominalDiameter.ToString() + " _ " + Typ + " _ " + Material;
        }

        #endregion Methods
    }
}
