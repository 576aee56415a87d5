using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace belmevex.Cutter.Model
{
    public interface ISlug : IBaseInfo
    {
        /// <summary>
        /// System group
        /// </summary>
        [DisplayName("Sytem")]
        string System { get; set; }

        /// <summary>
        /// Slug length
        /// </summary>
        [DisplayName("StockLength")]
        float Length { get; set; }

        /// <summary>
        /// disctance between the ends in mm
        /// </summary>
        [DisplayName("Disc thickness(mm)")]
        int CutLoss { get; set; }

        /// <summary>
        /// possible rest (Length - Sum - (CutLoss * Cuts.Count))
        /// </summary>
        [DisplayName("Rest")]
        float FreeLength { get; }

        /// <summary>
        /// cutted Rods of this element
        /// </summary>
        Dictionary<IRod, float> Cuts { get; }

        /// <summary>
        /// Name of the Job
        /// </summary>
        [DisplayName("Job Name")]
        string PrefabJob { get; set; }

        /// <summary>
        /// Cut a rod
        /// </summary>
        /// <param name="rod">Rod to cut</param>
        /// <param name="cutLength">Rod length after cutting</param>
        void Cut(IRod rod, float cutLength);
    }

    public class Slug : BaseInfo, ISlug
    {
        #region Properties

        [DisplayName("System")]
        public string System { get; set; }

        [DisplayName("StockLength")]
        public float Length { get; set; }

        [DisplayName("Disc thickness(mm)")]
        public int CutLoss { get; set; }

        [DisplayName("Rest")]
        public float FreeLength
        {
            get
            {
                // The loss is charged once per cut, not per gap between cuts; no cuts means no
                // loss.
                int x = this.Cuts.Count > 0 ? this.Cuts.Count * CutLoss : 0;

                // Example: Length 6000, cuts 2500 and 1500, CutLoss 3 gives 6000 - 4000 - 6 =
                // 1994. The value is not clamped and can go negative when the cuts overfill the
                // slug.
                return Length - Cuts.Sum(c => c.Value) - x;
            }
        }

        [DisplayName("Job Name")]
        public string PrefabJob { get; set; }

        /// <summary>
        /// Cut a rod
        /// </summary>
        /// <param name="rod">Rod to cut</param>
        /// <param name="cutLength">Rod length after cutting</param>
        public void Cut(IRod rod, float cutLength)
        {
            // Dictionary.Add throws ArgumentException if the same rod is cut twice from this slug;
            // cutLength is not checked against FreeLength.
            this.Cuts.Add(rod, cutLength);
        }

        [DisplayName("Cuts")]
        public Dictionary<IRod, float> Cuts { get; } = new Dictionary<IRod, float>();

        #endregion Properties
    }
}
