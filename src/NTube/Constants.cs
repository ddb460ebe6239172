namespace NTube
{
    /// <summary>
    /// collection of constants for parameters
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// max results to return per query
        /// </summary>
        public const int MaxResultsPerQuery = 15;
        
        /// <summary>
        /// max items stored in a list box
        /// </summary>
        public const int MaxItemsPerListBox = 100;
        
        /// <summary>
        /// max items in the "single" style items
        /// </summary>
        public const int MaxItemsMinimalView = 3;
    } 
}
