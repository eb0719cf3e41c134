using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace Zalvetor.Common.Services.Interfaces
{
    /// <summary>
    /// Looks up addresses for map points, with a cache and callback-based lookups that can be
    /// cancelled.
    /// </summary>
    public interface IAddressService
    {
        event Action FinishedWork;

        void Cancel();

        void Dispose();

        string GetAddress(Point point);

        void GetAddress(Point point, Action<AddressResultArgs> resultCallBack);

        /// <summary>
        /// The request id is handed back in AddressResultArgs so overlapping lookups can be told
        /// apart.
        /// </summary>
        void GetAddress(Point point, Action<AddressResultArgs> resultCallBack, Guid requestId);

        IEnumerable<KeyValuePair<Point, string>> GetCachedItems();

        bool IsAccessable { get; }

        bool IsAvaliable { get; }

        void SetCulture(CultureInfo culture);

        bool TryGetFromCache(Point point, out string address);
    }
}
