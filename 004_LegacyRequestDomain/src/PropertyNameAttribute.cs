/*
 * Attribute that holds a name and an Append flag, which is false unless given. It may be applied
 * once to a property or field and is inherited.
 */
using System;

namespace Legacy.Request.Domain
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class PropertyNameAttribute : Attribute
    {
        private readonly string _name;
        private readonly bool _append;

        public PropertyNameAttribute(string name, bool append = false)
        {
            _name = name;
            _append = append;
        }

        public string Name
        {
            get { return _name; }
        }

        public bool Append
        {
            get { return _append; }
        }
    }
}
