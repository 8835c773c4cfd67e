// Stand-in for Unity UI Extensions' HorizontalScrollSnap (UnityEngine.UI.Extensions): a paged horizontal scroll whose
// pages are the children of its "Content" child; it keeps the current screen among them and moves at once,
// and a horizontal swipe across the screen while it is shown turns one page.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        int actual;
        Vector2 inicio;

        void Update()
        {
            if (Input.touchCount == 0) return;
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began) inicio = t.position;
            float dx = t.position.x - inicio.x;
            if (t.phase == TouchPhase.Ended && System.Math.Abs(dx) > Screen.width / 5f) GoToScreen(actual + (dx < 0 ? 1 : -1));
        }

        Transform Content { get { return transform.Find("Content"); } }
        public int CurrentScreen()
        {
            actual = System.Math.Clamp(actual, 0, System.Math.Max(0, Content.childCount - 1));
            return actual;
        }
        public void GoToScreen(int screenIndex) { actual = screenIndex; CurrentScreen(); }
        public void SetScreenWihtoutLerp(int screenIndex) { GoToScreen(screenIndex); }
    }
}
