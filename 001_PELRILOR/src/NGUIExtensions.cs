/*
 * Adds an UpdateBounds extension to UILabel that reads the label's printedSize.
 */
using UnityEngine;

public static class NGUIExtensions {
	public static void UpdateBounds(this UILabel label) {
		Vector2 size = label.printedSize;
	}
}
