/*
 * Shared base for an entity's hit components. At init it finds sibling components and the got-hit
 * animation. On IStart it subscribes the virtual hit and hit-with-modifier handlers to the global
 * message channels, and IStop, IReset and IDestroy unsubscribe them. Subclasses override Clone,
 * RefreshData and the handlers. RefreshData stores the hit point and normal, and SetHitEffect
 * consumes them to post a got-hit FX message. Between hits positionHit holds the sentinel
 * (-3000,-3000,-3000), and HitValue carries the damage from RefreshData to the subclass handler.
 */
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class BaseHitComponent : BaseComponent
    {
        protected MovementBaseComponent movementBaseComponent;
        protected HealthComponent healthComponent;
        protected CharacterAnimationsBase animationsBase;
        protected AnimationsParseJsonData animationHit;
        protected Transform tr;
        /// <summary>
        /// Both ids are taken from the character visuals at init. effectTypeId goes into the FX
        /// message, and effectGroupTypeId is the channel the message is posted on.
        /// </summary>
        protected int effectTypeId;
        protected int effectGroupTypeId;
        protected EntityController entityController;
        public Vector3 NormalHit { get { return normalHit; } }
        /// <summary>
        /// Damage for the current hit, written by subclass RefreshData; subclasses use -1 for no
        /// damage.
        /// </summary>
        public int HitValue { get; protected set; }

        /// <summary>
        /// One message object reused for every FX post rather than one per hit.
        /// </summary>
        protected EG_MessageGotHitFX messageHitFX = new EG_MessageGotHitFX();
        /// <summary>
        /// Sentinel meaning no hit point is stored; SetHitEffect and IReset restore it.
        /// </summary>
        protected Vector3 positionHit = new Vector3(-3000, -3000, -3000);
        protected Vector3 normalHit = Vector3.positiveInfinity;

        public BaseHitComponent()
        {

        }

        /// <summary>
        /// Copies references only, so the copy shares the same health component, controller,
        /// animation data and FX message object. entityId is not among the copied fields;
        /// InitComponent sets it.
        /// </summary>
        public BaseHitComponent(BaseHitComponent data)
        {
            this.movementBaseComponent = data.movementBaseComponent;
            this.healthComponent = data.healthComponent;
            this.animationsBase = data.animationsBase;
            this.animationHit = data.animationHit;
            this.tr = data.tr;
            this.entityController = data.entityController;
            this.messageHitFX = data.messageHitFX;
            this.effectTypeId = data.effectTypeId;
            this.effectGroupTypeId = data.effectGroupTypeId;
            this.HitValue = data.HitValue;
            this.positionHit = data.positionHit;
            this.normalHit = data.normalHit;
        }

        /// <summary>
        /// Returns null here; a copy exists only for subclasses that override this.
        /// </summary>
        public virtual BaseHitComponent Clone()
        {
            return null;
        }

        /// <summary>
        /// Subscribes the virtual handlers, so the subclass overrides receive every posted hit and
        /// filter by sender, receiver and group themselves.
        /// </summary>
        public override void IStart()
        {
            base.IStart();
            EG_MessagesController<EG_MessageHitCharacters>.AddObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);
            EG_MessagesController<EG_MessageHitModifierCharacters>.AddObserver((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, OnHitWithModifier);
        }

        /// <summary>
        /// Counterpart of IStart. Subclasses call it at the end of InitComponent so a fresh
        /// component stays silent until started.
        /// </summary>
        public override void IStop()
        {
            base.IStop();
            EG_MessagesController<EG_MessageHitCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);
            EG_MessagesController<EG_MessageHitModifierCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, OnHitWithModifier);
        }

        /// <summary>
        /// Scans every component of the entity. For movement and animation the last match in the
        /// list wins, while the break keeps the first HealthComponent. The list must contain a
        /// CharacterAnimationsBase, because the got-hit lookup and the onAnimationEnded
        /// subscription below use it. The args parameter is not read.
        /// </summary>
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            tr = transform;
            entityId = data.GetUniqueId;
            entityController = transform.gameObject.GetComponent<EntityController>();
            effectTypeId = entityController.GetCharacterVisuals.GetEffectTypeId;
            effectGroupTypeId = entityController.GetCharacterVisuals.GetEffectGroupTypeId;

            for (int i = 0; i < components.Count; i++)
            {
                if(components[i] is MovementBaseComponent)
                {
                    movementBaseComponent = components[i] as MovementBaseComponent;
                }

                if(components[i] is CharacterAnimationsBase)
                {
                    animationsBase = components[i] as CharacterAnimationsBase;
                }
            }

            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is HealthComponent)
                {
                    healthComponent = components[i] as HealthComponent;
                    break;
                }
            }

            animationHit = animationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationGothit);
            // The handler stays attached until IDestroy removes it.
            animationsBase.onAnimationEnded += OnAnimationHashEnded;
        }

        /// <summary>
        /// Sets HitValue to 0, restores the position sentinel and resets the visuals when a
        /// controller exists. It also unsubscribes from hit messages, so IStart must run again
        /// before hits are handled.
        /// </summary>
        public override void IReset()
        {
            HitValue = 0;
            positionHit = new Vector3(-3000, -3000, -3000);
            if(entityController != null)
            {
                entityController.GetCharacterVisuals.IOnReset();
            }
            EG_MessagesController<EG_MessageHitCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);
            EG_MessagesController<EG_MessageHitModifierCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, OnHitWithModifier);

        }

        /// <summary>
        /// Unhooks the animation event before clearing animationsBase, because the handler can only
        /// be removed through it. tr and messageHitFX are cleared after base.IDestroy.
        /// </summary>
        public override void IDestroy()
        {
            if(animationsBase != null)
            {
                animationsBase.onAnimationEnded -= OnAnimationHashEnded;
            }
            
            animationsBase = null;
            movementBaseComponent = null;
            healthComponent = null;
            
            EG_MessagesController<EG_MessageHitCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);
            EG_MessagesController<EG_MessageHitModifierCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, OnHitWithModifier);
            
            base.IDestroy();

            tr = null;
            messageHitFX = null;
        }

        /// <summary>
        /// Stores only the hit point and normal for SetHitEffect; hitdamage and bulletNameType are
        /// left to overrides.
        /// </summary>
        public virtual void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletNameType)
        {
            this.positionHit = positionHit;
            this.normalHit = normalHit;
        }

        protected void SetHitEffect(GameEnums.BulletNameType bulletTypeName)
        {
            // A zero hit point means no point was given, so the FX appears 0.8 above the entity's
            // origin; for example, tr at (2,0,5) gives (2,0.8,5). Any other value, the sentinel
            // included, is used as it is.
            Vector3 pos = positionHit == Vector3.zero ? new Vector3(tr.position.x, tr.position.y + 0.8f, tr.position.z) : positionHit;
            
            messageHitFX.SetData(effectTypeId, pos, normalHit, bulletTypeName);
            EG_MessagesController<EG_MessageGotHitFX>.Post(effectGroupTypeId, messageHitFX);

            // Back to the sentinel, so the next hit starts without a stored point.
            positionHit = new Vector3(-3000, -3000, -3000);
        }

        /// <summary>
        /// Empty here; subclasses override this and the two handlers below.
        /// </summary>
        protected virtual void OnHitReceived(EG_MessageHitCharacters message)
        {
            
        }

        protected virtual void OnHitWithModifier(EG_MessageHitModifierCharacters message)
        {
            
        }

        protected virtual void OnAnimationHashEnded(int hash)
        {
            
        }
    }
}
