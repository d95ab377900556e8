namespace VellaLix.Module.DataCenter
{
    /// <summary>The client's local store.</summary>
    public interface IDatabaseMgr
    {
    }
}
