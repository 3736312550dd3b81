namespace Obderen.Contracts.Consts
{
    /// <summary>
    /// The database engine a connection manager talks to.
    /// </summary>
    public enum DBProviderType
    {
        SqlCE,
        MSSQLServer
    }
}
