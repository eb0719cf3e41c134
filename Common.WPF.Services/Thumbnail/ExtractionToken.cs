using System;

namespace Common.WPF.Services.Thumbnail
{
    /// <summary>
    /// Handed back for one extraction request: it receives the request's result, passes it to the
    /// callback, and can cancel a request that has not been taken yet.
    /// </summary>
    public class ExtractionToken<T>
    {
        private readonly Action<T> _callback;
        private volatile bool _isCanceled;

        public ExtractionToken(Action<T> callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// The result, once the request is done.
        /// </summary>
        public T Result { get; private set; }

        public bool IsCanceled
        {
            get { return _isCanceled; }
        }

        /// <summary>
        /// A request canceled before the worker takes it is dropped, and its token gets no result.
        /// </summary>
        public void Cancel()
        {
            _isCanceled = true;
        }

        public void SetResult(T result)
        {
            Result = result;
            if (_callback != null)
                _callback(result);
        }
    }
}
