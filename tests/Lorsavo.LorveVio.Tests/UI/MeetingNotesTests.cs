/*
 * Shows MeetingNotes through a controller from ControllerFactory and plays the web page's side
 * through UniWebView's host hooks. The page must receive unityIsReady(), then after the
 * angularready message an initializeForm call with the text, the SelectAll flag and the localized
 * placeholder, each escaped for a single-quoted JavaScript string. Hiding reads the page's result
 * back into Text, restores the history stack's top entry and removes the web view and its layer.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.MLC;
using Lorsavo.LorveVio.MLC.Session;
using Lorsavo.LorveVio.Tests.Start;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.UI
{
    public class MeetingNotesTests : StartTest
    {
        /// <summary>
        /// HostJavaScript is static, so it is cleared before later tests run.
        /// </summary>
        public override void Dispose()
        {
            UniWebView.HostJavaScript = null;
            base.Dispose();
        }

        [Fact]
        public void ShowSendsTheEscapedTextAndPlaceholderWhenThePageIsReadyAndCloseStoresThePagesText()
        {
            Directory.CreateDirectory(Repo("localization"));
            // The placeholder text in the current UI language contains an apostrophe, which the
            // escaping check needs.
            File.WriteAllText(Repo("localization/" + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + ".properties"), "session_notes_firstentry=Tap for today's notes");
            Start("apps/one-scene.xml");
            var container = IoCContainer.Instance;
            var historyStack = container.Resolve<HistoryStack>();
            var factory = new ControllerFactory(scene.Setup, container.Resolve<SceneManager>(), container.Resolve<LayerStackManager>(), historyStack);
            var notes = new MeetingNotes { Text = "it's\nnew", SelectAll = true };
            notes.Controller = factory.CreateMeetingNotesController(notes);
            notes.Initialize(App);
            // The top of the history stack before Show is expected back on top after Hide.
            var history = historyStack.Peek();

            notes.Show();
            Host.Step(40);
            var page = Object.FindObjectOfType<UniWebView>();
            Assert.EndsWith("/sessions/meetingnotes.html", page.currentUrl);
            Assert.Equal(new[] { "unityIsReady()" }, page.HostScripts);

            page.HostSendMessage("uniwebview://angularready");
            // The quote and the newline are escaped, SelectAll is sent as 'True', and the flag is
            // then cleared.
            Assert.Equal("initializeForm('it\\'s\\nnew', 'True', 'Tap for today\\'s notes')", page.HostScripts.Last());
            Assert.False(notes.SelectAll);

            // The page answers getResultData() with 'edited' and returns null for any other
            // script.
            UniWebView.HostJavaScript = script => script == "getResultData()" ? "edited" : null;
            notes.Hide();
            Host.Step(40);

            Assert.Equal("edited", notes.Text);
            Assert.Same(history, historyStack.Peek());
            Assert.Null(Object.FindObjectOfType<UniWebView>());
            Assert.Null(GameObject.Find("WebViewLayer"));
        }
    }
}
