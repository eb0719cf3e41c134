namespace Zalvetor.PhoneFilter.Client.Utils.ReportMetaData.Manager
{
    /// <summary>
    /// A header cell of a printed table: the resource key of its text, its cell style key and how
    /// many columns it spans.
    /// </summary>
    public class ReportColumnMetadata
    {
        public ReportColumnMetadata(string resourceName, string styleKey, int columnSpan = 1)
        {
            ResourceName = resourceName;
            StyleKey = styleKey;
            ColumnSpan = columnSpan;
        }

        public string ResourceName { get; private set; }

        public string StyleKey { get; private set; }

        public int ColumnSpan { get; private set; }
    }
}
