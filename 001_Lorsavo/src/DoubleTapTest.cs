/*
 * Logs each tap that the MultiTapBehaviour base reports for this object, with its name and the
 * frame count.
 */
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.Logger;

public class DoubleTapTest : MultiTapBehaviour {
    public override void OnTap (UnityEngine.EventSystems.PointerEventData eventData) 
    {
        Log.Debug("OnTap: " + gameObject.name + " frame: " + UnityEngine.Time.frameCount);
    }
}
