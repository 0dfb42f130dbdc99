/*
 * Collects Task objects in an ArrayList and keeps TaskLevel at the lowest severity code of the
 * tasks added through Add, Merge or the single-task constructor. The level starts at Resolved and
 * only moves down.
 */
using System.Collections;
using Alrodor.Common.Interfaces;

namespace Alrodor.Common
{
    public class TaskList : System.Collections.ArrayList
    {
        /// <summary>
        /// An empty list reports Resolved; adding a task with a smaller severity code lowers it.
        /// </summary>
        public SeverityTypeCode _taskLevel = SeverityTypeCode.Resolved;
        
        public TaskList()
        {
        }
        public TaskList(Task task)
        {
            this.Add(task);
        }
        public new Task this[int index]
        {
            get { return base[index] as Task; }
            set { base[index] = value; }
        }
        public SeverityTypeCode TaskLevel
        {
            get
            {
                return _taskLevel;
            }
        }
        /// <summary>
        /// Hides ArrayList.Add with a typed version; a null task is skipped and leaves the level
        /// unchanged.
        /// </summary>
        public new void Add(Task task)
        {
            if (task != null)
            {
                if (_taskLevel > task.Severity)
                {
                    _taskLevel = task.Severity;
                }
                base.Add(task);
            }
        }
        /// <summary>
        /// Appends every task of the other list and lowers the level the same way as Add. Returns
        /// true when at least one task was appended, false for a null or empty list.
        /// </summary>
        public bool Merge(TaskList tasks)
        {
            bool retVal = false;
            if (tasks != null)
            {
                foreach (Task task in tasks)
                {
                    if (_taskLevel > task.Severity)
                    {
                        _taskLevel = task.Severity;
                    }
                    base.Add(task);
                    retVal = true;
                }
            }
            return retVal;
        }
    }
}
