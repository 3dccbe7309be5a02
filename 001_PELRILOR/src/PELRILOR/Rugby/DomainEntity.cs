namespace PELRILOR.Rugby
{
    /// <summary>
    /// Base of the records stored as rows of a game database table: id is the row's id column.
    /// </summary>
    public abstract class DomainEntity
    {
        public int id;
    }
}
