/*
 * Chooses the SQL script set for a provider string by returning the Oracle or SQL Server lookup's
 * getInstance result.
 */
using System;
using System.Linq;
using System.Data.SqlClient;

namespace FenvaRen
{
    public class SQLLookupFactory
    {
        public SQLLookupFactory() { }
        public static SQLLookup Load(string provider)
        {
            // The ordinal, case-sensitive match sends "oracle" to SQL Server, and a null provider
            // throws NullReferenceException.
            if (provider.Contains("Oracle")) return SQLLookupOracle.getInstance();
            else return SQLLookupMS.getInstance();
        }
    }
}
