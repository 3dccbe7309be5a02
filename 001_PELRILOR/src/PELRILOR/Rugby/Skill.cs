namespace PELRILOR.Rugby
{
    /// <summary>
    /// A row of the player_skills table. Id 0 is "no skill"; ids 1 to 13 follow
    /// PlayerData.PlayerSkill.
    /// </summary>
    public class Skill
    {
        public int skillId;
        public string name;
    }
}
