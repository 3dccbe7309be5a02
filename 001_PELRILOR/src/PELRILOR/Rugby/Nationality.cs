namespace PELRILOR.Rugby
{
    /// <summary>
    /// A row of the nationalities table; the ids follow SquadManagementHelper.PlayerNationality.
    /// </summary>
    public class Nationality
    {
        public int id;
        public string name;
    }
}
