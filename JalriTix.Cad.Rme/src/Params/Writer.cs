/*
 * Enums for the output format (JSON or CSV), the parameter origin and type-versus-instance
 * parameter kinds.
 */
using System;

namespace Params
{
    public enum WriterFormat
    {
        JSON, 
        CSV
    }
    public enum ParameterType
    {
        Family, 
        Project, 
        Shared, 
        Builtin
    }
    public enum ParameterDataType
    {
        Type,
        Instance,
        InstanceReport
    }
}
