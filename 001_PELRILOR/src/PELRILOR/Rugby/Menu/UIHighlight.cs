using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// A highlight box that sits on the selected item: SetTarget moves it onto the target and, when
    /// both are UI widgets, gives it the target's size.
    /// </summary>
    public class UIHighlight : MonoBehaviour
    {
        public void SetTarget(GameObject newTarget)
        {
            if (newTarget == null)
            {
                return;
            }

            transform.position = newTarget.transform.position;

            UIWidget box = GetComponent<UIWidget>();
            UIWidget targetWidget = newTarget.GetComponent<UIWidget>();
            if (box != null && targetWidget != null)
            {
                box.width = targetWidget.width;
                box.height = targetWidget.height;
            }
        }
    }
}
