namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Exposure program is the class of program that the camera used to set exposure when the picture is taken.    
    /// </summary>
    public enum ExifExposureProgram : short
    {
        /// <summary>
        /// The underlying type is short, unlike the ushort used by the other tag enums, so casts
        /// must go through short.
        /// </summary>
        NotDefined = 0,

        Manual = 1,

        ProgramAE = 2,

        AperturePriorityAE = 3,

        ShutterSpeedPriorityAE = 4,

        Creative = 5,

        Action = 6,

        Portrait = 7,

        Landscape = 8,

        Bulb = 9
    }
}
