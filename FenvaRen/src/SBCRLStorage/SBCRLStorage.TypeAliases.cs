/*
 * Holds four shared static lookup slots: two int values for criteria and two short values for
 * options, all zero until assigned.
 */
using System.Security.Cryptography;
using SBStringList;
using SBCustomCertStorage;
using SBTypes;
using SBX509;
using System.Runtime.CompilerServices;

namespace SBCRLStorage
{
    internal static class TSBCRLLookupCriterion
    {
        public static int Value;
    }

    /// <summary>
    /// The singular and plural classes have separate fields, so setting one leaves the other
    /// unchanged.
    /// </summary>
    internal static class TSBCRLLookupCriteria
    {
        public static int Value;
    }

    internal static class TSBCRLLookupOption
    {
        public static short Value;
    }

    internal static class TSBCRLLookupOptions
    {
        public static short Value;
    }
}
