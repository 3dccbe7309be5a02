using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Decides whether an infringement earns its player a card, and which, from the chances in
    /// CardTunables: first the chance of any card for the offence, then the share of those that
    /// are yellow. The Force flags give a card every time.
    /// </summary>
    public class CardManager
    {
        public enum CardType
        {
            None,
            Yellow,
            Red,
        }

        /// <summary>
        /// The offences that can earn a card; only illegal rucking is judged for one.
        /// </summary>
        public enum PenaltyType
        {
            RuckIllegalRucking,
        }

        private static CardManager instance;

        public static CardManager GetInstance
        {
            get { return instance; }
        }

        public static void CreateInstance()
        {
            if (instance == null)
            {
                instance = new CardManager();
            }
        }

        public static void DestroyInstance()
        {
            instance = null;
        }

        public CardType CheckForCard(Player player, PenaltyType penalty)
        {
            CardTunables tunables = CardTunables.GetInstance();
            if (tunables.ForceReceivingCard || tunables.ForceYellowCard || tunables.ForceRedCard)
            {
                return tunables.ForceRedCard ? CardType.Red : CardType.Yellow;
            }

            if (Random.value >= tunables.CardChanceIllegalRucking)
            {
                return CardType.None;
            }
            return Random.value < tunables.YellowCardChanceIllegalRucking ? CardType.Yellow : CardType.Red;
        }
    }
}
