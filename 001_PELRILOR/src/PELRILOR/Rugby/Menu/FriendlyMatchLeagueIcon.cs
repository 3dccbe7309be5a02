/*
 * Component that holds a league information value set on a friendly-match icon.
 */
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
	public class FriendlyMatchLeagueIcon : MonoBehaviour
	{
		public TeamData.LeagueInformation Cup;
	}
}
