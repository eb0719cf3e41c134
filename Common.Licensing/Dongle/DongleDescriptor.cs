using System;
using SafeNet;
using Zalvetor.Common.Services.Interfaces.Licensing;

namespace Common.Licensing.Dongle
{
    /// <summary>
    /// One dongle as SafeNet reports it, with the licence data read from it and the outcome of the
    /// last operation.
    /// </summary>
    internal class DongleDescriptor
    {
        public DongleDescriptor(SafeNetDongle dongleInfo)
        {
            DongleInfo = dongleInfo;
            Status = DongleStatuses.Ok;
        }

        public SafeNetDongle DongleInfo { get; private set; }

        public string Serial => DongleInfo.Id;

        public DongleTypes Type => DongleInfo.Type == ESafeNetDongleType.Local ? DongleTypes.Hardware : DongleTypes.Network;

        public DongleStatuses Status { get; set; }

        /// <summary>
        /// The licence bytes read from the dongle; null until a read succeeded.
        /// </summary>
        public byte[] Data { get; set; }

        public Exception LastError { get; set; }

        public bool IsLoggedIn => DongleInfo.IsLoggedIn;

        /// <summary>
        /// Logs in to the given feature. A full network feature gives TooManyLogins, any other
        /// failure UnknownError.
        /// </summary>
        public bool LogIn(string featureId)
        {
            var status = DongleInfo.Login(new SafeNetFeature(featureId));
            if (status == ESafeNetStatusCode.StatusOk)
            {
                Status = DongleStatuses.Ok;
                return true;
            }
            Status = status == ESafeNetStatusCode.TooManyUsers ? DongleStatuses.TooManyLogins : DongleStatuses.UnknownError;
            return false;
        }

        public void LogOut()
        {
            DongleInfo.Logout();
        }
    }
}
