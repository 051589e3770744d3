using System;
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// The attributes of one entity and the modifiers applied to them. An attribute's value is its
    /// base value plus, for each modifier of the same type: Addition adds the modifier value,
    /// Percentage adds that percent of the base value, None changes nothing. The result never
    /// goes below the attribute's MinValue.
    /// </summary>
    [Serializable]
    public class AttributesAndModifiersController
    {
        #region FIELDS
        private List<BaseAttribute> attributes = new List<BaseAttribute>();
        private List<Modifier> modifiers = new List<Modifier>();
        #endregion

        #region STATIC
        public static Modifier CreateModifier(uint id, uint entityId, int timeActive, GameEnums.AttributeFormulas formula, float value, GameEnums.AttributeType attrType, bool overwrite = false, BaseModifierEffect effect = null)
        {
            Modifier modifier = new Modifier();
            modifier.Init(id, entityId, timeActive, value, formula, attrType, overwrite, effect);
            return modifier;
        }
        #endregion

        #region ATTRIBUTES
        public void AddAttributes(List<BaseAttribute> newAttributes)
        {
            for (int i = 0; i < newAttributes.Count; i++)
            {
                attributes.Add(newAttributes[i]);
            }
        }

        public BaseAttribute GetAttribute(GameEnums.AttributeType type)
        {
            for (int i = 0; i < attributes.Count; i++)
            {
                if (attributes[i].AttributeType == type)
                {
                    return attributes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// An attribute the entity does not have reads as 0 (plus any modifiers of its type).
        /// </summary>
        public float GetAttributeValue(GameEnums.AttributeType type)
        {
            BaseAttribute attribute = GetAttribute(type);
            float baseValue = attribute != null ? attribute.Value : 0f;
            float value = baseValue;
            for (int i = 0; i < modifiers.Count; i++)
            {
                ModifierData data = modifiers[i].GetData;
                if (data.AttrType != type)
                {
                    continue;
                }
                switch (data.Formula)
                {
                    case GameEnums.AttributeFormulas.Addition:
                        value += data.Value;
                        break;
                    case GameEnums.AttributeFormulas.Percentage:
                        value += baseValue * data.Value / 100f;
                        break;
                }
            }
            if (attribute != null && value < attribute.MinValue)
            {
                value = attribute.MinValue;
            }
            return value;
        }
        #endregion

        #region MODIFIERS
        public bool CheckForDuplicateModifier(uint id)
        {
            return FindModifier(id) != null;
        }

        public Modifier GetActiveModifier(GameEnums.AttributeType type)
        {
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i].GetData.AttrType == type)
                {
                    return modifiers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// With overwrite, a modifier with the same id already held takes the new time and value
        /// and keeps running; the new one is not added.
        /// </summary>
        public void AddModifier(Modifier modifier, bool overwrite = false)
        {
            if (modifier == null || modifiers.Contains(modifier))
            {
                return;
            }
            if (overwrite)
            {
                Modifier existing = FindModifier(modifier.Id);
                if (existing != null)
                {
                    existing.OverwriteWith(modifier);
                    return;
                }
            }
            modifiers.Add(modifier);
        }

        /// <summary>
        /// Starts the modifier's effect and countdown; it is dropped from this controller when its
        /// time is over.
        /// </summary>
        public void ExecuteModifier(Modifier modifier)
        {
            if (modifier == null)
            {
                return;
            }
            if (!modifiers.Contains(modifier))
            {
                modifiers.Add(modifier);
            }
            modifier.Start(OnModifierEnded);
        }

        /// <summary>
        /// Stops every modifier that carries an effect (stun, poison, slow-down...) without running
        /// their finish callbacks.
        /// </summary>
        public void StopVisualModifiers()
        {
            for (int i = modifiers.Count - 1; i >= 0; i--)
            {
                Modifier modifier = modifiers[i];
                if (modifier.GetModifierEffect != null)
                {
                    modifiers.RemoveAt(i);
                    modifier.Stop();
                }
            }
        }

        /// <summary>
        /// Stops and drops every timed modifier; permanent ones (time -1, e.g. level bonuses) stay.
        /// </summary>
        public void RemoveAllActiveModifiers()
        {
            for (int i = modifiers.Count - 1; i >= 0; i--)
            {
                Modifier modifier = modifiers[i];
                if (modifier.GetData.TimeActive != -1 || modifier.GetModifierEffect != null)
                {
                    modifiers.RemoveAt(i);
                    modifier.Stop();
                }
            }
        }

        private Modifier FindModifier(uint id)
        {
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i].Id == id)
                {
                    return modifiers[i];
                }
            }
            return null;
        }

        private void OnModifierEnded(Modifier modifier)
        {
            modifiers.Remove(modifier);
        }
        #endregion

        #region LIFE
        /// <summary>
        /// Attributes are copied; modifiers belong to the entity that got them and are not.
        /// </summary>
        public AttributesAndModifiersController Clone()
        {
            AttributesAndModifiersController clone = new AttributesAndModifiersController();
            for (int i = 0; i < attributes.Count; i++)
            {
                clone.attributes.Add(attributes[i].Clone());
            }
            return clone;
        }

        public void Destroy()
        {
            for (int i = modifiers.Count - 1; i >= 0; i--)
            {
                modifiers[i].Stop();
            }
            modifiers.Clear();
            attributes.Clear();
        }
        #endregion
    }
}
