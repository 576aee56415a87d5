// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime namespace (command attributes, plug-in interface, RXClass, errors).
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Implemented by a plug-in; the host calls Initialize after loading it and Terminate on shut-down.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
        Redraw = 4,
        NoBlockEditor = 0x8000000,
        Session = 0x200000
    }

    /// <summary>Marks a method as a command; the host runs it by its global name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(null, globalName, null, CommandFlags.Modal) { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(null, globalName, null, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : this(groupName, globalName, null, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GroupName = groupName;
            GlobalName = globalName;
            LocalizedNameId = localizedNameId;
            Flags = flags;
        }
        public string GroupName { get; }
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
        public CommandFlags Flags { get; }
    }

    public enum ErrorStatus
    {
        OK = 0,
        KeyNotFound,
        NullObjectId,
        WasErased,
        UnknownHandle,
        DuplicateKey,
        DuplicateRecordName,
        InvalidInput,
        FileNotFound,
        BadDwgFile,
        WrongDatabase,
        NotApplicable
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus status) : base(status.ToString()) { ErrorStatus = status; }
        public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
        public ErrorStatus ErrorStatus { get; }
    }

    /// <summary>Runtime class of a managed type: one instance per type.</summary>
    public class RXClass
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        readonly Type type;

        RXClass(Type type) { this.type = type; }

        /// <summary>AcDb, AecDb (Architecture) or AecbDb (MEP) and the class name.</summary>
        public string Name => (type.Namespace.StartsWith("Autodesk.Aec.Building") ? "AecbDb" : type.Namespace.StartsWith("Autodesk.Aec") ? "AecDb" : "AcDb") + type.Name;

        public static RXClass GetClass(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out var cls)) classes[type] = cls = new RXClass(type);
                return cls;
            }
        }

        public bool IsDerivedFrom(RXClass other) => other.type.IsAssignableFrom(type);
    }

    /// <summary>Ownership of the native objects behind managed wrappers; the stand-in has only managed objects.</summary>
    public static class Interop
    {
        public static void SetAutoDelete(object wrapper, bool autoDelete) { }
    }

    /// <summary>Runtime classes by managed type.</summary>
    public static class RXObject
    {
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public class DynamicLinker
    {
        /// <summary>The stand-in is an English (en-US) product.</summary>
        public int ProductLcid => 1033;
    }

    public abstract class Overrule
    {
        /// <summary>Switches all overrules on or off.</summary>
        public static bool Overruling { get; set; }
    }
}
