using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// Sits on the root canvas of the battle scene and holds the layers menus, popups and
    /// tutorials are put in. Canvas positions are relative to the canvas centre, in canvas units.
    /// </summary>
    public class UIManager : SingletonMono<UIManager>
    {
        public Transform MenuGroup;
        public Transform PopupGroup;
        public Transform TutorialGroup;

        /// <summary>
        /// Viewport (0..1 from the bottom left) to canvas: (0.5, 0.5) is the centre, (0, 0) gives
        /// minus half the canvas size.
        /// </summary>
        public Vector2 ViewportToUICanvasPos(Vector2 viewportPos)
        {
            Vector2 size = CanvasSize();
            return new Vector2((viewportPos.x - 0.5f) * size.x, (viewportPos.y - 0.5f) * size.y);
        }

        public Vector2 WorldToUICanvasPos(Vector3 worldPos)
        {
            Vector3 cameraPos = Camera.main.transform.position;
            Vector2 view = ViewSize();
            return ViewportToUICanvasPos(new Vector2((worldPos.x - cameraPos.x) / view.x + 0.5f, (worldPos.y - cameraPos.y) / view.y + 0.5f));
        }

        public Vector2 WorldToUICanvasSize(Vector2 worldSize)
        {
            Vector2 view = ViewSize();
            Vector2 size = CanvasSize();
            return new Vector2(worldSize.x / view.x * size.x, worldSize.y / view.y * size.y);
        }

        /// <summary>
        /// World width and height the main (orthographic) camera shows.
        /// </summary>
        private Vector2 ViewSize()
        {
            float height = Camera.main.orthographicSize * 2f;
            return new Vector2(height * Screen.width / Screen.height, height);
        }

        private Vector2 CanvasSize()
        {
            return GetComponent<RectTransform>().rect.size;
        }
    }
}
