/*
 * Supplies sample data so the classification view has something to show at design time.
 * ClassificationsDesingTimeViewModel is a DomainViewModel whose constructor plugs in
 * ClassificationsDesingTimeData. That class is an IDomain that builds a fixed classification tree
 * in its own constructor. Only Classifications is filled, and every other domain property stays at
 * its default.
 */
using Guideline.Model.Enums;
using Guideline.Model.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    /// <summary>
    /// ClassificationsDesingTimeViewModel extends DomainViewModel functionality by adding data needed for design time.
    /// Design time data appear while working in Visual studio regardless if the project is been tested or not.
    /// </summary>
    public class ClassificationsDesingTimeViewModel : DomainViewModel
    {
        /// <summary>
        /// Assigning through the inherited Domain setter raises PropertyChanged, so bindings on
        /// this view model pick up the sample domain.
        /// </summary>
        public ClassificationsDesingTimeViewModel()
        {
            Domain = new ClassificationsDesingTimeData();
        }
    }

    public class ClassificationsDesingTimeData : IDomain
    {
        /// <summary>
        /// Backing store for Classifications. The constructor writes it directly rather than
        /// through the property.
        /// </summary>
        private ICollection<IClassification> _classifications;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Name { get; set; }

        /// <summary>
        /// Reads and writes the field directly. Unlike DomainViewModel.Domain, setting it raises no
        /// PropertyChanged.
        /// </summary>
        public ICollection<IClassification> Classifications 
        {
            get
            {
                return _classifications;
            }
            set
            {
                _classifications = value;
            }
        }

        public ICollection<IProperty> Properties { get; set; }
        public ICollection<IPropertySet> PropertySets { get; set; }
        public string Definition { get; set; }
        public string Description { get; set; }
        public string Identifier { get; set; }
        public Status Status { get; set; }
        public string Version { get; set; }
        public string ID { get; set; }

        /// <summary>
        /// Builds the sample tree. A parent's Children holds ClassificationRelation objects, and
        /// each relation's Item is the child Classification. 'Classification 111' nests four levels
        /// deep (111, 111-1, Level 3, Level 4) and also has the sibling child 111-2.
        /// 'Classification 222' is a leaf with no children or properties.
        /// </summary>
        public ClassificationsDesingTimeData()
        {
            List<IClassification> classifications = new List<IClassification>();
            classifications.Add(new Classification()
            {
                Name = "Classification 111",
                ClassificationProperties = new List<IClassificationProperty>()
                {
                    new ClassificationProperty()
                    {
                        // The top-level node and 111-1 each carry one ClassificationProperty. The
                        // deeper nodes leave ClassificationProperties unset.
                        Name = "Name 111"
                    }
                },
                Children = new List<IClassificationRelation>()
                {
                    new ClassificationRelation()
                    {
                        Item = new Classification()
                        {
                            Name = "111-1",
                            ClassificationProperties = new List<IClassificationProperty>()
                            {
                                new ClassificationProperty()
                                {
                                    Name = "Name 123"
                                }
                            },
                            Children = new List<IClassificationRelation>()
                            {
                                new ClassificationRelation()
                                {
                                    Item = new Classification()
                                    {
                                        Name = "Level 3",
                                        Children = new List<IClassificationRelation>()
                                        {
                                            new ClassificationRelation()
                                            {
                                                // Deepest node: with Children unset, it ends the
                                                // chain at the fourth level.
                                                Item = new Classification() { Name = "Level 4" }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    },
                    new ClassificationRelation()
                    {
                        Item = new Classification()
                        {
                            Name = "111-2"
                        }
                    }
                }
            });
            classifications.Add(new Classification()
            {
                Name = "Classification 222"
            });
            // The field receives the list only after both roots are added, so Classifications
            // holds two top-level entries.
            _classifications = classifications;
        }
    }
}
