/*
 * List of pairs whose two-argument Add lets collection initializers write each entry as { a, b }.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace brameRen.Common.Utils
{
    public class TupleList<T1, T2> : List<Tuple<T1,T2>>
    {
        public void Add(T1 item, T2 item2)
        {
            Add(new Tuple<T1,T2>(item, item2));
        }
    }
}
