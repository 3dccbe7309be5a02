/*
 * Event carrying team controller settings, card type, an active flag and the player ID for a card.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{   
	public class CardGiven : Event
	{
        public GameSettings.ControllerSettings TeamType { get; set; }
        public CardManager.CardType CardType { get; set; }
        public bool Active { get; set; }
        public int PlayerId { get; set; }
    }
}
