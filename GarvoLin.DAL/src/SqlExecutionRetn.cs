/*
 * Holds the return code, message and id read back from a stored procedure's outputs.
 */
using System;

namespace GarvoLin.DAL
{
    public class SqlExecutionRetn
    {
        public int return_code;
        public string return_msgm;
        public int return_id;
        public System.Guid request_id;
    }
}
