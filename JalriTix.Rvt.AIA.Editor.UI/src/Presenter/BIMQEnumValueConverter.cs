/*
 * Supplies a PropertyGrid drop-down for enum-typed guideline properties by asking the static
 * Presenter for allowed values, keyed by the grid property's display name. The list is exclusive
 * unless the presenter reports free text for that property. If the elements in the selection have
 * differing classification values, the list is empty so only typed text is possible. Any exception
 * returns whatever values were gathered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JalriTix.Rvt.AIA.Editor.Interfaces;

namespace JalriTix.Rvt.AIA.Editor.UI.Presenter
{
    public class BIMQEnumValueConverter : StringConverter
    {
        public BIMQEnumValueConverter()
        {
        }

        /// <summary>
        /// Must be assigned before the grid queries the converter; otherwise these overrides
        /// dereference null.
        /// </summary>
        public static IPresenter Presenter { get; set; }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            if (Presenter.IsFreeTextEnabled(context.PropertyDescriptor.DisplayName)) return false;
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var lst = new List<string>();
            try
            {
                var listOfObjects = Presenter.GetObjectContainers();
                if (listOfObjects.Count > 1)
                {
                    // For example, elements with classification values A, A and B form two groups,
                    // so the list is empty.
                    if (listOfObjects.GroupBy(x => x.ClassificationValue).Count() > 1)
                    {
                        //Different Values found, rather return empty list to just allow free texts.
                        return new StandardValuesCollection(lst);
                    }
                }

                //get Values from class.
                lst.AddRange(Presenter.GetSupportedValuesForEnum(context.PropertyDescriptor.DisplayName));
            }
            catch (Exception)
            {
            }

            return new StandardValuesCollection(lst);
        }
    }
}
