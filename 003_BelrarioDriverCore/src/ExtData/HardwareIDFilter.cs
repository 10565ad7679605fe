/*
 * Decides whether a hardware ID matches any pattern in an embedded resource table, and splits a
 * list of IDs into kept and filtered ones. One shared instance loads the table once through a
 * ResourceManager. Contain reads the entry count under "FilteCount", then checks entries "ID1" to
 * "IDn" and stops at the first match. FilterIDs calls Contain for each ID, returning the IDs that
 * do not match and logging the ones that do. If the resource table cannot be loaded, no ID ever
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Resources;

namespace Belrario.Driver.Core.ExtData
{
    public class HardwareIDFilter
    {

        private ResourceManager resourceManager;

        private static HardwareIDFilter hardwareIDFilter;


        /// <summary>
        /// Private, so GetInstance is the only way to get an instance. On any failure the manager
        /// stays null, which Contain treats as an empty filter list.
        /// </summary>
        private HardwareIDFilter()
        {
            try
            {
                resourceManager = new ResourceManager("Belrario.Driver.Core.Resources.HardwareIDFilter",
                typeof(Belrario.Driver.Core.Resources.HardwareIDFilter).Assembly);
            }
            catch(Exception ex )
            {
                resourceManager = null;
            }
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on later calls.
        /// </summary>
        public static HardwareIDFilter GetInstance()
        {
            if (hardwareIDFilter == null)
            {
                hardwareIDFilter = new HardwareIDFilter();
            }

            return hardwareIDFilter;
        }


        public Boolean Contain(String harewareID)
        {
            bool result = false;
            if (resourceManager == null)
            {
                return result;
            }

            string id = "";
            string filteString = "";
            bool startSign = false;
            bool endSign = false;
            // Convert.ToInt32 turns a null string into 0, so a missing count skips the loop and
            // the result is false.
            int filterCount = Convert.ToInt32(resourceManager.GetString("FilteCount"));


            // Entries are numbered from 1, so a count of 3 reads ID1, ID2 and ID3.
            for (int i = 1; i <= filterCount; i++)
            {
                id = resourceManager.GetString("ID" + i.ToString());
                startSign = id.StartsWith("#");
                endSign = id.EndsWith("#");

                //be equt
                if (String.IsNullOrEmpty(id))
                {
                    result = harewareID.Equals(id, StringComparison.OrdinalIgnoreCase);
                }

                //be contain
                else if(startSign && endSign)
                {
                    // A '#' at both ends means "contains": "#VEN_12#" becomes "VEN_12" and matches
                    // any ID holding that text, ignoring case.
                    filteString = id.Substring(1, id.Length - 2);
                    result = (harewareID.IndexOf(filteString, StringComparison.OrdinalIgnoreCase) != -1);
                }

                //end with
                else if(startSign && !endSign)
                {
                    // A leading '#' alone means "ends with": "#_01" becomes "_01".
                    filteString = id.Substring(1, id.Length - 1);
                    result = harewareID.EndsWith(filteString, StringComparison.OrdinalIgnoreCase);
                }

                //start with
                else if (!startSign && endSign)
                {
                    // A trailing '#' alone means "starts with": "USB\#" becomes "USB\".
                    filteString = id.Substring(0, id.Length - 1);
                    result = harewareID.StartsWith(filteString, StringComparison.OrdinalIgnoreCase);
                }

                //be equt
                else
                {
                    result = harewareID.Equals(id, StringComparison.OrdinalIgnoreCase);
                }

                //match filte
                if (result)
                {
                    // The first matching entry decides the result, and later entries are not read.
                    break;
                }
            }


            return result;
        }

        /// <summary>
        /// Kept IDs stay in input order. Each matched ID is appended to FilterIDs as Type followed
        /// by the ID on its own line, so Type "HW:" with ID "X" adds "HW:X".
        /// </summary>
        public String[] FilterIDs(String[] IDs, StringBuilder FilterIDs ,String Type)
        {
            List<string> filterids = new List<string>();

            foreach (string id in IDs)
            {
                if (!Contain(id))
                {
                    filterids.Add(id);
                }
                else
                {
                    FilterIDs.AppendLine(Type+id);
                }
            }

            return filterids.ToArray();
        }
    }
}
