/*
 * Builds and advances a knockout bracket as a binary tree of PlayoffNode games, rooted at the
 * final, with an optional bronze final linked to the root through PairedFinal.
 * PlayoffsDataManager, a scene singleton, owns one PlayoffsData. CreatePlayoffs builds the empty
 * tree. PopulateBrackets attaches each scheduled GameData to the next free node, deepest first.
 * UpdatePlayoffs, given a finished game's instance id, lets UpdateBracket copy winners, and for
 * the final's feeders losers too, into the next game's home or away slot. Two-leg ties keep a
 * second game in LegGameData with sides swapped, and are judged on aggregate. Every move is logged
 * in TeamMovement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby {

    /// <summary>
    /// Holds the tree and the leg count. The leg count set by CreatePlayoffs decides how winners
    /// are scored and whether LegGameData slots are filled when teams advance.
    /// </summary>
    public class PlayoffsData {

        /// <summary>
        /// The final. It is null until CreatePlayoffs runs and again after
        /// PlayoffsDataManager.ResetPlayoffs.
        /// </summary>
        public PlayoffNode RootNode;

        /// <summary>
        /// Tree height, ceil(log2 of the team count). It is also the round number of the final and
        /// of the bronze final.
        /// </summary>
        private int numberOfRounds;
        
        /// <summary>
        /// Next GameId to hand out. Ids go out in build order, starting at 0 for the final.
        /// </summary>
        private int currentId;

        private const int SIX_TEAMS_PLAYOFFS = 6;
        private const int SIX_TEAMS_TREE_DEPTH = 1;
        private const int TREE_LAST_DEPTH = 0;

        /// <summary>
        /// True only when exactly six teams enter. It changes both the tree shape in CreateBrackets
        /// and the advancement rules in UpdateBracket.
        /// </summary>
        public bool IsSixTeams;
        
        /// <summary>
        /// 1 for single games, 2 for two-leg ties. Any other value makes winner and loser fall back
        /// to the home and away team.
        /// </summary>
        private int playoffsLegs = 1;

        
        public PlayoffsData() {
            RootNode = null;
        }

        /// <summary>
        /// Append-only list of (winner, loser) UI entries written by RecordTeamMovement. Nothing in
        /// this class clears it.
        /// </summary>
        private List<KeyValuePair<TeamUIData, TeamUIData>> teamMovement = new List<KeyValuePair<TeamUIData, TeamUIData>>();
        public List<KeyValuePair<TeamUIData, TeamUIData>> TeamMovement {
            get { return teamMovement; }
        }

        
        /// <summary>
        /// Replaces RootNode with a new tree and restarts the id counter at 0.
        /// </summary>
        public void CreatePlayoffs(int numberOfTeams, int legs) {
            
            playoffsLegs = legs;

            if (numberOfTeams == SIX_TEAMS_PLAYOFFS) {
                IsSixTeams = true;
            } else {
                IsSixTeams = false;
            }

            // Example: 6 or 8 teams give 3 rounds and 16 give 4. Any count that is not a power of
            // two, other than 6, still gets the full tree for the next power: 5 teams build 7
            // nodes.
            numberOfRounds = (int)Math.Ceiling(Math.Log(numberOfTeams, 2));
            
            currentId = 0;
            
            // The final takes id 0 and the highest round. Rounds count down toward the leaves,
            // which are round 1.
            RootNode = new PlayoffNode(numberOfRounds, currentId++);

            CreateBrackets(RootNode, numberOfRounds - 1);

            // The bronze final shares the final's round. It takes the first id after the bracket,
            // 5 with six teams and 7 with eight. It is linked both ways, has no children and is
            // reached only through PairedFinal.
            if (SeasonDataManager.GetInstance().GetSeasonData().HasBronzeFinal) {
                RootNode.PairedFinal = new PlayoffNode(numberOfRounds, currentId++);
                RootNode.PairedFinal.PairedFinal = RootNode;
            }
            
        }

        /// <summary>
        /// Returns the node's human-control flag for the side asked for. Callers pass home as "this
        /// team was the node's home team", so the flag follows the team into its next slot.
        /// </summary>
        private bool IsUserControlledTeamNode(PlayoffNode node, bool home) {

            bool currentTeamUserControlled = false;
            
            if (home) {
                if (node.GameData.IsHomeTeamHumanControlled) {
                    currentTeamUserControlled = true;
                }
            } else {
                if (node.GameData.IsAwayTeamHumanControlled) {
                    currentTeamUserControlled = true;
                }
            }
            
            return currentTeamUserControlled;

        }

        /// <summary>
        /// Flattens the season's nested team UI lists and finds each team's entry by comparing
        /// mData with ==. Nothing is logged when the winner is null. A loser that is null or has no
        /// entry is logged as null, and so is a winner with no entry.
        /// </summary>
        private void RecordTeamMovement(TeamData winningTeam, TeamData losingTeam) {
            if (winningTeam != null) {
                List<TeamUIData> uiTeams = new List<TeamUIData>();
                SeasonDataManager.GetInstance().GetTeamUIList().ForEach(x => uiTeams.AddRange(x));
                TeamUIData winningTeamData = null, losingTeamData = null;
                if (winningTeam != null) {
                    winningTeamData = uiTeams.Find(x => x.mData == winningTeam);
                }
                if (losingTeam != null) {
                    losingTeamData = uiTeams.Find(x => x.mData == losingTeam);
                }
                teamMovement.Add(new KeyValuePair<TeamUIData, TeamUIData>(winningTeamData, losingTeamData));
            }
        }
        
        /// <summary>
        /// Moves the results of one finished node up a step. A node that is not complete gives null
        /// winner and loser, which would then be written into the next game. The final and the
        /// bronze final send their teams nowhere.
        /// </summary>
        public void UpdateBracket(PlayoffNode node) {

            if (node == null) {
                return;
            }

            if (!node.IsComplete) {
            }

            if (!IsSixTeams) {
                TeamData losingTeam = GetLosingTeam(node);
                TeamData winningTeam = GetWinningTeam(node);
                
                // home is true when the winner was this node's home team, so the winner keeps the
                // human-control flag it had here.
                bool currentTeamUserControlled = IsUserControlledTeamNode(node, winningTeam == node.GameData.HomeTeam);

                //children
                if (node.ParentNode != null) {
                    // A left child's winner takes the parent's home slot, and in two-leg ties the
                    // away slot of LegGameData. A right child's winner takes the opposite sides.
                    if (node.ParentNode.LeftChild == node) {

                        node.ParentNode.GameData.SetHomeTeam(winningTeam, currentTeamUserControlled);

                        // With a bronze final this node is a semifinal. Its loser enters the
                        // bronze final on the same side as its winner enters the final, and both
                        // teams are logged with no opponent, once per leg.
                        if (node.ParentNode.GameData.GameCondition == GameData.GameType.FINAL && SeasonDataManager.GetInstance().GetSeasonData().HasBronzeFinal) {//final, losers play bronze so need to switch it here
                            RecordTeamMovement(winningTeam, null);
                            RecordTeamMovement(losingTeam, null);
                            bool currentLosingTeamUserControlled = IsUserControlledTeamNode(node, losingTeam == node.GameData.HomeTeam);

                            if (node.ParentNode.PairedFinal != null) {
                                node.ParentNode.PairedFinal.GameData.SetHomeTeam(losingTeam, currentLosingTeamUserControlled);
                            } else {
                            }

                            // In the second game the sides swap, for both the final and the bronze
                            // final.
                            if (playoffsLegs == 2) {
                                node.ParentNode.LegGameData.SetAwayTeam(winningTeam, currentTeamUserControlled);
                                node.ParentNode.PairedFinal.LegGameData.SetAwayTeam(losingTeam, currentLosingTeamUserControlled);
                                RecordTeamMovement(winningTeam, null);
                                RecordTeamMovement(losingTeam, null);
                            }

                        } else {

                            // The parent is not the final, or there is no bronze final. Winner and
                            // loser are logged as a pair, and again when a second leg is filled.
                            RecordTeamMovement(winningTeam, losingTeam);
                            if (playoffsLegs == 2) {
                                node.ParentNode.LegGameData.SetAwayTeam(winningTeam, currentTeamUserControlled);
                                RecordTeamMovement(winningTeam, losingTeam);
                            }
                        }


                      
                    } else if (node.ParentNode.RightChild == node) {

                        // Mirror of the left-child branch, with home and away exchanged.
                        node.ParentNode.GameData.SetAwayTeam(winningTeam, currentTeamUserControlled);
                        

                        if (node.ParentNode.GameData.GameCondition == GameData.GameType.FINAL && SeasonDataManager.GetInstance().GetSeasonData().HasBronzeFinal) {//final, losers play bronze so need to switch it here
                            RecordTeamMovement(winningTeam, null);
                            RecordTeamMovement(losingTeam, null);
                            bool currentLosingTeamUserControlled = IsUserControlledTeamNode(node, losingTeam == node.GameData.HomeTeam);

                            if (node.ParentNode.PairedFinal != null) {
                                node.ParentNode.PairedFinal.GameData.SetAwayTeam(losingTeam, currentLosingTeamUserControlled);
                            } else {
                            }

                            if (playoffsLegs == 2) {
                                node.ParentNode.LegGameData.SetHomeTeam(winningTeam, currentTeamUserControlled);
                                node.ParentNode.PairedFinal.LegGameData.SetHomeTeam(losingTeam, currentLosingTeamUserControlled);
                                RecordTeamMovement(winningTeam, null);
                                RecordTeamMovement(losingTeam, null);
                            }

                        } else {
                            RecordTeamMovement(winningTeam, losingTeam);
                            if (playoffsLegs == 2) {
                                node.ParentNode.LegGameData.SetHomeTeam(winningTeam, currentTeamUserControlled);
                                RecordTeamMovement(winningTeam, losingTeam);
                            }
                        }


                        
                    }
                }

            } else  { //six teams
                // Six-team brackets route by GameId: 0 for the final, 1 and 2 for the semifinals,
                // and 3 and 4 for the first-round games under 1 and 2. The bronze final comes after.
                switch (node.GameId) {
                    // The final has no next game.
                    case 0:
                        break;
                    // Game 1's winner becomes the final's home team. When a bronze final exists,
                    // game 1's loser becomes its home team. Any second leg swaps the sides.
                    case 1://Semifinal child
                         TeamData losingTeam = GetLosingTeam(node);
                        TeamData winningTeam = GetWinningTeam(node); 

                         bool currentTeamUserControlled = IsUserControlledTeamNode(node, winningTeam == node.GameData.HomeTeam);
		               
                        RootNode.GameData.SetHomeTeam(winningTeam, currentTeamUserControlled);

                        RecordTeamMovement(winningTeam, losingTeam);
                        if (playoffsLegs == 2) {
                            RootNode.LegGameData.SetAwayTeam(winningTeam, currentTeamUserControlled);
                            RecordTeamMovement(winningTeam, losingTeam);
                        }
                        if (RootNode.PairedFinal != null) {
                            bool currentLosingTeamUserControlled = IsUserControlledTeamNode(node, losingTeam == node.GameData.HomeTeam);
                            RootNode.PairedFinal.GameData.SetHomeTeam(losingTeam, currentLosingTeamUserControlled);
                            if (playoffsLegs == 2) {
                                RootNode.PairedFinal.LegGameData.SetAwayTeam(losingTeam, currentLosingTeamUserControlled);
                            }
                        }
                        break;
                    // Same as case 1 on the away side. The variables are the ones declared in case
                    // 1, since all switch sections share one scope.
                    case 2://Semifinal child
                        losingTeam = GetLosingTeam(node);
                        winningTeam = GetWinningTeam(node);
                        
                        currentTeamUserControlled = IsUserControlledTeamNode(node, winningTeam == node.GameData.HomeTeam);
                        
                        RootNode.GameData.SetAwayTeam(winningTeam, currentTeamUserControlled);

                        RecordTeamMovement(winningTeam, losingTeam);
                        if (playoffsLegs == 2) {
                            RootNode.LegGameData.SetHomeTeam(winningTeam, currentTeamUserControlled);
                            RecordTeamMovement(winningTeam, losingTeam);
                        }
                        if (RootNode.PairedFinal != null) {
                            bool currentLosingTeamUserControlled = IsUserControlledTeamNode(node, losingTeam == node.GameData.HomeTeam);
                            RootNode.PairedFinal.GameData.SetAwayTeam(losingTeam, currentLosingTeamUserControlled);
                            if (playoffsLegs == 2) {
                                RootNode.PairedFinal.LegGameData.SetHomeTeam(losingTeam, currentLosingTeamUserControlled);
                            }
                        }
                        break;
                    // Round-1 games 3 and 4 feed games 1 and 2. Nothing moves until both are
                    // complete, so whichever finishes second places both winners.
                    case 3:
                    case 4:
                        PlayoffNode game1 = null;
                        PlayoffNode game2 = null;
                        PlayoffNode semifinal1 = null;
                        PlayoffNode semifinal2 = null;

                        PlayoffsDataManager playoffManager = PlayoffsDataManager.GetInstance();
                       
                        if (playoffManager != null) {
                            
                            // game1 and game2 hold ids 1 and 2, and semifinal1 and semifinal2 hold
                            // ids 3 and 4.
                            game1 = playoffManager.FindGameWithGameId(RootNode, 1);
                            game2 = playoffManager.FindGameWithGameId(RootNode, 2);
                            semifinal1 = playoffManager.FindGameWithGameId(RootNode, 3);
                            semifinal2 = playoffManager.FindGameWithGameId(RootNode, 4);
                            
                            if (semifinal1.GameData.Completed && semifinal2.GameData.Completed) {
                                TeamData losingTeamSemifinal1 = GetLosingTeam(semifinal1);
                                TeamData losingTeamSemifinal2 = GetLosingTeam(semifinal2);
                                TeamData winningTeamSemifinal1 = GetWinningTeam(semifinal1);
                                TeamData winningTeamSemifinal2 = GetWinningTeam(semifinal2);
                              

                                bool semifinal1UserControlledWinningTeam = IsUserControlledTeamNode(semifinal1, winningTeamSemifinal1 == semifinal1.GameData.HomeTeam);
                                bool semifinal2UserControlledWinningTeam = IsUserControlledTeamNode(semifinal2, winningTeamSemifinal2 == semifinal2.GameData.HomeTeam);

                                
                                // The pairing depends on game 3's winner. If it was game 3's home
                                // team, game 4's winner goes to game 1 and game 3's winner to game
                                // 2. Otherwise game 3's winner goes to game 1 and game 4's to game
                                // 2.
                                if (winningTeamSemifinal1 == semifinal1.GameData.HomeTeam) {

                                    // With one leg the arriving winners take the away slots, and
                                    // the home slots are not touched here. With two legs they host
                                    // GameData and are away in LegGameData, and each move is
                                    // logged once per leg.
                                    if (playoffsLegs == 1) {
                                        
                                        game1.GameData.SetAwayTeam(winningTeamSemifinal2, semifinal2UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal2, losingTeamSemifinal2);

                                        
                                        game2.GameData.SetAwayTeam(winningTeamSemifinal1, semifinal1UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal1, losingTeamSemifinal1);
                                    } else if (playoffsLegs == 2) {
                                        //first leg
                                        game1.GameData.SetHomeTeam(winningTeamSemifinal2, semifinal2UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal2, losingTeamSemifinal2);

                                        game2.GameData.SetHomeTeam(winningTeamSemifinal1, semifinal1UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal1, losingTeamSemifinal1);
                                        //second leg
                                        game1.LegGameData.SetAwayTeam(winningTeamSemifinal2, semifinal2UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal2, losingTeamSemifinal2);

                                        game2.LegGameData.SetAwayTeam(winningTeamSemifinal1, semifinal1UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal1, losingTeamSemifinal1);

                                    }
                                   
                                } else {
                                    
                                    
                                    // Same placement, with games 3 and 4 feeding games 1 and 2 in
                                    // order.
                                    if (playoffsLegs == 1) {

                                        game1.GameData.SetAwayTeam(winningTeamSemifinal1, semifinal1UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal1, losingTeamSemifinal1);

                                        
                                        game2.GameData.SetAwayTeam(winningTeamSemifinal2, semifinal2UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal2, losingTeamSemifinal2);
                                    } else if (playoffsLegs == 2) {
                                        //first leg
                                        game1.GameData.SetHomeTeam(winningTeamSemifinal1, semifinal1UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal1, losingTeamSemifinal1);

                                        game2.GameData.SetHomeTeam(winningTeamSemifinal2, semifinal2UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal2, losingTeamSemifinal2);

                                        //second leg
                                        game1.LegGameData.SetAwayTeam(winningTeamSemifinal1, semifinal1UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal1, losingTeamSemifinal1);

                                        game2.LegGameData.SetAwayTeam(winningTeamSemifinal2, semifinal2UserControlledWinningTeam);
                                        RecordTeamMovement(winningTeamSemifinal2, losingTeamSemifinal2);
                                    }
                                }
                        } else {
                        }
                    }

                        
                        break;
                   
                }
            } 

        }

        /// <summary>
        /// Returns null for a missing or incomplete node. With two legs it compares aggregates,
        /// adding the opposite side of LegGameData because sides swap. Example: games of 20-10 and
        /// 15-12 give home 20+12=32 against away 10+15=25, so GameData's home team wins. Level
        /// aggregates go to GameData's shootout scores.
        /// </summary>
        public TeamData GetWinningTeam(PlayoffNode node) {
            if (node == null) {
                return null;
            }

            if (!node.IsComplete) {
                return null;
            }
            
            TeamData winningTeam = null;

            int homeTeamMatchDetails = 0;

            if (playoffsLegs == 1) {
                winningTeam = node.GameData.GetWinningTeam();
            } else if (playoffsLegs == 2) {
                // A HomeScore of -1 leaves the result null and also blocks the home-team fallback
                // below.
                if (node.GameData.HomeScore == -1) {
                    homeTeamMatchDetails = 1;
                } else {
                    int homeTeamScores = node.GameData.HomeScore + node.LegGameData.AwayScore;
                    int awayTeamScores = node.GameData.AwayScore + node.LegGameData.HomeScore;

                    if (homeTeamScores > awayTeamScores) {
                        winningTeam = node.GameData.HomeTeam;
                    } else if (awayTeamScores > homeTeamScores) {
                        winningTeam = node.GameData.AwayTeam;
                    } else if (node.GameData.HomeShootoutScore > node.GameData.AwayShootoutScore) {
                        winningTeam = node.GameData.HomeTeam;
                    } else if (node.GameData.HomeShootoutScore < node.GameData.AwayShootoutScore) {
                        winningTeam = node.GameData.AwayTeam;
                    } 
                }
            }

            // When no winner has been found, the home team wins. This covers leg counts other than
            // 1 or 2, level aggregates with level shootouts, and a null from
            // GameData.GetWinningTeam. GetLosingTeam then falls back to the away team, so the two
            // stay consistent.
            if (winningTeam == null && homeTeamMatchDetails == 0) {
                winningTeam = node.GameData.HomeTeam;
            }
            
            return winningTeam;
            
        }
        
        /// <summary>
        /// Mirror of GetWinningTeam, with the same -1 rule, returning the other team of each
        /// comparison.
        /// </summary>
        private TeamData GetLosingTeam(PlayoffNode node) {

            if (node == null) {
                return null;
            }

            if (!node.IsComplete) {
                return null;
            }
            
            TeamData losingTeam = null;

            int homeTeamMatchDetails = 0;
            
            if (playoffsLegs == 1) {
                losingTeam = node.GameData.GetLosingTeam();
            } else if (playoffsLegs == 2) {
                if (node.GameData.HomeScore == -1) {
                    homeTeamMatchDetails = 1;
                } else {
                    int homeTeamScores = node.GameData.HomeScore + node.LegGameData.AwayScore;
                    int awayTeamScores = node.GameData.AwayScore + node.LegGameData.HomeScore;

                    if (homeTeamScores < awayTeamScores) {
                        losingTeam = node.GameData.HomeTeam;
                    } else if (awayTeamScores < homeTeamScores) {
                        losingTeam = node.GameData.AwayTeam;
                    } else if (node.GameData.HomeShootoutScore < node.GameData.AwayShootoutScore) {
                        losingTeam = node.GameData.HomeTeam;
                    } else if (node.GameData.HomeShootoutScore > node.GameData.AwayShootoutScore) {
                        losingTeam = node.GameData.AwayTeam;
                    } 
                }
            }

            if (losingTeam == null && homeTeamMatchDetails == 0) {
                losingTeam = node.GameData.AwayTeam;
            }
           
            return losingTeam;
        }

        
        
        /// <summary>
        /// Builds children depth-first, left subtree before right. Ids are given to both children
        /// of a node before either subtree is built. With six teams this yields ids 0 (round 3), 1
        /// and 2 (round 2), then 3 under 1 and 4 under 2 (round 1).
        /// </summary>
        private void CreateBrackets(PlayoffNode node, int roundNumber) {
            // Stops at round 0, so leaves are round 1. A missing right child reaches here as null
            // and is skipped.
            if (node != null && roundNumber > 0) {
                        
                node.LeftChild = new PlayoffNode(roundNumber, currentId++);
                node.LeftChild.ParentNode = node;

                // With six teams, each round-1 node gets only a left child. Games 1 and 2
                // therefore have one feeder each, ids 3 and 4.
                if (IsSixTeams && roundNumber == SIX_TEAMS_TREE_DEPTH) {
                    
                } else {
                    node.RightChild = new PlayoffNode(roundNumber, currentId++);
                    node.RightChild.ParentNode = node;
                }

                CreateBrackets(node.LeftChild, roundNumber - 1);
                CreateBrackets(node.RightChild, roundNumber - 1);
            }
        }

    }

    /// <summary>
    /// One game slot in the tree. GameData is the game the bracket scores against. LegGameData,
    /// used only with two legs, is the other game. PairedFinal links only the final and the bronze
    /// final.
    /// </summary>
    public class PlayoffNode {
       
        public int GameId;
        public int RoundNumber;
        
        private PlayoffNode leftChild;
        private PlayoffNode rightChild;
        private PlayoffNode pairedFinal;
        private PlayoffNode parent;
        private GameData gameData;
        private GameData legGameData;

        public PlayoffNode(int roundNumber, int id) {
            GameId = id;
		    RoundNumber = roundNumber;
        }
        
        /// <summary>
        /// Nodes more than 50 levels below the starting node are not cleared.
        /// </summary>
        private static int MAX_RECURSION_DEPTH = 50;
        /// <summary>
        /// Post-order walk that clears the game references of each node and of any paired final it
        /// meets. Links between nodes stay in place. The bronze final is cleared through the root's
        /// PairedFinal, since the walk follows only children.
        /// </summary>
        public static void CleanUpNodes(PlayoffNode node, int depth = 0) {
            if (depth > MAX_RECURSION_DEPTH) {
                return;
            }
            if (node != null) {
                CleanUpNodes(node.leftChild, depth + 1);
                CleanUpNodes(node.rightChild, depth + 1);
                
                if (node.pairedFinal != null) {
                    node.pairedFinal.gameData = null;
                    node.pairedFinal.legGameData = null;
                }
                node.gameData = null;
                node.legGameData = null;
            }
        }

        public GameData GameData {
            get { return gameData; }
            set { gameData = value; }
        }

        public GameData LegGameData {
            get { return legGameData; }
            set { legGameData = value; }
        }

        public PlayoffNode ParentNode {
            get { return parent; }
            set { parent = value; }
        }

        public PlayoffNode LeftChild {
            get { return leftChild; }
            set { leftChild = value; }
        }

        public PlayoffNode RightChild {
            get { return rightChild; }
            set { rightChild = value; }
        }

        public PlayoffNode PairedFinal {
            get { return pairedFinal; }
            set { pairedFinal = value; }
        }

        /// <summary>
        /// A node is complete only if it has GameData marked Completed and, when LegGameData
        /// exists, that is Completed too.
        /// </summary>
        public bool IsComplete {
            get {
                if (this.GameData == null) {
                    return false;
                }

                bool complete = this.GameData.Completed;

                if (LegGameData != null) {
                    complete = complete && LegGameData.Completed;
                }

                return complete;
            }
        }

        public override string ToString() {
            return string.Format("{0} Round {1}  Completed: {2} ", GameId, RoundNumber, IsComplete);
        }
    }

    /// <summary>
    /// MonoBehaviour that owns the scene's single PlayoffsData and is reachable through GetInstance
    /// while it is alive.
    /// </summary>
    public class PlayoffsDataManager : MonoBehaviour {

        private PlayoffsData playoffData;

        private int playoffsLegs = 1;
        
        private static PlayoffsDataManager instance = null;
        
        /// <summary>
        /// The most recently awakened instance replaces any earlier one as the singleton.
        /// </summary>
        private void Awake() {
            if (instance != null) {
                        
            }
            instance = this;

            playoffData = new PlayoffsData();
        }

        /// <summary>
        /// After destruction, GetInstance returns null and the tree is dropped with its
        /// PlayoffsData.
        /// </summary>
        void OnDestroy()
        {
        instance = null;
        playoffData = null;
        }



        
        /// <summary>
        /// Null before Awake and after OnDestroy. PlayoffsData.UpdateBracket checks for this.
        /// </summary>
        public static PlayoffsDataManager GetInstance() {
            return instance;
        }

        /// <summary>
        /// The leg count is stored here as well as in PlayoffsData, and PopulateBrackets reads this
        /// copy.
        /// </summary>
        public void CreatePlayoffs(int size, int legs) {
            
            playoffsLegs = legs;

            playoffData.CreatePlayoffs(size, playoffsLegs);
        }

        public List<KeyValuePair<TeamUIData, TeamUIData>> GetPlayoffMovementData() {
            return playoffData.TeamMovement;
        }

        /// <summary>
        /// Only LastLeg entries are placed, each on the deepest free node, so games must come round
        /// by round from round 1 up. With two legs, the entry just before each LastLeg entry
        /// becomes its LegGameData. With eight teams, successive entries land on ids 3, 4, 5, 6, 1,
        /// 2 and 0.
        /// </summary>
        public void PopulateBrackets(List<GameData> gameDataList) {

            for (int gameDataIndex = 0; gameDataIndex < gameDataList.Count; gameDataIndex++) {

                if (gameDataList[gameDataIndex].LastLeg) {
                    PlayoffNode playBracket = null;

                    int depth = 0;

                    playBracket = GetNextUnusedBracket(playoffData.RootNode, ref depth);


                    // Once the bracket is full, the search returns the root again, so the bronze
                    // final is recognised by its GameCondition and sent to PairedFinal.
                    if (playBracket == playoffData.RootNode &&
                            gameDataList[gameDataIndex].GameCondition == GameData.GameType.BRONZE_FINAL) {
                        playBracket = playBracket.PairedFinal;
                    }

                    playBracket.GameData = gameDataList[gameDataIndex];

                    if (playoffsLegs == 2) {
                        playBracket.LegGameData = gameDataList[gameDataIndex - 1];
                    }
                }

            }

        }

        /// <summary>
        /// Returns -1 when the game is not in the tree.
        /// </summary>
        public int GetRoundForGame(GameData gameData) {
            int round = -1;

            PlayoffNode node = FindGameWithInstanceId(playoffData.RootNode, gameData.InstanceID);

            if (node != null) {
                round = node.RoundNumber;

            }

            return round;

        }

        /// <summary>
        /// Both round limits are inclusive: 1 and 1 gives only round 1.
        /// </summary>
        public List<GameData> GetGamesListForRound(int roundFrom, int roundTo) {

            List<GameData> gamesList = new List<GameData>();

            PopulateMatchList(ref gamesList, playoffData.RootNode, roundFrom, roundTo);



            return gamesList;
        }

        /// <summary>
        /// Pre-order walk. For each node it adds the node's game, then for the final its bronze
        /// game and bronze second leg, then the node's own second leg, then the left and right
        /// subtrees. Games need both teams set, except the bronze games, which are added whenever
        /// the final qualifies.
        /// </summary>
        private void PopulateMatchList(ref List<GameData> gamesList, PlayoffNode node, int roundFrom, int roundTo) {

            if (node != null) {

                if (node.GameData != null 
                        && node.GameData.AwayTeam != null 
                        && node.GameData.HomeTeam != null 
                        && (node.RoundNumber >= roundFrom && node.RoundNumber <= roundTo)) {
                    gamesList.Add(node.GameData);
                    if (node.GameData.GameCondition == GameData.GameType.FINAL
                        && node.PairedFinal != null) {
                        gamesList.Add(node.PairedFinal.GameData);
                        if (node.PairedFinal.LegGameData != null) {
                            gamesList.Add(node.PairedFinal.LegGameData);
                        }
                    }

                    if (node.LegGameData != null 
                            && node.LegGameData.AwayTeam != null 
                            && node.LegGameData.HomeTeam != null) {
                        gamesList.Add(node.LegGameData);
                    }

                 }

                if (node.LeftChild != null) {
                    PopulateMatchList(ref gamesList, node.LeftChild, roundFrom, roundTo);

                }

                if (node.RightChild != null) {
                    PopulateMatchList(ref gamesList, node.RightChild, roundFrom, roundTo);
                }

            }
        }

        /// <summary>
        /// Returns the LegGameData of the node holding data as either of its games, so passing a
        /// leg returns that same leg. Returns null when data is null or not found.
        /// </summary>
        public GameData GetLegGameDataForGame(GameData data) {
            GameData legGame = null; 
            if (data != null) {
                PlayoffNode node = FindGameWithInstanceId(playoffData.RootNode, data.InstanceID);

                if (node != null) {
                    legGame = node.LegGameData;
                }


            }


            return legGame;

        }
        

        /// <summary>
        /// Drops only the tree. The PlayoffsData object, its leg count and its logged team
        /// movements are kept.
        /// </summary>
        public void ResetPlayoffs() {
            PlayoffNode.CleanUpNodes(playoffData.RootNode);
            playoffData.RootNode = null;
        }

        /// <summary>
        /// The id may name either leg. Nothing moves until every game of that node is complete.
        /// </summary>
        public void UpdatePlayoffs(int gameInstanceId) {
            PlayoffNode node = FindGameWithInstanceId(playoffData.RootNode, gameInstanceId);

            if (node == null) {
                
            }

            if (node != null && node.IsComplete) {
                playoffData.UpdateBracket(node);
            }
        }

        /// <summary>
        /// Null until the final is complete.
        /// </summary>
        public TeamData GetPlayoffsWinningTeam() {
            if (playoffData == null) {
                return null;
            }

            return playoffData.GetWinningTeam(playoffData.RootNode);
        }


        /// <summary>
        /// A node qualifies when it is a leaf or all its existing children have GameData. Otherwise
        /// the search enters only children without GameData, counting depth from the first call,
        /// and the deeper candidate wins, with ties going left. The node's own GameData is not
        /// checked, so a full tree keeps returning the root.
        /// </summary>
        private PlayoffNode GetNextUnusedBracket(PlayoffNode node, ref int depth) {
            depth++;

            PlayoffNode foundNode = null;
            PlayoffNode leftChildFoundNode = null;
            PlayoffNode rightChildFoundNode = null;

            int leftChildDepth = depth;
            int rightChildDepth = depth;

            // Assumes a left child exists whenever a right child does, as CreateBrackets builds
            // the tree.
            if (node.LeftChild == null && node.RightChild == null || (node.LeftChild.GameData != null && (node.RightChild == null || node.RightChild.GameData != null))) {
                foundNode = node;
            }

            if (foundNode == null && node.LeftChild != null && node.LeftChild.GameData == null) {
                leftChildFoundNode = GetNextUnusedBracket(node.LeftChild, ref leftChildDepth);
            }

            if (foundNode == null && node.RightChild != null && node.RightChild.GameData == null) {
                rightChildFoundNode = GetNextUnusedBracket(node.RightChild, ref rightChildDepth);
            }

            // Both child searches start at the same depth. A child that was not searched keeps
            // that depth, so a candidate found in the other subtree is deeper and wins.
            if (foundNode == null && leftChildDepth >= rightChildDepth && leftChildFoundNode != null) {
                foundNode = leftChildFoundNode;
                depth = leftChildDepth;
            } else if (foundNode == null && leftChildDepth < rightChildDepth && rightChildFoundNode != null) {
                foundNode = rightChildFoundNode;
                depth = rightChildDepth;
            }

            return foundNode;
        }

        /// <summary>
        /// A node matches only if it holds a game, and the walk enters only children with GameData.
        /// Ids in unpopulated branches are not found, and the bronze final is never visited.
        /// </summary>
        public PlayoffNode FindGameWithGameId(PlayoffNode node, int gameId) {
            PlayoffNode foundNode = null;

            if (node != null && ((node.GameData != null && node.GameId == gameId) || (node.LegGameData != null && node.GameId == gameId))) {
                foundNode = node;
            }

            if (foundNode == null && node.LeftChild != null && node.LeftChild.GameData != null) {
                foundNode = FindGameWithGameId(node.LeftChild, gameId);
            }

            if (foundNode == null && node.RightChild != null && node.RightChild.GameData != null) {
                foundNode = FindGameWithGameId(node.RightChild, gameId);
            }
            return foundNode;
        }

        /// <summary>
        /// Same walk as FindGameWithGameId, but it matches either game's InstanceID and also checks
        /// each visited node's PairedFinal. That is how the bronze final is found.
        /// </summary>
        public PlayoffNode FindGameWithInstanceId(PlayoffNode node, int matchInstanceId) {

            PlayoffNode foundNode = null;
            if (node == null) {
                return null;
            }

            if (CheckNodeForMatchInstance(node, matchInstanceId)) {
                foundNode = node;
            } else if (node.PairedFinal != null && CheckNodeForMatchInstance(node.PairedFinal, matchInstanceId)) {
                foundNode = node.PairedFinal;
            }

            if (foundNode == null && node.LeftChild != null && node.LeftChild.GameData != null) {
                foundNode = FindGameWithInstanceId(node.LeftChild, matchInstanceId);
            }

            if (foundNode == null && node.RightChild != null && node.RightChild.GameData != null) {
                foundNode = FindGameWithInstanceId(node.RightChild, matchInstanceId);
            }
            return foundNode;
        }

        private bool CheckNodeForMatchInstance(PlayoffNode node, int matchInstanceId) {
            return ((node.GameData != null && node.GameData.InstanceID == matchInstanceId) ||
                (node.LegGameData != null && node.LegGameData.InstanceID == matchInstanceId));
        }

    }
}
