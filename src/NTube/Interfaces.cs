using System.Collections.Generic;

namespace NTube
{
    /// <summary>
    /// Interface used by the listbox to obtain UIElements to display episodes
    /// </summary>
    public interface ICollectionStackPanelStrings
    {
        /// <summary>
        /// String to display if there are no videos found
        /// </summary>
        string NoItemsFound { get; }
    }

    /// <summary>
    /// interface used for object collection control
    /// </summary>
    public interface IYouTubeCollection
    {
        /// <summary>
        /// get/set a video in the collection by index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        object this[int index] { get; set; }

        /// <summary>
        /// clear the collection
        /// </summary>
        void Clear();

        /// <summary>
        /// returns the number of items in the collection
        /// </summary>
        /// <returns></returns>
        int Count();

        /// <summary>
        /// an enumerator for the collection
        /// </summary>
        /// <returns></returns>
        IEnumerable<object> GetEnumerator();
    }
}
