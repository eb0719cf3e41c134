/*
 * Result row keyed by column name, printed in enumeration order, e.g. "{id: 1, name: x}".
 */
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.Common.Utils.SQL
{
    public class DbRow : Dictionary<string, object>
    {
        public override string ToString()
        {
            return string.Format("{{{0}}}", string.Join(", ", this.Select(pair => string.Format("{0}: {1}", pair.Key, pair.Value)).ToArray()));
        }
    }
}
