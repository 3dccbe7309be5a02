/*
 * A view controller whose Init coroutine ends at once, doing no setup work.
 */
using System.Collections;

using UnityEngine;

using TournamentType = PELRILOR.Rugby.GameData.TournamentType;

namespace PELRILOR.Rugby.Menu
{
	public class SeasonSelectionViewController : ViewController
	{
		public override IEnumerator Init()
		{
            yield break;
		}
	}
}
