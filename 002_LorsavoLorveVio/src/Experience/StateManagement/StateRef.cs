/*
 * Serializable reference to a state identified only by an integer ID, with value equality, so
 * separate instances with the same ID compare and hash as equal.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Experience.StateManagement
{
    [Serializable]
    public class StateRef
    {
        public int stateID = 0;

        public StateRef()
        {
        }

        public bool IsIn(params StateRef[] list)
        {
            for (int i = 0; i < list.Length; ++i)
            {
                if (this.Equals(list[i]))
                    return true;
            }
            return false;
        }

        public static string Join(string separator, List<StateRef> list)
        {
            string result = string.Empty;
            for (int i = 0; i < list.Count; ++i)
            {
                // The separator follows every ID, the last one included: IDs 3 and 7 with "," give
                // "3,7,", and an empty list gives an empty string.
                result += list[i].stateID + separator;
            }
            return result;
        }

        public override bool Equals(System.Object obj)
        {
            StateRef other = obj as StateRef;
            if (other == null)
                return false;
            return this.stateID == other.stateID;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Depends only on stateID, which matches Equals; the product wraps silently in the
            // default unchecked context.
            hash += stateID.GetHashCode() * 1000000007;
            return hash;
        }
    }
}
