/*
 * Three values naming final boss parts: the body and both grippers.
 */
namespace welvalin.welvalin.data
{
    public enum FinalBossDestructibleParts
    {
        BODY,
        LEFT_GRIPPER,
        RIGHT_GRIPPER
    }
}
