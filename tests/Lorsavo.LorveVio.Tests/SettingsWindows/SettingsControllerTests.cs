/*
 * Drives the settings controller and the settings window with simulated touches in the running
 * app. A counter-clockwise circle followed by two taps inside it opens the window, within limits
 * on the angle, the taps' distance from the centre and the time since the circle began. The window
 * opens, minimises and maximises, toggles on a double tap on its title, moves with a title drag,
 * and on closing returns to its place. It raises one opened and one closed event.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Experience.Settings;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.SettingsWindows
{
    public class SettingsControllerTests : SettingsWindowTest
    {
        // Job 54: in the running app a circle and a double tap inside it open the settings window.
        [Fact]
        public void ACircleAndADoubleTapInsideItOpenTheSettingsWindow()
        {
            Start("apps/two-scenes.xml");
            Input.touchSupported = true;

            // A counter-clockwise circle of 300 degrees with a 1 cm radius, then two taps at its
            // centre.
            Circle(Centre, 300f);
            Tap(Centre);
            Tap(Centre);

            Assert.True(scene.SettingsWindow.gameObject.activeSelf);
        }

        [Fact]
        public void TheGestureNeedsAbout234DegreesCounterClockwiseTapsWithinTheCircleAndTwoSeconds()
        {
            Start("apps/two-scenes.xml");
            Input.touchSupported = true;
            var opened = new List<bool>();
            // The expected results put the angle limit between 230 and 240 degrees and show that a
            // clockwise circle does not open the window. A tap 1.7 cm off centre counts and 1.8 cm
            // does not, with sqrt(3) about 1.73. A circle takes 32 steps (31 touch points from 0
            // to 300 plus the lift), so 60 extra steps keep the taps within two seconds at 60
            // steps a second, and 100 push them past it.
            var attempts = new System.Action[]
            {
                () => { Circle(Centre, 230f); Tap(Centre); Tap(Centre); },
                () => { Circle(Centre, 240f); Tap(Centre); Tap(Centre); },
                () => { Circle(Centre, -300f); Tap(Centre); Tap(Centre); },
                // the taps count within sqrt(3) cm of the centre
                () => { Circle(Centre, 300f); Tap(Centre + new Vector2(1.7f * Centimetre, 0f)); Tap(Centre); },
                () => { Circle(Centre, 300f); Tap(Centre + new Vector2(1.8f * Centimetre, 0f)); Tap(Centre); Tap(Centre); },
                // 2 s from the circle's first touch
                () => { Circle(Centre, 300f); Host.Step(60); Tap(Centre); Tap(Centre); },
                () => { Circle(Centre, 300f); Host.Step(100); Tap(Centre); Tap(Centre); },
            };
            foreach (var attempt in attempts)
            {
                attempt();
                opened.Add(scene.SettingsWindow.gameObject.activeSelf);
                scene.SettingsWindow.CloseWindow();
                // The 150 steps between attempts put more than two seconds between one attempt's
                // touches and the next attempt's touches.
                Host.Step(150);
            }

            Assert.Equal(new[] { false, true, false, true, false, true, false }, opened.ToArray());
        }

        // Job 54: open, minimise, maximise, a double tap on the title, a title drag and close.
        [Fact]
        public void WindowsOpenMinimiseMaximiseToggleOnTitleDoubleTapMoveByTitleDragAndClose()
        {
            Start("apps/two-scenes.xml");
            Input.touchSupported = true;
            SettingsWindow window = scene.SettingsWindow;
            var events = new List<string>();
            window.WindowOpenedEvent += (s, e) => events.Add("opened");
            window.WindowClosedEvent += (s, e) => events.Add("closed");
            GameObject panel = Get<GameObject>(window, "panel");
            Image background = window.GetComponent<Image>();

            window.OpenWindow();
            // A second OpenWindow on an open window raises no second opened event, as the final
            // event list shows.
            window.OpenWindow();
            Assert.True(panel.activeSelf && background.enabled);
            window.MinimizeWindow();
            Assert.False(panel.activeSelf || background.enabled);
            window.MaximizeWindow();
            Assert.True(panel.activeSelf && background.enabled);

            // y 540 lies in the window's title bar, 180 pixels above the window's centre at 640,
            // 360.
            var title = new Vector2(640f, 540f);
            Tap(title);
            Tap(title);
            Assert.False(panel.activeSelf || background.enabled);
            // Taps 60 steps apart are no double tap, so the window stays minimised.
            Host.Step(60);
            Tap(title);
            Host.Step(60);
            Tap(title);
            Assert.False(panel.activeSelf);

            // The touch moves by 100, -50 twice; the window ends at 740, 310, moved only by the
            // second offset, so it moves from where the drag began.
            Input.SetTouch(0, title);
            Host.Step();
            Input.SetTouch(0, title + new Vector2(100f, -50f));
            Host.Step();
            Input.SetTouch(0, title + new Vector2(200f, -100f));
            Host.Step();
            Input.EndTouch(0);
            Host.Step();
            // The window follows the finger from where the drag began.
            Assert.Equal(new Vector3(740f, 310f, 0f), window.transform.position);

            // Closing deactivates the window and puts it back at 640, 360 despite the drag.
            window.CloseWindow();
            Assert.False(window.gameObject.activeSelf);
            Assert.Equal(new Vector2(640f, 360f), ((RectTransform)window.transform).anchoredPosition);
            Assert.Equal(new[] { "opened", "closed" }, events.ToArray());
        }
    }
}
