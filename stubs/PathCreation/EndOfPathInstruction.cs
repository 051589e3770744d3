// Stand-in for Path Creator's EndOfPathInstruction: what a follower does past the end of the path.
namespace PathCreation
{
    public enum EndOfPathInstruction
    {
        Loop,
        Reverse,
        Stop
    }
}
