/*
 * Shows a team's momentum breakdown as five text labels: base, possession, field, yardage and
 * total. The whole object is toggled through NGUITools.
 */
using UnityEngine;

public class TeamMomentumBar : MonoBehaviour {

	public UILabel BaseMomentumValue;
	public UILabel PossessionMomentumValue;
	public UILabel FieldMomentumValue;
	public UILabel YardageMomentumValue;
	public UILabel TotalMomentumValue;
	
	public void SetEnabled(bool enabled)
	{
		NGUITools.SetActive(gameObject, enabled);
	}

    
	/// <summary>
	/// No format string is applied, so each value appears in the default float formatting of the
	/// current culture.
	/// </summary>
	public void SetMomentumValue(float baseMomentum, float possession, float field, float yardage, float total)
	{
		BaseMomentumValue.text = baseMomentum.ToString();
		PossessionMomentumValue.text = possession.ToString();
		FieldMomentumValue.text = field.ToString();
		YardageMomentumValue.text = yardage.ToString();
		TotalMomentumValue.text = total.ToString();
	}
}
