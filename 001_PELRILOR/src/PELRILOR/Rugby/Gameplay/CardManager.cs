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

        public enum PenaltyType
        {
            CollapsingMaul,
            CollapsingScrum,
            DangerousTackle,
            FoulPlayRuck,
            HandlingBallInRuck,
            NotReleasingTackle,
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

            float cardChance;
            float yellowChance;
            switch (penalty)
            {
                case PenaltyType.CollapsingMaul:
                    cardChance = tunables.CardChanceCollapsingMaul;
                    yellowChance = tunables.YellowCardChanceCollapsingMaul;
                    break;
                case PenaltyType.CollapsingScrum:
                    cardChance = tunables.CardChanceCollapsingScrum;
                    yellowChance = tunables.YellowCardChanceCollapsingScrum;
                    break;
                case PenaltyType.DangerousTackle:
                    cardChance = tunables.CardChanceDangerousTackle;
                    yellowChance = tunables.YellowCardChanceDangerousTackle;
                    break;
                case PenaltyType.FoulPlayRuck:
                    cardChance = tunables.CardChanceFoulPlayRuck;
                    yellowChance = tunables.YellowCardChanceFoulPlayRuck;
                    break;
                case PenaltyType.HandlingBallInRuck:
                    cardChance = tunables.CardChanceHandlingBallInRuck;
                    yellowChance = tunables.YellowCardChanceHandlingBallInRuck;
                    break;
                case PenaltyType.NotReleasingTackle:
                    cardChance = tunables.CardChanceNotReleasingTackle;
                    yellowChance = tunables.YellowCardChanceNotReleasingTackle;
                    break;
                default:
                    cardChance = tunables.CardChanceIllegalRucking;
                    yellowChance = tunables.YellowCardChanceIllegalRucking;
                    break;
            }

            if (Random.value >= cardChance)
            {
                return CardType.None;
            }
            return Random.value < yellowChance ? CardType.Yellow : CardType.Red;
        }
    }
}
