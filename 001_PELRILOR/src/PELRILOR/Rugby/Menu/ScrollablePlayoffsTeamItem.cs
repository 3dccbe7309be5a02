/*
 * Shows one team in a playoff bracket slot, drawn on either the left or right half of a row that
 * has a copy of each label and sprite for both halves. SetIsLeftSide picks which half's logo and
 * user-controlled marker are visible. SetTeamName and SetTeamOverall write into that half's normal
 * and highlight labels and blank the other half's. Both setters read the side flag when they run,
 * so SetIsLeftSide must come before SetTeamUIData, or the text goes to the side chosen earlier
 * (left by default).
 */
namespace PELRILOR.Rugby.Menu
{
	public class ScrollablePlayoffsTeamItem : EditableBar 
	{
		#region data
		
		/// <summary>
		/// Starts true, so a slot whose side is never set draws on the left.
		/// </summary>
		bool leftside = true;		
		TeamUIData teamUIData;
		string teamName;
		int overall;
		
		public UILabel TeamNameLeft;
		public UILabel TeamNameHighlightLeft;
		public UILabel TeamOverallLeft;
		public UILabel TeamOverallHighlightLeft;
		public UILabel TeamNameRight;
		public UILabel TeamNameHighlightRight;
		public UILabel TeamOverallRight;
		public UILabel TeamOverallHighlightRight;
		public UISprite LogoLeft;
		public UISprite UserControlledLeft;
		public UISprite LogoRight;
		public UISprite UserControlledRight;
		
		#endregion data
		
		#region method
		
		/// <summary>
		/// Passes straight to the stored data, so calling it before SetTeamUIData throws a
		/// NullReferenceException.
		/// </summary>
		public void ToggleUserControlledTeam()
		{
			teamUIData.ToggleUserControlledTeam();
		}
		
		/// <summary>
		/// Stores the data and then writes its name and rating into the labels of the side
		/// currently selected.
		/// </summary>
		public void SetTeamUIData (TeamUIData data)
		{
			teamUIData = data;
			SetTeamName(teamUIData.GetTeamName());
			SetTeamOverall(teamUIData.GetRating());
		}
		
		public TeamUIData GetTeamUIData () 
		{
			return teamUIData;
		}
		
		public void SetIsLeftSide(bool isLeft)
		{
			leftside = isLeft;
			if (leftside)
			{
				LogoLeft.enabled = true;
				UserControlledLeft.enabled = true;
				LogoRight.enabled = false;
				UserControlledRight.enabled = false;
			}
			else
			{
				LogoLeft.enabled = false;
				UserControlledLeft.enabled = false;
				LogoRight.enabled = true;
				UserControlledRight.enabled = true;
			}
		}
		
		public void SetTeamName( string name )
		{
			if (leftside)
			{
				teamName = name;
				TeamNameLeft.text = teamName;
				TeamNameHighlightLeft.text = teamName;
				TeamNameRight.text = string.Empty;
				TeamNameHighlightRight.text = string.Empty;
			}
			else
			{
				teamName = name;
				TeamNameRight.text = teamName;
				TeamNameHighlightRight.text = teamName;
				TeamNameLeft.text = string.Empty;
				TeamNameHighlightLeft.text = string.Empty;
			}
		}
		
		/// <summary>
		/// The rating is shown as plain integer text, e.g. 85 becomes "85" on both labels of the
		/// active side.
		/// </summary>
		public void SetTeamOverall( int ovr )
		{
			if (leftside)
			{
				overall = ovr;
				TeamOverallLeft.text = overall.ToString();
				TeamOverallHighlightLeft.text = overall.ToString();
				TeamOverallRight.text = string.Empty;
				TeamOverallHighlightRight.text = string.Empty;
			}
			else
			{
				overall = ovr;
				TeamOverallRight.text = overall.ToString();
				TeamOverallHighlightRight.text = overall.ToString();
				TeamOverallLeft.text = string.Empty;
				TeamOverallHighlightLeft.text = string.Empty;
			}			
		}

		#endregion method
	}
}
