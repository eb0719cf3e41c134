#region

using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zalvetor.Logger;
using Common.Infrastructure.Collections;
using Common.WPF.Services.Thumbnail;

#endregion

namespace Common.WPF.Services
{
    /// <summary>
    /// Extracts thumbnails on a background worker and hands each result to the request's token.
    /// When containers are registered, a second worker writes new thumbnails into them whenever the
    /// extraction queue is idle.
    /// </summary>
    public class ThumbnailService : IDisposable
    {
        /// <summary>
        /// Height limit used for extractions without a container, in pixels.
        /// </summary>
        private const int DefaultThumbnailSize = 80;

        private readonly ConcurrentDictionary<Guid, IThumbnailContainer> _containers
            = new ConcurrentDictionary<Guid, IThumbnailContainer>();

        private readonly BlockQueue<ThumbnailRequest> _pendingThumbnailRequests;
        private readonly BlockKeyCollection<string, StoreThumbnailRequest> _pendingStoreRequests;
        private readonly Thread _thumbnailWorker;
        private Thread _storeWorker;
        private readonly ManualResetEvent _storeRequestsFlag = new ManualResetEvent(false);

        private IThumbnailContainer _defaultContainer;
        private static BitmapImage _emptyImage;

        /// <summary>
        /// The placeholder is built once per process, before any instance exists.
        /// </summary>
        static ThumbnailService() { CreateEmptyImage(); }

        /// <summary>
        ///     Create a new instance of <see cref="ThumbnailService" />
        /// </summary>
        public ThumbnailService()
        {
            _pendingThumbnailRequests = new BlockQueue<ThumbnailRequest>();
            // The store worker only runs while this queue is idle. Each time the queue drains, the
            // flag is set so pending thumbnails get written to their containers, and taking a new
            // request resets it, so extraction has priority over storing.
            _pendingThumbnailRequests.OnEmpty += () => _storeRequestsFlag.Set();
            _pendingStoreRequests = new BlockKeyCollection<string, StoreThumbnailRequest>(r => r.ImageId);
            _thumbnailWorker = new Thread(TaskProcessThumbnailRequests);
            // WPF imaging objects are created on this thread, so it runs in a single-threaded
            // apartment.
            _thumbnailWorker.SetApartmentState(ApartmentState.STA);
            _thumbnailWorker.IsBackground = true;
            _thumbnailWorker.Name = "Tumbnail.Worker";
            _thumbnailWorker.Start();
        }

        /// <summary>
        ///     Gets an empty image
        /// </summary>
        public static BitmapImage EmptyImage
        {
            get { return _emptyImage; }
        }

        /// <summary>
        ///     Adds a container to the thumbnail service
        /// </summary>
        /// <param name="container"></param>
        public void AddContainer(IThumbnailContainer container)
        {
            // An invalid size is rejected before the container is registered.
            if (container.ThumbnailSize <= 0)
                throw new ArgumentException("ThumbnailSize must be grater than 0");
            try
            {
                // The first container added becomes the default. Guid.Empty resolves to it.
                if (_defaultContainer == null)
                {
                    _defaultContainer = container;
                }
                _containers.TryAdd(container.Id, container);
                // The store worker is started only when the first container is registered. Before
                // that, no store requests are ever queued.
                if (_containers.Count == 1)
                {
                    _storeWorker = new Thread(TaskProcessStoreRequests);
                    _storeWorker.IsBackground = true;
                    _storeWorker.SetApartmentState(ApartmentState.STA);
                    _storeWorker.Name = "Store.Worker";
                    _storeWorker.Start();
                }
            }
            catch (Exception ex)
            {
                LoggerService.WriteError(ex);
            }
        }

        /// <summary>
        ///     Extracts a thumbnail from a file
        /// </summary>
        /// <param name="imagePath"> The path of the image </param>
        /// <param name="imageId"> An unique id for the image, this is used to populate the thumbnail container </param>
        /// <param name="callback"> Callback to invoke when the extraction finished for for canceling extraction </param>
        /// <param name="outPutPath"> If specified the image will be saved </param>
        /// <returns></returns>
        public ExtractionToken<ThumbnailExtractionResult> ExtractThumbnail(string imagePath, string imageId,
            Action<ThumbnailExtractionResult> callback = null, string outPutPath = null)
        {
            return ExtractThumbnail(imagePath, Guid.Empty, imageId, callback, outPutPath);
        }

        /// <summary>
        ///     Extracts a thumbnail from a file
        /// </summary>
        /// <param name="imagePath"> The path of the image </param>
        /// <param name="containerId"> The id of the container to store the image in, if <see cref="Guid.Empty" /> gets the default container </param>
        /// <param name="imageId"> An unique id for the image, this is used to populate the thumbnail container </param>
        /// <param name="callback"> Callback to invoke when the extraction finished for for canceling extraction </param>
        /// <param name="outPutPath"> If specified the image will be saved </param>
        /// <returns></returns>
        public ExtractionToken<ThumbnailExtractionResult> ExtractThumbnail(string imagePath, Guid containerId,
            string imageId,
            Action<ThumbnailExtractionResult> callback = null, string outPutPath = null)
        {
            var token = new ExtractionToken<ThumbnailExtractionResult>(callback);
            _pendingThumbnailRequests.Add(new ThumbnailRequest(imagePath, containerId, token, imageId, outPutPath));
            return token;
        }

        /// <summary>
        ///     Extracts a thumbnail from a stream
        /// </summary>
        /// <param name="imageSream"> The stream </param>
        /// <param name="imageId"> An unique id for the image, this is used to populate the thumbnail container </param>
        /// <param name="callback"> Callback to invoke when the operation finished for for canceling extraction </param>
        /// <param name="outPutPath"> If specified the image will be saved </param>
        /// <returns></returns>
        public ExtractionToken<ThumbnailExtractionResult> ExtractThumbnail(Stream imageSream, string imageId,
            Action<ThumbnailExtractionResult> callback = null, string outPutPath = null)
        {
            return ExtractThumbnail(imageSream, Guid.Empty, imageId, callback, outPutPath);
        }

        /// <summary>
        ///     Extracts a thumbnail from a stream
        /// </summary>
        /// <param name="imageSream"> The stream </param>
        /// <param name="containerId"> The id of the container to store the image in, if <see cref="Guid.Empty" /> gets the default container</param>
        /// <param name="imageId"> An unique id for the image, this is used to populate the thumbnail container </param>
        /// <param name="callback"> Callback to invoke when the operation finished for for canceling extraction </param>
        /// <param name="outPutPath"> If specified the image will be saved </param>
        /// <returns></returns>
        public ExtractionToken<ThumbnailExtractionResult> ExtractThumbnail(Stream imageSream, Guid containerId,
            string ImageId,
            Action<ThumbnailExtractionResult> callback = null, string outPutPath = null)
        {
            var token = new ExtractionToken<ThumbnailExtractionResult>(callback);
            _pendingThumbnailRequests.Add(new ThumbnailRequest(imageSream, containerId, token, ImageId, outPutPath));
            return token;
        }

        /// <summary>
        ///     Gets the thumbnail image associated with the given id and the given container id, if not found returns null.
        /// </summary>
        /// <param name="containerId"> The if of the container </param>
        /// <param name="imageId"> The image id </param>
        /// <param name="image"> The thumbnail image </param>
        /// <returns></returns>
        public bool TryGetThumbnail(Guid containerId,string imageId, out BitmapImage image)
        {
            image = null;
            StoreThumbnailRequest request;
            if (_pendingStoreRequests.TryGetValue(imageId, out request))
            {
                // Data still waiting to be stored is served before any container is asked.
                image = CreateBitmapImage(request.ThumbnailData);
                return image != null;
            }
            IThumbnailContainer container;
            if (_containers.TryGetValue(containerId, out container))
            {
                byte[] data = container.GetThumbnail(imageId);
                if (data == null)
                    image = null;
                else
                    image = CreateBitmapImage(data);
                // Data the container returns that cannot be decoded counts as not found.
                return image != null;
            }
            return false;
        }

        /// <summary>
        /// Gets the thumbnail image associated with the given id from the default container if exists, otherwise returns null.
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public bool TryGetThumbnail(string imageId, out BitmapImage image)
        {
            image = null;
            var container = _defaultContainer;
            return _defaultContainer != null && TryGetThumbnail(container.Id, imageId, out image);
        }

        /// <summary>
        ///     Clears all containers
        /// </summary>
        public void Clear()
        {
            // Clears every registered container. The Clear overload throws if a container cannot
            // be resolved.
            foreach (var id in _containers.Keys)
                Clear(id);
        }

        /// <summary>
        ///     Clears the given container id, if not found throws exception
        /// </summary>
        /// <param name="containerId"> The id of the container </param>
        public void Clear(Guid containerId)
        {
            IThumbnailContainer container = GetContainerById(containerId);
            if (container == null)
                throw new ArgumentException("No Container exists to clear");
            container.Clear();
        }

        /// <summary>
        /// Saves the given container to a stream if exists, throws exception otherwise
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="containerId"> </param>
        public void Save(Stream stream, Guid containerId)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            IThumbnailContainer container = GetContainerById(containerId);
            if (container == null)
                throw new ArgumentException("No container exists.");
            container.Save(stream);
        }

        /// <summary>
        /// Saves the given container to path if exists, otherwise throws exception
        /// </summary>
        /// <param name="path"></param>
        /// <param name="containerId"> </param>
        public void Save(string path, Guid containerId)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentNullException("path");
            IThumbnailContainer container = GetContainerById(containerId);
            if (container == null)
                throw new ArgumentException("No container exists.");
            container.Save(path);
        }

        /// <summary>
        /// Disposes the <see cref="ThumbnailService"/> object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Marks both collections completed and wakes the store worker, so both worker
                // loops can see a null request and return.
                _pendingStoreRequests.IsCompleted = true;
                _pendingThumbnailRequests.IsCompleted = true;
                _storeRequestsFlag.Set();
            }
        }

        private IThumbnailContainer GetContainerById(Guid id)
        {
            IThumbnailContainer container = _defaultContainer;
            // Guid.Empty returns the default container, which is null when no container has been
            // added. Callers treat null as "no container".
            if (id != Guid.Empty && !_containers.TryGetValue(id, out container))
                throw new ArgumentException("Cant find container with given the id");
            return container;
        }

        private static Stream ExtractThumbnail(string file, int size)
        {
            using (var fs = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // An empty file yields null, which callers answer with the placeholder image.
                if (fs.Length == 0)
                    return null;
                return ExtractThumbnail(fs, size);
            }
        }

        private static Stream ExtractThumbnail(Stream stream, int size)
        {
            // A null or empty stream yields null, the same as an empty file.
            if (stream == null || stream.Length == 0)
                return null;
            using (var image = System.Drawing.Image.FromStream(stream))
            {
                Size thumbSize = GetThumbSize(image.Width, image.Height, size);
                // GetThumbnailImage requires an abort callback. This one never aborts.
                using (Image thumb = image.GetThumbnailImage(thumbSize.Width, thumbSize.Height, () => false, IntPtr.Zero))
                {
                    var resultStream = new MemoryStream();
                    // The thumbnail is written in the same format as the source picture, and the
                    // stream is left positioned at its end.
                    thumb.Save(resultStream, image.RawFormat);
                    return resultStream;
                }
            }
        }

        private static void ProcessRequestNoContainer(ThumbnailRequest request)
        {
            ThumbnailExtractionResult result;
            try
            {
                using (Stream thumbStream = (request.Data == null ? ExtractThumbnail(request.Path, DefaultThumbnailSize) : ExtractThumbnail(request.Data, DefaultThumbnailSize)))
                {
                    if (thumbStream != null)
                    {
                        using (var ms = new MemoryStream())
                        {
                            // The stream was just written and is still positioned at its end, so
                            // it is rewound before copying.
                            thumbStream.Position = 0;
                            thumbStream.CopyTo(ms);
                            result = CreateResult(ms.ToArray(), request.OutputPath);
                        }
                    }
                    else
                    {
                        // Without containers, an empty picture gets the placeholder and no
                        // exception. The container path reports an EmptyImageException instead.
                        result = new ThumbnailExtractionResult(request.OutputPath, _emptyImage, null);
                    }
                }
            }
            catch (Exception ex)
            {
                result = new ThumbnailExtractionResult(request.OutputPath, _emptyImage, ex);
            }

            request.Token.SetResult(result);
        }

        /// <summary>
        /// Serves a cached thumbnail when the container has one. Otherwise it extracts the
        /// thumbnail and queues it for storing, including an empty entry for an empty picture.
        /// </summary>
        private void ProcessRequestInContainer(ThumbnailRequest request, IThumbnailContainer container)
        {
            ThumbnailExtractionResult result;
            try
            {
                var thumbData = container.GetThumbnail(request.ImageId);
                if (thumbData == null)
                {
                    Stream thumbStream =
                        (request.Data == null
                            ? ExtractThumbnail(request.Path, container.ThumbnailSize)
                            : ExtractThumbnail(request.Data, container.ThumbnailSize));
                    if (thumbStream != null)
                    {
                        var thumbDataBytes = new byte[thumbStream.Length];
                        // Rewinds the stream before reading, for the same reason.
                        thumbStream.Seek(0, SeekOrigin.Begin);
                        thumbStream.Read(thumbDataBytes, 0, thumbDataBytes.Length);
                        result = CreateResult(thumbDataBytes, request.OutputPath);
                        _pendingStoreRequests.Add(new StoreThumbnailRequest(request.ImageId,
                            container.Id,
                            thumbDataBytes));
                    }
                    else
                    {
                        // An empty byte array is stored for an empty picture. A later request for
                        // the same id then reaches the zero-length branch below and gets the
                        // placeholder without reading the source again.
                        result = new ThumbnailExtractionResult(null, _emptyImage, new EmptyImageException());
                        _pendingStoreRequests.Add(new StoreThumbnailRequest(request.ImageId,
                            container.Id,
                            new byte[0]));
                    }
                }
                else
                {
                    // Zero-length cached data marks a picture that was found to be empty earlier.
                    if (thumbData.Length > 0)
                    {
                        using (var ms = new MemoryStream())
                        {
                            ms.Write(thumbData, 0, thumbData.Length);
                            result = CreateResult(ms.ToArray(), request.OutputPath);
                        }
                    }
                    else
                    {
                        result = new ThumbnailExtractionResult(null, _emptyImage, new EmptyImageException());
                    }
                }
            }
            catch (Exception ex)
            {
                result = new ThumbnailExtractionResult(request.OutputPath, _emptyImage, ex);
            }
            request.Token.SetResult(result);
        }

        private void TaskProcessThumbnailRequests()
        {
            while (true)
            {
                ThumbnailRequest request = null;
                request = _pendingThumbnailRequests.GetNext();
                if (request == null) return;
                // Pauses the store worker while this request is handled. The flag is set again
                // only when the queue reports it is empty.
                _storeRequestsFlag.Reset();
                // A canceled request is dropped and its token never gets a result.
                if (request.Token.IsCanceled) continue;
                // With no containers registered, nothing is cached and every request extracts from
                // its source.
                if (_containers.Count == 0)
                {
                    ProcessRequestNoContainer(request);
                    continue;
                }
                try
                {
                    StoreThumbnailRequest storeRequest;
                    // A thumbnail that has been extracted but not yet written to its container is
                    // reused from the pending store requests, so the picture is not read again.
                    // The lookup uses the image id only, whatever container was asked for.
                    if (_pendingStoreRequests.TryGetValue(request.ImageId, out storeRequest))
                    {
                        // An empty entry marks an empty picture, answered with the placeholder as
                        // in the container path.
                        ThumbnailExtractionResult result = storeRequest.ThumbnailData.Length > 0
                            ? CreateResult(storeRequest.ThumbnailData, request.OutputPath)
                            : new ThumbnailExtractionResult(null, _emptyImage, new EmptyImageException());
                        request.Token.SetResult(result);
                        continue;
                    }
                    IThumbnailContainer container = _defaultContainer;
                    if (request.ContainerId != Guid.Empty && !_containers.TryGetValue(request.ContainerId, out container))
                    {
                        // When the container id is unknown, the error is logged and the token gets
                        // no result.
                        LoggerService.WriteError("Cant find container with given the id");
                        continue;
                    }
                    ProcessRequestInContainer(request, container);
                }
                catch (Exception ex)
                {
                    LoggerService.WriteError("Failed process thumbnail request, error: {0}", ex);
                    ThumbnailExtractionResult result = new ThumbnailExtractionResult(request.OutputPath, _emptyImage, ex);
                    request.Token.SetResult(result);
                }
            }
        }

        private static ThumbnailExtractionResult CreateResult(BitmapImage image, byte[] imageData,
            string outputPath = null)
        {
            Exception exception = null;
            // The file is written only when an output path is given and there is data to write. A
            // write failure is returned in the result together with the image.
            if (outputPath != null && imageData != null && imageData.Length > 0)
            {
                try
                {
                    using (FileStream fs = File.Create(outputPath))
                    {
                        fs.Write(imageData, 0, imageData.Length);
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }
            return new ThumbnailExtractionResult(outputPath, image, imageData, exception);
        }

        private static ThumbnailExtractionResult CreateResult(byte[] image, string outputPath = null)
        {
            BitmapImage bitmapImage = CreateBitmapImage(image);
            return CreateResult(bitmapImage, image, outputPath);
        }

        /// <summary>
        /// Scales only by height, keeping the aspect ratio. Pictures no taller than the limit keep
        /// their own size. For example, 400x300 with a limit of 80 gives a width of 80*400/300 =
        /// 106 and a height of 80. The Max(1, ...) calls keep both sides at least 1 pixel, even for
        /// a very wide picture.
        /// </summary>
        private static Size GetThumbSize(int width, int height, int containerHeight)
        {
            var thumbWidth = Math.Max(1, width);
            var thumbHeight = Math.Max(1, height);
            if (height > containerHeight)
            {
                thumbWidth = Math.Max(1, (containerHeight * width) / thumbHeight);
                thumbHeight = containerHeight;
            }
            return new Size(thumbWidth, thumbHeight);
        }

        private void TaskProcessStoreRequests()
        {
            while (true)
            {
                // Blocks until the thumbnail queue is idle or the service is disposed, since
                // Dispose also sets the flag.
                _storeRequestsFlag.WaitOne();
                StoreThumbnailRequest request;
                // Peek leaves the request in the collection, so TryGetThumbnail and the thumbnail
                // worker can still find its data by image id until the request is removed below.
                lock (_pendingStoreRequests)
                {
                    request = _pendingStoreRequests.Peek();
                }
                // A null request ends the worker. This is how the thread exits after Dispose marks
                // the collection completed.
                if (request == null) return;
                try
                {
                    IThumbnailContainer container;
                    if (!_containers.TryGetValue(request.ContainerId, out container))
                    {
                        LoggerService.WriteError("Cant find container with given the id");
                        continue;
                    }
                    container.AddThumbnail(request.ImageId, request.ThumbnailData);
                }
                catch (Exception ex)
                {
                    LoggerService.WriteError("Failed to store thumbnail, error: {0}", ex);
                }
                // The request is removed even when storing failed or the container was not found,
                // so one bad request cannot block the others.
                _pendingStoreRequests.Remove(request);
                request.Dispose();
            }
        }

        /// <summary>
        ///     Creates a <see cref="BitmapImage" /> from a byte array
        /// </summary>
        /// <param name="thumbData"> The byte array </param>
        /// <returns></returns>
        public static BitmapImage CreateBitmapImage(byte[] thumbData)
        {
            using (var ms = new MemoryStream())
            {
                ms.Write(thumbData, 0, thumbData.Length);
                return CreateBitmapImage(ms);
            }
        }

        /// <summary>
        ///     Creates a <see cref="BitmapImage" /> from a stream
        /// </summary>
        /// <param name="thumbStream"> The stream </param>
        /// <returns></returns>
        public static BitmapImage CreateBitmapImage(Stream thumbStream)
        {
            if (thumbStream == null)
                return null;
            try
            {
                var bi = new BitmapImage();
                thumbStream.Seek(0, SeekOrigin.Begin);
                bi.BeginInit();
                bi.StreamSource = thumbStream;
                bi.CreateOptions = BitmapCreateOptions.None;
                // OnLoad decodes everything during EndInit, so the memory stream can be disposed
                // right after this returns.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
                // Freezing lets the image be used on threads other than the worker thread that
                // created it, such as the UI thread.
                bi.Freeze();
                return bi;
            }
            catch (Exception ex)
            {
                LoggerService.WriteError("Failed to create thumbnail, error: {0}", ex);
            }
            return null;
        }

        private static BitmapImage CreateThumbnailImage(Stream data, int width, int height)
        {
            if (data == null || data == Stream.Null)
                return null;
            try
            {
                var bi = new BitmapImage();
                data.Seek(0, SeekOrigin.Begin);
                bi.BeginInit();
                if (height > 0)
                    bi.DecodePixelHeight = height;
                if (width > 0)
                    bi.DecodePixelWidth = width;
                bi.StreamSource = data;
                bi.CreateOptions = BitmapCreateOptions.None;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
                bi.Freeze();
                return bi;
            }
            catch (Exception ex)
            {
                LoggerService.WriteError("Failed to create thumbnail, error: {0}", ex);
            }
            return null;
        }

        /// <summary>
        ///     Creates the empty image
        /// </summary>
        private static void CreateEmptyImage()
        {
            // A single byte holds the one 1-bit pixel, so the stride below is 1.
            var pixels = new byte[1];
            var bw = new BitmapPalette(new[] { Colors.White });
            // A 1x1 indexed image whose only palette entry is white.
            var source = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Indexed1, bw, pixels, 1);
            var encoding = new JpegBitmapEncoder();
            using (var ms = new MemoryStream())
            {
                encoding.Frames.Add(BitmapFrame.Create(source));
                encoding.Save(ms);
                // Decoded at 1x1 so the placeholder stays as small as possible.
                _emptyImage = CreateThumbnailImage(ms, 1, 1);
            }
        }
    }
}
