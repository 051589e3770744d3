using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// Store level information for a specific attribute, this represents a single level.
    /// </summary>
    [System.Serializable]
    public class LevelsAttribute
    {
        /// <summary>
        /// Get/set the value by which an attribute increases.
        /// </summary>
        public float IncreaseStep { get; set; } = 0F;

        /// <summary>
        /// Get/set the value of this level.
        /// </summary>
        public float Value { get; set; } = 0F;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="increase">Value by which an attribute increases</param>
        /// <param name="val">Value of this level</param>
        public LevelsAttribute(float increase, float val)
        {
            this.IncreaseStep = increase;
            this.Value = val;
        }
    }

    /// <summary>
    /// Base attribute, represents a specific attribute and all information about it. 
    /// </summary>
    [System.Serializable]
    public class BaseAttribute
    {
        /// <summary>
        /// Get/set the identifier of this attribute.
        /// </summary>
        public uint Id { get; private set; } = 0U;

        /// <summary>
        /// Get/set the value of this attribute.
        /// </summary>
        public float Value { get; private set; } = 0F;

        /// <summary>
        /// Get/set the minimun allowed value of this attribute.
        /// </summary>
        public float MinValue { get; private set; } = 0F;

        /// <summary>
        /// Get/set the maximun allowed value of this attribute.
        /// </summary>
        public float MaxValue { get; private set; } = 0F;

        /// <summary>
        /// Get/set the upgrade cost of this attribute.
        /// </summary>
        public int Cost { get; private set; } = 0;

        /// <summary>
        /// Get/set formula type to which this attribute will be applied.
        /// </summary>
        public GameEnums.AttributeFormulas FormulaType { get; private set; } = GameEnums.AttributeFormulas.None;

        /// <summary>
        /// Get/set attribute type.
        /// </summary>
        public GameEnums.AttributeType AttributeType { get; private set; } = GameEnums.AttributeType.Max;

        /// <summary>
        /// Get/set a list of levels. This contain information for a specific level (value by which is increased and the result of this update).
        /// </summary>
        public List<LevelsAttribute> UpdateLevels { get; private set; } 

        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseAttribute()
        {
            // The default constructor leaves an empty level list, never null.
            this.UpdateLevels = new List<LevelsAttribute>(15);
        }

        /// <summary>
        /// Return a clone of this attribute class.
        /// </summary>
        public BaseAttribute Clone()
        {
            return new BaseAttribute(this);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">Identifier of this attribute</param>
        /// <param name="value">Value of this attribute</param>
        /// <param name="minValue">Minimun allowed value of this attribute</param>
        /// <param name="maxValue">Maximun allowed value of this attribute</param>
        /// <param name="cost">Upgrade cost of this attribute</param>
        /// <param name="updateLevels">Updade levels information of this attribute</param>
        /// <param name="formula">Formula to which this attribute will be applied</param>
        /// <param name="attrType">Attribute type</param>
        public BaseAttribute(uint id, float value, float minValue, float maxValue, int cost, List<LevelsAttribute> updateLevels, GameEnums.AttributeFormulas formula, GameEnums.AttributeType attrType)
        {
            // An id of 0 means "unassigned": a fresh unique id is generated instead.
            if (id == 0U)
            {
                this.Id = IdGenerator.GetNewUId();
            }
            else
            {
                this.Id = id;
            }
            this.AttributeType = attrType;
            this.FormulaType = formula;
            this.MinValue = minValue;
            // A max below the min is raised to the min, e.g. min 5, max 3 gives max 5.
            this.MaxValue = (maxValue > minValue) ? maxValue : minValue ;
            // Only the lower bound is applied to the value. A value above MaxValue is kept as
            // given, e.g. min 0, max 10, value 12 stays 12.
            this.Value = (value < minValue) ? minValue : value ;
            this.Cost = cost;
            List<LevelsAttribute> levels = new List<LevelsAttribute>(15);

            // A null updateLevels throws here. The list is copied, but the LevelsAttribute entries
            // themselves are shared with the caller.
            for(int i = 0; i < updateLevels.Count; i++)
            {
                levels.Add(updateLevels[i]);
            }
            this.UpdateLevels = new List<LevelsAttribute>(levels);
        }

        /// <summary>
        /// Construcmtor.
        /// </summary>
        /// <param name="attribute">BaseAttribute object which will be cloned</param>
        public BaseAttribute(BaseAttribute attribute)
        {
            this.Id = attribute.Id;
            this.FormulaType = attribute.FormulaType;
            this.MinValue = attribute.MinValue;
            this.MaxValue = attribute.MaxValue;
            this.Value = attribute.Value;
            this.Cost = attribute.Cost;
            this.AttributeType = attribute.AttributeType;
            // Replaced below by a copy, so the clone gets its own list. Its LevelsAttribute
            // entries are shared with the source, so editing a level changes both.
            this.UpdateLevels = attribute.UpdateLevels;
            List<LevelsAttribute> levels = new List<LevelsAttribute>(15);

            for (int i = 0; i < attribute.UpdateLevels.Count; i++)
            {
                levels.Add(attribute.UpdateLevels[i]);
            }
            this.UpdateLevels = new List<LevelsAttribute>(levels);
        }
    }
}
