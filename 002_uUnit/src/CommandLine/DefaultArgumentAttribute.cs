/*
 * Attribute usable only on fields; it adds nothing and just passes its ArgumentType to
 * ArgumentAttribute's constructor.
 */
using System;

namespace CommandLine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultArgumentAttribute : ArgumentAttribute
    {
        public DefaultArgumentAttribute(ArgumentType type)
            : base(type)
        {
        }
    }
}
