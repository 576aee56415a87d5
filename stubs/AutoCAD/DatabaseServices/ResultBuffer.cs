// Stand-in for AutoCAD's ResultBuffer, TypedValue and DxfCode (xdata and xrecord values).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        Text = 1,
        Handle = 5,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataHandle = 1005,
        ExtendedDataReal = 1040,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071
    }

    public struct TypedValue
    {
        readonly short typeCode;
        readonly object value;

        public TypedValue(int typeCode, object value) { this.typeCode = (short)typeCode; this.value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }

        public short TypeCode => typeCode;
        public object Value => value;
        public override string ToString() => $"({typeCode},{value})";
    }

    public class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }

        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Empty here, while AutoCAD's ResultBuffer frees its unmanaged value chain on Dispose.
        /// </summary>
        public void Dispose() { }
    }
}
