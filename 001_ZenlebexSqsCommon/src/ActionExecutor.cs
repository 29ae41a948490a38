/*
 * Runs queued actions one at a time. Enqueue appends them in array order, and each Update starts
 * the next action, calling its ProcessAction, once the current one is null or reports IsFinish.
 * While the queue is empty, Update raises the static OnActionQueueClear on every call, even if the
 * last started action is still running.
 */
using System.Collections.Generic;
namespace Zenlebex.Sqs.Common
{
    public class ActionExecutor
    {
        private Queue<BaseAction> _excuteQueue = new Queue<BaseAction>();
        private BaseAction _currentAction;
        public static System.Action OnActionQueueClear = delegate { };

        public void Enqueue(BaseAction[] actions)
        {
            for(int index = 0; index < actions.Length; index++)
            {
                _excuteQueue.Enqueue(actions[index]);
            }
        }

        public void Update()
        {
            if(_excuteQueue.Count != 0)
            {
                if(_currentAction == null || _currentAction.IsFinish)
                {
                    ExcuteNextAction();
                }
            }
            else
            {
                OnActionQueueClear();
            }
        }

        private void ExcuteNextAction()
        {
            if(_excuteQueue.Count != 0)
            {
                _currentAction = _excuteQueue.Dequeue();
                _currentAction.ProcessAction();
            }
            else
            {
                _currentAction = null;
            }
        }
    }
}
