// The host's core scene for tests: EG_Core with its serialized parts, held back from booting unless asked.
using Host;
using UnityEngine;
using welvalin;

namespace Game.Tests
{
    internal static class TestCore
    {
        public static EG_Core Build(bool boot = false)
        {
            StandInEngine.Reset();
            Rewired.ReInput.Reset();
            Scenes.ForgetLastRun();
            CoreScene.Build();
            EG_Core core = EG_Core.GetInstance();
            Inspector.Set(core, "startInCoreScene", boot);
            return core;
        }

        public static void Frames(int count, float deltaTime = 0.05f)
        {
            for (int i = 0; i < count; i++)
            {
                StandInEngine.RunFrame(deltaTime);
            }
        }
    }
}
