// Stand-in for the HASP run-time API (namespace Aladdin.HASP), which no package registry serves.
// It holds only the members that SafeNet calls. No key is ever found: log-in and GetInfo
// answer HaspNotFound, and no session is ever opened.
using System;

namespace Aladdin.HASP
{
    /// <summary>
    /// Status values; names and numbers are those of SafeNet.ESafeNetStatusCode, which converts
    /// them by number and by name.
    /// </summary>
    public enum HaspStatus
    {
        StatusOk = 0,
        HaspNotFound = 7,
        LocalCommErr = 33,
    }

    public enum HaspFileId
    {
        ReadWrite,
    }

    public class HaspFeature
    {
        private HaspFeature(int featureId)
        {
            FeatureId = featureId;
        }

        public static HaspFeature Default { get { return FromFeature(0); } }

        public int FeatureId { get; private set; }

        public static HaspFeature FromFeature(int featureId)
        {
            return new HaspFeature(featureId);
        }
    }

    public class Hasp : IDisposable
    {
        public Hasp(HaspFeature feature)
        {
            Feature = feature;
        }

        public HaspFeature Feature { get; private set; }

        public static HaspStatus GetInfo(string scope, string format, string vendorCode, ref string info)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Login(string vendorCode, string scope)
        {
            return HaspStatus.HaspNotFound;
        }

        public bool IsLoggedIn()
        {
            return false;
        }

        public void Logout()
        {
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile();
        }

        public void Dispose()
        {
        }
    }

    public class HaspFile : IDisposable
    {
        public int FilePos { get; set; }

        public HaspStatus Read(byte[] buffer, int offset, int length)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Write(byte[] buffer, int offset, int length)
        {
            return HaspStatus.HaspNotFound;
        }

        public void Dispose()
        {
        }
    }
}
