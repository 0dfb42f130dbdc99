namespace Alrodor.Common
{
    /// <summary>
    /// The handler receives only the task, with no sender.
    /// </summary>
    public delegate void TaskEventHandler(Task task);

}
