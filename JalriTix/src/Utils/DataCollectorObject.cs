/*
 * Plain record that holds a message, a target string, a value kept as text and the Type of that
 * value. It has no logic of its own.
 */
using System;

namespace JalriTix.Utils
{
    public class DataCollectorObject
    {
        private string message;
        private string currenttarget;
        private string value;
        private Type type;

        public string Message { get => this.message; set => this.message = value; }
        public string Target { get => this.currenttarget; set => this.currenttarget = value; }
        public string Value { get => this.value; set => this.value = value; }
        /// <summary>
        /// Records the value's type separately because Value itself is held only as a string.
        /// </summary>
        public Type ValueType { get => this.type; set => this.type = value; }

    }
}
