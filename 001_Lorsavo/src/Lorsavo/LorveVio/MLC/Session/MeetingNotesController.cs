/*
 * Shows the meeting notes web form on a layer from the layer stack and copies the entered text
 * back into MeetingNotes. Show acquires the layer, subscribes handlers and loads the page. When
 * loading finishes, the page gets unityIsReady(), and its angularready message makes
 * InitializeForm send the current text. When the layer fades out without return, getResultData()
 * is evaluated, its result is saved, the hide action is popped and the layer is released.
 * Initialize must run before Show, because the form and save steps read the MeetingNotes it
 * stores.
 */
using System;
using UnityEngine;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.MLLayerStack;
using Lorsavo.LorveVio.Core.Localization;
using Lorsavo.LorveVio.Core.UI.WebView;
using Lorsavo.LorveVio.Core.Logger;

namespace Lorsavo.LorveVio.MLC.Session {
	public class MeetingNotesController {
		public MeetingNotesController(LayerStackManager layerStackManager, HistoryStack historyStack) {
			// Fills the [Inject] fields localizationManager and lorveVioSetup, which Show and
			// InitializeForm rely on.
			IoCContainer.Instance.BuildUp(this);

			this.layerStackManager = layerStackManager;
			this.historyStack = historyStack;
			hideAction = new ActionHideLayer(layerStackManager);
		}

		public void Initialize(MeetingNotes meetingNotes, LorveVioApp lorveVioApp) {
			this.meetingNotes = meetingNotes;
			this.lorveVioApp = lorveVioApp;
		}

		public void Show() {
			AcquireLayer();

			// Removing before adding keeps each handler subscribed once, even when Show runs again
			// on the same layer.
			webViewLayer.WebView.LoadingFinishedEvent -= HandleLoadingFinished;
			webViewLayer.WebView.LoadingFinishedEvent += HandleLoadingFinished;

			webViewLayer.WebView.OnReceivedMessageEvent -= OnReceivedMessageEvent;
			webViewLayer.WebView.OnReceivedMessageEvent += OnReceivedMessageEvent;

			webViewLayer.Show("sessions/meetingnotes.html");

			// Landscape-only setups switch to portrait while the form is open, and
			// HandleFadeOutNoReturn restores the device orientations afterwards.
			if (lorveVioSetup.LandscapeOnlyOrientation) {
				Screen.orientation = ScreenOrientation.Portrait;
			}
			
			// SaveAndRelease pops this entry again once the result is stored.
			historyStack.Push(hideAction);
		}

		/// <summary>
		/// Only hides the layer; the text is saved later, in the handler chain started by
		/// FadeOutNoReturnEvent.
		/// </summary>
		public void Hide() {
			webViewLayer.Hide();
		}

		private void SaveAndRelease(string resultText) {
			meetingNotes.Text = resultText;

			// The entry is compared by reference and popped only while it is still on top, so
			// entries pushed after it stay.
			if (historyStack.Peek() == hideAction) {
				historyStack.Pop();
			}

			ReleaseLayer();
		}
		
		private void HandleFadeOutNoReturn(object sender, MLLayerStack.LayerStackArgs e) {
			// Handle result only when we need to save the result into the session (i.e back button was pressed)
			webViewLayer.WebView.EvalJavaScriptFinishedEvent -= HandleEvalJavaScript;
			webViewLayer.WebView.EvalJavaScriptFinishedEvent += HandleEvalJavaScript;

			webView.EvaluatingJavaScript(GetResultDataFunctionJS);

			if (lorveVioSetup.LandscapeOnlyOrientation) {
				lorveVioSetup.SetupDeviceOrientations();
			}
		}

		private void AcquireLayer() {
			// The layer is acquired at most once until ReleaseLayer clears the field, so repeated
			// Show calls reuse one layer and one fade-out subscription.
			if(webViewLayer == null) {
				webViewLayer = layerStackManager.AcquireLayer<WebViewLayer>();
				webViewLayer.FadeOutNoReturnEvent += HandleFadeOutNoReturn;
				webView = webViewLayer.WebView;
				browserType = webViewLayer.BrowserType;
			}
		}

		private void ReleaseLayer() {
			// Every handler is detached before release, so the released layer no longer calls into
			// this controller.
			webViewLayer.FadeOutNoReturnEvent -= HandleFadeOutNoReturn;
			webViewLayer.WebView.LoadingFinishedEvent -= HandleLoadingFinished;
			webViewLayer.WebView.EvalJavaScriptFinishedEvent -= HandleEvalJavaScript;
			webViewLayer.WebView.OnReceivedMessageEvent -= OnReceivedMessageEvent;
			layerStackManager.Release<WebViewLayer>(webViewLayer);

			webViewLayer = null;
			webView = null;
			browserType = BrowserType.Unknown;
		}
		
		private void HandleLoadingFinished(object sender, EventArgs e) {
			Log.Info("HandleLoadingFinished");
			// The handler removes itself, so unityIsReady() runs once per page load.
			webViewLayer.WebView.LoadingFinishedEvent -= HandleLoadingFinished;
			webView.EvaluatingJavaScript(UnityIsReadyJS);
		}

		private void HandleEvalJavaScript(object sender, Core.UI.WebView.EvalJavaScriptEventArgs e) {
			webView.EvalJavaScriptFinishedEvent -= HandleEvalJavaScript;
			SaveAndRelease(e.result);
		}
		
		private void OnReceivedMessageEvent(object sender, Core.UI.WebView.MessageEventArgs e) {
			Log.Info("OnReceivedMessageEvent");
			
			switch (e.message.path) {
				case UNIWEBVIEW_ANGULAR_READY:
					Log.Info("Angular ready");
					InitializeForm();
					break;
			}
		}

		private void InitializeForm () {
			string notesContent = meetingNotes.Text.Normalize();

			// Webkit browsers outside iPhone get percent-encoded text, e.g. "a b" becomes "a%20b";
			// all other browsers get the raw text.
			if (browserType == BrowserType.Webkit && Application.platform != RuntimePlatform.IPhonePlayer) {
				notesContent = System.Uri.EscapeUriString(meetingNotes.Text);
			} else { 
				notesContent = meetingNotes.Text;
			}
 
			// The bool prints as True or False inside quotes, e.g. initializeForm('hi', 'False',
			// '...'), and the English placeholder is passed to GetText as its default.
			webView.EvaluatingJavaScript(string.Format(InitializeFormFunctionJS, EscapeJavaScriptString(notesContent), meetingNotes.SelectAll, EscapeJavaScriptString(localizationManager.GetText(session_notes_firstentry, "Tap to enter meeting notes..."))));
			// Select-all therefore applies only to the next form initialization.
			meetingNotes.SelectAll = false;
		}

		private static string EscapeJavaScriptString(string value) {
			if (string.IsNullOrEmpty(value)) {
				return value;
			}

			// Backslashes are doubled first, so the escapes added after them are not doubled
			// again; e.g. it's becomes it\'s, which keeps the text inside the single-quoted
			// JavaScript argument.
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		private LayerStackManager layerStackManager;
		private HistoryStack historyStack;
		private LorveVioApp lorveVioApp;
		private MeetingNotes meetingNotes;
		private WebViewLayer webViewLayer;
		private IWebView webView;
		private BrowserType browserType = BrowserType.Unknown;
		private ActionHideLayer hideAction;
		
		private const string session_notes_firstentry = "session_notes_firstentry";

		[Inject]
		protected ILocalizationManager localizationManager;
		
		[Inject]
		protected ILorveVioSetup lorveVioSetup;

		private const string UnityIsReadyJS = "unityIsReady()";
		private const string InitializeFormFunctionJS = "initializeForm('{0}', '{1}', '{2}')";
		private const string GetResultDataFunctionJS = "getResultData()";
		private const string UNIWEBVIEW_ANGULAR_READY = "angularready";

		private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();
	}
}
