/*
 * A three-page editor for one player's data: an information page of name fields and choice
 * toggles, an attributes page of percentage bars, and a special-skills page of check boxes.
 * SetTeamPlayerLinkData fills the pages. It builds bars on the first load and refreshes them on
 * later loads. SetEditMode picks the visible page and the list that input acts on. Controller
 * handlers change only the bars: L and R switch page, the D-pad scrolls or changes a value, A
 * activates a bar or types names, and B finishes. UpdateEditedPlayer then copies every bar back
 * into the held TeamPlayerLink, and a save event fires when statsChanged is set. Awake must run
 * before data is set, and SetEditMode before input arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Menu
{
	public class SquadManagementEditPlayerPanel : MonoBehaviour
    {
		/// <summary>
		/// Stored attributes are on a 0 to 100 scale and bars hold a 0 to 1 fraction. Dividing or
		/// multiplying by this converts between them, so a stored 75 is shown as 0.75.
		/// </summary>
		private const float ONE_HUNDRED_PERCENT = 100.0f;
		/// <summary>
		/// Added to the parent panel's depth so that the text input panel made in Start draws above
		/// this panel.
		/// </summary>
		private const int DEPTH = 5;
		/// <summary>
		/// Upper limit on chosen special skills. OnAButton enforces it and UpdateSpecialSkillBoxes
		/// shows it.
		/// </summary>
		private const int MAX_SPECIAL_SKILLS = 3;

		/// <summary>
		/// Height and weight toggles list every whole value from MIN to MAX inclusive: 71 height
		/// entries (150 to 220) and 101 weight entries (60 to 160). A toggle index is the value
		/// minus the minimum.
		/// </summary>
		private const int MIN_HEIGHT = 150;
		private const int MAX_HEIGHT = 220;
		private const int MIN_WEIGHT = 60;
		private const int MAX_WEIGHT = 160;

		/// <summary>
		/// Sizes of the three lookup arrays below; the search and lookup methods loop to or check
		/// against these counts.
		/// </summary>
		private const int NUMBER_OF_NATIONALITIES = 43;
		private const int NUMBER_OF_PRIMARY_POSITIONS = 10;
		private const int NUMBER_OF_POSITIONS = 11;
		/// <summary>
		/// Character limit passed to every text input shown for a first or last name.
		/// </summary>
		private const int MAX_CHARACTERS = 12;

        /// <summary>
        /// Which of the three pages is shown. Undefined is the state before SetEditMode runs, and
        /// SetEditMode turns it into Information when it is passed in.
        /// </summary>
        public enum SquadManagementEditMode
        {
			Attributes,
			Information,
			SpecialSkills,
			Undefined
        }

        /// <summary>
        /// Row order of the information page as built by the first pass of SetTeamPlayerLinkData.
        /// OnAButton and OnTextInputComplete compare the list's current index against these values,
        /// so rows must be added in this order.
        /// </summary>
        public enum SquadManagementPlayerInformation
        {
			FIRST_NAME,
			LAST_NAME,
			NATIONALITY,
			HEIGHT,
			WEIGHT,
			POSITION1,
			POSITION2,
			POSITION3,
			PREFERRED_FOOT,
        }

		/// <summary>
		/// Index-to-id tables for the toggle bars: entry i in each array is what toggle index i
		/// means. Their order must match the label lists made by GetStringValueForStat entry for
		/// entry.
		/// </summary>
		SquadManagementHelper.PlayerNationality[] orderedNationalityList = new SquadManagementHelper.PlayerNationality[NUMBER_OF_NATIONALITIES];
		/// <summary>
		/// Secondary and alternate positions may be empty, so this table starts with NULL at index
		/// 0, matching the dash shown first in their toggle. The primary table below has no empty
		/// entry.
		/// </summary>
		SquadManagementHelper.PlayerPosition[] orderedPositionList = new SquadManagementHelper.PlayerPosition[NUMBER_OF_POSITIONS];
		SquadManagementHelper.PlayerPosition[] orderedPrimaryPositionList = new SquadManagementHelper.PlayerPosition[NUMBER_OF_PRIMARY_POSITIONS];

		/// <summary>
		/// Every bar made by the Add methods is also kept here, in creation order across all three
		/// pages.
		/// </summary>
		private List<SquadManagementEditableBar> editableBars = new List<SquadManagementEditableBar>();
		public GameObject EditableBarPrefab = null;
		public GameObject EditPlayersInformation = null;
		public GameObject EditPlayersAttributes = null;
		public GameObject EditPlayersSpecialSkills = null;
		/// <summary>
		/// Scrolling lists found under the three page objects in Awake. currentEditPlayerList
		/// points at whichever one SetEditMode last chose and is null until then.
		/// </summary>
		private GenericScrollingList editPlayersInformationScrollingList;
		private GenericScrollingList editPlayersAttributesScrollingList;
		private GenericScrollingList editPlayersSpecialSkillsScrollingList;
		private GenericScrollingList currentEditPlayerList;

		private SquadManagementEditMode editMode = SquadManagementEditMode.Undefined; 
		public UILabel EditPlayerInformationLabel = null;
		/// <summary>
		/// The player being edited. UpdateEditedPlayer writes into this object, and the save event
		/// sends it.
		/// </summary>
		private TeamPlayerLink player1TeamLinkData = null;
		public TextInputManager TextInputPrefab = null;
		/// <summary>
		/// Created from TextInputPrefab in Start and reused for every name edit.
		/// </summary>
		private TextInputManager textInput = null;
		/// <summary>
		/// Chosen special skills in the order they were ticked. UpdateEditedPlayer writes the first
		/// three to Skill1, Skill2 and Skill3.
		/// </summary>
		private List<SquadManagementHelper.PlayerStatsEnum> playerskills = new List<SquadManagementHelper.PlayerStatsEnum>();
		/// <summary>
		/// True while a name row's text field is open. Page switching and D-pad input are ignored
		/// then, and A or B closes the field.
		/// </summary>
		private bool editingName = false;
		/// <summary>
		/// Set by any D-pad value input or A press. B and a valid name commit fire a save only when
		/// it is set. Only Awake resets it in this class.
		/// </summary>
		private bool statsChanged = false;
		/// <summary>
		/// Name text held from before editing began. It is restored when input is cancelled and
		/// used when the committed text is empty.
		/// </summary>
		private string previousTextInput = string.Empty;
        /// <summary>
        /// When false, D-pad value changes and A presses on the information and attribute pages are
        /// ignored, while special-skill toggling still works.
        /// </summary>
        private bool allowEditing = true;

        public SquadManagementEditMode CurrentEditMode
        {
            get { return editMode; }
        }

		/// <summary>
		/// Callback handed to the text input so typed characters are mirrored into the current bar.
		/// It is created only when ShowTextInput is asked to show.
		/// </summary>
		private EventDelegate keyboardInputChangeDelegate = null;

		/// <summary>
		/// Caches the three scrolling lists and fills the lookup tables. The three page GameObjects
		/// must be assigned beforehand, and this must run before SetTeamPlayerLinkData, which reads
		/// the lists.
		/// </summary>
		public void Awake()
		{
			// Takes the first UILabel found on this object or its children as the page title
			// label, replacing any inspector assignment.
			EditPlayerInformationLabel = GetComponentInChildren<UILabel>();
			editPlayersInformationScrollingList = EditPlayersInformation.GetComponentInChildren<GenericScrollingList>();
			editPlayersAttributesScrollingList = EditPlayersAttributes.GetComponentInChildren<GenericScrollingList>();
			editPlayersSpecialSkillsScrollingList = EditPlayersSpecialSkills.GetComponentInChildren<GenericScrollingList>();
			InitNationalityList();
			InitPositionList();
			editingName = false;
			statsChanged = false;
		}

		/// <summary>
		/// Fills both position tables in the same order as the position labels in
		/// GetStringValueForStat. Reordering one without the other makes a toggle save a different
		/// position than it shows.
		/// </summary>
		private void InitPositionList()
		{

			orderedPositionList[0] = SquadManagementHelper.PlayerPosition.NULL;
			orderedPositionList[1] = SquadManagementHelper.PlayerPosition.PR;
			orderedPositionList[2] = SquadManagementHelper.PlayerPosition.HK;
			orderedPositionList[3] = SquadManagementHelper.PlayerPosition.SR;
			orderedPositionList[4] = SquadManagementHelper.PlayerPosition.FL;
			orderedPositionList[5] = SquadManagementHelper.PlayerPosition.N8;
			orderedPositionList[6] = SquadManagementHelper.PlayerPosition.SH;
			orderedPositionList[7] = SquadManagementHelper.PlayerPosition.FH;
			orderedPositionList[8] = SquadManagementHelper.PlayerPosition.WG;
			orderedPositionList[9] = SquadManagementHelper.PlayerPosition.CT;
			orderedPositionList[10] = SquadManagementHelper.PlayerPosition.FB;

			orderedPrimaryPositionList[0] = SquadManagementHelper.PlayerPosition.PR;
			orderedPrimaryPositionList[1] = SquadManagementHelper.PlayerPosition.HK;
			orderedPrimaryPositionList[2] = SquadManagementHelper.PlayerPosition.SR;
			orderedPrimaryPositionList[3] = SquadManagementHelper.PlayerPosition.FL;
			orderedPrimaryPositionList[4] = SquadManagementHelper.PlayerPosition.N8;
			orderedPrimaryPositionList[5] = SquadManagementHelper.PlayerPosition.SH;
			orderedPrimaryPositionList[6] = SquadManagementHelper.PlayerPosition.FH;
			orderedPrimaryPositionList[7] = SquadManagementHelper.PlayerPosition.WG;
			orderedPrimaryPositionList[8] = SquadManagementHelper.PlayerPosition.CT;
			orderedPrimaryPositionList[9] = SquadManagementHelper.PlayerPosition.FB;
		}

		/// <summary>
		/// Entry i must be the nationality whose label is i-th in the nationality list of
		/// GetStringValueForStat.
		/// </summary>
		private void InitNationalityList()
		{
			orderedNationalityList[0] = SquadManagementHelper.PlayerNationality.Algerian;
			orderedNationalityList[1] = SquadManagementHelper.PlayerNationality.American;
			orderedNationalityList[2] = SquadManagementHelper.PlayerNationality.Argentinian;
			orderedNationalityList[3] = SquadManagementHelper.PlayerNationality.Australian;
			orderedNationalityList[4] = SquadManagementHelper.PlayerNationality.Belgian;
			orderedNationalityList[5] = SquadManagementHelper.PlayerNationality.Bosnian;
			orderedNationalityList[6] = SquadManagementHelper.PlayerNationality.Cameroonian;
			orderedNationalityList[7] = SquadManagementHelper.PlayerNationality.Canadian;
			orderedNationalityList[8] = SquadManagementHelper.PlayerNationality.Chilean;
			orderedNationalityList[9] = SquadManagementHelper.PlayerNationality.CookIslander;
			orderedNationalityList[10] = SquadManagementHelper.PlayerNationality.Czech;
			orderedNationalityList[11] = SquadManagementHelper.PlayerNationality.English;
			orderedNationalityList[12] = SquadManagementHelper.PlayerNationality.Fijian;
			orderedNationalityList[13] = SquadManagementHelper.PlayerNationality.French;
			orderedNationalityList[14] = SquadManagementHelper.PlayerNationality.Georgian;
			orderedNationalityList[15] = SquadManagementHelper.PlayerNationality.German;
			orderedNationalityList[16] = SquadManagementHelper.PlayerNationality.Irish;
			orderedNationalityList[17] = SquadManagementHelper.PlayerNationality.Italian;
			orderedNationalityList[18] = SquadManagementHelper.PlayerNationality.Ivorian;
			orderedNationalityList[19] = SquadManagementHelper.PlayerNationality.Japanese;
			orderedNationalityList[20] = SquadManagementHelper.PlayerNationality.Kazakhstani;
			orderedNationalityList[21] = SquadManagementHelper.PlayerNationality.Kenyan;
			orderedNationalityList[22] = SquadManagementHelper.PlayerNationality.Mexican;
			orderedNationalityList[23] = SquadManagementHelper.PlayerNationality.Moldovan;
			orderedNationalityList[24] = SquadManagementHelper.PlayerNationality.Moroccan;
			orderedNationalityList[25] = SquadManagementHelper.PlayerNationality.Namibian;
			orderedNationalityList[26] = SquadManagementHelper.PlayerNationality.NewZealander;
			orderedNationalityList[27] = SquadManagementHelper.PlayerNationality.Norwegian;
			orderedNationalityList[28] = SquadManagementHelper.PlayerNationality.Portugese;
			orderedNationalityList[29] = SquadManagementHelper.PlayerNationality.Romanian;
			orderedNationalityList[30] = SquadManagementHelper.PlayerNationality.Russian;
			orderedNationalityList[31] = SquadManagementHelper.PlayerNationality.Samoan;
			orderedNationalityList[32] = SquadManagementHelper.PlayerNationality.Scottish;
			orderedNationalityList[33] = SquadManagementHelper.PlayerNationality.Senegalese;
			orderedNationalityList[34] = SquadManagementHelper.PlayerNationality.SouthAfrican;
			orderedNationalityList[35] = SquadManagementHelper.PlayerNationality.Spanish;
			orderedNationalityList[36] = SquadManagementHelper.PlayerNationality.Tongan;
			orderedNationalityList[37] = SquadManagementHelper.PlayerNationality.Tunisian;
			orderedNationalityList[38] = SquadManagementHelper.PlayerNationality.Ukrainian;
			orderedNationalityList[39] = SquadManagementHelper.PlayerNationality.Uruguayan;
			orderedNationalityList[40] = SquadManagementHelper.PlayerNationality.Welsh;
			orderedNationalityList[41] = SquadManagementHelper.PlayerNationality.Zimbabwean;
		}

		/// <summary>
		/// Linear search of the table for a stored id. The last matching index wins, and an id
		/// found nowhere maps to index 0, the first entry. Example: the id of Australian returns 3.
		/// </summary>
		private int GetIndexFromNationalityId(int id)
		{
			int nationality = 0;
			for(int i = 0; i < NUMBER_OF_NATIONALITIES; i++)
			{
				if((int)orderedNationalityList[i] == id)
				{
					nationality = i;
				}
			}
			return nationality;
		}

		/// <summary>
		/// Same search over the ten primary positions, so an unknown id shows as the first entry.
		/// </summary>
		private int GetIndexForPrimaryPositionFromId(int id)
		{
			int position = 0;
			for(int i = 0; i < NUMBER_OF_PRIMARY_POSITIONS; i++)
			{
				if((int)orderedPrimaryPositionList[i] == id)
				{
					position = i;
				}
			}
			return position;
		}

		/// <summary>
		/// Searches the table that has NULL at index 0, so an id absent from the table shows as the
		/// dash entry.
		/// </summary>
		private int GetIndexFromPositionId(int id)
		{
			int position = 0;
			for(int i = 0; i < NUMBER_OF_POSITIONS; i++)
			{
				if((int)orderedPositionList[i] == id)
				{
					position = i;
				}
			}
			return position;
		}

		/// <summary>
		/// Example: "Left" upper-cases to "LEFT", which contains L, so it gives 0; "Right" becomes
		/// "RIGHT", which has none, so it gives 1. Values saved by GetPreferredFootFromIndex are
		/// localized labels, which is why the current left label is also accepted.
		/// </summary>
		private int GetIndexFromPreferredFoot(string preferredFoot)
		{
			int footIndex = 0;
			// Any stored value containing an L (in any case), or equal to the current left label,
			// counts as left, index 0. Everything else, including an empty string, counts as
			// right, index 1.
			if(preferredFoot.ToUpper().Contains("L") || preferredFoot == LocalizedTextObject.GetLocalizedText("STR_LEFT"))
			{
				footIndex = 0;
			}
			else
			{
				footIndex = 1;
			}
			return footIndex;
		}

		/// <summary>
		/// Clamps the height to the 150 to 220 range and offsets it to a 0 to 70 index into the
		/// height labels. Example: 185 gives 35, the label for 185. 140 gives 0 and 230 gives 70,
		/// so out-of-range heights are written back clamped the next time UpdateEditedPlayer runs.
		/// </summary>
		private int GetIndexFromHeight(int height)
		{
			int heightIndex = 0;
			if(height <= MIN_HEIGHT)
			{
				heightIndex = 0;
			}
			else if(height >= MAX_HEIGHT)
			{
				// 70 is MAX_HEIGHT minus MIN_HEIGHT, the index of the last height label.
				heightIndex = 70;
			}
			else
			{
				heightIndex = height - MIN_HEIGHT;
			}
			return heightIndex;
		}

		/// <summary>
		/// Same clamp for weight: 60 to 160 maps to 0 to 100. Example: 95 gives 35, and 50 gives 0,
		/// which is saved back as 60.
		/// </summary>
		private int GetIndexFromWeight(int weight)
		{
			int weightIndex = 0;
			if(weight <= MIN_WEIGHT)
			{
				weightIndex = 0;
			}
			else if(weight >= MAX_WEIGHT)
			{
				weightIndex = 100;
			}
			else
			{
				weightIndex = weight - MIN_WEIGHT;
			}
			return weightIndex;
		}

		/// <summary>
		/// Creates the text input under this panel's parent, at unit scale and DEPTH above the
		/// parent's panel so it draws on top, then hides it. TextInputPrefab must be set, and both
		/// the prefab and the parent need a UIPanel.
		/// </summary>
		public void Start()
		{
			textInput = Instantiate(TextInputPrefab) as TextInputManager;
			textInput.transform.parent = transform.parent.transform;
			textInput.transform.localScale = Vector3.one;
			textInput.transform.GetComponent<UIPanel>().depth = textInput.transform.parent.GetComponent<UIPanel>().depth + DEPTH;
			ShowTextInput(false, -1);
		}

		/// <summary>
		/// Shows or hides the shared text input. Showing blanks the selected information bar and
		/// attaches UpdateInputText so typing appears in that bar. Hiding passes whatever delegate
		/// was last created, which is null until a first show. A non-null originalValue also
		/// becomes previousTextInput, so a later cancel restores it.
		/// </summary>
		private void ShowTextInput(bool show, int controllerIndex, string originalValue = null)
		{
			if(show)
			{
				editPlayersInformationScrollingList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().ValueText = string.Empty;
				keyboardInputChangeDelegate = new EventDelegate(this, "UpdateInputText");
			}

			if(originalValue != null)
			{
				previousTextInput = originalValue;
			}

			textInput.ShowTextInput(show, controllerIndex, originalValue, originalValue, MAX_CHARACTERS, keyboardInputChangeDelegate);
		}

		/// <summary>
		/// Copies the input's current text into the selected information bar; reached through
		/// keyboardInputChangeDelegate.
		/// </summary>
		private void UpdateInputText()
		{
			editPlayersInformationScrollingList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().ValueText = textInput.GetText();
		}

		/// <summary>
		/// Loads a player into all three pages. The first call creates the bars. Later calls find
		/// the existing bars by their Stat and only update values, so bar order and labels stay
		/// fixed after the first load.
		/// </summary>
		public void SetTeamPlayerLinkData(TeamPlayerLink data)
		{
			player1TeamLinkData = data;
			List<GameObject> gos = editPlayersInformationScrollingList.GetListOfScrollingItems();
			// An empty list means this page has not been built yet; each page makes this
			// first-load test for itself.
			if(gos.Count > 0)
			{
				for(int i = 0; i < gos.Count; i++)
				{
					SquadManagementEditableBar seb = gos[i].GetComponent<SquadManagementEditableBar>(); 
					if(seb != null)
					{
						switch(seb.Stat)
						{
						case (int)SquadManagementHelper.PlayerStatsEnum.FirstName:
							seb.ValueText = data.player.PlayerBio.FirstName;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.LastName:
							seb.ValueText = data.player.PlayerBio.LastName;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Nationality:
							// Toggle bars hold an index into their label list, not the stored id,
							// so each value passes through its lookup.
							seb.Index = GetIndexFromNationalityId(data.player.PlayerBio.Nationality.id);
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Height:
							seb.Index = GetIndexFromHeight(data.player.PlayerBio.Height);
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Weight:
							seb.Index = GetIndexFromWeight(data.player.PlayerBio.Weight);
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.PreferredFoot:
							seb.Index = GetIndexFromPreferredFoot(data.player.PlayerBio.FootPreference);
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.PrimaryPosition:
							seb.Index = GetIndexForPrimaryPositionFromId(data.player.PlayerBio.Position1.id);
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.SecondaryPosition:
							seb.Index = GetIndexFromPositionId(data.player.PlayerBio.Position2.id);
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.AlternatePosition:
							seb.Index = GetIndexFromPositionId(data.player.PlayerBio.Position3.id);
							break;
						default:
							break;
						}
					}
				}
			}
			else
			{
				// Rows are added in SquadManagementPlayerInformation order. The name handlers find
				// the first and last name rows by list index, so this order must stay in step with
				// that enum.
				AddEditableNameBar(LocalizedTextObject.GetLocalizedText("STR_FIRST_NAME"), data.player.PlayerBio.FirstName, SquadManagementHelper.PlayerStatsEnum.FirstName);
				AddEditableNameBar(LocalizedTextObject.GetLocalizedText("STR_LAST_NAME"), data.player.PlayerBio.LastName, SquadManagementHelper.PlayerStatsEnum.LastName);
				AddEditableToggleBar(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY"), GetIndexFromNationalityId(data.player.PlayerBio.Nationality.id), SquadManagementHelper.PlayerStatsEnum.Nationality);
				AddEditableToggleBar(LocalizedTextObject.GetLocalizedText("STR_HEIGHT"), GetIndexFromHeight(data.player.PlayerBio.Height), SquadManagementHelper.PlayerStatsEnum.Height);
				AddEditableToggleBar(LocalizedTextObject.GetLocalizedText("STR_WEIGHT"), GetIndexFromWeight(data.player.PlayerBio.Weight), SquadManagementHelper.PlayerStatsEnum.Weight);
				AddEditableToggleBar(LocalizedTextObject.GetLocalizedText("STR_POSITION1"), GetIndexForPrimaryPositionFromId(data.player.PlayerBio.Position1.id), SquadManagementHelper.PlayerStatsEnum.PrimaryPosition);
				AddEditableToggleBar(LocalizedTextObject.GetLocalizedText("STR_POSITION2"), GetIndexFromPositionId(data.player.PlayerBio.Position2.id), SquadManagementHelper.PlayerStatsEnum.SecondaryPosition);
				AddEditableToggleBar(LocalizedTextObject.GetLocalizedText("STR_POSITION3"), GetIndexFromPositionId(data.player.PlayerBio.Position3.id), SquadManagementHelper.PlayerStatsEnum.AlternatePosition);
				AddEditableToggleBar(LocalizedTextObject.GetLocalizedText("STR_PREFERRED_FOOT"), GetIndexFromPreferredFoot(data.player.PlayerBio.FootPreference), SquadManagementHelper.PlayerStatsEnum.PreferredFoot);
			}
			// The attributes page makes the same first-load test and, when built, only its
			// fractions are refreshed.
			List<GameObject> attributegos = editPlayersAttributesScrollingList.GetListOfScrollingItems();
			if(attributegos.Count > 0)
			{
				for(int i = 0; i < attributegos.Count; i++)
				{
					SquadManagementEditableBar seb = attributegos[i].GetComponent<SquadManagementEditableBar>();
					if(seb != null)
					{
						switch(seb.Stat)
						{
						case (int)SquadManagementHelper.PlayerStatsEnum.Speed: 
							// The division is done in float, so a stored 68 becomes 0.68.
							seb.Percentage = data.player.Attributes.Speed / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Acceleration:
							seb.Percentage = data.player.Attributes.Acceleration / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Agility:
							seb.Percentage = data.player.Attributes.Agility / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Handling:
							seb.Percentage = data.player.Attributes.Handling / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Passing:
							seb.Percentage = data.player.Attributes.Passing / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Kicking:
							seb.Percentage = data.player.Attributes.Kicking / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.KickingPower:
							seb.Percentage = data.player.Attributes.KickingPower / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.GoalKicking:
							seb.Percentage = data.player.Attributes.GoalKicking / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Tackling:
							seb.Percentage = data.player.Attributes.Tackling / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Strength:
							seb.Percentage = data.player.Attributes.Strength / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Rucking:
							seb.Percentage = data.player.Attributes.Rucking / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Scrummaging:
							seb.Percentage = data.player.Attributes.Scrummaging / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Hooking:
							seb.Percentage = data.player.Attributes.Hooking / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Lineouts:
							seb.Percentage = data.player.Attributes.LineOuts / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Discipline:
							seb.Percentage = data.player.Attributes.Discipline / ONE_HUNDRED_PERCENT;
							break;
						case (int)SquadManagementHelper.PlayerStatsEnum.Aggression:
							seb.Percentage = data.player.Attributes.Aggression / ONE_HUNDRED_PERCENT;
							break;
						default:
							break;
						}
					}
				}
			}
			else
			{
				// Stats
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_SPEED"), data.player.Attributes.Speed, SquadManagementHelper.PlayerStatsEnum.Speed);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_ACCELERATION"), data.player.Attributes.Acceleration, SquadManagementHelper.PlayerStatsEnum.Acceleration);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_AGILITY"), data.player.Attributes.Agility, SquadManagementHelper.PlayerStatsEnum.Agility);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_HANDLING"), data.player.Attributes.Handling, SquadManagementHelper.PlayerStatsEnum.Handling);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_PASSING"), data.player.Attributes.Passing, SquadManagementHelper.PlayerStatsEnum.Passing);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_KICKING"), data.player.Attributes.Kicking, SquadManagementHelper.PlayerStatsEnum.Kicking);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_KICKING_POWER"), data.player.Attributes.KickingPower, SquadManagementHelper.PlayerStatsEnum.KickingPower);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_GOAL_KICKING"), data.player.Attributes.GoalKicking, SquadManagementHelper.PlayerStatsEnum.GoalKicking);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_TACKLING"), data.player.Attributes.Tackling, SquadManagementHelper.PlayerStatsEnum.Tackling);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_STRENGTH"), data.player.Attributes.Strength, SquadManagementHelper.PlayerStatsEnum.Strength);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_RUCKING"), data.player.Attributes.Rucking, SquadManagementHelper.PlayerStatsEnum.Rucking);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_SCRUMMAGING"), data.player.Attributes.Scrummaging, SquadManagementHelper.PlayerStatsEnum.Scrummaging);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_HOOKING"), data.player.Attributes.Hooking, SquadManagementHelper.PlayerStatsEnum.Hooking);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_LINE_OUTS"), data.player.Attributes.LineOuts, SquadManagementHelper.PlayerStatsEnum.Lineouts);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_DISCIPLINE"), data.player.Attributes.Discipline, SquadManagementHelper.PlayerStatsEnum.Discipline);
				AddEditableStatBar(LocalizedTextObject.GetLocalizedText("STR_AGGRESSION"), data.player.Attributes.Aggression, SquadManagementHelper.PlayerStatsEnum.Aggression);
			}
			// On the skills page playerskills is rebuilt row by row instead of being cleared.
			List<GameObject> skillsgos = editPlayersSpecialSkillsScrollingList.GetListOfScrollingItems();
			if(skillsgos.Count > 0)
			{
				for(int i = 0; i < skillsgos.Count; i++)
				{
					SquadManagementEditableBar seb = skillsgos[i].GetComponent<SquadManagementEditableBar>();
					if(seb != null)
					{
						switch(seb.Stat)
						{
						case (int)SquadManagementHelper.PlayerStatsEnum.Command:
						case (int)SquadManagementHelper.PlayerStatsEnum.Passer:
						case (int)SquadManagementHelper.PlayerStatsEnum.PlayMaker:
						case (int)SquadManagementHelper.PlayerStatsEnum.Scoring:
						case (int)SquadManagementHelper.PlayerStatsEnum.GoalKicker:
						case (int)SquadManagementHelper.PlayerStatsEnum.TacticalKicking:
						case (int)SquadManagementHelper.PlayerStatsEnum.CrashBall:
						case (int)SquadManagementHelper.PlayerStatsEnum.TackleBreaker:
						case (int)SquadManagementHelper.PlayerStatsEnum.Tackling_Skill:
						case (int)SquadManagementHelper.PlayerStatsEnum.BallWinner:
						case (int)SquadManagementHelper.PlayerStatsEnum.DefensiveOrganiser:
						case (int)SquadManagementHelper.PlayerStatsEnum.Scrummager:
						case (int)SquadManagementHelper.PlayerStatsEnum.Jumper:
							{
								// Removing first and re-adding only when the player has the skill
								// keeps duplicates out and drops skills the new player lacks.
								// Re-added skills move to the end, so after a refresh the order
								// follows the rows. Example: list Jumper, Passer with a new player
								// holding Passer and Command ends as Command, Passer.
								playerskills.Remove((SquadManagementHelper.PlayerStatsEnum)seb.Stat);
								// A box is ticked when the row's skill id equals any of the
								// player's three skill ids.
								seb.BoxChecked = (seb.Stat == data.player.Skill1.skillId || seb.Stat == data.player.Skill2.skillId || seb.Stat == data.player.Skill3.skillId);
								if(seb.BoxChecked && !playerskills.Contains((SquadManagementHelper.PlayerStatsEnum)seb.Stat))
								{
									playerskills.Add((SquadManagementHelper.PlayerStatsEnum)seb.Stat);
								}
							}
							break;
						default:
							break;
						}
					}
				}
			}
			else
			{
				// AddEditableCheckBar reads skills from player1TeamLinkData, stored at the top of
				// this method, and appends each ticked one to playerskills.
				editPlayersSpecialSkillsScrollingList.ClearList();
				// special Skill
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_COMMAND"), SquadManagementHelper.PlayerStatsEnum.Command);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_PASSER"), SquadManagementHelper.PlayerStatsEnum.Passer);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_PLAYMAKER"), SquadManagementHelper.PlayerStatsEnum.PlayMaker);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_SCORING"), SquadManagementHelper.PlayerStatsEnum.Scoring);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_GOAL_KICKER"), SquadManagementHelper.PlayerStatsEnum.GoalKicker);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_TACTICAL_KICKING"), SquadManagementHelper.PlayerStatsEnum.TacticalKicking);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_CRASH_BALL"), SquadManagementHelper.PlayerStatsEnum.CrashBall);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_TACKLE_BREAKER"), SquadManagementHelper.PlayerStatsEnum.TackleBreaker);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_TACKLING_SKILL"), SquadManagementHelper.PlayerStatsEnum.Tackling_Skill);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_BALL_WINNER"), SquadManagementHelper.PlayerStatsEnum.BallWinner);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_DEFENSIVE_ORGANIZER"), SquadManagementHelper.PlayerStatsEnum.DefensiveOrganiser);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_SCRUMMAGER"), SquadManagementHelper.PlayerStatsEnum.Scrummager);
				AddEditableCheckBar(LocalizedTextObject.GetLocalizedText("STR_JUMPER"), SquadManagementHelper.PlayerStatsEnum.Jumper);
			}
		}

		/// <summary>
		/// Refreshes the current page's list and passes the focus flag to its selection display. It
		/// does nothing before SetEditMode has chosen a list.
		/// </summary>
		public void InFocus(bool infocus)
		{
			if(currentEditPlayerList!=null)
			{
				currentEditPlayerList.UpdateUI();
				currentEditPlayerList.HideSelection(infocus);
			}
		}

		/// <summary>
		/// Builds a check-box bar for one special skill and appends it to the skills page. The box
		/// starts ticked when the skill id equals any of the current player's three skill ids, and
		/// a ticked skill is appended to playerskills. player1TeamLinkData must therefore be set
		/// first.
		/// </summary>
		public void AddEditableCheckBar(string statName, SquadManagementHelper.PlayerStatsEnum stat)
		{
			GameObject go = Instantiate(EditableBarPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			SquadManagementEditableBar seb = go.GetComponent<SquadManagementEditableBar>();
			seb.BarType = EditableBar.EditableBarType.CheckBox;
			seb.NameText = statName;
			seb.BoxChecked = ((int)stat == player1TeamLinkData.player.Skill1.skillId || (int)stat == player1TeamLinkData.player.Skill2.skillId || (int)stat == player1TeamLinkData.player.Skill3.skillId);
			seb.Stat = (int)stat;
			seb.GetComponent<Widget>().InFocus = false;
			if(seb.BoxChecked)
			{
				playerskills.Add(stat);
			}
			editableBars.Add(seb);
			editPlayersSpecialSkillsScrollingList.AddItem(go);
		}

		/// <summary>
		/// Builds a toggle bar on the information page whose labels come from GetStringValueForStat
		/// and whose start is the given index. LoopValues is turned off only for height and weight.
		/// </summary>
		public void AddEditableToggleBar(string statName, int index, SquadManagementHelper.PlayerStatsEnum stat)
		{
			GameObject go = Instantiate(EditableBarPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			SquadManagementEditableBar seb = go.GetComponent<SquadManagementEditableBar>();
			seb.BarType = EditableBar.EditableBarType.Toggle;
			seb.NameText = statName;
			seb.Index = index;
			seb.GetComponent<Widget>().InFocus = false;
			if(stat == SquadManagementHelper.PlayerStatsEnum.Height || stat == SquadManagementHelper.PlayerStatsEnum.Weight)
			{
				seb.LoopValues = false;
			}
			seb.SetStrings(GetStringValueForStat(stat));
			seb.Stat = (int)stat;
			editableBars.Add(seb);
			editPlayersInformationScrollingList.AddItem(go);
		}

		/// <summary>
		/// Converts a toggle index back to a nationality id. Indexes at or past the table size give
		/// -1.
		/// </summary>
		private int GetNationalityIdFromIndex(int index)
		{
			int nationalityId = -1;
			if(index < NUMBER_OF_NATIONALITIES)
			{
				nationalityId = (int)orderedNationalityList[index];
			}
			return nationalityId;
		}

		/// <summary>
		/// Index 0 yields the NULL position used for an empty secondary or alternate slot. Indexes
		/// of 11 or more give -1.
		/// </summary>
		private int GetPositionIdFromIndex(int index)
		{
			int positionId = -1;
			if(index < NUMBER_OF_POSITIONS)
			{
				positionId = (int)orderedPositionList[index];
			}
			return positionId;
		}

		/// <summary>
		/// Index-to-id lookup for the primary position toggle, whose ten labels start with PR
		/// rather than a dash.
		/// </summary>
		private int GetPrimaryPositionIdFromIndex(int index)
		{
			int nationalityId = -1;
			if(index < NUMBER_OF_POSITIONS)
			{
				nationalityId = (int)orderedPrimaryPositionList[index];
			}
			return nationalityId;
		}

		/// <summary>
		/// Index 0 saves the localized left label and any other index saves the right label, so the
		/// stored text depends on the active language. GetIndexFromPreferredFoot accepts the
		/// current left label when reading it back.
		/// </summary>
		private string GetPreferredFootFromIndex(int index)
		{
			string foot = string.Empty;
			if(index == 0)
			{
				foot = LocalizedTextObject.GetLocalizedText("STR_LEFT");
			}
			else
			{
				foot = LocalizedTextObject.GetLocalizedText("STR_RIGHT");
			}
			return foot;
		}

		/// <summary>
		/// Builds the label list a toggle bar shows. Entry i must mean the same as index i in the
		/// matching lookup table. A stat without a case gets an empty list.
		/// </summary>
		private List<string> GetStringValueForStat(SquadManagementHelper.PlayerStatsEnum stat)
		{
			List<string> statValues = new List<string>();
			switch(stat)
			{
			case SquadManagementHelper.PlayerStatsEnum.Nationality:
				// Same order as orderedNationalityList.
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_ALGERIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_AMERICAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_ARGENTINEAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_AUSTRALIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_BELGIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_BOSNIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_CAMEROONIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_CANADIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_CHILEAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_COOKISLANDER"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_CZECH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_ENGLISH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_FIJIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_FRENCH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_GEORGIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_GERMAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_IRISH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_ITALIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_IVORIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_JAPANESE"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_KAZAKHSTANI"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_KENYAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_MEXICAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_MOLDOVAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_MOROCCAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_NAMIBIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_NEW_ZEALANDER"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_NORWEGIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_PORTUGESE"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_ROMANIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_RUSSIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_SAMOAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_SCOTTISH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_SENEGALESE"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_SOUTH_AFRICAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_SPANISH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_TONGAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_TUNISIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_UKRAINIAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_URUGUAYAN"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_WELSH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_NATIONALITY_ZIMBABWEAN"));
				break;
			case SquadManagementHelper.PlayerStatsEnum.Height:
				// Inclusive loop: 150 to 220 gives 71 labels, each the number followed by the
				// STR_CM text, matching indexes 0 to 70.
				for(int i = MIN_HEIGHT; i <= MAX_HEIGHT; i++)
				{
					statValues.Add(i.ToString() + LocalizedTextObject.GetLocalizedText("STR_CM"));
				}			
				break;
			case SquadManagementHelper.PlayerStatsEnum.Weight:
				// 60 to 160 inclusive gives 101 labels, matching weight indexes 0 to 100.
				for(int i = MIN_WEIGHT; i <= MAX_WEIGHT; i++)
				{
					statValues.Add(i.ToString() + LocalizedTextObject.GetLocalizedText("STR_KG"));
				}
				break;
			// Ten labels in orderedPrimaryPositionList order.
			case SquadManagementHelper.PlayerStatsEnum.PrimaryPosition:
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_PR"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_HK"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_SR"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_FL"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_N8"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_SH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_FH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_WG"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_CT"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_FB"));
				break;
			// Both optional slots share one list whose extra first entry, STR_DASH, matches NULL
			// at index 0 of orderedPositionList.
			case SquadManagementHelper.PlayerStatsEnum.SecondaryPosition:
			case SquadManagementHelper.PlayerStatsEnum.AlternatePosition:
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_DASH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_PR"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_HK"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_SR"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_FL"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_N8"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_SH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_FH"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_WG"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_CT"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_FB"));
				break;
			case SquadManagementHelper.PlayerStatsEnum.PreferredFoot:
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_LEFT"));
				statValues.Add(LocalizedTextObject.GetLocalizedText("STR_RIGHT"));
				break;
			}
			return statValues;
		}

		/// <summary>
		/// Builds a percentage bar on the attributes page; a 0 to 100 attribute becomes a 0 to 1
		/// fraction.
		/// </summary>
		public void AddEditableStatBar(string statName, float statValue, SquadManagementHelper.PlayerStatsEnum stat)
		{
			GameObject go = Instantiate(EditableBarPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			SquadManagementEditableBar seb = go.GetComponent<SquadManagementEditableBar>();
			seb.BarType = EditableBar.EditableBarType.Percentage;
			seb.Percentage = statValue / ONE_HUNDRED_PERCENT;
			seb.NameText = statName;
			seb.Stat = (int)stat;
			seb.GetComponent<Widget>().InFocus = false;
			editableBars.Add(seb);
			editPlayersAttributesScrollingList.AddItem(go);
		}

		/// <summary>
		/// Builds a name bar on the information page that shows the given text.
		/// </summary>
		public void AddEditableNameBar(string barname, string barvalue, SquadManagementHelper.PlayerStatsEnum stat)
		{
			GameObject go = Instantiate(EditableBarPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			SquadManagementEditableBar seb = go.GetComponent<SquadManagementEditableBar>();
			seb.BarType = EditableBar.EditableBarType.Name;
			seb.NameText = barname;
			seb.ValueText = barvalue;
			seb.GetComponent<Widget>().InFocus = false;
			seb.Stat = (int)stat;
			editableBars.Add(seb);
			editPlayersInformationScrollingList.AddItem(go);
		}

		/// <summary>
		/// Shows one page. All three panels get alpha 0, then the chosen page's panel gets alpha 1,
		/// its title is set, and its list becomes currentEditPlayerList with the selection on the
		/// first row. The parameter shadows the field, so Undefined is replaced before the field is
		/// written.
		/// </summary>
		public void SetEditMode(SquadManagementEditMode editMode)
		{
			if(editMode == SquadManagementEditMode.Undefined)
			{
				editMode = SquadManagementEditMode.Information;
			}
			this.editMode = editMode;
			UIPanel attributePanel = EditPlayersAttributes.GetComponentInChildren<UIPanel>(); 
			if(attributePanel != null)
			{
				attributePanel.alpha = 0.0f;
			}
			UIPanel informationPanel = EditPlayersInformation.GetComponentInChildren<UIPanel>();
			if(informationPanel != null)
			{
				informationPanel.alpha = 0.0f;
			}
			UIPanel skillsPanel = EditPlayersSpecialSkills.GetComponentInChildren<UIPanel>();
			if(skillsPanel != null)
			{
				skillsPanel.alpha = 0.0f;
			}
			switch(editMode)
			{
			case SquadManagementEditMode.Attributes:
				EditPlayerInformationLabel.text = LocalizedTextObject.GetLocalizedText("STR_ATTRIBUTES");
				if(attributePanel != null)
				{
				attributePanel.alpha = 1.0f;
				}
				currentEditPlayerList = editPlayersAttributesScrollingList;
				break;
			case SquadManagementEditMode.Information:
				EditPlayerInformationLabel.text = LocalizedTextObject.GetLocalizedText("STR_INFORMATION");
				if(informationPanel != null)
				{
				informationPanel.alpha = 1.0f;
				}
				currentEditPlayerList = editPlayersInformationScrollingList;
				break;
			case SquadManagementEditMode.SpecialSkills:
				EditPlayerInformationLabel.text = LocalizedTextObject.GetLocalizedText("STR_SPECIAL_SKILLS");
				if(skillsPanel != null)
				{
				skillsPanel.alpha = 1.0f;
				}
				currentEditPlayerList = editPlayersSpecialSkillsScrollingList;
				// Re-applies the three-skill limit to box visibility whenever the skills page
				// opens.
				UpdateSpecialSkillBoxes();
				break;
			}
			// Every page switch starts at the top row.
			currentEditPlayerList.SetIndex(0);
		}

		/// <summary>
		/// Steps one page back, from Information to Special Skills to Attributes and round again,
		/// unless a name is being typed. In the Undefined mode no page changes, but focus is still
		/// refreshed.
		/// </summary>
		public void OnLButton(InputData data)
        {
			if(!editingName)
			{
				if(editMode == SquadManagementEditMode.Information)
				{
					SetEditMode(SquadManagementEditMode.SpecialSkills);
				}
				else if(editMode == SquadManagementEditMode.Attributes)
				{
					SetEditMode(SquadManagementEditMode.Information);
				}
				else if(editMode == SquadManagementEditMode.SpecialSkills)
				{
					SetEditMode(SquadManagementEditMode.Attributes);
				}
				InFocus(true);
			}
		}

		/// <summary>
		/// Steps one page forward, from Information to Attributes to Special Skills and back to
		/// Information.
		/// </summary>
		public void OnRButton(InputData data)
		{
			if(!editingName)
			{
				if(editMode == SquadManagementEditMode.Information)
				{
					SetEditMode(SquadManagementEditMode.Attributes);
				}
				else if(editMode == SquadManagementEditMode.Attributes)
				{
					SetEditMode(SquadManagementEditMode.SpecialSkills);
				}
				else if(editMode == SquadManagementEditMode.SpecialSkills)
				{
					SetEditMode(SquadManagementEditMode.Information);
				}
				InFocus(true);
			}
		}

		/// <summary>
		/// Splits D-pad input by its dominant axis. Mostly vertical scrolls the current list.
		/// Mostly horizontal, or equal magnitudes, goes to the selected bar to change its value.
		/// Example: axis (0.2, -0.9) scrolls, while (0.8, 0.3) and (0.5, 0.5) both edit.
		/// </summary>
		public void OnDPAD(InputData data)
		{
			if(!editingName)
			{
				if(Mathf.Abs(data.axis.y) > Mathf.Abs(data.axis.x))
				{
					currentEditPlayerList.Scroll(data.axis.x, data.axis.y);
				}
				else
				{
					if(!allowEditing)
                    {
                        return;
                    }
					SquadManagementEditableBar seb = null;
					GameObject currentGameObject = currentEditPlayerList.GetCurrentGameObject();
					seb = currentGameObject.GetComponent<SquadManagementEditableBar>();
					seb.OnDPAD(data);
					// Marked changed whenever a value input reaches a bar, whether or not the
					// bar's value moved.
					statsChanged = true;
				}
			}
		}

		/// <summary>
		/// Leaves the editor. If a name field is open, its text, or the previous text when empty,
		/// is sent as a cancelled TextInputComplete and the field is closed. Then every bar is
		/// copied into the player, and a save event fires if anything was marked changed.
		/// </summary>
		public void OnBButton(InputData data)
		{
			if(editMode == SquadManagementEditMode.Information && editingName)
			{
				string text = textInput.GetText();
				if(string.IsNullOrEmpty(text))
				{
					text = previousTextInput;
				}
				
				// IsValid false marks the result as cancelled, so OnTextInputComplete restores the
				// earlier name instead of applying this text.
				GameEventManager.Instance.FireEvent(new TextInputComplete{ IsValid=false, ResultText=text });
				// Passing the text as the original value also stores it in previousTextInput.
				ShowTextInput(false, data.controllerId, text);
			}
			// Runs even when nothing changed, so the held player matches the bars after every B
			// press.
			UpdateEditedPlayer();
			if(statsChanged)
			{
				GameEventManager.Instance.FireEvent(new SquadManagerSaveEditedPlayer {Player=player1TeamLinkData});
			}
			InFocus(false);
		}

		/// <summary>
		/// Ends a name edit. OnAButton adds this listener when a name field opens and it is removed
		/// here, so each opening gets one completion. A cancelled result restores the text held
		/// from before editing. A valid one writes the new text into the bar, copies all bars into
		/// the player and requests a save if statsChanged is set.
		/// </summary>
		public void OnTextInputComplete(TextInputComplete e)
		{
			editingName = false;
			GameEventManager.Instance.RemoveEventListener<TextInputComplete>(OnTextInputComplete);
			
			if(!e.IsValid)
			{
				// A result only applies when the selection is on the first or last name row.
				if(currentEditPlayerList.GetIndex() == (int)SquadManagementPlayerInformation.FIRST_NAME
				   || currentEditPlayerList.GetIndex() == (int)SquadManagementPlayerInformation.LAST_NAME)
				{
					editPlayersInformationScrollingList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().ValueText = previousTextInput;
				}
				return;
			}
			
			if(currentEditPlayerList.GetIndex() == (int)SquadManagementPlayerInformation.FIRST_NAME
			   || currentEditPlayerList.GetIndex() == (int)SquadManagementPlayerInformation.LAST_NAME)
			{
				editPlayersInformationScrollingList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().ValueText = e.ResultText;
				UpdateEditedPlayer();
				if(statsChanged)
				{
					GameEventManager.Instance.FireEvent(new SquadManagerSaveEditedPlayer {Player=player1TeamLinkData});
				}
			}
		}

		/// <summary>
		/// A acts per page. On information rows it activates the bar and, for name rows, opens or
		/// commits the text field. On the skills page it toggles a skill within the limit. On the
		/// attributes page it only activates the bar.
		/// </summary>
		public void OnAButton(InputData data)
		{
			// When editing is blocked, A is ignored on the information and attribute pages.
			if(!allowEditing && !editingName && editMode != SquadManagementEditMode.SpecialSkills)
			{
				return;
			}
			// Any other A press marks the player as changed, even if it ends up changing nothing,
			// so the next B press or name commit will request a save.
			statsChanged = true;
			if(editMode == SquadManagementEditMode.Information)
			{
				if(!editingName)
				{
					// Activate runs for every information row, name rows included, before the name
					// handling below.
					currentEditPlayerList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().Activate();
					// Opening a name edit: listen for completion, play the toggle sound, keep the
					// current text for a restore, blank the bar, then show the text field at the
					// row's position with the localized field title.
					if(currentEditPlayerList.GetIndex() == (int)SquadManagementPlayerInformation.FIRST_NAME)
					{
						GameEventManager.Instance.AddEventListener<TextInputComplete>(OnTextInputComplete);
						GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = Audio.UiSfxManager.UIEventType.Toggle});
						previousTextInput = currentEditPlayerList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().ValueText;
						currentEditPlayerList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().ValueText = string.Empty;
						editingName = true;
						textInput.ShowTextInputPositionTextfield(true, data.controllerId,
						                                         LocalizedTextObject.GetLocalizedText("STR_FIRST_NAME"),
						                                         LocalizedTextObject.GetLocalizedText("STR_FIRST_NAME"),
						                                         MAX_CHARACTERS, null,
						                                         currentEditPlayerList.GetCurrentGameObject().transform.position);
					}
					// A separate test rather than else-if; the two row indexes differ, so at most
					// one of these blocks runs.
					if(currentEditPlayerList.GetIndex() == (int)SquadManagementPlayerInformation.LAST_NAME)
					{
						GameEventManager.Instance.AddEventListener<TextInputComplete>(OnTextInputComplete);
						GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = Audio.UiSfxManager.UIEventType.Toggle});
						previousTextInput = currentEditPlayerList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().ValueText;
						currentEditPlayerList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().ValueText = string.Empty;
						editingName = true;
						textInput.ShowTextInputPositionTextfield(true, data.controllerId,
						                                         LocalizedTextObject.GetLocalizedText("STR_LAST_NAME"),
						                                         LocalizedTextObject.GetLocalizedText("STR_LAST_NAME"),
						                                         MAX_CHARACTERS, null,
						                                         currentEditPlayerList.GetCurrentGameObject().transform.position);
					}
				}
				else if(currentEditPlayerList.GetIndex() == (int)SquadManagementPlayerInformation.FIRST_NAME
				        || currentEditPlayerList.GetIndex() == (int)SquadManagementPlayerInformation.LAST_NAME)
				{
					// Committing a name: empty input falls back to the text held from when editing
					// began, so clearing the field and pressing A keeps the old name.
					string commitedText = textInput.GetText();
					if(string.IsNullOrEmpty(commitedText))
					{
						commitedText = previousTextInput;
					}
					// The input's text is cleared before hiding so nothing from this edit stays in
					// it. The completion event then carries the text to OnTextInputComplete.
					textInput.Text = string.Empty;
					ShowTextInput(false, data.controllerId, commitedText);
					GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = Audio.UiSfxManager.UIEventType.Toggle});
					GameEventManager.Instance.FireEvent(new TextInputComplete{ IsValid = true, ResultText = commitedText});
				}
			}
			else if(editMode == SquadManagementEditMode.SpecialSkills)
			{
				// Read straight from the skills list, which is also currentEditPlayerList on this
				// page.
				SquadManagementEditableBar editableBar = editPlayersSpecialSkillsScrollingList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>();
				if(editableBar != null)
				{
					// A ticked skill can always be unticked, but a new one is accepted only while
					// fewer than three are chosen. Example: with three chosen, A on an unticked
					// row does nothing.
					if(editableBar.BoxChecked || playerskills.Count < MAX_SPECIAL_SKILLS)
					{
						currentEditPlayerList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().Activate();
						// After Activate, the bar's BoxChecked decides the change: unticked
						// removes the skill, ticked appends it as the latest choice.
						if(!editableBar.BoxChecked)
						{
							playerskills.Remove((SquadManagementHelper.PlayerStatsEnum)editableBar.Stat);
						}
						else
						{
							playerskills.Add((SquadManagementHelper.PlayerStatsEnum)editableBar.Stat);
						}
						// Redraws the boxes so that reaching or leaving the limit hides or shows
						// the unticked ones at once.
						UpdateSpecialSkillBoxes();
					}
				}
			}
			else
			{
				currentEditPlayerList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>().Activate();
			}
		}

		/// <summary>
		/// Copies every information and attribute bar into the held player through UpdateStatistic,
		/// then rewrites all three skill slots from playerskills. Each call overwrites every field
		/// the bars cover, including ones the user never touched.
		/// </summary>
		private void UpdateEditedPlayer()
		{
			SquadManagementEditableBar seb = null;
			List<GameObject> gos = editPlayersInformationScrollingList.GetListOfScrollingItems();
			for(int i = 0; i < gos.Count; i++)
			{
				seb = gos[i].GetComponent<SquadManagementEditableBar>();
				if(seb != null)
				{
					UpdateStatistic(seb);
				}
			}

			List<GameObject> attributegos = editPlayersAttributesScrollingList.GetListOfScrollingItems();
			for(int i = 0; i < attributegos.Count; i++)
			{
				seb = attributegos[i].GetComponent<SquadManagementEditableBar>();
				if(seb != null)
				{
					UpdateStatistic(seb);
				}
			}

			// Skills are written in the order they were chosen. The first chosen skill goes to
			// Skill1, and so on, up to three; a slot past the chosen skills is emptied (id 0).
			SquadManagementHelper.PlayerStatsEnum[] skills = playerskills.ToArray();
			if(skills.Length > 0)
			{
				Skill skill1 = new Skill();
				skill1.skillId = (int)skills[0];
				player1TeamLinkData.player.Skill1 = skill1;
			}
			else
			{
				player1TeamLinkData.player.Skill1 = new Skill();
			}
			if(skills.Length > 1)
			{
				Skill skill2 = new Skill();
				skill2.skillId = (int)skills[1];
				player1TeamLinkData.player.Skill2 = skill2;
			}
			else
			{
				player1TeamLinkData.player.Skill2 = new Skill();
			}
			if(skills.Length > 2)
			{
				Skill skill3 = new Skill();
				skill3.skillId = (int)skills[2];
				player1TeamLinkData.player.Skill3 = skill3;
			}
			else
			{
				player1TeamLinkData.player.Skill3 = new Skill();
			}
		}

		/// <summary>
		/// Check-box sprites stay visible on ticked rows, and show on unticked rows only while
		/// fewer than three skills are chosen. At the limit, only the chosen rows show boxes.
		/// </summary>
		private void UpdateSpecialSkillBoxes()
		{
			// Finds the bars as components under the list object, rather than through the list's
			// item collection as the other methods do.
			SquadManagementEditableBar[] sebs = editPlayersSpecialSkillsScrollingList.GetComponentsInChildren<SquadManagementEditableBar>();
			foreach(SquadManagementEditableBar seb in sebs)
			{
				seb.CheckBoxSprites.SetActive(playerskills.Count < MAX_SPECIAL_SKILLS || seb.BoxChecked);
			}
		}

		/// <summary>
		/// Writes one bar back into the player according to its Stat. A bar whose Stat has no case
		/// changes nothing.
		/// </summary>
		private void UpdateStatistic(SquadManagementEditableBar editableBar)
		{
			// Computed for every bar but used only by the attribute cases. The int cast truncates,
			// so a fraction of 0.756 stores 75.
			float percentage = editableBar.Percentage * ONE_HUNDRED_PERCENT;
			switch(editableBar.Stat)
			{
			case (int)SquadManagementHelper.PlayerStatsEnum.Speed:
				player1TeamLinkData.player.Attributes.Speed = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Acceleration:
				player1TeamLinkData.player.Attributes.Acceleration = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Agility:
				player1TeamLinkData.player.Attributes.Agility = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Handling:
				player1TeamLinkData.player.Attributes.Handling = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Passing:
				player1TeamLinkData.player.Attributes.Passing = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Kicking:
				player1TeamLinkData.player.Attributes.Kicking = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.KickingPower:
				player1TeamLinkData.player.Attributes.KickingPower = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.GoalKicking:
				player1TeamLinkData.player.Attributes.GoalKicking = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Tackling:
				player1TeamLinkData.player.Attributes.Tackling = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Strength:
				player1TeamLinkData.player.Attributes.Strength = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Rucking:
				player1TeamLinkData.player.Attributes.Rucking = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Scrummaging:
				player1TeamLinkData.player.Attributes.Scrummaging = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Hooking:
				player1TeamLinkData.player.Attributes.Hooking = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Lineouts:
				player1TeamLinkData.player.Attributes.LineOuts = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Discipline:
				player1TeamLinkData.player.Attributes.Discipline = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Aggression:
				player1TeamLinkData.player.Attributes.Aggression = (int)percentage;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.FirstName:
				player1TeamLinkData.player.PlayerBio.FirstName = editableBar.ValueText;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.LastName:
				player1TeamLinkData.player.PlayerBio.LastName = editableBar.ValueText;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Nationality:
				// A new Nationality carrying only the looked-up id replaces the previous object.
				Nationality nationality = new Nationality();
				nationality.id = GetNationalityIdFromIndex(editableBar.Index);
				player1TeamLinkData.player.PlayerBio.Nationality = nationality;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Height:
				// Inverse of GetIndexFromHeight: index 35 gives 185.
				player1TeamLinkData.player.PlayerBio.Height = editableBar.Index + MIN_HEIGHT;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.Weight:
				player1TeamLinkData.player.PlayerBio.Weight = editableBar.Index + MIN_WEIGHT;
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.PrimaryPosition:
				// Position objects come from FrontEndDataManager by id. With no instance, the
				// stored position is left as it was.
				FrontEndDataManager dataManager = FrontEndDataManager.GetInstance();
				if(dataManager != null)
				{
					player1TeamLinkData.player.PlayerBio.Position1 = dataManager.GetPosition(GetPrimaryPositionIdFromIndex(editableBar.Index));
				}
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.SecondaryPosition:
				FrontEndDataManager dataManager2 = FrontEndDataManager.GetInstance();
				if(dataManager2 != null)
				{
					// Index 0 passes the id of the NULL entry.
					player1TeamLinkData.player.PlayerBio.Position2 = dataManager2.GetPosition(GetPositionIdFromIndex(editableBar.Index));
				}
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.AlternatePosition:
				FrontEndDataManager dataManager3 = FrontEndDataManager.GetInstance();
				if(dataManager3 != null)
				{
					player1TeamLinkData.player.PlayerBio.Position3 = dataManager3.GetPosition(GetPositionIdFromIndex(editableBar.Index));
				}
				break;
			case (int)SquadManagementHelper.PlayerStatsEnum.PreferredFoot:
				player1TeamLinkData.player.PlayerBio.FootPreference = GetPreferredFootFromIndex(editableBar.Index);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Returns the selected bar of the current page. SetEditMode must have run, since
		/// currentEditPlayerList is null before it.
		/// </summary>
		public SquadManagementEditableBar GetCurrentlySelectedEditableBar()
		{
			return currentEditPlayerList.GetCurrentGameObject().GetComponent<SquadManagementEditableBar>();
		}

        /// <summary>
        /// Setting this also updates the editing icons on the information and attribute bars. The
        /// skills page is left alone, matching OnAButton, which still allows skill toggling when
        /// editing is off.
        /// </summary>
        public bool AllowEditing
        {
            get
            {
                return allowEditing;
            }
            set
            {
                allowEditing = value;
                EnableEditingIcons(allowEditing);
            }
        }

        /// <summary>
        /// Calls SetEditable on each bar now in the information and attribute lists. Bars created
        /// later are not touched by this call.
        /// </summary>
        private void EnableEditingIcons(bool enabled)
        {
            SquadManagementEditableBar seb = null;
            List<GameObject> gos = editPlayersInformationScrollingList.GetListOfScrollingItems();
            for (int i = 0; i < gos.Count; i++)
            {
                seb = gos[i].GetComponent<SquadManagementEditableBar>();
                if (seb != null)
                {
                    seb.SetEditable(enabled);
                }
            }

            List<GameObject> attributegos = editPlayersAttributesScrollingList.GetListOfScrollingItems();
            for (int i = 0; i < attributegos.Count; i++)
            {
                seb = attributegos[i].GetComponent<SquadManagementEditableBar>();
                if (seb != null)
                {
                    seb.SetEditable(enabled);
                }
            }
        }
    }
}
