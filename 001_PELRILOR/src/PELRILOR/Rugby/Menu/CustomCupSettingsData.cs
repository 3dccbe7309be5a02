namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// One value a custom cup setting offers: the number the setting takes and the text shown for it.
    /// </summary>
    public class CustomCupSettingsData : MatchSettingsButtonString
    {
        public CustomCupSettingsData()
        {
        }

        public CustomCupSettingsData(int enumID, string localizationID)
        {
            EnumID = enumID;
            LocalizationID = localizationID;
        }
    }
}
