namespace batcher
{
    /// <summary>
    /// The copy or zip step that EmailTask runs first and whose Target it then attaches.
    /// </summary>
    public interface TaskResizeInterface
    {
        void beginTask();
        string Target { get; }
        bool IsSubTask { get; set; }
        LogCallBack LogCB { get; }
    }
}
