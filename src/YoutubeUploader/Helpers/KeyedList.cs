using System.Collections.Generic;
using System.Linq;

namespace YoutubeUploader.Helpers
{
    /// <summary>
    /// A model for implementing grouped lists in LongListSelectors.
    /// </summary>
    /// <typeparam name="TItem">The type of items in the list.</typeparam>
    public class KeyedList<TKey, TItem> : List<TItem>
    {
        /// <summary>
        /// Group header shown by the LongListSelector; only this class or subclasses can change it.
        /// </summary>
        public TKey Key { get; protected set; }

        /// <summary>
        /// Items are copied into the list when it is built.
        /// </summary>
        public KeyedList(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        /// <summary>
        /// Takes the key from the grouping.
        /// </summary>
        public KeyedList(IGrouping<TKey, TItem> grouping) : base(grouping)
        {
            Key = grouping.Key;
        }
    }
}
