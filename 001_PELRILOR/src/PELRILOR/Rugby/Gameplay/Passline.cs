using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// A team's attacking line: the players spread either side of the head (the ball carrier, or
    /// the scrum half at a set piece), ordered left to right as the team attacks, so a lower index
    /// is further left; and the support line of players running behind them. Slot positions come
    /// from the team's offensive tactic (TacticPasslineTunables) for the phase of play, measured
    /// from the head: X across, Z back (negative) in the attacking direction. The open side is
    /// the side away from the nearer touchline, as a step in index (-1 or 1).
    /// </summary>
    public class Passline
    {
        private const int LeftSide = -1;
        private const int RightSide = 1;
        private const float FieldMaxX = 31.82f;
        private const float FieldMaxZ = 64.15f;

        /// <summary>
        /// A player in the line or the support line, with where the line wants him. A support
        /// player runs behind SupportedPlayer, in SupportSlot of the slots behind him.
        /// </summary>
        public class PasslinePlayer : PlayerWrapper
        {
            public Vector3 Position;
            public PasslinePlayer SupportedPlayer;
            public int SupportSlot;
            public float XVariance;
            public float ZVariance;
            public bool VarianceValid;

            /// <summary>Set on the head: the support players behind it at a ruck.</summary>
            public Player LeftSupportPlayer;
            public Player RightSupportPlayer;

            public override void SetPlayer(Player player)
            {
                base.SetPlayer(player);
                Position = player != null ? player.Position : Vector3.zero;
                SupportedPlayer = null;
                SupportSlot = 0;
                VarianceValid = false;
            }

            public override void Reset()
            {
                base.Reset();
                SupportedPlayer = null;
                LeftSupportPlayer = null;
                RightSupportPlayer = null;
            }

            public override void ReleaseResources()
            {
                Reset();
            }

            public Player GetRuckLeftSupportPlayer()
            {
                return LeftSupportPlayer;
            }

            public Player GetRuckRightSupportPlayer()
            {
                return RightSupportPlayer;
            }

            public void ChooseVariance(TunablePosition position)
            {
                if (!VarianceValid)
                {
                    XVariance = position != null ? Random.Range(-position.XRange / 2f, position.XRange / 2f) : 0f;
                    ZVariance = position != null ? Random.Range(-position.ZRange / 2f, position.ZRange / 2f) : 0f;
                    VarianceValid = true;
                }
            }
        }

        /// <summary>A player on his way to a slot, not yet in the line.</summary>
        public class PendingPasslinePlayer
        {
            public Player Player;
            public int Slot;
        }

        private struct SupportSlot
        {
            public int SupportedIndex;
            public int Slot;
            public int Side;
            public TunablePosition Offset;
        }

        private Team team;
        private List<PasslinePlayer> passline = new List<PasslinePlayer>(15);
        private List<PasslinePlayer> supportLine = new List<PasslinePlayer>(15);
        private List<PendingPasslinePlayer> pendingPlayers = new List<PendingPasslinePlayer>(15);
        private List<SupportSlot> supportSlots = new List<SupportSlot>(16);
        private Referee.GameState phase = Referee.GameState.OpenPlay;

        public Passline(Team team)
        {
            this.team = team;
            HeadIndex = -1;
            OpenSide = RightSide;
        }

        public void ReleaseResources()
        {
            ResetAll();
            team = null;
            passline = null;
            supportLine = null;
            pendingPlayers = null;
            supportSlots = null;
        }

        /// <summary>How pressing it is for players to get into the line (0 at a scrum, 10 in open play).</summary>
        public float Urgency { get; set; }

        /// <summary>
        /// Set when the ball has just reached a new head from a scrum half: on the next Update,
        /// empty first slots are filled from the support line.
        /// </summary>
        public bool ShouldAssessFirstSlots { get; set; }

        public int HeadIndex { get; private set; }

        public int OpenSide { get; private set; }

        public int BlindSide
        {
            get { return -OpenSide; }
        }

        public PasslinePlayer Head
        {
            get { return HeadIndex >= 0 && HeadIndex < passline.Count ? passline[HeadIndex] : null; }
        }

        public Player HeadPlayer
        {
            get { return Head != null ? Head.Player : null; }
        }

        /// <summary>The players in the line, the head included.</summary>
        public int PasslineCount
        {
            get { return passline.Count; }
        }

        public int SupportLineCount
        {
            get { return supportLine.Count; }
        }

        #region membership

        public Player GetPasslinePlayer(int index)
        {
            return passline[index].Player;
        }

        public Player GetSupportPlayer(int index)
        {
            return supportLine[index].Player;
        }

        public int GetPasslinePlayerIndex(Player player)
        {
            for (int i = 0; i < passline.Count; i++)
            {
                if (passline[i].Player == player)
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetSupportPlayerIndex(Player player)
        {
            for (int i = 0; i < supportLine.Count; i++)
            {
                if (supportLine[i].Player == player)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>The line index of the player a support player runs behind; -1 if none.</summary>
        public int GetSupportPlayerSupportedPlayerIndex(int supportIndex)
        {
            PasslinePlayer supported = supportLine[supportIndex].SupportedPlayer;
            return supported != null ? passline.IndexOf(supported) : -1;
        }

        public bool IsInPassline(Player player)
        {
            return GetPasslinePlayerIndex(player) >= 0;
        }

        public bool IsInSupportLine(Player player)
        {
            return GetSupportPlayerIndex(player) >= 0;
        }

        public bool IsIncluded(Player player)
        {
            return IsInPassline(player) || IsInSupportLine(player);
        }

        /// <summary>
        /// Whether the player is in either line; index is his index in the line he is in, and
        /// isInSupportLine says which.
        /// </summary>
        public bool IsIncluded(Player player, ref bool isInSupportLine, ref int index)
        {
            index = GetPasslinePlayerIndex(player);
            isInSupportLine = false;
            if (index < 0)
            {
                index = GetSupportPlayerIndex(player);
                isInSupportLine = index >= 0;
            }
            return index >= 0;
        }

        public PasslinePlayer GetPlayerInPasslineOrSupport(Player player)
        {
            int index = GetPasslinePlayerIndex(player);
            if (index >= 0)
            {
                return passline[index];
            }
            index = GetSupportPlayerIndex(player);
            return index >= 0 ? supportLine[index] : null;
        }

        /// <summary>
        /// Makes the player the head. A player already in the line becomes its head where he
        /// stands; another replaces the head (or starts the line), leaving the support line.
        /// </summary>
        public void SetHeadPlayer(Player player)
        {
            if (player == null)
            {
                return;
            }
            int index = GetPasslinePlayerIndex(player);
            if (index >= 0)
            {
                HeadIndex = index;
            }
            else
            {
                RemoveFromSupportLine(player);
                PasslinePlayer entry = new PasslinePlayer();
                entry.SetPlayer(player);
                if (Head != null)
                {
                    passline[HeadIndex] = entry;
                }
                else
                {
                    passline.Clear();
                    passline.Add(entry);
                    HeadIndex = 0;
                }
            }
            RemovePendingPlayer(player);
            UpdateOpenSide();
        }

        /// <summary>
        /// Puts the player in the line so that he stands at index and those from index on move one
        /// further right. Nothing happens without a head.
        /// </summary>
        public void InsertPasslinePlayer(Player player, int index)
        {
            if (Head == null || player == HeadPlayer)
            {
                return;
            }
            int current = GetPasslinePlayerIndex(player);
            if (current >= 0)
            {
                RemovePasslinePlayer(current);
                if (current < index)
                {
                    index--;
                }
            }
            RemoveFromSupportLine(player);
            RemovePendingPlayer(player);
            index = Mathf.Clamp(index, 0, passline.Count);
            PasslinePlayer entry = new PasslinePlayer();
            entry.SetPlayer(player);
            passline.Insert(index, entry);
            if (index <= HeadIndex)
            {
                HeadIndex++;
            }
        }

        /// <summary>Puts the player at the far end of the line on that side (-1 left, 1 right).</summary>
        public void AddPasslinePlayerToEnd(Player player, int side)
        {
            InsertPasslinePlayer(player, side < 0 ? 0 : passline.Count);
        }

        /// <summary>
        /// Takes the player out of the line. The head's entry leaves the line headless.
        /// </summary>
        public void RemovePasslinePlayer(int index)
        {
            if (index < 0 || index >= passline.Count)
            {
                return;
            }
            PasslinePlayer removed = passline[index];
            passline.RemoveAt(index);
            for (int i = 0; i < supportLine.Count; i++)
            {
                if (supportLine[i].SupportedPlayer == removed)
                {
                    supportLine[i].SupportedPlayer = null;
                    supportLine[i].SupportSlot = 0;
                }
            }
            if (index == HeadIndex)
            {
                HeadIndex = -1;
            }
            else if (index < HeadIndex)
            {
                HeadIndex--;
            }
        }

        /// <summary>Puts the player in the support line, behind the line on that side of the head.</summary>
        public void AddSupportPlayerToEnd(Player player, int side)
        {
            if (!PrepareSupportPlayer(player))
            {
                return;
            }
            PasslinePlayer entry = new PasslinePlayer();
            entry.SetPlayer(player);
            entry.SupportSlot = side;
            supportLine.Add(entry);
            AssignSupportSlots();
        }

        /// <summary>Puts the player in the support line at index, taking the slots in order.</summary>
        public void InsertSupportPlayer(Player player, int index)
        {
            if (!PrepareSupportPlayer(player))
            {
                return;
            }
            PasslinePlayer entry = new PasslinePlayer();
            entry.SetPlayer(player);
            entry.SupportSlot = 0;
            supportLine.Insert(Mathf.Clamp(index, 0, supportLine.Count), entry);
            AssignSupportSlots();
        }

        private bool PrepareSupportPlayer(Player player)
        {
            if (player == HeadPlayer)
            {
                return false;
            }
            RemovePasslinePlayer(GetPasslinePlayerIndex(player));
            RemoveFromSupportLine(player);
            RemovePendingPlayer(player);
            return true;
        }

        public void RemoveSupportPlayer(int index)
        {
            if (index >= 0 && index < supportLine.Count)
            {
                supportLine.RemoveAt(index);
            }
        }

        private void RemoveFromSupportLine(Player player)
        {
            RemoveSupportPlayer(GetSupportPlayerIndex(player));
        }

        /// <summary>Empties the line; the support line stays.</summary>
        public void ResetPassline()
        {
            passline.Clear();
            HeadIndex = -1;
        }

        /// <summary>Empties the line, the support line and the players on their way.</summary>
        public void ResetAll()
        {
            ResetPassline();
            supportLine.Clear();
            pendingPlayers.Clear();
            supportSlots.Clear();
            ShouldAssessFirstSlots = false;
        }

        #endregion

        #region pending players

        public void AddPendingPlayer(Player player, int slot)
        {
            pendingPlayers.Add(new PendingPasslinePlayer { Player = player, Slot = slot });
        }

        public void RemovePendingPlayer(Player player)
        {
            pendingPlayers.RemoveAll(pending => pending.Player == player);
        }

        public PendingPasslinePlayer GetPendingPasslinePlayer(Player player)
        {
            return pendingPlayers.Find(pending => pending.Player == player);
        }

        public void GetPlayersPendingForSlot(int slot, ref List<PendingPasslinePlayer> players)
        {
            for (int i = 0; i < pendingPlayers.Count; i++)
            {
                if (pendingPlayers[i].Slot == slot)
                {
                    players.Add(pendingPlayers[i]);
                }
            }
        }

        /// <summary>
        /// Of two players heading for the same slot, the one whose ideal slot it is goes first;
        /// then a back before a forward; then the one who set off first.
        /// </summary>
        public bool DoesOtherPlayerHaveHigherPriority(Player player, Player other, int slot)
        {
            float distance;
            bool playerIdeal = GetIdealPasslineSlot(player, out distance) == slot;
            bool otherIdeal = GetIdealPasslineSlot(other, out distance) == slot;
            if (playerIdeal != otherIdeal)
            {
                return otherIdeal;
            }
            bool playerBack = player.Role > PlayerRole.ScrumHalf;
            bool otherBack = other.Role > PlayerRole.ScrumHalf;
            if (playerBack != otherBack)
            {
                return otherBack;
            }
            return pendingPlayers.FindIndex(pending => pending.Player == other) < pendingPlayers.FindIndex(pending => pending.Player == player);
        }

        #endregion

        #region slots

        /// <summary>
        /// How far from the head a back stands when he has his place: fly half first, then the
        /// centres, the wings and the full back; forwards after the backs.
        /// </summary>
        private static int GetSlotOrder(PlayerRole role)
        {
            switch (role)
            {
            case PlayerRole.FlyHalf:
                return 0;
            case PlayerRole.InsideCentre:
                return 1;
            case PlayerRole.OutsideCentre:
                return 2;
            case PlayerRole.LeftWing:
            case PlayerRole.RightWing:
                return 3;
            case PlayerRole.FullBack:
                return 4;
            default:
                return 5 + (int)role;
            }
        }

        /// <summary>
        /// The index to insert the player at for his place by role (see GetSlotOrder): the left
        /// wing on the left, the right wing on the right, anyone else on the side of the head he
        /// is on, outside those of the line on that side who come before him. distance is how far
        /// he is from that slot. -1 without a head or with that side full.
        /// </summary>
        public int GetIdealPasslineSlot(Player player, out float distance)
        {
            distance = float.MaxValue;
            if (Head == null)
            {
                return -1;
            }
            int side;
            if (player.Role == PlayerRole.LeftWing)
            {
                side = LeftSide;
            }
            else if (player.Role == PlayerRole.RightWing)
            {
                side = RightSide;
            }
            else
            {
                side = (player.Position.x - Head.Position.x) * team.TargetDirection < 0f ? LeftSide : RightSide;
            }
            int order = GetSlotOrder(player.Role);
            int inFront = 0;
            int onSide = 0;
            for (int i = HeadIndex + side; i >= 0 && i < passline.Count; i += side)
            {
                if (passline[i].Player == player)
                {
                    continue;
                }
                onSide++;
                if (GetSlotOrder(passline[i].Player.Role) <= order)
                {
                    inFront++;
                }
            }
            if (onSide >= PasslineTunables.NumberOfPredefinedSlots && !IsInPassline(player))
            {
                return -1;
            }
            int index = side == LeftSide ? HeadIndex - inFront : HeadIndex + 1 + inFront;
            distance = player.Position.DistXZ(GetTheoreticalSlotPosition(InsertIndexToSlot(index)));
            return index;
        }

        /// <summary>
        /// The insertion index whose slot is nearest the player, on a side that is not full;
        /// -1 without a head or with both sides full.
        /// </summary>
        public int GetClosestPasslineSlot(Player player, out float distance)
        {
            distance = float.MaxValue;
            if (Head == null)
            {
                return -1;
            }
            int best = -1;
            int left = HeadIndex;
            int right = passline.Count - HeadIndex - 1;
            for (int index = 0; index <= passline.Count; index++)
            {
                bool leftSlot = index <= HeadIndex;
                if ((leftSlot ? left : right) >= PasslineTunables.NumberOfPredefinedSlots)
                {
                    continue;
                }
                float slotDistance = player.Position.DistXZ(GetTheoreticalSlotPosition(InsertIndexToSlot(index)));
                if (slotDistance < distance)
                {
                    distance = slotDistance;
                    best = index;
                }
            }
            return best;
        }

        /// <summary>
        /// The slot (as a line index) a player inserted at index will stand in: left of the head
        /// the one below, right of it the same.
        /// </summary>
        private int InsertIndexToSlot(int index)
        {
            return index <= HeadIndex ? index - 1 : index;
        }

        /// <summary>Joins the player where he belongs: a back at his place, anyone else at the nearest slot.</summary>
        public void AddPlayerToBestSlot(Player player)
        {
            if (player == null || IsIncluded(player) || Head == null)
            {
                return;
            }
            float distance;
            int index = player.Role > PlayerRole.ScrumHalf ? GetIdealPasslineSlot(player, out distance) : -1;
            if (index < 0)
            {
                index = GetClosestPasslineSlot(player, out distance);
            }
            if (index >= 0)
            {
                InsertPasslinePlayer(player, index);
            }
        }

        /// <summary>Backs who could still join the line: available and in neither line.</summary>
        public int GetNumAvailableBacks()
        {
            int count = 0;
            for (int i = 0; i < team.Players.Length; i++)
            {
                Player player = team.Players[i];
                if (player != null && player.Role > PlayerRole.ScrumHalf && player.IsAvailable && !IsIncluded(player))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Where the slot at this line index stands: the head's position for the head, else the
        /// tactic's position for that many slots out on that side, the slots past the tactic's
        /// five carrying on at PassShortOpenOffset apart. Kept on the field.
        /// </summary>
        public Vector3 GetTheoreticalSlotPosition(int index)
        {
            if (Head == null)
            {
                return Vector3.zero;
            }
            Vector3 head = Head.Position;
            int offset = index - HeadIndex;
            if (offset == 0)
            {
                return head;
            }
            int side = offset < 0 ? LeftSide : RightSide;
            Vector2 slot = GetSlotOffset(Mathf.Abs(offset), side == OpenSide);
            Vector3 position = new Vector3(head.x + side * slot.x * team.TargetDirection, 0f, head.z + slot.y * team.TargetDirection);
            return ClampToField(position);
        }

        private Vector2 GetSlotOffset(int slotsOut, bool openSide)
        {
            Vector2 step = PasslineTunables.GetInstance().PassShortOpenOffset;
            TunablePosition[] slots = GetSlotTable(openSide);
            int known = slots != null ? Mathf.Min(slots.Length, slotsOut) : 0;
            if (known > 0 && slots[known - 1] != null)
            {
                TunablePosition last = slots[known - 1];
                return new Vector2(last.X, last.Z) + step * (slotsOut - known);
            }
            return step * slotsOut;
        }

        private TunablePosition[] GetSlotTable(bool openSide)
        {
            TacticPasslineTunables tactic = GetTacticTunables();
            if (tactic == null)
            {
                return null;
            }
            switch (phase)
            {
            case Referee.GameState.Ruck:
                return openSide ? tactic.RuckOpenSide : tactic.RuckBlindSide;
            case Referee.GameState.Scrum:
                return openSide ? tactic.ScrumOpenSide : tactic.ScrumBlindSide;
            case Referee.GameState.Maul:
                return openSide ? tactic.MaulOpenSide : tactic.MaulBlindSide;
            case Referee.GameState.Lineout:
            case Referee.GameState.QuickLineout:
                return openSide ? tactic.LineoutOpenSide : tactic.LineoutBlindSide;
            default:
                return openSide ? tactic.OpenPlayOpenSide : tactic.OpenPlayBlindSide;
            }
        }

        private TacticPasslineTunables GetTacticTunables()
        {
            return PasslineTunables.GetInstance().GetTacticTunables(team.OffenseTactic);
        }

        private static Vector3 ClampToField(Vector3 position)
        {
            position.x = Mathf.Clamp(position.x, -FieldMaxX, FieldMaxX);
            position.z = Mathf.Clamp(position.z, -FieldMaxZ, FieldMaxZ);
            return position;
        }

        /// <summary>Where the line wants the player at this index: his slot, with his own spread.</summary>
        public Vector3 GetPlayerPosition(int index)
        {
            return passline[index].Position;
        }

        public Vector3 GetSupportPlayerPosition(int index)
        {
            return supportLine[index].Position;
        }

        #endregion

        #region support slots

        /// <summary>
        /// The support slots: two behind the head and behind each first slot, one behind every
        /// other line player; each on the side of the head of the player it is behind.
        /// </summary>
        private void BuildSupportSlots()
        {
            supportSlots.Clear();
            TacticPasslineTunables tactic = GetTacticTunables();
            for (int i = 0; i < passline.Count; i++)
            {
                int offset = i - HeadIndex;
                int side = offset == 0 ? 0 : (offset < 0 ? LeftSide : RightSide);
                TunablePosition[] slots;
                if (offset == 0)
                {
                    slots = tactic != null ? GetSupportTable(tactic, 0) : null;
                    AddSupportSlots(i, LeftSide, slots, 0, 1);
                    AddSupportSlots(i, RightSide, slots, 1, 1);
                }
                else if (Mathf.Abs(offset) == 1)
                {
                    slots = tactic != null ? GetSupportTable(tactic, side == OpenSide ? 1 : 2) : null;
                    AddSupportSlots(i, side, slots, 0, side == OpenSide ? PasslineTunables.NumberOfFirstSlotOpenSupport : PasslineTunables.NumberOfFirstSlotBlindSupport);
                }
                else
                {
                    TunablePosition generic = tactic != null ? GetGenericSupport(tactic, side == OpenSide) : null;
                    slots = new TunablePosition[] { generic };
                    AddSupportSlots(i, side, slots, 0, PasslineTunables.NumberOfGenericSupport);
                }
            }
        }

        private void AddSupportSlots(int supportedIndex, int side, TunablePosition[] table, int first, int count)
        {
            for (int slot = first; slot < first + count; slot++)
            {
                TunablePosition offset = table != null && slot < table.Length ? table[slot] : null;
                supportSlots.Add(new SupportSlot { SupportedIndex = supportedIndex, Slot = slot, Side = side, Offset = offset });
            }
        }

        /// <summary>which: 0 behind the head, 1 behind the first open-side slot, 2 the first blind-side slot.</summary>
        private TunablePosition[] GetSupportTable(TacticPasslineTunables tactic, int which)
        {
            switch (phase)
            {
            case Referee.GameState.Ruck:
                return which == 0 ? tactic.RuckSupportHead : which == 1 ? tactic.RuckSupportFirstOpen : tactic.RuckSupportFirstBlind;
            case Referee.GameState.Maul:
                return which == 0 ? tactic.MaulSupportHead : which == 1 ? tactic.MaulSupportFirstOpen : tactic.MaulSupportFirstBlind;
            default:
                return which == 0 ? tactic.SupportHead : which == 1 ? tactic.SupportFirstOpen : tactic.SupportFirstBlind;
            }
        }

        private TunablePosition GetGenericSupport(TacticPasslineTunables tactic, bool openSide)
        {
            switch (phase)
            {
            case Referee.GameState.Ruck:
                return openSide ? tactic.RuckSupportGenericOpen : tactic.RuckSupportGenericBlind;
            case Referee.GameState.Maul:
                return openSide ? tactic.MaulSupportGenericOpen : tactic.MaulSupportGenericBlind;
            default:
                return openSide ? tactic.SupportGenericOpen : tactic.SupportGenericBlind;
            }
        }

        private bool IsSupportSlotTaken(SupportSlot slot)
        {
            for (int i = 0; i < supportLine.Count; i++)
            {
                PasslinePlayer support = supportLine[i];
                if (support.SupportedPlayer != null && passline.IndexOf(support.SupportedPlayer) == slot.SupportedIndex && support.SupportSlot == slot.Slot)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives each support player without a slot the free one nearest him, on the side he
        /// joined (SupportSlot holds the side until then) or on either side.
        /// </summary>
        private void AssignSupportSlots()
        {
            if (Head == null)
            {
                return;
            }
            BuildSupportSlots();
            for (int i = 0; i < supportLine.Count; i++)
            {
                PasslinePlayer support = supportLine[i];
                if (support.SupportedPlayer != null && passline.Contains(support.SupportedPlayer))
                {
                    continue;
                }
                int wantedSide = support.SupportedPlayer == null ? support.SupportSlot : 0;
                int best = -1;
                float bestDistance = float.MaxValue;
                for (int s = 0; s < supportSlots.Count; s++)
                {
                    SupportSlot slot = supportSlots[s];
                    if ((wantedSide != 0 && slot.Side != 0 && slot.Side != wantedSide) || IsSupportSlotTaken(slot))
                    {
                        continue;
                    }
                    float distance = support.Player.Position.DistXZ(GetSupportSlotPosition(slot));
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = s;
                    }
                }
                if (best >= 0)
                {
                    support.SupportedPlayer = passline[supportSlots[best].SupportedIndex];
                    support.SupportSlot = supportSlots[best].Slot;
                }
            }
        }

        private Vector3 GetSupportSlotPosition(SupportSlot slot)
        {
            Vector3 supported = passline[slot.SupportedIndex].Position;
            int side = slot.Side != 0 ? slot.Side : (slot.Slot == 0 ? LeftSide : RightSide);
            Vector2 offset = slot.Offset != null ? new Vector2(slot.Offset.X, slot.Offset.Z) : new Vector2(1f, -3f);
            return ClampToField(new Vector3(supported.x + side * offset.x * team.TargetDirection, 0f, supported.z + offset.y * team.TargetDirection));
        }

        public List<Vector3> GetAvailableSupportSlotPositions()
        {
            List<Vector3> positions = new List<Vector3>();
            if (Head == null)
            {
                return positions;
            }
            BuildSupportSlots();
            for (int s = 0; s < supportSlots.Count; s++)
            {
                if (!IsSupportSlotTaken(supportSlots[s]))
                {
                    positions.Add(GetSupportSlotPosition(supportSlots[s]));
                }
            }
            return positions;
        }

        #endregion

        #region passes

        /// <summary>
        /// The player a pass of this type reaches that way (None: to the open side): one out for
        /// short passes, two for long ones (a miss), three for a double miss. distCovered is the
        /// pass's length, set only when there is an option.
        /// </summary>
        public Player GetPassOption(PassCatchLogic.PassType passType, PassCatchLogic.PassDirection direction, ref float distCovered)
        {
            if (Head == null)
            {
                return null;
            }
            int side = direction == PassCatchLogic.PassDirection.Left ? LeftSide : direction == PassCatchLogic.PassDirection.Right ? RightSide : OpenSide;
            int index = HeadIndex + side * GetPassReach(passType);
            if (index < 0 || index >= passline.Count)
            {
                return null;
            }
            Player option = passline[index].Player;
            distCovered = Head.Position.DistXZ(option.Position);
            return option;
        }

        public Player GetPassOption(PassCatchLogic.PassType passType, PassCatchLogic.PassDirection direction)
        {
            float distCovered = 0f;
            return GetPassOption(passType, direction, ref distCovered);
        }

        private static int GetPassReach(PassCatchLogic.PassType passType)
        {
            switch (passType)
            {
            case PassCatchLogic.PassType.Long:
            case PassCatchLogic.PassType.RuckLong:
            case PassCatchLogic.PassType.ScrumLong:
            case PassCatchLogic.PassType.MaulLong:
                return 2;
            case PassCatchLogic.PassType.DoubleLong:
                return 3;
            default:
                return 1;
            }
        }

        #endregion

        #region update

        /// <summary>
        /// Each frame: the head's spot follows the head (in open play) and the line is laid out
        /// for the phase of play.
        /// </summary>
        public void Update()
        {
            if (Head != null && team.Referee.State == Referee.GameState.OpenPlay)
            {
                Head.Position = HeadPlayer.Position;
            }
            UpdatePassline(team.Referee.State);
        }

        /// <summary>
        /// Lays the line out for that phase of play from the head's spot: each player's slot with
        /// his spread, the support players behind theirs, and, when asked, empty first slots
        /// filled from the support line.
        /// </summary>
        public void UpdatePassline(Referee.GameState state)
        {
            phase = state;
            if (Head == null)
            {
                return;
            }
            UpdateOpenSide();
            if (ShouldAssessFirstSlots)
            {
                ShouldAssessFirstSlots = false;
                FillFirstSlotsFromSupport();
            }
            for (int i = 0; i < passline.Count; i++)
            {
                PasslinePlayer entry = passline[i];
                if (i == HeadIndex)
                {
                    continue;
                }
                int offset = i - HeadIndex;
                TunablePosition[] table = GetSlotTable((offset < 0 ? LeftSide : RightSide) == OpenSide);
                int slot = Mathf.Abs(offset) - 1;
                entry.ChooseVariance(table != null && slot < table.Length ? table[slot] : null);
                Vector3 position = GetTheoreticalSlotPosition(i);
                position.x += entry.XVariance;
                position.z += entry.ZVariance * team.TargetDirection;
                entry.Position = ClampToField(position);
            }
            AssignSupportSlots();
            Head.LeftSupportPlayer = null;
            Head.RightSupportPlayer = null;
            for (int i = 0; i < supportLine.Count; i++)
            {
                PasslinePlayer support = supportLine[i];
                int supportedIndex = support.SupportedPlayer != null ? passline.IndexOf(support.SupportedPlayer) : -1;
                if (supportedIndex < 0)
                {
                    support.Position = support.Player.Position;
                    continue;
                }
                SupportSlot slot = supportSlots.Find(s => s.SupportedIndex == supportedIndex && s.Slot == support.SupportSlot);
                support.Position = GetSupportSlotPosition(slot);
                if (supportedIndex == HeadIndex)
                {
                    if (support.SupportSlot == 0)
                    {
                        Head.LeftSupportPlayer = support.Player;
                    }
                    else
                    {
                        Head.RightSupportPlayer = support.Player;
                    }
                }
            }
        }

        /// <summary>
        /// The open side is away from the nearer touchline; as a step in index the attacking
        /// direction turns it round.
        /// </summary>
        private void UpdateOpenSide()
        {
            if (Head != null)
            {
                OpenSide = (Head.Position.x > 0f ? -1 : 1) * team.TargetDirection;
            }
        }

        /// <summary>
        /// After a pass from a set piece, the nearest support player within
        /// SupportPlayerTakeFirstSlotDistThreshold takes an empty first slot beside the head.
        /// </summary>
        private void FillFirstSlotsFromSupport()
        {
            float threshold = PasslineTunables.GetInstance().SupportPlayerTakeFirstSlotDistThreshold;
            for (int side = LeftSide; side <= RightSide; side += 2)
            {
                int neighbour = HeadIndex + side;
                if (neighbour >= 0 && neighbour < passline.Count)
                {
                    continue;
                }
                Vector3 slotPosition = GetTheoreticalSlotPosition(HeadIndex + side);
                Player nearest = null;
                float nearestDistance = threshold;
                for (int i = 0; i < supportLine.Count; i++)
                {
                    float distance = supportLine[i].Player.Position.DistXZ(slotPosition);
                    if (distance <= nearestDistance)
                    {
                        nearestDistance = distance;
                        nearest = supportLine[i].Player;
                    }
                }
                if (nearest != null)
                {
                    InsertPasslinePlayer(nearest, side < 0 ? HeadIndex : HeadIndex + 1);
                }
            }
        }

        /// <summary>
        /// A line or support player has fallen behind when he is more than FallenBehindDistance
        /// further back than his spot and more than FallenBehindAverageMultiplier times as far back
        /// as the others on average, while the head runs forward.
        /// </summary>
        public bool HasFallenBehind(Player player)
        {
            PasslinePlayer entry = GetPlayerInPasslineOrSupport(player);
            if (entry == null || entry == Head || HeadPlayer == null || HeadPlayer.MovementLogic.IsStopped)
            {
                return false;
            }
            PasslineTunables tunables = PasslineTunables.GetInstance();
            float behind = Behind(entry);
            if (behind <= tunables.FallenBehindDistance)
            {
                return false;
            }
            float total = 0f;
            int count = 0;
            for (int i = 0; i < passline.Count; i++)
            {
                if (i != HeadIndex && passline[i] != entry)
                {
                    total += Mathf.Max(Behind(passline[i]), 0f);
                    count++;
                }
            }
            return count == 0 || behind > tunables.FallenBehindAverageMultiplier * (total / count);
        }

        private float Behind(PasslinePlayer entry)
        {
            return (entry.Position.z - entry.Player.Position.z) * team.TargetDirection;
        }

        #endregion
    }
}
