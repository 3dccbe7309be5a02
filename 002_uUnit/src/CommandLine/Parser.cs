using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CommandLine
{
    /// <summary>
    /// Fills the [Argument] fields of an object from command-line arguments.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// "/name:value" or "-name:value" sets the field of that name (any case); a bool field also
        /// takes a bare "/name". Any other argument, such as the program path, goes to the
        /// [DefaultArgument] field. An argument that cannot be used is skipped and makes the result
        /// false; the rest still bind.
        /// </summary>
        public static bool ParseArguments(string[] args, object destination)
        {
            var fields = destination.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(x => x.IsDefined(typeof(ArgumentAttribute), false)).ToList();
            var defaultField = fields.FirstOrDefault(x => x.IsDefined(typeof(DefaultArgumentAttribute), false));
            var seen = new List<FieldInfo>();
            bool succeeded = true;

            foreach (var arg in args.Where(x => !string.IsNullOrEmpty(x)))
            {
                FieldInfo field = defaultField;
                string value = arg;
                int colon = arg.IndexOf(':');
                string name = (arg[0] == '/' || arg[0] == '-') ? arg.Substring(1).Split(':')[0] : "";
                if (name.Length > 0 && name.All(char.IsLetterOrDigit))
                {
                    field = fields.FirstOrDefault(x => x != defaultField && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                    value = colon < 0 ? null : arg.Substring(colon + 1);
                }

                var type = field == null ? ArgumentType.AtMostOnce : ((ArgumentAttribute)field.GetCustomAttributes(typeof(ArgumentAttribute), false)[0]).Type;
                // Without the Multiple flag a second occurrence is refused; with it the last wins.
                if (field == null || (seen.Contains(field) && (type & ArgumentType.Multiple) == 0) || !TrySet(field, destination, value))
                {
                    succeeded = false;
                    continue;
                }
                seen.Add(field);
            }
            return succeeded;
        }

        private static bool TrySet(FieldInfo field, object destination, string value)
        {
            if (value == null && field.FieldType != typeof(bool))
                return false;
            try
            {
                field.SetValue(destination, value == null ? true : Convert.ChangeType(value, field.FieldType));
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
