namespace BackendLibrary.Backend.ModelFolder
{
    /// <summary>
    /// Polite is the first member, so it is the default (0) value.
    /// </summary>
    public enum UpdateType
    {
        Polite,
        Force
    }
}
