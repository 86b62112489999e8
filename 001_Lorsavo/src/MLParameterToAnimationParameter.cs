/*
 * Copies parameter values from the ParameterManager onto this object's Animator. Each animator
 * parameter name is subscribed to the matching change event while the component is enabled.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.MLC.Parameters;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MLParameterToAnimationParameter : MonoBehaviour {

	private ParameterBinder binder;
	private Animator animator;
	private AnimatorControllerParameter[] parameters;

	private void Awake () {
		this.binder = new ParameterBinder(this);
		animator = GetComponent<Animator>();
		// The parameters are read once here, so OnEnable and OnDisable subscribe and unsubscribe
		// exactly the same set. Parameters added to the controller later are not bound.
		parameters = animator.parameters;
	}

    private void HandleParameterChanged(object sender, ParameterChangedEventArgs e)
    {
		if (e.NewValue == null) {
			return;
		}

        IParameter changedParameter = e.NewValue;
        
		// Copy over the value to the Animator
		object val = changedParameter.Value;
        // The setter is chosen by the runtime type of the value. Any type other than bool, float
        // or int leaves the animator untouched, and the parameter Id serves as the animator
        // parameter name.
        if (val is bool)
        {
			animator.SetBool(changedParameter.Id, (bool)val);
        } 
		else if (val is float)
        {
			animator.SetFloat(changedParameter.Id, (float)val);
        }
        else if (val is int)
        {
			animator.SetInteger(changedParameter.Id, (int)val);
        }
    }

    private void OnEnable()
    {
        ParameterManager manager = binder.ParameterManager;
        foreach (AnimatorControllerParameter p in parameters) {
            manager.GetEvent(p.name).ParameterChangedEvent += this.HandleParameterChanged;
        }
    }

    private void OnDisable()
    {
        ParameterManager manager = binder.ParameterManager;
        foreach (AnimatorControllerParameter p in parameters) {
            // Unsubscribing the same handler from the same events keeps a disabled component from
            // still receiving changes.
            manager.GetEvent(p.name).ParameterChangedEvent -= this.HandleParameterChanged;
        }
    }
}
