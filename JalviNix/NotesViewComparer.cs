/*
 * Orders Domino views by name, breaking ties by creation time.
 */
using Domino;
using System;
using System.Collections.Generic;

namespace JalviNix
{
    class NotesViewComparer : IComparer<NotesView>
    {
        public int Compare(NotesView x, NotesView y)
        {
            int c = x.Name.CompareTo(y.Name);
            if (c == 0)
                return ((DateTime)x.Created).CompareTo((DateTime)y.Created);
            return c;
        }
    }
}
