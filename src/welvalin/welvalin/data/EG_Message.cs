/*
 * Defines a family of serializable event payloads that game systems exchange, each a subclass of
 * one abstract base that carries a sender id and a local flag. Each subclass follows the same
 * pattern: a parameterless constructor that leaves the payload at defaults, a constructor that
 * takes the sender id and sometimes the payload, and a SetData method that overwrites every
 * property at once. The property setters are private or protected, so once an object exists,
 * SetData is the only way outside code can change its values. One instance can therefore be
 * filled, handed on and filled again. No method here sends, queues or reads a message; the types
 * only carry values from the code that builds them to the code that consumes them.
 */
using System;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// Base of every message, holding only the fields common to all of them. The protected setters
    /// let subclass constructors and SetData assign these fields while other code can only read
    /// them. SerializableAttribute is not inherited, which is why each subclass repeats it; it lets
    /// formatters that honour it write the hidden backing fields of these auto-properties.
    /// </summary>
    [Serializable]
    public abstract class EG_Message
    {
        /// <summary>
        /// Every constructor and SetData in this file assigns true, and none assigns false, so code
        /// that branches on this flag sees true for any message built here.
        /// </summary>
        public bool IsLocal { get; protected set; }
        /// <summary>
        /// Id of the sending object. The value 0 is what every parameterless constructor assigns,
        /// and it is the default of the optional argument in the camera-shake SetData, so a 0 here
        /// can also mean that no sender was given.
        /// </summary>
        public uint SenderId { get; protected set; }

        /// <summary>
        /// C# runs this implicitly before each parameterless subclass constructor, so the IsLocal
        /// and SenderId assignments that those constructors repeat store values already set here.
        /// </summary>
        public EG_Message()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// Subclass constructors written as ": base(senderId)" chain here and then fill only their
        /// own payload properties, or none at all for payload-free types.
        /// </summary>
        public EG_Message(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageArrivedAtLocation : EG_Message
    {
        /// <summary>
        /// A payload-free message: the type itself is the information, and the sender id is its
        /// only data.
        /// </summary>
        public EG_MessageArrivedAtLocation()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageArrivedAtLocation(uint id) : base(id)
        {
        }

        /// <summary>
        /// Resets both base properties, so a refilled instance carries only the new sender id and
        /// never keeps a value from an earlier use.
        /// </summary>
        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageBossActivate : EG_Message
    {
        /// <summary>
        /// Like ArrivedAtLocation, this carries no payload, and SetData only swaps the sender id.
        /// </summary>
        public EG_MessageBossActivate()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageBossActivate(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageBossDead : EG_Message
    {
        public EG_MessageBossDead()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// Only the sender id is passed; a receiver tells this event apart from the other
        /// payload-free ones by its type alone.
        /// </summary>
        public EG_MessageBossDead(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageBossDoSecondaryAttack : EG_Message
    {
        /// <summary>
        /// The parameterless constructor does not set this, so it keeps the bool default of false
        /// until the two-argument constructor or SetData assigns it.
        /// </summary>
        public bool IsActive { get; private set; }

        public EG_MessageBossDoSecondaryAttack()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageBossDoSecondaryAttack(uint senderId, bool isactive) : base(senderId)
        {
            IsActive = isactive;
        }

        /// <summary>
        /// Takes the sender id and the flag in the same order as the constructor, so callers can
        /// switch between building and refilling without reordering arguments.
        /// </summary>
        public void SetData(uint senderId, bool isactive)
        {
            IsLocal = true;
            SenderId = senderId;
            IsActive = isactive;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageBossReady : EG_Message
    {
        public EG_MessageBossReady()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// Sender-only message with the same three members as the other payload-free types.
        /// </summary>
        public EG_MessageBossReady(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageBossSecondaryAttackFinished : EG_Message
    {
        public EG_MessageBossSecondaryAttackFinished()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// Payload-free; the parameterless form leaves SenderId at 0.
        /// </summary>
        public EG_MessageBossSecondaryAttackFinished(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageBossShieldAttackDone : EG_Message
    {
        public EG_MessageBossShieldAttackDone()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// Payload-free, like the other boss event messages above.
        /// </summary>
        public EG_MessageBossShieldAttackDone(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageCameraShakeForcedEffect : EG_Message
    {
        /// <summary>
        /// The three floats are stored as given, with no range check, so negative or zero values
        /// pass through to whatever reads them.
        /// </summary>
        public float ShakeDuration { get; private set; }
        public float ShakeAmount { get; private set; }
        public float DecreaseShakeAmount { get; private set; }

        public EG_MessageCameraShakeForcedEffect()
        {
            IsLocal = true;
            SenderId = 0;
            ShakeAmount = 0;
            ShakeDuration = 0;
            DecreaseShakeAmount = 0;
        }

        /// <summary>
        /// The sender-only constructor sets no floats, so all three stay at 0, the same as with the
        /// parameterless constructor.
        /// </summary>
        public EG_MessageCameraShakeForcedEffect(uint senderId) : base(senderId)
        {
        }

        /// <summary>
        /// The argument order (duration, amount, decrease) differs from the property declaration
        /// order, and senderId comes last with a default of 0. A call such as SetData(0.5f, 2f,
        /// 0.1f) therefore sets ShakeDuration 0.5, ShakeAmount 2 and DecreaseShakeAmount 0.1, and
        /// leaves SenderId at 0.
        /// </summary>
        public void SetData(float duration, float amount, float decrease, uint senderId = 0)
        {
            IsLocal = true;
            SenderId = senderId;
            ShakeAmount = amount;
            ShakeDuration = duration;
            DecreaseShakeAmount = decrease;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageChangeAiState : EG_Message
    {
        /// <summary>
        /// The parameterless constructor sets this to string.Empty, but the sender-only constructor
        /// leaves it null. SetData stores whatever it is given, including null, so readers should
        /// handle both null and empty.
        /// </summary>
        public string StateName { get; private set; }

        public EG_MessageChangeAiState()
        {
            IsLocal = true;
            SenderId = 0;
            StateName = string.Empty;
        }

        public EG_MessageChangeAiState(uint id) : base(id)
        {
        }

        public void SetData(uint senderId, string stateName)
        {
            IsLocal = true;
            SenderId = senderId;
            StateName = stateName;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageCloseDoorsBossSpawner : EG_Message
    {
        public EG_MessageCloseDoorsBossSpawner()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageCloseDoorsBossSpawner(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageControllerChangedState : EG_Message
    {
        /// <summary>
        /// A signed int kept apart from the unsigned SenderId. It stays 0 until SetData assigns it,
        /// because neither constructor sets it.
        /// </summary>
        public int Id { get; private set; }

        public EG_MessageControllerChangedState()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageControllerChangedState(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId, int id)
        {
            IsLocal = true;
            SenderId = senderId;
            Id = id;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageDeadEnemy : EG_Message
    {
        /// <summary>
        /// Every id and Score is unsigned, but Coins is a signed int, so it alone can carry a
        /// negative amount.
        /// </summary>
        public uint PlayerWhoKilledThis { get; private set; }
        public uint EnemyId { get; private set; }
        public uint Score { get; private set; }
        public int Coins { get; private set; }

        public EG_MessageDeadEnemy()
        {
            IsLocal = true;
            SenderId = 0;
            Score = 0;
            EnemyId = 0;
            PlayerWhoKilledThis = 0;
            Coins = 0;
        }

        /// <summary>
        /// Leaves all four payload properties at 0; only SetData fills them.
        /// </summary>
        public EG_MessageDeadEnemy(uint id) : base(id)
        {
        }

        /// <summary>
        /// Takes its arguments as (senderId, enemyId, playerWhoKilledThis, score, coins); swapping
        /// the two uint ids in a call would still compile.
        /// </summary>
        public void SetData(uint senderId, uint enemyId, uint playerWhoKilledThis, uint score, int coins)
        {
            IsLocal = true;
            SenderId = senderId;
            Score = score;
            EnemyId = enemyId;
            PlayerWhoKilledThis = playerWhoKilledThis;
            Coins = coins;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageEnableDisableControls : EG_Message
    {
        /// <summary>
        /// Stays false until the two-argument constructor or SetData sets it.
        /// </summary>
        public bool IsActive { get; private set; }

        public EG_MessageEnableDisableControls()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageEnableDisableControls(uint senderId, bool isActive) : base(senderId)
        {
            IsActive = isActive;
        }

        public void SetData(uint senderId, bool isActive)
        {
            IsLocal = true;
            SenderId = senderId;
            IsActive = isActive;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageExplosiveModifier : EG_Message
    {
        /// <summary>
        /// Holds a delegate reference exactly as supplied. It is null after the parameterless
        /// constructor.
        /// </summary>
        public CallbacksAmmo.AmmoCallback ExplosiveCallback { get; private set; }

        public EG_MessageExplosiveModifier()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// Assigns IsLocal and SenderId again after base(senderId) has already stored the same
        /// values, so the result matches the other constructors.
        /// </summary>
        public EG_MessageExplosiveModifier(uint senderId, CallbacksAmmo.AmmoCallback explosiveCallback) :
            base(senderId)
        {
            IsLocal = true;
            SenderId = senderId;
            ExplosiveCallback = explosiveCallback;
        }

        public void SetData(uint senderId, CallbacksAmmo.AmmoCallback explosiveCallback)
        {
            IsLocal = true;
            SenderId = senderId;
            ExplosiveCallback = explosiveCallback;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageGameover : EG_Message
    {
        /// <summary>
        /// Kept separate from SenderId: the sender-only constructor resets this to 0 and does not
        /// copy the id it receives into it.
        /// </summary>
        public uint PlayerId { get; private set; }

        public EG_MessageGameover()
        {
            IsLocal = true;
            SenderId = 0;
            PlayerId = 0;
        }

        /// <summary>
        /// An instance built as new EG_MessageGameover(7) has SenderId 7 and PlayerId 0, and it
        /// needs SetData to name a player.
        /// </summary>
        public EG_MessageGameover(uint id) : base(id)
        {
            PlayerId = 0;
        }

        public void SetData(uint senderId, uint playerId)
        {
            IsLocal = true;
            SenderId = senderId;
            PlayerId = playerId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageHitCharacters : EG_Message
    {
        /// <summary>
        /// A signed int, so a negative amount is stored as given; nothing here clamps it.
        /// </summary>
        public int Hitdamage { get; private set; }
        public uint ReceiverId { get; private set; }
        public UnityEngine.Vector3 PositionHit { get; private set; }
        public UnityEngine.Vector3 NormalHit { get; private set; }
        public float ImpactForce { get; private set; }
        public GameEnums.GroupTypes Group { get; private set; }
        public GameEnums.BulletNameType BulletNameType { get; private set; }

        public EG_MessageHitCharacters()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// The argument order puts impactForce before the two vectors, and SetData uses the same
        /// order, so a call can move from one to the other unchanged.
        /// </summary>
        public EG_MessageHitCharacters(uint senderId, int hitdamage, uint receiverId, float impactForce,
            UnityEngine.Vector3 positionHit, UnityEngine.Vector3 normalHit, GameEnums.GroupTypes group,
            GameEnums.BulletNameType bulletNameType) : base(senderId)
        {
            // SenderId repeats what base(senderId) already stored, and IsLocal comes from the base
            // constructor, so the full constructor sets every property.
            SenderId = senderId;
            Hitdamage = hitdamage;
            ReceiverId = receiverId;
            PositionHit = positionHit;
            NormalHit = normalHit;
            Group = group;
            ImpactForce = impactForce;
            BulletNameType = bulletNameType;
        }

        public void SetData(uint senderId, int hitdamage, uint receiverId, float impactForce,
            UnityEngine.Vector3 positionHit, UnityEngine.Vector3 normalHit, GameEnums.GroupTypes group,
            GameEnums.BulletNameType bulletNameType)
        {
            IsLocal = true;
            SenderId = senderId;
            ReceiverId = receiverId;
            PositionHit = positionHit;
            NormalHit = normalHit;
            Group = group;
            ImpactForce = impactForce;
            Hitdamage = hitdamage;
            BulletNameType = bulletNameType;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageHitModifierCharacters : EG_Message
    {
        /// <summary>
        /// ReceiverId, Hitdamage and Radius are stored without checks. The Modifier is a reference,
        /// so changes to that object after sending are visible through this message.
        /// </summary>
        public uint ReceiverId { get; private set; }
        public GameEnums.GroupTypes Group { get; private set; }
        public Modifier Modifier { get; private set; }
        public int Hitdamage { get; private set; }
        public UnityEngine.LayerMask LayerMaskValue { get; private set; }
        public float Radius { get; private set; }

        public EG_MessageHitModifierCharacters()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// hitdamage comes before modifier in the arguments, although Modifier is declared before
        /// Hitdamage. SetData keeps this same argument order.
        /// </summary>
        public EG_MessageHitModifierCharacters(uint senderId, uint receiverId, int hitdamage, Modifier modifier,
            GameEnums.GroupTypes group, UnityEngine.LayerMask layerMaskValue, float radius) : base(senderId)
        {
            ReceiverId = receiverId;
            Modifier = modifier;
            Group = group;
            Hitdamage = hitdamage;
            LayerMaskValue = layerMaskValue;
            Radius = radius;
        }

        public void SetData(uint senderId, uint receiverId, int hitdamage, Modifier modifier,
            GameEnums.GroupTypes group, UnityEngine.LayerMask layerMaskValue, float radius)
        {
            IsLocal = true;
            SenderId = senderId;
            ReceiverId = receiverId;
            Modifier = modifier;
            Group = group;
            Hitdamage = hitdamage;
            LayerMaskValue = layerMaskValue;
            Radius = radius;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageInteraction : EG_Message
    {
        /// <summary>
        /// Item is stored by reference and is null after the parameterless constructor. CanInteract
        /// stays false until a filling call sets it.
        /// </summary>
        public bool CanInteract { get; private set; }
        public uint TargetId { get; private set; }
        public Interactable Item { get; private set; }

        public EG_MessageInteraction()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// The constructor's target argument and SetData's targetId argument both end up in
        /// TargetId.
        /// </summary>
        public EG_MessageInteraction(uint senderId, bool canInteract, uint target, Interactable item) : base(senderId)
        {
            TargetId = target;
            CanInteract = canInteract;
            Item = item;
        }

        public void SetData(uint senderId, bool canInteract, uint targetId, Interactable item)
        {
            IsLocal = true;
            SenderId = senderId;
            TargetId = targetId;
            CanInteract = canInteract;
            Item = item;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageItemActivated : EG_Message
    {
        /// <summary>
        /// An unsigned value, zero until SetData assigns it; the sender-only constructor does not
        /// touch it.
        /// </summary>
        public uint Value { get; private set; }

        public EG_MessageItemActivated()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageItemActivated(uint id) : base(id)
        {
        }

        public void SetData(uint senderId, uint value)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageLevelComplete : EG_Message
    {
        /// <summary>
        /// Payload-free completion event; only the sender id changes between uses.
        /// </summary>
        public EG_MessageLevelComplete()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageLevelComplete(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageMissionObjectiveAdded : EG_Message
    {
        /// <summary>
        /// SetData's argument named value is what lands here.
        /// </summary>
        public uint MissionNumber { get; private set; }

        public EG_MessageMissionObjectiveAdded()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageMissionObjectiveAdded(uint id) : base(id)
        {
        }

        /// <summary>
        /// Neither constructor sets MissionNumber, so an instance reads 0 until this runs, and 0 is
        /// also a valid number to pass.
        /// </summary>
        public void SetData(uint senderId, uint value)
        {
            IsLocal = true;
            SenderId = senderId;
            MissionNumber = value;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageMissionObjectiveCompleted : EG_Message
    {
        /// <summary>
        /// Same shape as the objective-added message; the two differ only by type, so receivers
        /// dispatch on the class.
        /// </summary>
        public uint MissionNumber { get; private set; }

        public EG_MessageMissionObjectiveCompleted()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageMissionObjectiveCompleted(uint id) : base(id)
        {
        }

        public void SetData(uint senderId, uint value)
        {
            IsLocal = true;
            SenderId = senderId;
            MissionNumber = value;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageNumberOfEnemiesInLevel : EG_Message
    {
        /// <summary>
        /// The parameterless and sender-only constructors both set this explicitly to 0, which
        /// matches the uint default.
        /// </summary>
        public uint TotalEnemies { get; private set; }

        public EG_MessageNumberOfEnemiesInLevel()
        {
            IsLocal = true;
            SenderId = 0;
            TotalEnemies = 0;
        }

        public EG_MessageNumberOfEnemiesInLevel(uint id) : base(id)
        {
            TotalEnemies = 0;
        }

        public void SetData(uint senderId, uint totalenemies)
        {
            IsLocal = true;
            SenderId = senderId;
            TotalEnemies = totalenemies;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageObjectives : EG_Message
    {
        /// <summary>
        /// Two independent unsigned counters. Both constructors zero them, and only SetData changes
        /// them.
        /// </summary>
        public uint Total1 { get; private set; }
        public uint Total2 { get; private set; }

        public EG_MessageObjectives()
        {
            IsLocal = true;
            SenderId = 0;
            Total1 = 0;
            Total2 = 0;
        }

        public EG_MessageObjectives(uint id) : base(id)
        {
            Total1 = 0;
            Total2 = 0;
        }

        /// <summary>
        /// Order matters: the second argument goes to Total1 and the third to Total2.
        /// </summary>
        public void SetData(uint senderId, uint total1, uint total2)
        {
            IsLocal = true;
            SenderId = senderId;
            Total1 = total1;
            Total2 = total2;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessageDoorContent : EG_Message
    {
        /// <summary>
        /// Stays 0 until the two-argument constructor or SetData sets it.
        /// </summary>
        public uint RoomNumber { get; private set; }

        public EG_MessageDoorContent()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageDoorContent(uint senderId, uint roomnumber) : base(senderId)
        {
            RoomNumber = roomnumber;
        }

        public void SetData(uint senderId, uint roomnumber)
        {
            IsLocal = true;
            SenderId = senderId;
            RoomNumber = roomnumber;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessagePartBossDestroyed : EG_Message
    {
        /// <summary>
        /// PartId is a signed int while TargetId is unsigned, and the arguments arrive as
        /// (senderId, partId, target), with the part before the target.
        /// </summary>
        public uint TargetId { get; private set; }
        public int PartId { get; private set; }

        public EG_MessagePartBossDestroyed()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessagePartBossDestroyed(uint senderId, int partId, uint target) : base(senderId)
        {
            TargetId = target;
            PartId = partId;
        }

        /// <summary>
        /// Keeps the constructor's argument order, so the second argument is always the part and
        /// the third the target.
        /// </summary>
        public void SetData(uint senderId, int partId, uint targetId)
        {
            IsLocal = true;
            SenderId = senderId;
            TargetId = targetId;
            PartId = partId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessagePartBossDestroyedStunned : EG_Message
    {
        /// <summary>
        /// The flag and the target are independent, and the arguments arrive as (senderId,
        /// isActive, target).
        /// </summary>
        public uint TargetId { get; private set; }
        public bool IsActive { get; private set; }

        public EG_MessagePartBossDestroyedStunned()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessagePartBossDestroyedStunned(uint senderId, bool isActive, uint target) : base(senderId)
        {
            TargetId = target;
            IsActive = isActive;
        }

        public void SetData(uint senderId, bool isActive, uint targetId)
        {
            IsLocal = true;
            SenderId = senderId;
            TargetId = targetId;
            IsActive = isActive;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessagePartBossRestored : EG_Message
    {
        /// <summary>
        /// The target id is the only payload; it is 0 until the two-argument constructor or SetData
        /// sets it.
        /// </summary>
        public uint TargetId { get; private set; }

        public EG_MessagePartBossRestored()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessagePartBossRestored(uint senderId, uint target) : base(senderId)
        {
            TargetId = target;
        }

        public void SetData(uint senderId, uint targetId)
        {
            IsLocal = true;
            SenderId = senderId;
            TargetId = targetId;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessagePickup : EG_Message
    {
        /// <summary>
        /// Item is held by reference and is null after the parameterless constructor.
        /// </summary>
        public uint TargetId { get; private set; }
        public Pickable Item { get; private set; }

        public EG_MessagePickup()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// The arguments put item before target, which is the reverse of the property declaration
        /// order; SetData keeps the same order.
        /// </summary>
        public EG_MessagePickup(uint senderId, Pickable item, uint target) : base(senderId)
        {
            TargetId = target;
            Item = item;
        }

        public void SetData(uint senderId, Pickable item, uint targetId)
        {
            IsLocal = true;
            SenderId = senderId;
            TargetId = targetId;
            Item = item;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessagePickupAmmo : EG_Message
    {
        /// <summary>
        /// Stays 0 after either constructor, so only SetData gives it a real slot.
        /// </summary>
        public int SlotId { get; private set; }

        public EG_MessagePickupAmmo()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessagePickupAmmo(uint senderId) : base(senderId)
        {
        }

        public void SetData(uint senderId, int slotid)
        {
            IsLocal = true;
            SenderId = senderId;
            SlotId = slotid;
        }
    }

    //------------------------------------
    [Serializable]
    public class EG_MessagePickupHealth : EG_Message
    {
        /// <summary>
        /// Value is signed and stored unchecked, so a negative amount passes through unchanged.
        /// </summary>
        public uint TargetId { get; private set; }
        public int Value { get; private set; }

        public EG_MessagePickupHealth()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// value comes before target in both this constructor and SetData.
        /// </summary>
        public EG_MessagePickupHealth(uint senderId, int value, uint target) : base(senderId)
        {
            TargetId = target;
            Value = value;
        }

        public void SetData(uint senderId, int value, uint targetId)
        {
            IsLocal = true;
            SenderId = senderId;
            TargetId = targetId;
            Value = value;
        }
    }

    /// <summary>
    /// The last payload-free message; like the others, its type is the information and SenderId
    /// names the source.
    /// </summary>
    [Serializable]
    public class EG_MessagePlaySound : EG_Message
    {
        public EG_MessagePlaySound()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessagePlaySound(uint senderId) : base(senderId)
        {
        }

        /// <summary>
        /// Refills only the base properties, so reusing an instance just changes the sender id.
        /// </summary>
        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }
}
