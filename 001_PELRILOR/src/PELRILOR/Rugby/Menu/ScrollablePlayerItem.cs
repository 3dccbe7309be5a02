/*
 * A roster row widget that shows one player's labels, an OVR bar and status icons, and drives the
 * Button component on the same object for selection and disabling. Awake sets defaults. SetStatus
 * then switches the icons and the button's disabled flag for the given status, and IsRedCarded and
 * IsYellowCarded read the icon state back.
 */
using UnityEngine;
using PELRILOR.Rugby;

namespace PELRILOR.Rugby.Menu {
	public class ScrollablePlayerItem : SquadManagementEditableBar {
		private const float ONE_HUNDRED_PERCENT = 100f;

		/// <summary>
		/// Only IsSubbedOut reads this field; the card checks use the sprites instead.
		/// </summary>
		private PlayerData.PlayerStatus playerStatus;

		public UnityEngine.GameObject SelectedGameObject;

		public UILabel PlayerNumber;
		public UILabel PlayerName;
		public UILabel PlayerRole;
		public UILabel PlayerPosition;
		public UILabel PlayerOVR;
		public UISprite PlayerPositionColor;
		public UISprite Injury;
		public UISprite RedCard;
		public UISprite YellowCard;
		public UISprite SubstitutionIcon;
		public PercentageBar OVRPercentageBar;
		public TeamPlayerLink PlayerLink;
		public TeamData.PlayerRole Role;

		public void Awake ()
		{
			SetOVR (75);
			SetStatus (PlayerData.PlayerStatus.HEALTHY, false);
			SetSelected (false);

			ShowSubstitutionIcon (false);
		}

		public void SetStatus (PlayerData.PlayerStatus status, bool isFirstPlayerSelected)
		{
			playerStatus = status;

			// Only HEALTHY clears IsDisabled. The card and SUBBED_OUT cases change just the
			// members they name, so icons and flags from an earlier status stay as they were.
			switch (playerStatus) {
			case PlayerData.PlayerStatus.HEALTHY:
				PlayerOVR.enabled = true;
				OVRPercentageBar.SetEnabled (true);

				Injury.enabled = false;
				RedCard.enabled = false;
				YellowCard.enabled = false;

				GetComponent<Button> ().IsDisabled = false;
				break;
			case PlayerData.PlayerStatus.INJURED:
				PlayerOVR.enabled = false;
				OVRPercentageBar.SetEnabled (false);

				Injury.enabled = true;
				RedCard.enabled = false;
				YellowCard.enabled = false;

				GetComponent<Button> ().IsDisabled = true;
				break;
			case PlayerData.PlayerStatus.RED_CARDED:
				RedCard.enabled = true;
				YellowCard.enabled = false;

				// A red-carded row is disabled only when isFirstPlayerSelected is true.
				if (isFirstPlayerSelected) {
					GetComponent<Button> ().IsDisabled = true;
				}
				break;
			case PlayerData.PlayerStatus.YELLOW_CARDED:
				YellowCard.enabled = true;
				break;
			case PlayerData.PlayerStatus.SUBBED_OUT:
				GetComponent<Button>().IsDisabled = true;
				break;
			}
		}

		public void SetPlayerNumber (string number)
		{
			PlayerNumber.text = number;
		}

		public void SetPlayerName (string value)
		{
			PlayerName.text = value;
		}

		public void SetPlayerPosition (string value)
		{
			PlayerPosition.text = value;
		}

		public void SetPlayerRole (string value)
		{
			PlayerRole.text = value;
		}

		public void ShowOVR (bool show)
		{
			OVRPercentageBar.SetEnabled (show);

			PlayerOVR.gameObject.SetActive (show);
			// The OVR and role labels take turns, so exactly one of them is active.
			PlayerRole.gameObject.SetActive (!show);
		}

		public void SetHealth (float health)
		{
			// Divides by 100, so a value of 75 becomes 0.75 on the bar.
			OVRPercentageBar.Percentage = health / ONE_HUNDRED_PERCENT;
		}

		public void SetOVR (int ovr)
		{
			PlayerOVR.text = ovr.ToString ();
		}

		public void SetSelected (bool isSelected)
		{
			GetComponent<Button> ().IsSelected = isSelected;
			// The state update follows the flag so the button applies the new selection.
			GetComponent<Button> ().UpdateButtonState ();
		}

		public void ShowSubstitutionIcon (bool show)
		{
			SubstitutionIcon.enabled = show;
		}

		public bool IsRedCarded ()
		{
			return RedCard.enabled;
		}

		public bool IsYellowCarded ()
		{
			return YellowCard.enabled;
		}

		public bool IsSubbedOut ()
		{
			return playerStatus == PlayerData.PlayerStatus.SUBBED_OUT;
		}
	}
}
