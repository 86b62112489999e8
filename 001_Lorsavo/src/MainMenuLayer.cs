/*
 * A layer on the layer stack that shows the main-menu buttons for a MainMenuScene and manages the
 * header, footer and view-menu controllers around its fade lifecycle. InitializeLayer must run
 * first, because it sets the stack and behaviour references that Show uses. Show builds the
 * buttons, pushes the layer, and pushes an empty, hidden footer plus a view menu filled from the
 * scene's user menu. The header controller is acquired only when the fade-in ends and is released
 * at the fade-out no-return point. The footer and the view menu are popped only when the fade-out
 * ends.
 */
using UnityEngine;

using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.MLLayerStack;
using Lorsavo.LorveVio.MLC;
using Lorsavo.LorveVio.MLC.UI;

using MLFramework = Lorsavo.LorveVio.Core.MLLayerStack;

public class MainMenuLayer : MLFramework.MLLayerBase
{
	[Inject]
	protected ILorveVioSetup setup;

	protected IHeaderBarController headerController;
	private IFooterBarController footerController;
	private IViewMenuController viewMenuController;

	protected MainMenuLayerBehaviour mainMenuBehaviour;

	private MainMenuScene scene;

	public override void InitializeLayer(MLFramework.MLLayerStack layerStack, MLLayerBaseBehaviour baseBehaviour)
	{
		IoCContainer.Instance.BuildUp(this);

		this.layerStack = layerStack;
		this.baseBehaviour = baseBehaviour;

		// Keeps the concrete behaviour for the button calls; a mismatch is only logged, and
		// mainMenuBehaviour stays null.
		mainMenuBehaviour = baseBehaviour as MainMenuLayerBehaviour;

		if (mainMenuBehaviour == null)
		{
			Log.Error("baseBehaviour is not a MainMenuLayerBehaviour!");
		}

		// Disable this layer
		EnableLayer(false);

		// deregister zoomGesture receivers for now
		baseBehaviour.ZoomGestureDispatcher.RemoveAllReceivers();

		transition = SetupTransition();
	}

	protected override MLFramework.IMLLayerTransition SetupTransition()
	{
		return new IdleTransition();
	}

	protected override void SetupUnityLayers()
	{
		// Takes one Unity layer from the stack and assigns it to the first camera and to this
		// behaviour's game object.
		int[] layers = layerStack.AcquireUnityLayers(1);
		base.SetupUnityLayers(Cameras[0], baseBehaviour.gameObject, layers[0], true);
	}

	/// <summary>
	/// Does nothing, so background requests leave this layer unchanged.
	/// </summary>
	public override void SetBackground(Texture background, float alpha, Color color)
	{
	}

	protected virtual void SetupHeaderController()
	{
		// The null check means repeated fade-in ends acquire and push only one header controller.
		if(headerController == null)
		{
			headerController = setup.LorveVioApp.Header.AcquireHeaderController();
			headerController.HideTrackerButton();
			setup.LorveVioApp.Header.Push(headerController);
			UpdateViewMenu();
		}
	}

	/// <summary>
	/// The view-menu button appears only when a scene with a UserMenu has been set. This method
	/// runs both after header setup and after Show, because either can happen first.
	/// </summary>
	private void UpdateViewMenu()
	{
		if(headerController != null)
		{
			if(scene != null && scene.UserMenu != null)
			{
				headerController.ShowViewMenuButton();
			} else
			{
				headerController.HideViewMenuButton();
			}
		}
	}

	protected virtual void ReleaseHeaderController()
	{
		if(headerController != null)
		{
			setup.LorveVioApp.Header.Pop(headerController);
			headerController = null;
		}
	}

	public void Show(MainMenuScene scene)
	{
		this.scene = scene;

		mainMenuBehaviour.BuildUpButtons(scene);

		layerStack.Push(this);

		// The footer controller is reused while it is held, but HideInternal clears it, so a new
		// one is acquired after each fade-out end.
		if(footerController == null)
		{
			footerController = setup.LorveVioApp.Footer.AcquireFooterController();
		}

		setup.LorveVioApp.Footer.Push(footerController);
		footerController.Hide();
		footerController.Initialize(FooterController.FooterMode.Empty);

		// The view-menu controller is acquired once and kept, then pushed again on every Show.
		if(viewMenuController == null)
		{
			viewMenuController = setup.LorveVioApp.ViewMenu.AcquireViewMenuController();
		}
		setup.LorveVioApp.ViewMenu.Push(viewMenuController);
		viewMenuController.SetMenu(null, scene.UserMenu);

		UpdateViewMenu();
	}

	public void Hide()
	{
		layerStack.Pop(this);
		// Note: Don't hide entire layer here, because we want to have a smooth
		// transition while scene is loading. Hide it finally when fade out end occured.
	}

	public RectTransform GetButtonRectForScene(Scene scene)
	{
		return mainMenuBehaviour.GetButtonRectTransformForScene(scene);
	}

	public void UpdateButtons(MainMenuScene scene)
	{
		if(mainMenuBehaviour != null)
		{
			mainMenuBehaviour.BuildUpButtons(scene);
		}
	}

	// MLLayerBase overrides
	public override void OnFadeInEnd()
	{
		base.OnFadeInEnd();
		SetupHeaderController();
	}

	/// <summary>
	/// The header goes away at this earlier point, while the footer stays until OnFadeOutEnd.
	/// </summary>
	public override void OnFadeOutNoReturn()
	{
		base.OnFadeOutNoReturn();
		ReleaseHeaderController();
	}

	public override void OnFadeOutEnd()
	{
		base.OnFadeOutEnd();
		HideInternal();
	}

	private void HideInternal()
	{
		if(footerController != null)
		{
			setup.LorveVioApp.Footer.Pop(footerController);
			footerController = null;
		}
		setup.LorveVioApp.ViewMenu.Pop(viewMenuController);
	}
}
