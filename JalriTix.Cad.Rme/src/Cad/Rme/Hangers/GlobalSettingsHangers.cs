/*
 * Holds the hanger family and type ids chosen for the session in one lazily created instance
 * shared by all callers. Every property reads and writes the fields through Instance, and the
 * private constructor makes that the only object. A value of 0 means nothing has been chosen yet.
 * Proceed reports whether the profile bar and round hanger selections are complete.
 * HangerPlacement reads the round hanger type id from here when it is constructed.
 */
using System;

using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.Hangers
{
    public sealed class GlobalSettingsHangers
    {
        /// <summary>
        /// Lazy&lt;T&gt; builds the instance on first access, and by default only one thread runs
        /// the factory.
        /// </summary>
        private static readonly Lazy<GlobalSettingsHangers> lazy = new Lazy<GlobalSettingsHangers>(() => new GlobalSettingsHangers());

        public static GlobalSettingsHangers Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        // Profilschiene
        int selectedProfileBarFamilyId = 0;
        int selectedProfileBarFamilySymbolId = 0;


        // Rundabhängung
        int selectedRoundHangerFamilyId = 0;
        int selectedRoundHangerFamilySymbolId = 0;


        // Rechteckabhängung
        int selectedRectangularHangerFamilyId = 0;
        int selectedRectangularHangerFamilySymbolId = 0;

       

        private GlobalSettingsHangers()
        {
        }

        /// <summary>
        /// True only when the profile bar family and type and the round hanger family and type are
        /// all non-zero. The rectangular hanger ids are not checked, so a rectangular id of 0 still
        /// allows true.
        /// </summary>
        public bool Proceed()
        {

            if (this.SelectedProfileBarFamilyId == 0
                || this.SelectedProfileBarFamilySymbolId == 0
                || this.SelectedRoundHangerFamilyId == 0
                || this.SelectedRoundHangerFamilySymbolId == 0)
            {
                return false;
            }


            return true;
        }

        public int SelectedProfileBarFamilyId 
        { 
            get { return Instance.selectedProfileBarFamilyId; }
            set { Instance.selectedProfileBarFamilyId = value; }
        }
        public int SelectedProfileBarFamilySymbolId 
        {
            get { return Instance.selectedProfileBarFamilySymbolId; }
            set { Instance.selectedProfileBarFamilySymbolId = value; }
        }

        public int SelectedRoundHangerFamilyId 
        {
            get { return Instance.selectedRoundHangerFamilyId; }
            set { Instance.selectedRoundHangerFamilyId = value; }
        }
        public int SelectedRoundHangerFamilySymbolId 
        {
            get { return Instance.selectedRoundHangerFamilySymbolId; }
            set { Instance.selectedRoundHangerFamilySymbolId = value; }
        }

        public int SelectedRectangularHangerFamilyId 
        {
            get { return Instance.selectedRectangularHangerFamilyId; }
            set { Instance.selectedRectangularHangerFamilyId = value; }
        }
        public int SelectedRectangularHangerFamilySymbolId 
        {
            get { return Instance.selectedRectangularHangerFamilySymbolId; }
            set { Instance.selectedRectangularHangerFamilySymbolId = value; }
        }

    }
}
