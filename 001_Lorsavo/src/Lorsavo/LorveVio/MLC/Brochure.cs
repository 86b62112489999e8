/*
 * Brochure has a parameterless constructor and a Show method whose body does nothing when called.
 */
using Lorsavo.LorveVio.Experience.LocalUser;
using Lorsavo.LorveVio.Experience.ScriptableObjects;
using Lorsavo.LorveVio.Experience.Data;
using UnityEngine;
namespace Lorsavo.LorveVio.MLC
{
    public class Brochure
    {
        public Brochure()
        {
        }

        public void Show()
        {
        }
    }
}
