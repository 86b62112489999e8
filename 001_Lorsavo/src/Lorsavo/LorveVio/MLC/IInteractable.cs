/*
 * Start and stop bracket an interaction; drags arriving between them carry a Vector2 delta.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public interface IInteractable
    {
        void StartInteraction();

        void StopInteraction();

        void ProcessDrag(Vector2 normalizedDelta);
    }
}
