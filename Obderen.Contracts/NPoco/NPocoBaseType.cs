using NPoco;

namespace Obderen.Contracts.NPoco
{
    /// <summary>
    /// Base of the table classes. Callers set IsNewNP and IsDirtyNP so the SaveList methods know
    /// what to insert and what to update; NPoco neither reads nor writes them.
    /// </summary>
    public abstract class NPocoBaseType
    {
        [Ignore]
        public bool IsNewNP { get; set; }

        [Ignore]
        public bool IsDirtyNP { get; set; }
    }
}
