/*
 * Base class for UI screens. It drives open and close transitions through IOpenCloseEffects
 * components and routes navigation selections to methods of the concrete screen, found by
 * reflection. InitDefault must run first: SetOpenClose gathers the main effect and the sub-panel
 * effects, DefaultCloseScreen puts the screen in its closed state, and then the method table and
 * navigation listener are built. Opening runs the main effect and then starts every sub effect;
 * closing starts the sub effects in reverse list order and then runs the main effect. IsOpen,
 * IsOpening and IsClosing track the phase, and counterAnimationsDone counts sub-effect completions
 * in both directions.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace welvalin.welvalin.ui
{
    public abstract class EG_ScreenBase : MonoBehaviour
    {
        public string Id { get { return gameObject.name; } }
        public bool IsOpen { get; protected set; }
        public bool IsOpening { get; protected set; }
        public bool IsClosing { get; protected set; }
        public bool CantBeClosed { get { return cantBeClosed; } }
        public bool WasInitiated { get; protected set; }
        [SerializeField]
        protected bool cantBeClosed;
        public System.Action onScreenOpening;
        public System.Action onScreenClosing;
        public System.Action onScreenCloseDoneCustomAction;
        public System.Action onScreenOpenDoneCustomAction;
        [SerializeField]
        protected Transform[] subAnimationPanelsTR;
          
        [SerializeField]
        protected List<IOpenCloseEffects> subAnimationEffects = new List<IOpenCloseEffects>(4);
        [SerializeField]
        protected EG_Navigation navigation = new EG_Navigation();

        private System.Action onScreenOpenDone;
        private System.Action onScreenCloseDone;

        /// <summary>
        /// Holds the public and non-public instance methods of the concrete type; navigation action
        /// ids are positions in this array.
        /// </summary>
        protected MethodInfo[] methods=null;

        public GameObject GetGO()
        {
            return go;
        }
        /// <summary>
        /// Set by SetOpenClose and null until then, so GetGO returns null before InitDefault or the
        /// first OpenScreen.
        /// </summary>
        protected GameObject go;
        protected bool controlsEnabled;
        private IOpenCloseEffects openCloseEffect;
        /// <summary>
        /// Each PlaySubAnimations call resets this to 0, and it is compared with
        /// totalSubAnimations; opening and closing share the same counter.
        /// </summary>
        private int counterAnimationsDone;
        protected int totalSubAnimations;

        public virtual void InitDefault()
        {
            // DefaultCloseScreen needs openCloseEffect and totalSubAnimations, so SetOpenClose
            // must run before it.
            IsOpen = true;
            SetOpenClose();
            DefaultCloseScreen();

            methods = GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            navigation.Init();
            navigation.SetActionsListener(OnItemSelectedActionDoneCallback);
        }


        private void SetOpenClose()
        {
            go = gameObject;
            // If the object has no IOpenCloseEffects, a BasicOpenCloseNGUIFX is added, so the
            // screen always has a main effect.
            openCloseEffect = GetComponent<IOpenCloseEffects>();
            if (openCloseEffect == null)
            {
                openCloseEffect = go.AddComponent<BasicOpenCloseNGUIFX>();
            }
            for (int i=0;i < subAnimationPanelsTR.Length; i++)
            {
                IOpenCloseEffects[] fxObjs= subAnimationPanelsTR[i].GetComponents<IOpenCloseEffects>();
                for(int j = 0; j < fxObjs.Length; j++)
                {
                    // Every IOpenCloseEffects on each listed panel is appended, so a panel with
                    // two effect components counts twice toward totalSubAnimations.
                    subAnimationEffects.Add(fxObjs[j]);
                }
            }
            for(int i=0;i< subAnimationEffects.Count; i++)
            {
                // Each sub effect is sent its close effect with no callback, so the panels start
                // in their closed state.
                subAnimationEffects[i].DoCloseEffect(null);
            }
            totalSubAnimations= subAnimationEffects.Count;
        }

        public virtual void Destroy()
        {
            if (methods != null)
            {
                System.Array.Clear(methods, 0, methods.Length);
                methods = null;
            }
            if (navigation != null)
            {
                navigation.SetActionsListener(null);
                navigation.Destroy();
            }

            if (openCloseEffect != null) openCloseEffect.DoDestroy();

            onScreenCloseDone = null;
            onScreenCloseDoneCustomAction = null;
            onScreenOpenDoneCustomAction = null;
            onScreenClosing = null;
            onScreenOpenDone = null;
            onScreenOpening = null;
            WasInitiated = false;
        }
        public void OpenScreen(System.Action onOpenDone = null)
        {
            // Calls are ignored while the screen is open. IsOpen only becomes true in
            // OnOpenFinished, after the main effect completes.
            if (IsOpen) return;
            this.onScreenOpenDone = onOpenDone;
            if (openCloseEffect == null)
            {
                // Sets up the effects on demand if InitDefault has not run.
                SetOpenClose();
            }
            if (onScreenOpening != null)
            {
                onScreenOpening();
            }
            OnOpening();
            openCloseEffect.DoOpenEffect(OnOpenFinished);
        }
        private void DefaultCloseScreen()
        {
            DisableControls();
            OnClosening();
            // Sub effects report to OnSubAnimationsCloseFinished, which then closes the main
            // effect; with no sub effects, the main effect closes with no callback. The flags are
            // cleared at once rather than when the effects complete.
            if (totalSubAnimations > 0)
            {
                PlaySubAnimationsClose();
            }
            else
            {
                openCloseEffect.DoCloseEffect(null);
            }
            IsOpen = false;
            IsOpening = false;
            IsClosing = false;
        }
        public void CloseScreen(System.Action onCloseDone = null)
        {
            // Closing before OnOpenFinished has set IsOpen does nothing.
            if (!IsOpen) return;
            this.onScreenCloseDone = onCloseDone;
            DisableControls();
            if (onScreenClosing != null)
            {
                onScreenClosing();
            }
            OnClosening();
            // With sub effects, the caller's onCloseDone runs from OnSubAnimationsCloseDone when
            // the last sub effect finishes, before the main effect starts closing. OnCloseFinished
            // then finds it already cleared.
            if (totalSubAnimations > 0)
            {
                PlaySubAnimationsClose();
            }
            else
            {
                openCloseEffect.DoCloseEffect(OnCloseFinished);
            }
        }

        private void OnCloseSubAnimationsFinished()
        {
            openCloseEffect.DoCloseEffect(OnCloseFinished);
        }

        protected virtual void OnOpenFinished()
        {
            IsOpen = true;
            IsOpening = false;
            IsClosing = false;

            // Sub effects open only after the main effect finishes, and onScreenOpenDone waits
            // until all of them have finished.
            if (totalSubAnimations > 0)
            {
                PlaySubAnimationsOpen();
            }
            else
            {
                if (onScreenOpenDone != null)
                {
                    onScreenOpenDone();
                    onScreenOpenDone = null;
                }
            }
        }
        protected virtual void OnCloseFinished()
        {
            IsOpen = false;
            IsOpening = false;
            IsClosing = false;
            if (onScreenCloseDone != null)
            {
                onScreenCloseDone();
                onScreenCloseDone = null;
            }
        }
        protected virtual void OnOpening()
        {
            IsOpening = true;
        }
        protected virtual void OnClosening()
        {
            IsClosing = true;
        }

        public virtual void DisableScreen()
        {    
        }

        public void UpdateNavigationItems()
        {
            if (methods != null)
            {
                System.Array.Clear(methods, 0, methods.Length);
            }
            methods = GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

       

        public virtual void EnableControls()
        {
            navigation.EnableControls();
            controlsEnabled = true;
        }
       
        public void EnableControl(int index)
        {
            navigation.EnableControl(index);
            controlsEnabled = true;
        }

        public void EnableControl(string name)
        {
            navigation.EnableControl(name);
            controlsEnabled = true;
        }
        public virtual void DisableControls()
        {
            navigation.DisableControls();
            controlsEnabled = false;
        }

        protected void DoActionWithItemSelected()
        {
            if (!controlsEnabled) return;
            for (int i = 0; i < methods.Length; ++i)
            {
                // Names are compared ignoring case, and the first match in methods wins, so
                // overloads resolve to whichever one GetMethods listed first.
                if(methods[i].Name.Equals(navigation.GetItemSelectedName(),System.StringComparison.OrdinalIgnoreCase))
                {
                    // The matched index is passed to the selected item.
                    // OnItemSelectedActionDoneCallback accepts such an index as idaction and
                    // invokes methods[idaction] directly.
                    navigation.GetCurrentSelectedItem().DoAction(i);
                    return;
                }
            }
        }
        protected void OnItemSelectedActionDoneCallback(int idaction,object[] parameters)
        {
            if (!controlsEnabled) return;

            // Any idaction other than -1 is an index into methods, so the array must keep the
            // order it had when the index was issued. A value of -1 falls back to looking the
            // method up by the selected item's name.
            if (idaction != -1) 
            {
                // parameters must match the target method's signature, or Invoke throws.
                methods[idaction].Invoke(this, parameters);
                return;
            }    
            for (int i = 0; i < methods.Length; ++i)
            {
                MethodInfo method = methods[i];
                if (method.Name.Equals(navigation.GetItemSelectedName(), System.StringComparison.OrdinalIgnoreCase))
                {
                    method.Invoke(this, parameters);
                    return;
                }
            }
        }

        public void PlaySubAnimationsOpen()
        {
            counterAnimationsDone = 0;
            for (int i = 0; i < subAnimationEffects.Count; i++)
            {
                subAnimationEffects[i].DoOpenEffect(OnSubAnimationsOpenFinished);
            }
        }

        public void PlaySubAnimationsClose()
        {
            counterAnimationsDone= 0;
            // Sub effects are started in reverse list order, the opposite of how they open.
            for (int i = subAnimationEffects.Count-1; i > -1; i--)
            {
                subAnimationEffects[i].DoCloseEffect(OnSubAnimationsCloseFinished);
            }
        }

        private void OnSubAnimationsOpenFinished()
        {
            counterAnimationsDone++;
            // For example, with three sub effects, the third callback makes 3 >= 3 and completes
            // the phase.
            if (counterAnimationsDone>=totalSubAnimations)
            {
                OnSubAnimationsOpenDone();
            }
        }
        private void OnSubAnimationsCloseFinished()
        {
            counterAnimationsDone++;
            if (counterAnimationsDone >=totalSubAnimations)
            {
                OnSubAnimationsCloseDone();
                OnCloseSubAnimationsFinished();
            }
        }
        protected virtual void OnSubAnimationsOpenDone()
        {
            if (onScreenOpenDone != null)
            {
                onScreenOpenDone();
                onScreenOpenDone = null;
            }
        }
        protected virtual void OnSubAnimationsCloseDone()
        {
            if (onScreenCloseDone != null)
            {
                onScreenCloseDone();
                onScreenCloseDone = null;
            }
        }
    }
}
