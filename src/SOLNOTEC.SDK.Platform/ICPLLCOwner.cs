namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// What owns a driver's configuration and its devices; a platform is one.
    /// </summary>
    public interface ICPLLCOwner
    {
    }
}
