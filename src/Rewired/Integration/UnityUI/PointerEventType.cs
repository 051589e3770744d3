namespace Rewired.Integration.UnityUI {
    /// <summary>
    /// Specifies the pointer event type.
    /// </summary>
    public enum PointerEventType {
        /// <summary>
        /// Mouse event
        /// </summary>
        Mouse,
        /// <summary>
        /// Touch event
        /// </summary>
        Touch
    }
}
