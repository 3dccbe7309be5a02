using System;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Names the game database table a DomainEntity is stored in, and the table holding its
    /// shipped defaults.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class TableNameAttribute : Attribute
    {
        public TableNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string DefaultTableName { get; set; }
    }
}
