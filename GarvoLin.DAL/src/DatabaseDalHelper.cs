/*
 * Declares callbacks taking a SqlDataReader or an integer index.
 */
using System.Data.SqlClient;

namespace GarvoLin.DAL
{
    public delegate void HandleResultSet(SqlDataReader oReader);
    public delegate void HandleStoredProcedure(int Index);
}
