using System;

namespace CommandLine
{
    /// <summary>
    /// Marks a field that Parser fills from a "/name:value" or "/name" argument, the name being
    /// the field's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ArgumentAttribute : Attribute
    {
        public ArgumentAttribute(ArgumentType type)
        {
            Type = type;
        }

        public ArgumentType Type { get; private set; }

        public string HelpText { get; set; }
    }
}
