// Plain stand-in for Unity's UI canvas types (UnityEngine): Canvas keeps its state; RectTransformUtility does the plain geometry.
namespace UnityEngine
{
    /// <summary>
    /// Only worldCamera here; Unity's Canvas also has render mode and scale factor.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public static class RectTransformUtility
    {
        // The screen point's ray (from cam by its perspective, else straight along +z) hits the rect's plane; that point in the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f), dir = Vector3.forward;
            if (cam != null)
            {
                float h = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)cam.pixelWidth / cam.pixelHeight;
                float x = screenPoint.x / cam.pixelWidth * 2f - 1f, y = screenPoint.y / cam.pixelHeight * 2f - 1f;
                origin = cam.transform.position;
                dir = cam.transform.rotation * new Vector3(x * h * aspect, y * h, 1f);
            }
            Vector3 n = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(dir, n);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, n) / denom;
            if (t < 0f) return false;
            localPoint = rect.InverseTransformPoint(origin + dir * t);
            return true;
        }
    }
}
