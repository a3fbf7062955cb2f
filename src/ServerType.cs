namespace batcher
{
    /// <summary>
    /// The names double as resource keys for their labels.
    /// </summary>
    public enum ServerType
    {
        Gmail,
        Yahoo,
        Hotmail,
        CustomEmail
    }
}
