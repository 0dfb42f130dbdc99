namespace Alrodor.Common
{
    public enum DatabaseStatusEnum
    {
        Normal = 0, // item to not share with result but used locally only
        /// <summary>
        /// Each lock state is a single bit, so states combine with |. For example, Locked_ReadOnly
        /// | Locked_Backup is 0x000A.
        /// </summary>
        Locked_DBOUseOnly = 0x0001,
        Locked_ReadOnly = 0x0002,
        Locked_SingleUserMode = 0x0004,
        Locked_Backup = 0x0008,
        Locked_AccessViolation = 0x0010,
        Locked_Integrity = 0x0020
    }
}
