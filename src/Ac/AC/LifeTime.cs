namespace AC
{
    /// <summary>
    /// Lifetime of an exported service: a new instance each time, or one shared instance.
    /// </summary>
    public enum LifeTime
    {
        Transient = 0,
        Single = 1
    }
}
