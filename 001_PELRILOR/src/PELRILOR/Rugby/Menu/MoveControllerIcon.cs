/*
 * Shows a controller icon that moves sideways between unassigned, home-team and away-team zones.
 * Arrows are switched on for both sides when unassigned, the right side only at home, and the left
 * side only away. SetStatus moves the icon and records the previous status so that ResetOldStatus
 * can undo a choice. SwitchTeams only swaps between home and away.
 */
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Menu  
{
    public class MoveControllerIcon : ViewController
    {
        public GameObject TeamAZone;
        public GameObject TeamBZone;
        public GameObject TeamUnassignedZone;

        public UISprite LeftArrow;
        public UISprite RightArrow;

        private GameObject currentZone;
        private GameSettings.ControllerSettings status;
        /// <summary>
        /// Status before the last change; ResetOldStatus restores it.
        /// </summary>
        private GameSettings.ControllerSettings oldStatus;

        public GameSettings.ControllerSettings OldStatus
        {
            get { return oldStatus; }
        }

        public GameSettings.ControllerSettings GetStatus()
        {
            return status;
        }

        /// <summary>
        /// Initialize the state of the icon. Note that this
        /// will cause any non-controlling players starting icon
        /// states to be unassigned while they await human players
        /// to take control of their virtual seats.
        /// </summary>
        public void Awake()
        {
            this.SetStatus( GameSettings.ControllerSettings.UNASSIGNED, true);
        }

        /// <summary>
        /// With saveOldStatus false, oldStatus becomes the new status, so a following
        /// ResetOldStatus changes nothing. Setting the current status again returns early without
        /// moving or showing the icon.
        /// </summary>
        public void SetStatus(GameSettings.ControllerSettings newStatus, bool saveOldStatus = true)
        {
            if (status == newStatus)
            {
                if (false == saveOldStatus)
                {
                    oldStatus = newStatus;
                }
                return;
            }

            if (saveOldStatus)
            {
                oldStatus = status;
            }
            else
            {
                oldStatus = newStatus;
            }
            status = newStatus;

            // Every real status change reactivates the GameObject, which undoes an earlier
            // SetIconHidden(true).
            SetIconHidden(false);

            if (GameSettings.ControllerSettings.UNASSIGNED == status)
            {
                currentZone = TeamUnassignedZone;
                // Only x follows the zone; the icon keeps its own y and z.
                gameObject.transform.position = new Vector3(currentZone.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                // The arrows are updated only when both are assigned.
                if (LeftArrow != null && RightArrow != null)
                {
                    LeftArrow.gameObject.SetActive(true);
                    RightArrow.gameObject.SetActive(true);
                }
            }
            else if (GameSettings.ControllerSettings.HOME == newStatus)
            {
                currentZone = TeamAZone;
                gameObject.transform.position = new Vector3(currentZone.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                if (LeftArrow != null && RightArrow != null)
                {
                    LeftArrow.gameObject.SetActive(false);
                    RightArrow.gameObject.SetActive(true);
                }
            }
            else if (GameSettings.ControllerSettings.AWAY == newStatus)
            {
                currentZone = TeamBZone;
                gameObject.transform.position = new Vector3(currentZone.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                if (LeftArrow != null && RightArrow != null)
                {
                    LeftArrow.gameObject.SetActive(true);
                    RightArrow.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// This method allows you to revert to the prior status. This
        /// is useful when someone cancels a request to select his team and decides
        /// not to play (i.e. pressing the start button while in an Austrailan match).
        /// </summary>
        public void ResetOldStatus()
        {
            // Passing false also makes the restored status the new old status, so repeated calls
            // don't flip back and forth. Example: HOME then AWAY, then ResetOldStatus returns to
            // HOME and leaves oldStatus as HOME.
            SetStatus(oldStatus, false);
        }

        /// <summary>
        /// An unassigned icon stays unassigned.
        /// </summary>
        public void SwitchTeams()
        {
            if (GameSettings.ControllerSettings.HOME == status)
            {
                SetStatus(GameSettings.ControllerSettings.AWAY);
            }
            else if (GameSettings.ControllerSettings.AWAY == status)
            {
                SetStatus(GameSettings.ControllerSettings.HOME);
            }
        }
        
        public bool IsAssignedToTeam()
        {
            return (GameSettings.ControllerSettings.UNASSIGNED != status);
        }

        public override IEnumerator Init()
        {
            yield break;
        }

        /// <summary>
        /// Switches the whole GameObject on or off, not only its sprites.
        /// </summary>
        public void SetIconHidden(bool hidden)
        {
            this.gameObject.SetActive(!hidden);
        }
    }
}
