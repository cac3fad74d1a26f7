/*
 * Two-item tuple that only forwards its items to System.Tuple.
 */
using System;

namespace LanneRo
{
    public class Tup<T1, T2> : Tuple<T1, T2>
    {
        public Tup(T1 item1, T2 item2) : base(item1, item2)
        {
        }
    }
}
