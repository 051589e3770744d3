/*
 * Builds stages from flow data by creating Instruction subclasses from class names, then drives
 * them: ProcessFlow starts actions whose conditions pass, and RunResults walks each action's
 * result instructions. Completion callbacks and stage changes call back into ProcessFlow
 * synchronously, so stageEntries and each action's run counter mark outdated loops and callbacks,
 * which must stop. returnStage holds where an interrupting loopable stage resumes. Init must come
 * before StartFlow; IOnUpdate does nothing until StartFlow, ChangeFlow or IOnRestart sets
 * flowStarted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Runs the flow JSON of a level (or boss): a list of stages named after GameEnums.GameFlow.
    /// Each stage holds actions; an action starts once all its trigger conditions pass, then runs
    /// its result instructions one after the other, each waiting for its onCompleteInstruction.
    /// A stage whose actions are all done hands over to the next non-loopable stage of the list.
    /// Loopable stages (Tutorial, Gameover, Restart) are entered only by ChangeFlow or a restart,
    /// and when done the flow goes back to the stage they interrupted.
    /// </summary>
    [Serializable]
    public class GameplayFlowController
    {
        #region private types
        /// <summary>
        /// Tried first when resolving an instruction class name; a name not found under it is
        /// looked up as given.
        /// </summary>
        private const string InstructionsNamespace = "welvalin.welvalin.data.";

        private enum ActionState
        {
            Waiting,
            Running,
            /// <summary>
            /// Retry marks an action whose current result instruction refused to execute;
            /// ProcessFlow resumes it on the next pass without checking its conditions again.
            /// </summary>
            Retry,
            Done
        }

        private class FlowAction
        {
            public List<Instruction> conditions = new List<Instruction>();
            public List<Instruction> results = new List<Instruction>();
            public ActionState state = ActionState.Waiting;
            /// <summary>
            /// Index of the next result to run.
            /// </summary>
            public int nextResult = 0;
            /// <summary>
            /// Raised by every reset, so callbacks and loops captured in an earlier run can tell
            /// they are outdated.
            /// </summary>
            public int run = 0;
            /// <summary>
            /// These two catch a completion callback fired inside ExecuteInstruction, so RunResults
            /// continues in its own loop and does not start a nested one.
            /// </summary>
            public bool executing = false;
            public bool completedWhileExecuting = false;
        }

        private class FlowStage
        {
            public GameEnums.GameFlow flow = GameEnums.GameFlow.None;
            public bool loopable = false;
            public List<FlowAction> actions = new List<FlowAction>();
        }
        #endregion

        #region private vars
        private List<FlowStage> stages = new List<FlowStage>();
        private List<Instruction> instructions = new List<Instruction>();
        private int flowId = -1;
        /// <summary>
        /// Stage chosen by Init, kept for restarts.
        /// </summary>
        private int firstStage = -1;
        private int currentStage = -1;
        /// <summary>
        /// Where a loopable stage goes back to, or -1 if there is none.
        /// </summary>
        private int returnStage = -1;
        /// <summary>
        /// Counts stage changes so a running ProcessFlow loop can see that it has been superseded.
        /// </summary>
        private int stageEntries = 0;
        private bool flowStarted = false;
        #endregion

        #region public methods
        public void Init(int id, GameEnums.GameFlow startFlow)
        {
            Clear();
            flowId = id;
            // If no data is found the controller stays empty, so StartFlow logs an error and does
            // nothing.
            List<GameFlowActionsData> data = EG_Singleton<DataDDBB>.GetInstance().GetFlowData(id);
            if (data == null)
            {
                Debug.LogError("GAME FLOW NOT FOUND " + id);
                return;
            }
            for (int i = 0; i < data.Count; i++)
            {
                stages.Add(CreateStage(data[i]));
            }
            // Each instruction is initialised once here, and EnterStage initialises a stage's
            // instructions again on every entry.
            for (int i = 0; i < instructions.Count; i++)
            {
                instructions[i].Init();
            }
            // The first stage with a matching flow is used; later duplicates are never reached by
            // name.
            firstStage = GetStageIndex(startFlow);
            currentStage = firstStage;
            if (firstStage < 0)
            {
                Debug.LogError("GAME FLOW " + id + " HAS NO STAGE " + startFlow);
            }
        }

        public void StartFlow()
        {
            if (currentStage < 0)
            {
                Debug.LogError("GAME FLOW " + flowId + " CANNOT START");
                return;
            }
            flowStarted = true;
            // -1 gives no return stage, so a loopable start stage stays current, with all its
            // actions done, once it finishes.
            EnterStage(currentStage, -1);
        }

        public void ChangeFlow(GameEnums.GameFlow flow)
        {
            int index = GetStageIndex(flow);
            if (index < 0)
            {
                Debug.LogWarning("GAME FLOW " + flowId + " HAS NO STAGE " + flow);
                return;
            }
            int back = -1;
            if (currentStage >= 0)
            {
                // When leaving a loopable stage its own return stage is passed on, so chained
                // interruptions such as Tutorial then Gameover still go back to the last
                // non-loopable stage and not to each other.
                back = stages[currentStage].loopable ? returnStage : currentStage;
            }
            flowStarted = true;
            EnterStage(index, back);
        }

        public void ChangeToNextFlow()
        {
            if (currentStage < 0)
            {
                return;
            }
            // From a loopable stage this returns to the stage it interrupted; from a normal stage
            // it moves to the next non-loopable stage, or stays if there is none.
            if (stages[currentStage].loopable)
            {
                ReturnFromStage();
                return;
            }
            int next = GetNextStage(currentStage);
            if (next >= 0)
            {
                EnterStage(next, -1);
            }
        }

        public void ProcessFlow()
        {
            if (currentStage < 0)
            {
                return;
            }
            // If an action's results change the stage, directly or through CheckStageFinished,
            // stageEntries moves on and this loop stops, because these actions are no longer
            // current.
            int entry = stageEntries;
            FlowStage stage = stages[currentStage];
            for (int i = 0; i < stage.actions.Count; i++)
            {
                FlowAction action = stage.actions[i];
                // Conditions are checked only while an action is Waiting. Running actions are left
                // to their callbacks, Done actions are skipped, and Retry resumes at the refused
                // instruction.
                if ((action.state == ActionState.Waiting && CheckConditions(action)) || action.state == ActionState.Retry)
                {
                    action.state = ActionState.Running;
                    RunResults(stage, action, action.run);
                }
                if (entry != stageEntries)
                {
                    return;
                }
            }
            // Also covers stages with no actions, which finish as soon as they are entered.
            CheckStageFinished(stage);
        }

        public void IOnUpdate()
        {
            if (flowStarted)
            {
                ProcessFlow();
            }
        }

        public void IOnRestart()
        {
            // OnRestart comes before the resets; each reset raises the run counter, so callbacks
            // still pending from before the restart are ignored.
            for (int i = 0; i < instructions.Count; i++)
            {
                instructions[i].OnRestart();
            }
            for (int i = 0; i < stages.Count; i++)
            {
                for (int j = 0; j < stages[i].actions.Count; j++)
                {
                    ResetAction(stages[i].actions[j]);
                }
            }
            if (firstStage < 0)
            {
                return;
            }
            flowStarted = true;
            // A Restart stage plays first and then returns to the first non-loopable stage after
            // firstStage, not to firstStage itself: with stages [Intro, Restart, Game] and
            // firstStage 0, Restart returns to 2.
            int restart = GetStageIndex(GameEnums.GameFlow.Restart);
            if (restart < 0)
            {
                EnterStage(firstStage, -1);
                return;
            }
            EnterStage(restart, GetNextStage(firstStage));
        }

        public void IDestroy()
        {
            Clear();
        }
        #endregion

        #region private methods
        private FlowStage CreateStage(GameFlowActionsData data)
        {
            FlowStage stage = new FlowStage();
            stage.loopable = data.Loopable;
            // An unknown stage name keeps its actions under None.
            if (!Enum.TryParse(data.Id, out stage.flow))
            {
                Debug.LogError("GAME FLOW " + flowId + " UNKNOWN STAGE " + data.Id);
                stage.flow = GameEnums.GameFlow.None;
            }
            for (int i = 0; i < data.Actions.Count; i++)
            {
                FlowAction action = new FlowAction();
                GameFlowJsonData actionData = data.Actions[i];
                for (int j = 0; j < actionData.TriggerConditions.Count; j++)
                {
                    // An instruction that fails to resolve or construct is skipped, so the action
                    // keeps the rest; an action left with no conditions starts on the first pass.
                    AddInstruction(action.conditions, actionData.TriggerConditions[j].ClassName, actionData.TriggerConditions[j].ParametersToParse);
                }
                for (int j = 0; j < actionData.ResultToExecute.Count; j++)
                {
                    AddInstruction(action.results, actionData.ResultToExecute[j].ClassName, actionData.ResultToExecute[j].ParametersToParse);
                }
                stage.actions.Add(action);
            }
            return stage;
        }

        private void AddInstruction(List<Instruction> list, string className, List<string> parameters)
        {
            string prefix = InstructionsNamespace;
            Type type = Helpers.FindType(prefix, className);
            if (type == null)
            {
                prefix = string.Empty;
                type = Helpers.FindType(prefix, className);
            }
            // Only concrete subclasses of Instruction are accepted.
            if (type == null || type.IsAbstract || !type.IsSubclassOf(typeof(Instruction)))
            {
                Debug.LogError("GAME FLOW " + flowId + " UNKNOWN INSTRUCTION " + className);
                return;
            }
            try
            {
                Instruction instruction = Helpers.CreateInstance<Instruction>(prefix, className, parameters ?? new List<string>());
                list.Add(instruction);
                // This shared list is what Init, IOnRestart and Clear walk.
                instructions.Add(instruction);
            }
            catch (Exception e)
            {
                // Logs the inner exception's message when there is one.
                Debug.LogError("GAME FLOW " + flowId + " WRONG PARAMETERS FOR " + className + ": " + (e.InnerException ?? e).Message);
            }
        }

        private int GetStageIndex(GameEnums.GameFlow flow)
        {
            for (int i = 0; i < stages.Count; i++)
            {
                if (stages[i].flow == flow)
                {
                    return i;
                }
            }
            return -1;
        }

        private int GetNextStage(int index)
        {
            // Loopable stages are skipped, so they are reached only by name.
            for (int i = index + 1; i < stages.Count; i++)
            {
                if (!stages[i].loopable)
                {
                    return i;
                }
            }
            return -1;
        }

        private void EnterStage(int index, int back)
        {
            FlowStage stage = stages[index];
            currentStage = index;
            returnStage = stage.loopable ? back : -1;
            // Raised before processing, so a ProcessFlow loop still running on the old stage stops
            // after its current action.
            stageEntries++;
            for (int i = 0; i < stage.actions.Count; i++)
            {
                FlowAction action = stage.actions[i];
                // Every action is reset and its instructions initialised again, so re-entering a
                // stage replays it from the start.
                ResetAction(action);
                for (int j = 0; j < action.conditions.Count; j++)
                {
                    action.conditions[j].Init();
                }
                for (int j = 0; j < action.results.Count; j++)
                {
                    action.results[j].Init();
                }
            }
            // Actions whose conditions already pass run in this same call, which can carry on
            // through several stages.
            ProcessFlow();
        }

        private void ReturnFromStage()
        {
            int back = returnStage;
            // Cleared first, so a second call does nothing; the interrupted stage resumes with its
            // actions as they were, not reset.
            returnStage = -1;
            if (back < 0)
            {
                return;
            }
            currentStage = back;
            stageEntries++;
            ProcessFlow();
        }

        private void ResetAction(FlowAction action)
        {
            action.run++;
            action.state = ActionState.Waiting;
            action.nextResult = 0;
            action.executing = false;
            action.completedWhileExecuting = false;
        }

        private bool CheckConditions(FlowAction action)
        {
            for (int i = 0; i < action.conditions.Count; i++)
            {
                if (!action.conditions[i].CheckInstruction())
                {
                    return false;
                }
            }
            return true;
        }

        private void RunResults(FlowStage stage, FlowAction action, int run)
        {
            // Keeps going while results complete synchronously; it stops when an instruction is
            // pending or refused, or when the action is reset.
            while (action.run == run && action.state == ActionState.Running)
            {
                if (action.nextResult >= action.results.Count)
                {
                    action.state = ActionState.Done;
                    CheckStageFinished(stage);
                    return;
                }
                Instruction instruction = action.results[action.nextResult];
                action.nextResult++;
                // Results whose wasExecuted flag is set are passed over without waiting.
                if (instruction.wasExecuted)
                {
                    continue;
                }
                action.executing = true;
                action.completedWhileExecuting = false;
                // The callback captures run, so a completion that arrives after the action was
                // reset is dropped.
                instruction.onCompleteInstruction = (done) => OnInstructionCompleted(stage, action, run);
                bool executed = instruction.ExecuteInstruction();
                // Executing can change the stage or reset this action; in that case this loop must
                // not touch the action again.
                if (action.run != run)
                {
                    return;
                }
                action.executing = false;
                // A refused instruction is stepped back and retried on the next pass; its callback
                // is removed so a late completion cannot advance the action.
                if (!executed)
                {
                    instruction.onCompleteInstruction = null;
                    action.nextResult--;
                    action.state = ActionState.Retry;
                    return;
                }
                // Still pending: OnInstructionCompleted resumes this loop when the instruction
                // reports completion.
                if (!action.completedWhileExecuting)
                {
                    return;
                }
            }
        }

        private void OnInstructionCompleted(FlowStage stage, FlowAction action, int run)
        {
            if (action.run != run || action.state != ActionState.Running)
            {
                return;
            }
            // A completion during ExecuteInstruction only sets the flag, and the outer RunResults
            // loop continues once that call returns.
            if (action.executing)
            {
                action.completedWhileExecuting = true;
                return;
            }
            RunResults(stage, action, run);
        }

        private void CheckStageFinished(FlowStage stage)
        {
            // Ignores actions of a stage that is no longer current.
            if (currentStage < 0 || stages[currentStage] != stage)
            {
                return;
            }
            for (int i = 0; i < stage.actions.Count; i++)
            {
                if (stage.actions[i].state != ActionState.Done)
                {
                    return;
                }
            }
            if (stage.loopable)
            {
                ReturnFromStage();
                return;
            }
            // A finished last non-loopable stage stays current and nothing further happens.
            int next = GetNextStage(currentStage);
            if (next >= 0)
            {
                EnterStage(next, -1);
            }
        }

        private void Clear()
        {
            for (int i = 0; i < instructions.Count; i++)
            {
                // Every instruction is destroyed before the lists are dropped; stageEntries is
                // left as it is, since it only has to change.
                instructions[i].Destroy();
            }
            instructions.Clear();
            stages.Clear();
            flowId = -1;
            firstStage = -1;
            currentStage = -1;
            returnStage = -1;
            flowStarted = false;
        }
        #endregion
    }
}
