#region

using System;
using System.IO;

#endregion

namespace Common.WPF.Services.Thumbnail
{
    /// <summary>
    /// Defines an interface for a thumbnail container 
    /// </summary>
    public interface IThumbnailContainer
    {   
        /// <summary>
        /// Gets the id of the container
        /// </summary>
        Guid Id { get; }
        /// <summary>
        /// Gets the desired thumbnail size
        /// </summary>
        int ThumbnailSize { get; }
        /// <summary> 
        /// Adds a thumbnail into the container
        /// </summary>
        /// <param name="id">The unique id for the thumbnail</param>
        /// <param name="imageData">The raw data representing the image</param>
        void AddThumbnail(string id, byte[] imageData);

        /// <summary>
        /// Gets the thumbnail with the given id
        /// </summary>
        /// <param name="id">The unique id for the thumbnail</param>
        byte[] GetThumbnail(string id);

        /// <summary>
        /// Clears the container
        /// </summary>
        void Clear();

        /// <summary>
        /// Saves the container to a stream
        /// </summary>
        /// <param name="stream"></param>
        void Save(Stream stream);

        /// <summary>
        /// Saves the container to a path
        /// </summary>
        /// <param name="path">The path to save the container to</param>
        void Save(string path);
    }
}
