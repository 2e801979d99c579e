// Stand-ins for UnityEngine.UI's layout components: a horizontal or vertical group lays its active children out
// in a row or a column each frame after the scripts' LateUpdate, as the engine's layout pass does before drawing
// (each child its own size, the spacing between, from the group's left or top edge); the grid keeps its settings.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        void LateUpdate()
        {
            bool horizontal = this is HorizontalLayoutGroup;
            Rect area = ((RectTransform)transform).rect;
            float at = horizontal ? area.xMin : area.yMax;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                Vector2 size = ((RectTransform)child).sizeDelta;
                float z = child.localPosition.z;
                child.localPosition = horizontal ? new Vector3(at + size.x / 2f, 0f, z) : new Vector3(0f, at - size.y / 2f, z);
                at += horizontal ? size.x + spacing : -(size.y + spacing);
            }
        }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 spacing { get; set; }
    }
}
