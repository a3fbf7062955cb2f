namespace batcher
{
    /// <summary>
    /// Optional for a control shown through PopupUtil.ShowDialog.
    /// </summary>
    public interface PopupInterface
    {
        /// <summary>
        /// Called before every showing, so a control shown again can reset itself.
        /// </summary>
        void OnPreShow();

        /// <summary>
        /// Whether Escape may close the popup with false.
        /// </summary>
        bool AllowEscape { get; }
    }
}
