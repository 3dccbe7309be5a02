using System.Collections.Generic;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// A custom cup settings row: a settings button cycling through CustomCupSettingsData values,
    /// for one of the custom cup's settings.
    /// </summary>
    public class CustomCupSettingsButton : MatchSettingsButton
    {
        public new CustomCupSettingsViewController.CompetitionSettings settingsType;

        private readonly List<CustomCupSettingsData> values = new List<CustomCupSettingsData>();

        public new CustomCupSettingsViewController.CompetitionSettings SettingsType
        {
            get { return settingsType; }
            set { settingsType = value; }
        }

        public void AddString(CustomCupSettingsData data)
        {
            values.Add(data);
            base.AddString(data);
        }

        public new void ClearStringList()
        {
            values.Clear();
            base.ClearStringList();
        }

        /// <summary>
        /// The value shown, or null when the list is empty.
        /// </summary>
        public CustomCupSettingsData GetCurrentData()
        {
            if (CurrentIndex >= 0 && CurrentIndex < values.Count)
            {
                return values[CurrentIndex];
            }
            return null;
        }
    }
}
