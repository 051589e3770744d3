/// <summary>
/// Numbers used in place of literals by the spawners.
/// </summary>
public static class RNumbers
{
    public const float ZERO = 0f;
    public const float ONE_POINT_FIVE = 1.5f;
    public const float THREE_POINT_5 = 3.5f;
    public const int FIFTEEN = 15;
    public const int TWENTY = 20;
}
