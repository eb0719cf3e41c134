namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Metering mode the camera used.
    /// </summary>
    public enum ExifMeteringMode : ushort
    {
        Unknown = 0,
        Average = 1,
        CenterWeightedAverage = 2,
        Spot = 3,
        MultiSpot = 4,
        MultiSegment = 5,
        Partial = 6,
        Other = 255
    }
}
