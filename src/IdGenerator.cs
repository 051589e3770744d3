/*
 * Issues ids from two independent static counters, each atomically incremented so concurrent calls
 * get different values; both start at 1.
 */
using System.Threading;

public static class IdGenerator
{
    #region FIELDS
    private static int lastId;
    private static int lastUId;
    #endregion

    #region METHODS
    public static int GetNewId()
    {
        return Interlocked.Increment(ref lastId);
    }

    public static uint GetNewUId()
    {
        // Once the int counter passes int.MaxValue it wraps negative, and the unchecked cast turns
        // that into 2147483648 and upward.
        return unchecked((uint)Interlocked.Increment(ref lastUId));
    }
    #endregion
}
