/*
 * Shows a formation background with at most one highlighted selection marker, and remembers that
 * marker so ShowAll can bring it back after HideAll.
 */
using UnityEngine;
using PELRILOR.Rugby.Menu;

public class SquadManagementFormationWidget : MonoBehaviour
{
    public UISprite Background;
    private UISprite currentSelectionMarker;
    public UISprite[] SelectionMarkers;

    public void HideAll()
    {
        Background.enabled = false;
        HideSelectionMarkers();
    }

    public void ShowAll()
    {
        Background.enabled = true;
        HideSelectionMarkers();
        if (currentSelectionMarker != null)
        {
            currentSelectionMarker.enabled = true;
        }
    }

    public void HideSelectionMarkers()
    {
        for (int i = 0; i < SelectionMarkers.Length; i++)
        {
            SelectionMarkers[i].enabled = false;
        }
    }

    public void EnableFormationMarker(int position)
    {
        position--;	// the fwds module passes the position + 1 to avoid not updating

        if (currentSelectionMarker != null)
        {
            currentSelectionMarker.enabled = false;
        }
        // A position of 1 enables marker 0. A position of 0 or one past the array hides the
        // previous marker but keeps it as current, so a later ShowAll shows it again.
        if (position < SelectionMarkers.Length && position >= 0)
        {
            currentSelectionMarker = SelectionMarkers[position];
            currentSelectionMarker.enabled = true;
        }
    }
}
