using System.Collections.Generic;
using System.Dynamic;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// Динамический набор именованных значений в порядке первой записи.
    /// </summary>
    public class DynamicContext : DynamicObject
    {
        public IDictionary<string, object> Context { get; } = new OrderedDictionary<string, object>();

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            Context[binder.Name] = value;
            return true;
        }
    }
}
