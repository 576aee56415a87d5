/*
 * Plain data holder that pairs a family's category and name with a collection of integer type
 * values.
 */
using Guideline.Model.Model;
using System.Collections;
using System.Collections.Generic;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    public class FamilyInfoCollection
    {
        public string Category { get; set; }
        public string Name { get; set; }

        public ICollection<int> Type { get; set; }
    }
}
