/*
 * Builds a magic wall by hand and activates it all at once, so every component starts with its
 * serialized fields set. It has a FocusManager with a camera, a MagicWallCtrl whose WallMenu has
 * five face buttons, one WallElement holding a cube, focus point, content and side objects, a
 * WallHotspot, and a WallElementSizeFitter in a grid cell. It then checks the sizes derived at
 * start, that focusing the element shows its content and menu facing front, and that the left and
 * bottom buttons turn the element.
 */
using Lorsavo.LorveVio.Experience.FocusManagement;
using Lorsavo.LorveVio.Experience.MagicWall;
using Lorsavo.LorveVio.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.UI
{
    public class MagicWallTests : StartTest
    {
        /// <summary>
        /// Creates a child that keeps its local transform values under parent.
        /// </summary>
        static GameObject Child(string name, Transform parent)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }

        [Fact]
        public void TheFocusedElementTurnsToItsFrontAndTheMenuButtonsTurnItToTheirFaces()
        {
            Start("apps/one-scene.xml");
            var root = new GameObject("Wall");
            root.SetActive(false);
            var focusManager = Child("Focus", root.transform).AddComponent<FocusManager>();
            var camera = Child("Camera", root.transform).AddComponent<Camera>();
            Host.SetSerializedFields(focusManager, "focusCamera", camera);
            var wall = Child("MagicWall", root.transform).AddComponent<MagicWallCtrl>();
            var menu = Child("Menu", wall.transform).AddComponent<WallMenu>();
            var buttons = new Button[5];
            string[] names = { "frontButton", "leftButton", "rightButton", "topButton", "bottomButton" };
            for (int i = 0; i < 5; i++)
            {
                buttons[i] = Child(names[i], menu.transform).AddComponent<Button>();
                Host.SetSerializedFields(menu, names[i], buttons[i]);
            }
            Host.SetSerializedFields(menu, "magicWallCtrl", wall);
            Host.SetSerializedFields(wall, "wallMenu", menu);

            var element = Child("Element", wall.transform).AddComponent<WallElement>();
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.SetParent(element.transform, false);
            cube.transform.localScale = new Vector3(2f, 2f, 2f);
            var focusPoint = Child("FocusPoint", element.transform).AddComponent<FocusPoint>();
            var content = Child("Content", element.transform);
            content.SetActive(false);
            var left = Child("Left", element.transform);
            Host.SetSerializedFields(element, "cubeTransform", cube.transform, "focusPoint", focusPoint, "contentObject", content,
                "iconObject", Child("Icon", element.transform), "leftObject", left, "duration", 0.5f);
            var hotspot = Child("Hotspot", element.transform).AddComponent<WallHotspot>();
            Child("Canvas", hotspot.transform).AddComponent<Canvas>();
            Host.SetSerializedFields(hotspot, "isSetSizeFromCube", true, "scaleFactor", 0.5f);
            var grid = Child("Grid", root.transform).AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(120f, 80f);
            var fitter = Child("Cell", grid.transform).AddComponent<WallElementSizeFitter>();
            root.SetActive(true);

            // The cube is scaled to 2, yet CubeSize is expected as 1; the left object sits at
            // -CubeSize/2 = -0.5, and the hotspot scale is scaleFactor * CubeSize = 0.5 on each
            // axis.
            Assert.Equal(1f, element.CubeSize);
            Assert.Equal(new Vector3(-0.5f, 0f, 0f), left.transform.localPosition);
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), hotspot.transform.localScale);
            // The hotspot's canvas is expected to render with the focus camera.
            Assert.Same(camera, hotspot.GetComponentInChildren<Canvas>().worldCamera);
            // The fitter's scale takes the grid cell: 120 wide, 80 high, and the width again for
            // depth.
            Assert.Equal(new Vector3(120f, 80f, 120f), fitter.transform.localScale);

            // After focus and 90 frames, the content is shown, the menu is fully visible and the
            // element faces front.
            focusManager.Focus(focusPoint);
            Host.Step(90);
            Assert.True(content.activeSelf);
            Assert.Equal(1f, menu.GetComponent<CanvasGroup>().alpha);
            Assert.True(Quaternion.identity == element.transform.localRotation);

            // buttons[1] is leftButton and gives a quarter turn about y; buttons[4] is
            // bottomButton and gives -90 about x.
            buttons[1].onClick.Invoke();
            Host.Step(60);
            Assert.True(Quaternion.Euler(0f, 90f, 0f) == element.transform.localRotation);
            buttons[4].onClick.Invoke();
            Host.Step(60);
            Assert.True(Quaternion.Euler(-90f, 0f, 0f) == element.transform.localRotation);
        }
    }
}
