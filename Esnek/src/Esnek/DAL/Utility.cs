using System.Collections.Generic;

namespace Esnek.DAL
{
    internal static class Utility
    {
        /// <summary>
        /// The first whole number from 1 up that the list does not hold, e.g. {"1","2","4"} gives "3".
        /// </summary>
        public static string GetUnusedID(List<string> IDs)
        {
            int id = 1;
            while (IDs.Contains(id.ToString()))
                id++;
            return id.ToString();
        }
    }
}
