namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// The kind of a dataset. Private = 100 is the setting's default.
    /// </summary>
    public enum DatasetTypeCode
    {
        Private = 100,
        Standard = 200,
        DraviriaDTS = 300
    }
}
