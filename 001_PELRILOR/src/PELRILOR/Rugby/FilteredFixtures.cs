/*
 * Turns one GameData fixture into display strings for a fixture list. The constructor copies a
 * localized month, the day, both scores and both team names and asset names, and the Date and
 * Result properties join them for display. A score of -1 becomes an empty string, and a missing
 * team reads "BYE" in a season game and "TBD" otherwise.
 */
namespace PELRILOR.Rugby {
    public class FilteredFixtures {
        public string month;
        public int day;
        public string team1;
        public string score1;
        public string score2;
        public string team2;

        public string team1AssetName;
        public string team2AssetName;

        public FilteredFixtures( GameData gameData ) {
            month = ConvertMonth( gameData.Date.Month );
            day = gameData.Date.Day;
            // -1 marks a score not yet recorded, so it shows as blank rather than "-1".
            if( gameData.HomeScore != -1 ) {
                score1 = gameData.HomeScore.ToString();
            }
            else {
                score1 = string.Empty;
            }

            if( gameData.AwayScore != -1 ) {
                score2 = gameData.AwayScore.ToString();
            }
            else {
                score2 = string.Empty;
            }

            if( gameData.HomeTeam != null ) {
                team1 = gameData.HomeTeam.GetTeamName();
                team1AssetName = gameData.HomeTeam.AssetName;

            }
            else if( gameData.IsSeasonGame() ) {
                team1 = "BYE";
                team1AssetName = string.Empty;
            }
            else {
                team1 = "TBD";
                team1AssetName = string.Empty;
            }

            if( gameData.AwayTeam != null ) {
                team2 = gameData.AwayTeam.GetTeamName();
                team2AssetName = gameData.AwayTeam.AssetName;
            }
            else if( gameData.IsSeasonGame() ) {
                team2 = "BYE";
                team2AssetName = string.Empty;
            }
            else {
                team2 = "TBD";
                team2AssetName = string.Empty;
            }
        }

        public string Date {
            get {
                return day.ToString() + " " + month.ToString();
            }
        }
        public string Result {
            get {
                // Only score1 is checked, so a fixture with a blank home score renders as " - "
                // whatever score2 holds.
                if( score1 != string.Empty ) {
                    return score1 + " - " + score2;
                }
                return " - ";
            }
        }

        public static string ConvertMonth( int month ) {
            // Month is 1-based: month 3 reads index 2, the key "STR_MAR", which is then localized;
            // a value outside 1 to 12 throws IndexOutOfRangeException.
            string[] _months = { "STR_JAN", "STR_FEB", "STR_MAR", "STR_APR", "STR_MAY", "STR_JUN", "STR_JUL", "STR_AUG", "STR_SEP", "STR_OCT", "STR_NOV", "STR_DEC" };
            return LocalizedTextObject.GetLocalizedText( _months[month - 1] );

        }
    }
}
