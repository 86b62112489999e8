/*
 * Component behind a pin. SetPin supplies the pin and the camera it uses, and drags are reported
 * through PinDragEvent.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Pin
{
    public interface IPinBehaviour
    {
        Pin Pin { get; }
        GameObject GameObject { get; }

        event EventHandler<PinDragEventArgs> PinDragEvent;

        void SetPin(Pin pointer, Camera camera);
    }
}
