/// <summary>
/// UIFont type.
/// </summary>

public enum NGUIFontType
{
    /// <summary>
    /// Auto is 0, so an unset NGUIFontType field reads as Auto.
    /// </summary>
    Auto,
    Bitmap,
    Reference,
    Dynamic,
}
