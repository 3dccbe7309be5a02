/*
 * Copies its text field into the attached UILabel every frame.
 */
using UnityEngine;
 
public class Row : MonoBehaviour {
	public string text;
	public int id;
	public UILabel uiLabel;
	
	void Awake() {
		uiLabel = GetComponent<UILabel>();
	}
	
	void Update() {
		uiLabel.text = text;
	}
}
