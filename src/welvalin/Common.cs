/*
 * Declares restart and teardown callbacks, plus a separate init contract.
 */
namespace welvalin
{
    public interface IRestart
    {
        void IOnRestart();
        void IDestroy();
    }
}

namespace welvalin.welvalin.game
{
    public interface IInit
    {
        void Init();
    }
}
