namespace MAT.Document
{
    /// <summary>
    /// A data setup with values for every characteristic of its firmware
    /// </summary>
    public interface IFullDataSetup : IDataSetup
    {
        bool IsDefault { get; }
    }
}
