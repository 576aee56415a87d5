/*
 * Enumerates three program groups, ACD, ACA and AME, in that order.
 */
using Autodesk.AutoCAD.ApplicationServices;
using JalriTix.Cad.Acd.Properties;

namespace JalriTix.Cad.Acd.Kontextmenu
{
    public enum PrgGroup
    {
        ACD,
        ACA,
        AME
    }
}
