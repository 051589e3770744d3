using welvalin.welvalin.data;
using ValriRix;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// Component that receives the different types of hit messages to setup the healthbar and initialize the visual Hit FX.
    /// In this class, the hit is only counted as damage to the healthbar. Exactly which actions do we take when the healthbar reaches zero? Stuff like makes
    /// the played loose, removes the object or the character from the scene and displays a system of visual or audio information to players about the demolition.
    /// All of these will be in the Characters Hit Component class, which derives from this one.
    
    
    [System.Serializable]
    public class GetHitObjectsComponent : BaseComponent
    {
        /// <summary>
        /// transform where the component is called
        /// </summary>
        Transform tr;

        /// <summary>
        /// Effect id passed with the hit FX message. Filled by the first int that ISetData sees
        /// while it is still zero.
        /// </summary>
        int _effectTypeId;
        /// <summary>
        /// Hit GROUP effect type id (Pl or Ene, not modifier)
        /// </summary>
        int _groupHitTypeId;

        /// <summary>
        /// Created inline so ISetData and RefreshData can run before any other setup. IDestroy
        /// still checks it for null.
        /// </summary>
        HealthComponent _healthComponent = new HealthComponent();

        /// <summary>
        /// Hit effect Message to be posted.
        /// </summary>
        EG_MessageGotHitFX _messageHitFX = new EG_MessageGotHitFX();

        /// <summary>
        /// the damage value to subtract from the health component
        /// </summary>
        public int HitValue
        { get; protected set; }

        /// <summary>
        /// the current health in the entity 
        /// </summary>
        public int GetHealth
        {
            get { return _healthComponent.GetHealth; }
        }


        /// <summary>
        /// the initial health in the entity
        /// </summary>
        public int GetInitialHealth
        {
            get { return _healthComponent.GetInitialHealth; }
        }

        #region IComponent
        /// <summary>
        /// Init the component
        /// </summary>
        public override void InitComponent(Transform transform, EntityData data, System.Collections.Generic.List<BaseComponent> components, params object[] args)
        {
            tr = transform;
        }

        /// <summary>
        /// reset the component 
        /// </summary>
        public override void IReset()
        {
            _healthComponent.IReset();
        }

        /// <summary>
        /// destoys the components
        /// </summary>
        public override void IDestroy()
        {
            base.IDestroy();
            if (_healthComponent != null)
            {
                _healthComponent.IDestroy();
            }

            _messageHitFX = null;
        }

        /// <summary>
        /// Sets the Hit value, effect and group type
        /// args[0] == hitValue
        /// args[1] == effectTypeId
        /// args[2] == hitGroupTypId
        /// </summary>
        /// <param name="args"></param>
        public override void ISetData(params object[] args)
        {
            // Stays zero unless a uint comes before the health int in args. The order of args
            // matters, because only uints are read as the initial health.
            uint initialHealth = 0;

            for (int i = 0; i < args.Length; i++)
            {
                //grab the initial health value
                if (args[i] is uint)
                {
                    initialHealth = (uint)args[i];
                }
                else if (args[i] is int)
                {
                    // Ints are assigned by position: the first fills the effect id, the second the
                    // group id, and any later int becomes the health value. A real id of zero
                    // leaves its slot open, so the next int lands there instead.
                    if (_effectTypeId == 0)
                    {
                        _effectTypeId = (int)args[i];

                    }
                    else if (_groupHitTypeId == 0)
                    {
                        // Group id used as the channel for posting the hit FX message.
                        _groupHitTypeId = (int)args[i];
                    }
                    else
                    {
                        //set the real healtch value
                        _healthComponent.ISetData(initialHealth, args[i]);
                    }
                }
            }
        }
        #endregion 

        /// <summary>
        /// The method that manages the health subtraction, and hit fx post.
        /// Here's is can be inserted a hit animation for objects.
        /// </summary>
        /// <param name="hitdamage"></param>
        /// <param name="positionHit"></param>
        /// <param name="normalHit"></param>
        /// <param name="bulletNameType"></param>
        public void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletNameType)
        {
            //set the damage
            _healthComponent.SetData(hitdamage);


            //set the hit fx msg
            //this is quite important, 
            //here we set the position of the first hit for the character, if no position has passed, we set it via code
            //bc in some cases the messages have a default value (like shotguns that uses a prefab impact)
            Vector3 hitPos = (positionHit == Vector3.zero) ? new Vector3(tr.position.x, tr.position.y + 0.5f, tr.position.z) : positionHit;

            // The same message object is reused for every hit. Posting after IDestroy sets it to
            // null would throw.
            _messageHitFX.SetData(_effectTypeId, hitPos, normalHit, bulletNameType);

            //post the message that will initialize one basic effect (could be blood, dust, ricochet)
            EG_MessagesController<EG_MessageGotHitFX>.Post(_groupHitTypeId, _messageHitFX);


        }

        /// <summary>
        /// tells us if the health bar has reached severity
        /// it is an auxiliary property
        /// </summary>
        public bool IGetIsDead
        {
            // Health at or below zero counts as dead. Overkill damage that drives health negative
            // still reads as dead.
            get { return (_healthComponent.GetHealth <= 0) ? true : false; }
        }

    }
}
