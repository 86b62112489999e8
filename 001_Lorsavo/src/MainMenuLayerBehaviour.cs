/*
 * The scene part of the main menu layer: one button per scene of the main menu, made from the
 * button template under the button container and labelled with the scene's name. A click shows
 * that scene. BuildUpButtons replaces the buttons of an earlier call.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.MLLayerStack;
using Lorsavo.LorveVio.MLC;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuLayerBehaviour : MLLayerBaseBehaviour
{
	[SerializeField]
	private Button buttonTemplate;

	[SerializeField]
	private Transform buttonContainer;

	private readonly Dictionary<Scene, Button> buttons = new Dictionary<Scene, Button>();

	public void BuildUpButtons(MainMenuScene mainMenuScene)
	{
		foreach (Button button in buttons.Values)
		{
			Destroy(button.gameObject);
		}
		buttons.Clear();

		foreach (Scene scene in mainMenuScene.GetScenes())
		{
			Scene buttonScene = scene;
			Button button = Instantiate(buttonTemplate, buttonContainer, false);
			button.name = scene.Id;
			button.gameObject.SetActive(true);
			button.GetComponentInChildren<Text>(true).text = scene.Name;
			button.onClick.AddListener(() => buttonScene.Show());
			buttons[scene] = button;
		}
	}

	public RectTransform GetButtonRectTransformForScene(Scene scene)
	{
		Button button;
		return buttons.TryGetValue(scene, out button) ? button.transform as RectTransform : null;
	}
}
