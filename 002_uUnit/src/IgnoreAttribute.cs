/*
 * Marks a method or class, with an optional reason; the parameterless form leaves Message null.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple=false)]
    public class IgnoreAttribute : Attribute {
        private readonly string _message;

        public IgnoreAttribute () {}
        public IgnoreAttribute (string message) {
            _message = message;
        }

        public string Message {
            get {return _message;}
        }
    }
}
