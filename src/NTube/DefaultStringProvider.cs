using DummyStrings;

namespace NTube
{
    /// <summary>
    /// The collection panels' texts from the constant English labels.
    /// </summary>
    public class DefaultStringProvider : ICollectionStackPanelStrings
    {
        public string NoItemsFound
        {
            get { return Strings.noItemsFound; }
        }
    }
}
