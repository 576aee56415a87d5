/*
 * Lists the licensable modules with display and group names, an attribute that tags code with one
 * module, and a base type pairing a module with a display name and visibility flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace LicenseManagement.ApiClient.Module
{
    /// <summary>
    /// Members after aiaeditor have no explicit number, so each takes the previous value plus one,
    /// from 0 for aiaeditor to 11 for calc.
    /// </summary>
    public enum Module
    {

        [Display(Name = "AIA Editor", GroupName = "Revit")]
        aiaeditor =0,

        [Display(Name = "Prefab Suite", GroupName = "Revit")]
        prefabsuite,

        [Display(Name = "Pfv Manager", GroupName = "Revit")]
        pfvmanager,

        [Display(Name = "MEP Utils", GroupName = "Revit")]
        meputils,

        [Display(Name = "AME privaRo", GroupName = "AutoCAD")]
        ameprivaro,

        [Display(Name = "Property Exchange", GroupName = "AutoCAD")]
        propertyexchange,

        [Display(Name = "Project Manager", GroupName = "AutoCAD")]
        projectmanager,

        [Display(Name = "CAFM Tools", GroupName = "AutoCAD")]
        cafmtools,

        [Display(Name = "ACD Utils", GroupName = "AutoCAD")]
        acadutils,

        [Display(Name = "AME Utils", GroupName = "AutoCAD")]
        ameutils,

        [Display(Name = "ACA Utils", GroupName= "AutoCAD")]
        acautils,

        // The module CommandBase of the Revit add-in compares with; appended, so the numbers above stay.
        [Display(Name = "Calc", GroupName = "Revit")]
        calc,
        /// <summary>
        /// Invalid is -1, outside the 0 to 11 range of the named modules, and carries no Display
        /// attribute.
        /// </summary>
        Invalid= -1
    };

    public class ModuleAttribute : Attribute
    {
        public ModuleAttribute(Module module)
        {
            Module = module;
        }

        public Module Module { get; set; }
    }



    public class ModuleBase
    {
        public Module Module { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Starts as true, so a new instance is visible unless set otherwise.
        /// </summary>
        public bool Visible { get; set; } = true;
    }
}
