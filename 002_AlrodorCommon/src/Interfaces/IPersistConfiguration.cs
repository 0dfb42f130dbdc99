namespace Alrodor.Common.Interfaces
{
    /// <summary>
    /// A configuration that loads its settings from and saves them to a store.
    /// </summary>
    public interface IPersistConfiguration
    {
        void LoadConfig();
        void SaveConfig();
    }
}
