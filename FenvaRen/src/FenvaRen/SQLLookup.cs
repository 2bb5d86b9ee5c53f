/*
 * Looks up strings by an SQLLookupQ key: Get returns an array and GetFirst a single string. The
 * keys are numbered 0 to 12 and cover database version rows, Quartz scheduler tables, config
 * values, timestamps and job list pages.
 */
namespace FenvaRen
{
    public interface SQLLookup
    {
        string[] Get(SQLLookupQ key);
        string GetFirst(SQLLookupQ key);
    }

    public enum SQLLookupQ
    {
        CREATE_DBVERS = 0,
        UPDATE_DBVERS = 1,
        UPDATE_QUARTZ25TO26 = 2,
        CREATE_QUARTZ26 = 3,
        CREATE_SCHEDULER311 = 4,
        GET_CONFIG_DBVERSION = 5,
        GET_CONFIG_ORIGDB = 6,
        CLEAR_CONFIG_ORIGDB = 7,
        SELECT_TIMESTAMP = 8,
        SELECT_JOBHISTORY_FORMAT = 9,
        TIMESTAMP_FUNCTION = 10,
        DEFAULT_PAGE_GET_JOBS = 11,
        LISTRUNS_PAGE_GET_RUNS = 12
    }
}
