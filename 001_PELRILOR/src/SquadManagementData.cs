/*
 * Holds the team and controller ids, two flags and screen type for squad management.
 */
using UnityEngine;

public struct SquadManagementData {
	public int CurrentTeamID { get; set; }
	public int ControllerID { get; set; }
	public bool IsInBackEnd { get; set; }
	public bool IsInjury { get; set; }
	public PELRILOR.Rugby.Menu.SquadManagementViewController.ScreenType ScreenType { get; set; }
}
