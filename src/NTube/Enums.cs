using System;

namespace NTube
{
    /// <summary>
    /// Type of video post
    /// </summary>
    public enum PostType : int
    {
        /// <summary>
        /// default for Google OAuth 1.0 authentication
        /// </summary>
        VideoUploadPost,

        /// <summary>
        /// Video upload via PUT
        /// </summary>
        VideoUploadPut,

        /// <summary>
        /// Google OAuth 2.0 authentication
        /// </summary>
        VideoUploadPostOAuth2,

        // no posting ability
        None
    };

    /// <summary>
    /// Video quality flags
    /// </summary>
    [Flags]
    public enum VideoQuality
    {
        /// <summary>
        /// These values do not form distinct bits (37 = 32+4+1, 22 = 16+4+2, 18 = 16+2), so
        /// combining or testing them with bitwise operators gives ambiguous results. Compare them
        /// as whole values.
        /// </summary>
        HD = 37,
        HQ = 22,
        LQ = 18
    };
}
