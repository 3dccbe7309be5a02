/*
 * Keeps one shared record of what the local player is doing (main menu, a match or practice) and
 * publishes it as Steam rich-presence "status" text. Game events registered in AddEventListeners
 * call SetPresence, which stores the state and, when a user is signed in and Steam is running,
 * builds localized text through EnumToStringPS. For a match, that text takes the team
 * abbreviations and scores from the current RugbyGame's referee. CreateInstance must run before
 * GetInstance returns anything, and AddEventListeners before any event has an effect;
 * RemoveEventListener undoes those registrations.
 */
using PELRILOR.Rugby.Gameplay;
using System.Collections.Generic;
using UnityEngine;
using ManagedSteam;

namespace PELRILOR.Rugby 
{
    public class PlayerPresence
    {
        private const float PRESENCE_UPDATE_RATE = 10.0f;           // Refresh rate in seconds

        /// <summary>
        /// Each value maps to its own localized presence text in EnumToStringPS.
        /// </summary>
        public enum PresenceString{
            MainMenu,
            PlayingGame,
            InPractice
        };

        /// <summary>
        /// Holds the last state passed to SetPresence, even when nothing was sent to Steam.
        /// </summary>
        public PresenceString CurrentPresence
        {
            get { return currentpresence; }
        }

        private float presenceUpdateDelta = 0.0f;
        private PresenceString currentpresence;

        /// <summary>
        /// Only CreateInstance builds the object, and it starts in MainMenu.
        /// </summary>
        private PlayerPresence() 
        {
            currentpresence = PlayerPresence.PresenceString.MainMenu;
        }

        private static PlayerPresence instance = null;

        /// <summary>
        /// Returns null before CreateInstance and after DestroyInstance.
        /// </summary>
        public static PlayerPresence GetInstance()
        {
            return PlayerPresence.instance;
        }

        /// <summary>
        /// A second call keeps the existing instance, so its state is not reset.
        /// </summary>
        public static void CreateInstance()
        {	
	        if(PlayerPresence.instance == null)
            {
		        PlayerPresence.instance = new PlayerPresence();
	        }
        }

        /// <summary>
        /// Only clears the static reference; event registrations are removed separately by
        /// RemoveEventListener.
        /// </summary>
        public static void DestroyInstance()
        {	
	        if(PlayerPresence.instance != null)
            {
		        PlayerPresence.instance = null;
	        }
        }

        public void AddEventListeners()
        {
            GameEventManager.Instance.AddEventListener<GameEvents.MatchStarted>( OnMatchStarted );

            GameEventManager.Instance.AddEventListener<GameEvents.MainMenuEntered>( OnMainMenuEntered );

            GameEventManager.Instance.AddEventListener<GameEvents.ControllerAssignmentChanged>( OnControllerAssignmentChange );

            GameEventManager.Instance.AddEventListener<GameEvents.ScoreChange>( OnScoreChange );

            GameEventManager.Instance.AddEventListener<PELRILOR.SystemEvents.AccountSignedIn>( OnUserSignedIn );
        }

        public void RemoveEventListener()
        {
            // When the event manager no longer exists, the whole removal is skipped and Instance
            // is not touched.
            if( PELRILOR.GameEventManager.Exists() ) 
            {
                GameEventManager.Instance.RemoveEventListener<GameEvents.MatchStarted>( OnMatchStarted );

                GameEventManager.Instance.RemoveEventListener<GameEvents.MainMenuEntered>(OnMainMenuEntered);

                GameEventManager.Instance.RemoveEventListener<GameEvents.ControllerAssignmentChanged>( OnControllerAssignmentChange );

                GameEventManager.Instance.RemoveEventListener<GameEvents.ScoreChange>( OnScoreChange );

                GameEventManager.Instance.RemoveEventListener<PELRILOR.SystemEvents.AccountSignedIn>( OnUserSignedIn );
            }

        }

        /// <summary>
        /// Fills the ref arguments with the localized match-type name and each side's abbreviation
        /// and score. A missing game, referee, team or team data leaves that side at an empty
        /// string and 0. Each side is checked on its own, so one team can be filled while the other
        /// keeps the defaults.
        /// </summary>
        private void GetMatchInfoStrings( 
            ref string matchType,
            ref string homeTeam, 
            ref string awayTeam, 
            ref int homeScore, 
            ref int awayScore)
        {
            string gametypeKey = FrontEndDataManager.GetGameModeLocalizationKey(false);
            matchType = LocalizedTextObject.GetLocalizedText(gametypeKey);

            homeTeam = string.Empty;
            awayTeam = string.Empty;
            homeScore = 0;
            awayScore = 0;
            RugbyGame rugbyGame = RugbyGame.GetInstance();
            if( rugbyGame != null )
            {
                Referee referee = rugbyGame.Referee;
                if( referee != null )
                {
                    if( referee.AwayTeam != null && referee.AwayTeam.Data != null )
                    {
                        awayTeam = referee.AwayTeam.Data.GetTeamNameAbbreviation();
                        awayScore = referee.AwayTeamScore;
                    }
                    if( referee.HomeTeam != null && referee.HomeTeam.Data != null )
                    {
                        homeTeam = referee.HomeTeam.Data.GetTeamNameAbbreviation();
                        homeScore = referee.HomeTeamScore;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a presence state into the display text sent to Steam.
        /// </summary>
        private string EnumToStringPS(PresenceString presenceenum)
        {
            if( presenceenum == PresenceString.MainMenu )
            {
                return LocalizedTextObject.GetLocalizedText("PRESENCE_MAINMENU");
            }
            if( presenceenum == PresenceString.PlayingGame )
            {
                string matchType = string.Empty; 
                string homeTeam = string.Empty;
                string awayTeam = string.Empty;
                int homeScore = 0;
                int awayScore = 0;

                GetMatchInfoStrings( ref matchType, ref homeTeam, ref awayTeam, ref homeScore, ref awayScore );

                // The order of the list is away name, away score, home name, home score, and the
                // localized template's placeholders take them in that order. For example, away
                // "ABC" on 7 and home "XYZ" on 12 give ["ABC", "7", "XYZ", "12"].
                List<string> replacements = new List<string>();
                replacements.Add( awayTeam );
                replacements.Add( awayScore.ToString() );
                replacements.Add( homeTeam );
                replacements.Add( homeScore.ToString() );
                return LocalizedTextObject.GetLocalizedText( "PRESENCE_PLAYING_GAME", replacements );
            }
            if( presenceenum == PresenceString.InPractice )
            {
                return LocalizedTextObject.GetLocalizedText( "STR_PRACTICE" );
            }
            
            // Any value not handled above falls back to the enum's own name.
            return presenceenum.ToString();
        }

        /// <summary>
        /// Stores the state before any check, so the state is kept even when nothing can be
        /// published yet. OnUserSignedIn sends it again later.
        /// </summary>
        public void SetPresence(PresenceString presence)
        {
            currentpresence = presence;
            if( UserManager.GetInstance() == null )
            {	// validity check for designer usage
                return;
            }

            // Publishing needs at least one signed-in user and a live Steam instance; otherwise
            // the call just records the state.
            if (UserManager.GetInstance().GetNumUsersSignedIn() > 0)
            {
                if (ManagedSteam.Steam.Instance != null)
                {
                    ManagedSteam.Steam.Instance.Friends.SetRichPresence("status", EnumToStringPS(currentpresence));
                }
            }
        }

        /// <summary>
        /// A practice match and a normal match produce different presence text.
        /// </summary>
        private void OnMatchStarted( GameEvents.MatchStarted e )
        {
            if( e.IsPractice )
            {
                SetPresence( PresenceString.InPractice );
            }
            else
            {
                SetPresence( PresenceString.PlayingGame );
            }
		}

        private void OnMainMenuEntered(GameEvents.MainMenuEntered e)
        {
            SetPresence(PresenceString.MainMenu);
        }

        private void OnControllerAssignmentChange(GameEvents.ControllerAssignmentChanged eventData) 
        {
        }

        /// <summary>
        /// Sends PlayingGame again on every score change past 0-0, so the text is rebuilt with the
        /// new scores from the referee.
        /// </summary>
        private void OnScoreChange( GameEvents.ScoreChange e )
        {
            if( e.HomeScore == 0 && e.AwayScore == 0 )
            {   // 0-0 so refs are probably running to blow the whistle to start the match, so don't set a score
                return;
            }
            SetPresence( PresenceString.PlayingGame );
        }

        /// <summary>
        /// Publishes the state that was stored while no user was signed in.
        /// </summary>
        private void OnUserSignedIn(SystemEvents.AccountSignedIn param)
        {
            SetPresence( currentpresence );
        }

        // methods that deal with whether or not a log statement is logged
        [System.Diagnostics.Conditional("DEBUGBUILD")]
        private void Log( string logMessage )
        {
        }
        
        // if not DEBUGACHIEVEMENTS defined, calls to this method are left out of the executable
        [System.Diagnostics.Conditional( "DEBUGACHIEVEMENTS" )]
        private void PresenceLog( string message )
        {
            Log( message );
        }
    }
}
