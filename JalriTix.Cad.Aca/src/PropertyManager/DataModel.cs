/*
 * Enumerations for property set kinds and property tree node kinds.
 */
namespace JalriTix.Cad.Aca.PropertyManager
{
    public enum PropertySetType { NotBased, ObjectBased, StyleBased };
    public enum NodeType { NotAssignedType, RootType, PropSetType, PropDefType, PropValueType };
}
