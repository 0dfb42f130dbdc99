using System;

namespace Alrodor.Attributes
{
    /// <summary>
    /// Attribute used to flag members as being part of a component configuration
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Property)]
    public class ConfigItemAttribute : Attribute
    {
        public string Description { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public object DefaultValue { get; set; }

        public ConfigItemAttribute()
        {
        }
    }
}
