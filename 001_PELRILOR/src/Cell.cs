/*
 * Resizes a background sprite to fit its label plus padding on every side, and can be run from the
 * component's context menu in the editor.
 */
using UnityEngine;

public class Cell : MonoBehaviour
{
	public UILabel label;
	public UISprite cellBackground;

	private int elementId;
	public Vector2 padding = Vector2.zero;
	
	public int ElementId
	{
		get
		{
			return elementId;
		} 
		set
		{
			elementId = value;
		} 
	}

	[ContextMenu("Layout")]
	public void Layout()
	{
		label.UpdateBounds();

		// Padding counts twice per axis: a 100-wide label with padding.x 5 gives a 110-wide
		// background.
		var width = label.width + 2 * padding.x;
		var height = label.height + 2 * padding.y;
		cellBackground.width = (int)width;		
		cellBackground.height = (int)height;

	}
}
