namespace batcher
{
    /// <summary>
    /// The lowercased name picks the icon under /images/icons/uploads/.
    /// </summary>
    public enum UploadType
    {
        Facebook,
        FlickR,
        Twitter
    }
}
