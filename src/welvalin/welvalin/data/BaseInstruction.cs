using System;
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// One step of a level's game flow. The flow creates it by class name with the "Key, Value"
    /// parameters of the flow JSON, calls Init, then checks it (trigger condition) or executes it
    /// (result); a result reports that it is done through onCompleteInstruction.
    /// </summary>
    [Serializable]
    public abstract class Instruction
    {
        #region protected vars
        protected Dictionary<string, object> parameters = new Dictionary<string, object>();
        #endregion

        #region public vars
        public Action<Instruction> onCompleteInstruction;
        public bool wasExecuted = false;
        #endregion

        #region constructors
        public Instruction()
        {
        }

        public Instruction(List<string> parameters)
        {
            if (parameters == null)
            {
                return;
            }
            for (int i = 0; i < parameters.Count; i++)
            {
                string entry = parameters[i];
                int comma = entry.IndexOf(',');
                if (comma < 0)
                {
                    this.parameters[entry.Trim()] = string.Empty;
                    continue;
                }
                this.parameters[entry.Substring(0, comma).Trim()] = entry.Substring(comma + 1).Trim();
            }
        }
        #endregion

        #region public methods
        public abstract void Init();

        public abstract bool CheckInstruction();

        public abstract bool ExecuteInstruction();

        public virtual void ExecuteStoredResults()
        {
            if (onCompleteInstruction != null)
            {
                Action<Instruction> callback = onCompleteInstruction;
                onCompleteInstruction = null;
                callback(this);
            }
        }

        public virtual void OnRestart()
        {
            onCompleteInstruction = null;
            wasExecuted = false;
        }

        public virtual void Destroy()
        {
            onCompleteInstruction = null;
        }
        #endregion
    }
}
