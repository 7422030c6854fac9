namespace QuaviRio
{
    /// <summary>The order summary's configuration file name and the caption of its read error.</summary>
    public static class FileNames
    {
        public const string CONFIG_XML = "OrderSummaryConfig.xml";
        public const string ERROR_1 = "Order summary configuration error";
    }
}
