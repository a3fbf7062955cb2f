namespace batcher
{
    /// <summary>
    /// Every task reports its progress and its done marker through this callback.
    /// </summary>
    public delegate void LogCallBack(LogInfo li);
}
