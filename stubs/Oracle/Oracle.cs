// Stand-in for Oracle's ADO.NET client (Oracle.ManagedDataAccess), which is not served for net48 and
// has no database to reach here. It holds only the types DataStore's Oracle insert names; no provider
// is registered, so no command of this type is ever made.
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Decimal,
        Int32
    }

    public abstract class OracleCommand : DbCommand
    {
        public new OracleParameterCollection Parameters { get { return (OracleParameterCollection)base.Parameters; } }
    }

    public abstract class OracleParameterCollection : DbParameterCollection
    {
        public OracleParameter Add(OracleParameter parameter)
        {
            Add((object)parameter);
            return parameter;
        }
    }

    public class OracleParameter : DbParameter
    {
        public OracleParameter(string parameterName, OracleDbType type)
        {
            ParameterName = parameterName;
            OracleDbType = type;
            Direction = ParameterDirection.Output;
        }

        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.Object; }
    }
}

namespace Oracle.ManagedDataAccess.Types
{
    public struct OracleDecimal
    {
        public OracleDecimal(decimal value) { Value = value; }

        public decimal Value { get; private set; }
    }
}
