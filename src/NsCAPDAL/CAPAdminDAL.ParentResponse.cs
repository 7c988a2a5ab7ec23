/*
 * Sends a parent's response and remarks for one serial number and student to
 * uspUpdateParentResponse and returns ErrorMessage, which is empty on success.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        public string UpdateParentResponse(int SerialNo, int StudentId, String ParentResponse, String Remarks)
        {
            CmdCAP = new SqlCommand();

            // SerialNo goes as a SmallInt and StudentId as an Int.
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@ParentResponse", SqlDbType.VarChar, 200, ParentResponse);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);

            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateParentResponse");

            return ErrorMessage;
        }
    }
}
