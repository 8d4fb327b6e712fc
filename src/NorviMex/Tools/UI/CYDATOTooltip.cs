/*
 * Keeps a tooltip at the mouse and eases its pivot so the tooltip opens away from the nearest
 * screen edges.
 */
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class CYDATOTooltip : MonoBehaviour
    {
        [SerializeField]
        RectTransform rectTransform;
        Vector2 targetPivot;

        void Update()
        {
            Vector2 mousePos = Input.mousePosition;
            float xPos = mousePos.x / Screen.width;
            float yPos = mousePos.y / Screen.height;
            // The pivot becomes x -0.05 or 1.05 and y -0.2 or 1.2 by screen half; for example, a
            // cursor at the right edge gives x 1.05, which hangs the box left of the cursor, and
            // the middle 30–70% band centres x.
            targetPivot = new Vector2(0.5f + Mathf.Sign(xPos - 0.5f) * 0.55f, 0.5f + Mathf.Sign(yPos - 0.5f) * 0.7f);
            if (xPos < 0.7f && xPos > 0.3f)
            {
            targetPivot = new Vector2(0.5f, targetPivot.y);
            }
            rectTransform.pivot = Vector2.Lerp(rectTransform.pivot, targetPivot, Time.deltaTime * 5);
            transform.position = mousePos;
        }
    }
}
