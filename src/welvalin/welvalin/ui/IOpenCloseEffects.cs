/*
 * Interface for UI objects that run open and close effects, each with an optional callback.
 */
using UnityEngine;
using System;

namespace welvalin.welvalin.ui {
    public interface IOpenCloseEffects {

        void DoDestroy();

        void DoReset();

        void DoOpenEffect(Action onOpenFXFinished = null);

        void DoCloseEffect(Action onCloseFXFinished = null);

    }
}
