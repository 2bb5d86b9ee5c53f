/*
 * Holds one shared TElLzmaEncProps reference, null until assigned.
 */
using SBUtils;

namespace SBLzmaEnc
{
    internal static class PTElLzmaEncProps
    {
        public static TElLzmaEncProps Props;
    }
}
