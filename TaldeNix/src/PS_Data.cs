/*
 * Holds one shared static table of string rows, null until assigned.
 */
using System.Collections.Generic;

namespace TaldeNix
{
    public class PS_Data
    {
        public static List<List<string>> SpravochnikZU = null;
    }
}
