/*
 * Data-access methods for employee increments and promotions, opening staff-leave balances, leave
 * requests with substitute faculty and file attachments, and approval of pending leaves. Each
 * method builds a fresh SqlCommand in the shared CmdEmp field and adds parameters to it through
 * AddParameter. Read methods then call FillDataTable or FillDataSet and return dtEmp or dsEmp.
 * Write methods either use an execution helper or open their own connection and transaction, run a
 * first command, add bulk copies or looped commands on that same transaction, and commit or roll
 * back. CmdEmp, ConEmp, tranEmp and ErrorMessage are instance fields reused by every call, so each
 * call overwrites the previous call's state.
 */
namespace NsCAPDAL
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.IO;
	public partial class CAPEmpDAL
	{
		#region Already Used
		///EmployeesIncrement.aspx
		public string DeleteEmployeeIncrement(int SerialNo)
		{
			// Cleared so the returned string reflects only this call.
			ErrorMessage = string.Empty;
			CmdEmp = new SqlCommand();
			// The mode flag 'D' is sent together with the serial number alone, which identifies
			// the increment row for uspInsertIncrement.
			AddParameter("@mode", SqlDbType.Char, 1, 'D');
			AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
			SqlCommandExecution(CommandType.StoredProcedure, "uspInsertIncrement");
			return ErrorMessage;
		}
		//EmployeePage.aspx
		public DataTable GetEmployeesList_ForFilter(int DepartmentId, int DesignationId, char ReportType,char EmployeeType)
		{
			CmdEmp = new SqlCommand();
			// An id of zero or less leaves its parameter out entirely instead of sending 0, so
			// that filter is not passed to the procedure.
			if (DepartmentId > 0) { AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId); }
			if (DesignationId > 0) { AddParameter("@designationid", SqlDbType.TinyInt, 0, DesignationId); }
			AddParameter("@reporttype",SqlDbType.Char,1,ReportType);
			// '-' means no employee-type filter, so the parameter is omitted.
			if(EmployeeType!='-') AddParameter("@employeetype",SqlDbType.Char,1,EmployeeType);
			FillDataTable("uspgetstafflist");
			return dtEmp;
		}
		//EmployeePromotion.aspx: PRINCIPAL
		public DataTable GetEmployeesListForPromotion(int DepartmentId, int DesignationId)
		{
			CmdEmp = new SqlCommand();
			// Unlike the filtered staff list, both ids are always sent here, even when they are 0.
			AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
			AddParameter("@designationid", SqlDbType.TinyInt, 0, DesignationId);
			FillDataTable("uspgetemployeesforpromotion");
			return dtEmp;
		}
		//EmployeePromotion.aspx
		public string SaveEmployeesPromotion(string UpdateQuery, DataTable DTPromotions)
		{
			ErrorMessage = "";
			CmdEmp = new SqlCommand();
			// The caller's UpdateQuery runs first as raw text inside the same transaction as the
			// inserts, so if the bulk copy fails the update is rolled back as well.
			CmdEmp.CommandType = CommandType.Text;
			CmdEmp.CommandText = UpdateQuery;
			using (ConEmp = new SqlConnection(ConStrng))
			{
				try
				{
					ConEmp.Open();
					tranEmp = ConEmp.BeginTransaction();
					CmdEmp.Connection = ConEmp;
					CmdEmp.Transaction = tranEmp;
					CmdEmp.ExecuteNonQuery();
					//save new promotions
					CmdEmp.CommandText = "select isnull(max(serialno)+1,1) from tblemployeepromotion";
					object retVal = CmdEmp.ExecuteScalar();
					int SerialNo = 0;
					if (retVal != null && retVal != DBNull.Value)
					{
						SerialNo = Convert.ToInt32(retVal);
					}
					// Serials are numbered consecutively from that value. With a start of 42 and
					// three rows, the rows get 42, 43 and 44. DTPromotions must therefore contain
					// a serialno column.
					foreach (DataRow dr in DTPromotions.Rows)
					{
						dr["serialno"] = SerialNo;
						SerialNo += 1;
					}
					DTPromotions.AcceptChanges();
					// The bulk copy is bound to tranEmp, so it commits or rolls back together with
					// the update query.
					SqlBulkCopy saveLeaveData = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
					saveLeaveData.DestinationTableName = "tblemployeepromotion";
					saveLeaveData.WriteToServer(DTPromotions);
					tranEmp.Commit();
				}
				catch (Exception e)
				{
					// Rollback is attempted only while the transaction still has a connection.
					// Once it has been committed or aborted, Connection is null and Rollback would
					// throw.
					if (tranEmp != null && tranEmp.Connection != null) { tranEmp.Rollback(); }
					ErrorMessage = e.Message;
				}
			}
			return ErrorMessage;
		}

		//EmployeePromotion.aspx
		public DataTable GetEmployeePromotionDetails(int EmployeeId)
		{
			CmdEmp = new SqlCommand();
			AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
			FillDataTable("uspgetpromotiondetails");
			return dtEmp;
		}
		//EmployeePromotion.aspx
		public string DeleteEmployeePromotion(int SerialNo)
		{
			CmdEmp = new SqlCommand();
			AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
			// The result is whatever the transactional helper leaves in ErrorMessage.
			SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspdeleteemployeepromotion");
			return ErrorMessage;
		}
		////Branch:StaffLeave
		public DataSet GetBranchesByDepartment(int DepartmentId)
		{
			CmdEmp = new SqlCommand();
			AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
			// Returns a DataSet, so callers read the result tables from dsEmp rather than dtEmp.
			FillDataSet("uspgetbranchesbydepartment");
			return dsEmp;
		}
		///Branch:StaffLeave
		public DataTable GetStaffLeaveYears()
		{
			CmdEmp = new SqlCommand();
			FillDataTable("uspgetstaffleaveyears");
			return dtEmp;
		}
		///Branch:StaffLeave
		public string saveEmployeeLeaves(string Year, DataTable _dtLeaveParticulrars, int DepartmentId, int EmployeeId)
		{
			ErrorMessage = "";
			CmdEmp = new SqlCommand();
			if (DepartmentId > 0) { AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId); }
			if (EmployeeId > 0) { AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId); }
			// Year arrives as a string but is sent as a SmallInt, so it must hold a number in
			// SmallInt range.
			AddParameter("@academicyear", SqlDbType.SmallInt, 0, Year);
			CmdEmp.CommandType = CommandType.StoredProcedure;
			CmdEmp.CommandText = "uspsavestaffopeningleaves";
			using (ConEmp = new SqlConnection(ConStrng))
			{
				try
				{
					ConEmp.Open();
					tranEmp = ConEmp.BeginTransaction();
					CmdEmp.Connection = ConEmp;
					CmdEmp.Transaction = tranEmp;
					// The opening-leaves procedure always runs. The particulars are bulk-copied
					// only when the table has rows, so a null or empty table saves just the
					// procedure's work.
					CmdEmp.ExecuteNonQuery();
					if (_dtLeaveParticulrars != null && _dtLeaveParticulrars.Rows.Count > 0)
					{
						SqlBulkCopy saveLeaveData = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
						// The rows go in batches of 60, all under one transaction. For example,
						// 150 rows are sent as 60, 60 and 30. Each copy operation times out after
						// 30 seconds.
						saveLeaveData.BatchSize = 60;
						saveLeaveData.BulkCopyTimeout = 30;
						saveLeaveData.DestinationTableName = "tblStaffLeaves";
						saveLeaveData.WriteToServer(_dtLeaveParticulrars);
					}
					tranEmp.Commit();
				}
				catch (Exception e)
				{
					if (tranEmp != null && tranEmp.Connection != null) { tranEmp.Rollback(); }
					ErrorMessage = e.Message;
				}
			}
			return ErrorMessage;
		}
		///Branch:StaffLeave
		public DataTable GetStaffLeavesToAdjust(int DepartmentId,int AcademicYear)
		{
			CmdEmp = new SqlCommand();
			AddParameter("@academicyear",SqlDbType.SmallInt,0,AcademicYear);
			AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
			FillDataTable("uspgetstaffleavestoadjust");
			return dtEmp;
		}
		///Branch:StaffLeave
		public string UpdateStaffLeaves(string DeleteQuery,DataTable DTStaffLeaves)
		{
			ErrorMessage = string.Empty;
			CmdEmp = new SqlCommand();
			// DeleteQuery runs before the bulk copy on the same transaction, so a failed copy also
			// restores the deleted rows.
			CmdEmp.CommandText = DeleteQuery;
			CmdEmp.CommandType = CommandType.Text;
			using (ConEmp = new SqlConnection(ConStrng))
			{
				try
				{
					ConEmp.Open();
					tranEmp = ConEmp.BeginTransaction();
					CmdEmp.Connection = ConEmp;
					CmdEmp.Transaction = tranEmp;
					CmdEmp.ExecuteNonQuery();
					SqlBulkCopy updateLeaves = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
					updateLeaves.DestinationTableName = "tblstaffopeningleaves";
					updateLeaves.WriteToServer(DTStaffLeaves);
					tranEmp.Commit();
				}
				catch (Exception e)
				{
					ErrorMessage = e.Message;
					if (tranEmp != null && tranEmp.Connection != null) { tranEmp.Rollback(); }
				}
			}
			return ErrorMessage;
		}
		///Branch:StaffLeave
		public DataTable ShowStaffLeaves(int EmployeeId, out int AcademicYear)
		{
			AcademicYear = 0;
			CmdEmp = new SqlCommand();
			AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
            // @academicyear is sent as null and marked InputOutput so the procedure can report the
            // year it used.
            AddParameter("@academicyear", SqlDbType.SmallInt, 0, null);            
			CmdEmp.Parameters["@academicyear"].Direction = ParameterDirection.InputOutput;
			FillDataTable("uspShowLeaveHistory");
			// The out value stays 0 when the procedure returns no year. Convert.ToInt16 matches
			// the SmallInt parameter type.
			if (CmdEmp.Parameters["@academicyear"].Value != DBNull.Value)
			{
				AcademicYear = Convert.ToInt16(CmdEmp.Parameters["@academicyear"].Value);
			}
			return dtEmp;
		}
		#endregion

		#region Leave requests and approvals
		////Branch:LeaveRequest.aspx
		public string InsertUpdateStaffLeave(int Slno, int EmployeeId, int LeaveId,string LeaveFrom, string LeaveTo, string IsHalfDay, char LeaveStatus, DataTable DTSubstituteFaculty, string LeaveReason, string FileName)
		{
			ErrorMessage = string.Empty;
			CmdEmp = new SqlCommand();
			AddParameter("@Slno",SqlDbType.Int,0,Slno);
			AddParameter("@LId",SqlDbType.Int,0,LeaveId);
			AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
			AddParameter("@LeaveFrom", SqlDbType.VarChar, 11, LeaveFrom);
			AddParameter("@LeaveTo", SqlDbType.VarChar, 11, LeaveTo);
			// An empty or "-" half-day value leaves the parameter out.
			if (IsHalfDay != "" && IsHalfDay != "-") { AddParameter("@IsHalfDay", SqlDbType.VarChar, 1, IsHalfDay); }
			AddParameter("@leavestatus", SqlDbType.Char, 1, LeaveStatus);
			// Sent as 0 and read back after execution as the first free substitute id.
			AddParameter("@maxsubstituteid", SqlDbType.Int, 0, 0);
			AddParameter("@leavereason", SqlDbType.VarChar,500,LeaveReason);
			if (FileName != "")
			{
				// Any "ajax\" segment is removed from the mapped path, so a request served from an
				// ajax subfolder resolves to the same tempphotos folder. Only the file's extension
				// is passed to the procedure.
				string SourceFileName = HttpContext.Current.Server.MapPath("tempphotos//" + FileName).Replace("ajax\\", "");
				AddParameter("@fileextension", SqlDbType.VarChar, 10, Path.GetExtension(SourceFileName));
			}
			// Slno goes in as the existing serial and comes back as the saved leave's serial.
			CmdEmp.Parameters["@Slno"].Direction = ParameterDirection.InputOutput;
			CmdEmp.Parameters["@maxsubstituteid"].Direction=ParameterDirection.InputOutput;
			CmdEmp.CommandType = CommandType.StoredProcedure;
			using (ConEmp = new SqlConnection(ConStrng))
			{
				try
				{
					ConEmp.Open();
					tranEmp = ConEmp.BeginTransaction();
					CmdEmp.Connection = ConEmp;
					CmdEmp.Transaction = tranEmp;
					CmdEmp.CommandText = "uspInsertUpdateEmployeeLeaveNew";
					CmdEmp.ExecuteNonQuery();
					if (CmdEmp.Parameters["@slno"].Value != DBNull.Value)
					{
						Slno = Convert.ToInt32(CmdEmp.Parameters["@slno"].Value);
					}
					int Id = 0;
					if (CmdEmp.Parameters["@maxsubstituteid"].Value != DBNull.Value)
					{
						Id = Convert.ToInt32(CmdEmp.Parameters["@maxsubstituteid"].Value);
					}
					bool IsSave = true;
					// Substitute rows are numbered consecutively from the returned id and linked
					// to the leave. With an id of 500 and three rows, the ids are 500, 501 and
					// 502, all carrying the same leaveslno. A non-positive id with rows present
					// marks the save as failed.
					if (DTSubstituteFaculty != null && DTSubstituteFaculty.Rows.Count > 0)
					{
                        if (Id > 0)
						{
							foreach (DataRow dr in DTSubstituteFaculty.Rows)
							{
                                dr["ID"] = Id;
                                dr["leaveslno"] = Slno;
                                Id = Id + 1;
							}
							SqlBulkCopy saveSubstituteFaculty = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
							saveSubstituteFaculty.DestinationTableName = "tblSubstituteFaculty";
							saveSubstituteFaculty.WriteToServer(DTSubstituteFaculty);
						}
						else
						{ IsSave = false; }
					}
					//save leave attachments
					if(FileName != "")
					{
						if (Slno == 0) { Slno=Convert.ToInt32(CmdEmp.Parameters["@slno"].Value); }
						string[] DestinationFolder={"leaveattachments"};
						string[] FName = { FileName };
						string[] DestinationFileName = { "doc_" + Slno.ToString() };
						ErrorMessage = SaveMultipleFiles(DestinationFolder, FName, DestinationFileName);
					}
					// The transaction commits only when substitute ids were generated and the file
					// step reported no error. Otherwise everything is rolled back.
					if (IsSave)
					{
						if (ErrorMessage == "") { tranEmp.Commit(); }
						else { tranEmp.Rollback(); }
					}
					else
					{
						ErrorMessage = "Substituteid generation problem";
						tranEmp.Rollback();
					}
                   
				}
				catch (Exception e)
				{
					ErrorMessage = e.Message;
					if (tranEmp != null && tranEmp.Connection != null) { tranEmp.Rollback(); }
				}
			}
			return ErrorMessage;
		}

		////Branch:LeaveApproval
		public string LeaveRequestAccept(int[] ArrId, int[] ArrSubstituteSubjectId)
		{
			ErrorMessage = ""; 
			CmdEmp = new SqlCommand();
			// The command and its two parameters are created once and only their values change on
			// each iteration.
			AddParameter("@id", SqlDbType.Int, 0, 0);
			AddParameter("@subjectid", SqlDbType.SmallInt, 0, 0);
			CmdEmp.CommandText = "uspAcceptRequest";
			CmdEmp.CommandType = CommandType.StoredProcedure;
			using (ConEmp = new SqlConnection(ConStrng))
			{
				try
				{
					ConEmp.Open();
					tranEmp = ConEmp.BeginTransaction();
					CmdEmp.Connection = ConEmp;
					CmdEmp.Transaction = tranEmp;
					// ArrId and ArrSubstituteSubjectId are parallel arrays. A shorter subject
					// array throws inside the try and rolls back every accepted request. An empty
					// ArrId commits an empty transaction and returns "".
					for (int i = 0; i < ArrId.Length; i++)
					{
						CmdEmp.Parameters["@id"].Value = ArrId[i];
						CmdEmp.Parameters["@subjectid"].Value = ArrSubstituteSubjectId[i];
						CmdEmp.ExecuteNonQuery();
					}
					tranEmp.Commit();
				}
				catch (Exception e)
				{
					ErrorMessage = e.Message;
					if (tranEmp != null && tranEmp.Connection != null) { tranEmp.Rollback(); }
				}
			}
			return ErrorMessage;
		}
		/////Branch:ViewPendingLeaves.aspx
		public DataTable ShowPendingLeavesToApprove(int EmployeeId, out char ApprovedBy, out string ErrMsg)
		{
			ErrMsg = "";
			ApprovedBy = '-';
			CmdEmp = new SqlCommand();
			AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
			// Sent as '-' and marked InputOutput. The out value keeps '-' unless the procedure
			// returns a non-null value.
			AddParameter("@approveby", SqlDbType.Char, 1, ApprovedBy);
			CmdEmp.Parameters["@approveby"].Direction = ParameterDirection.InputOutput;
			FillDataTable("usppendingleavestoapprove");
			if (CmdEmp.Parameters["@approveby"].Value != DBNull.Value)
			{
				ApprovedBy = Convert.ToChar(CmdEmp.Parameters["@approveby"].Value);
			}
			// ErrMsg passes on whatever ErrorMessage holds after the fill.
			ErrMsg = ErrorMessage;
			return dtEmp;
		}
		////ViewPendingLeaves.aspx
		public string SavePendingLeaveStatus(string[] UpdateQuery)
		{
			ErrorMessage = string.Empty;
			CmdEmp = new SqlCommand();
			CmdEmp.CommandType = CommandType.Text;
			using (ConEmp = new SqlConnection(ConStrng))
			{
				try
				{
					ConEmp.Open();
					tranEmp = ConEmp.BeginTransaction();
					CmdEmp.Connection = ConEmp;
					CmdEmp.Transaction = tranEmp;
					// The statements run in array order on one transaction, so they all apply or
					// none do.
					for (int i = 0; i < UpdateQuery.Length; i++)
					{
						CmdEmp.CommandText = UpdateQuery[i];
						CmdEmp.ExecuteNonQuery();
					}
					tranEmp.Commit();
				}
				catch (Exception e)
				{
					ErrorMessage = e.Message;
					if (tranEmp != null && tranEmp.Connection != null) { tranEmp.Rollback(); }
				}
			}
			return ErrorMessage;
		}
		////Branch:ViewPendingLeaves.aspx
		public string SavePendingLeaveStatus(string[] UpdateQuery, int[] ArrLeaveSerialNo)
		{
			ErrorMessage = string.Empty;
			CmdEmp = new SqlCommand();
			CmdEmp.CommandType = CommandType.Text;
			using (ConEmp = new SqlConnection(ConStrng))
			{
				try
				{
					ConEmp.Open();
					tranEmp = ConEmp.BeginTransaction();
					CmdEmp.Connection = ConEmp;
					CmdEmp.Transaction = tranEmp;
					for (int i = 0; i < UpdateQuery.Length; i++)
					{
						CmdEmp.CommandText = UpdateQuery[i];
						CmdEmp.ExecuteNonQuery();
					}
					// Clearing the parameters before switching to the stored procedure ensures it
					// receives only @leaveslno.
					CmdEmp.Parameters.Clear();
					AddParameter("@leaveslno", SqlDbType.Int, 0, 0);
					CmdEmp.CommandType = CommandType.StoredProcedure;
					CmdEmp.CommandText = "uspsavefacultyadjustment_onleave";
					// The adjustment procedure runs once per leave serial, after all the status
					// updates, and still inside the same transaction.
					for (int i = 0; i < ArrLeaveSerialNo.Length; i++)
					{
						CmdEmp.Parameters["@leaveslno"].Value = ArrLeaveSerialNo[i];
						CmdEmp.ExecuteNonQuery();
					}
					tranEmp.Commit();
				}
				catch (Exception e)
				{
					ErrorMessage = e.Message;
					if (tranEmp != null && tranEmp.Connection != null) { tranEmp.Rollback(); }
				}
			}
			return ErrorMessage;
		}
		///Branch: admin/ShowPendingLeaves, admin/ViewStaffLeaves
		public DataTable GetSubstituteFaculty(int LeaveSlno)
		{
			CmdEmp = new SqlCommand();
			AddParameter("@leaveslno", SqlDbType.Int, 0, LeaveSlno);
			FillDataTable("uspgetsubstitutedetails");
			return dtEmp;
		}
		///Branch:CAP3\admin\StaffWorkDurationReport.aspx
		public DataSet GetStaffWorkDurationData(int DepartmentId,string FromDate,string ToDate)
		{
			CmdEmp = new SqlCommand();
			if (DepartmentId > 0) { AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId); }
			// The date strings are sent as SqlDbType.Date, so they must be in a form SQL Server
			// can read as a date.
			AddParameter("@fromdate",SqlDbType.Date,0,FromDate);
			AddParameter("@todate",SqlDbType.Date,0,ToDate);
			FillDataSet("uspgetstaffworkdurationdata");
			return dsEmp;
		}
		///Branch:LeaveRequest,StaffLeaveRequest
		///VICEPRINCIPAL USING FOR COMPENSATION LEAVE REQUEST
		public string InsertUpdateStaffLeave(int Slno, int EmployeeId, int LeaveId,string LeaveFrom, string LeaveTo, string IsHalfDay, char LeaveStatus, string LeaveReason, string FileName)
		{
			ErrorMessage = string.Empty;
			CmdEmp = new SqlCommand();
			AddParameter("@Slno",SqlDbType.Int,0,Slno);
			AddParameter("@LId",SqlDbType.Int,0,LeaveId);
			AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
			AddParameter("@LeaveFrom", SqlDbType.VarChar, 11, LeaveFrom);
			AddParameter("@LeaveTo", SqlDbType.VarChar, 11, LeaveTo);
			if (IsHalfDay != "" && IsHalfDay != "-") { AddParameter("@IsHalfDay", SqlDbType.VarChar, 1, IsHalfDay); }
			AddParameter("@leavestatus", SqlDbType.Char, 1, LeaveStatus);
			// This variant always sets @isnoclasswork and sends no substitute rows or
			// @maxsubstituteid.
			AddParameter("@isnoclasswork",SqlDbType.Bit,0,true);
			if (FileName != "")
			{
				string SourceFileName = HttpContext.Current.Server.MapPath("tempphotos//" + FileName).Replace("ajax\\", "");
				AddParameter("@fileextension", SqlDbType.VarChar ,10, Path.GetExtension(SourceFileName));
			}
			AddParameter("@leavereason",SqlDbType.VarChar,150,LeaveReason);
			// Only the serial is InputOutput here; it carries the saved leave's serial back.
			CmdEmp.Parameters["@slno"].Direction = ParameterDirection.InputOutput;
			CmdEmp.CommandType = CommandType.StoredProcedure;
			using (ConEmp = new SqlConnection(ConStrng))
			{
				try
				{
					ConEmp.Open();
					tranEmp = ConEmp.BeginTransaction();
					CmdEmp.Connection = ConEmp;
					CmdEmp.Transaction = tranEmp;
					CmdEmp.CommandText = "uspInsertUpdateEmployeeLeaveNew";
					CmdEmp.ExecuteNonQuery();
					if (CmdEmp.Parameters["@slno"].Value != DBNull.Value)
					{
						Slno = Convert.ToInt32(CmdEmp.Parameters["@slno"].Value);
					}
					//SAVE compensation leave attachment
					if (FileName != "" && Slno > 0)
					{
						string[] DestinationFolder = { "leaveattachments" };
						string[] FName = { FileName };
						string[] DestinationFileName = { "doc_" + Slno.ToString() };
						ErrorMessage = SaveMultipleFiles(DestinationFolder, FName, DestinationFileName);
					}
					// Leave id 1000 triggers a second procedure on the same transaction. Clearing
					// the parameters leaves only the employee and serial for it, and CommandType
					// stays StoredProcedure from above. A serial of 0 sets an error instead, which
					// forces the rollback below.
					if (LeaveId == 1000)//if attendance compensation leave
					{
						if (Slno > 0)
						{
							CmdEmp.Parameters.Clear();
							AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
							AddParameter("@leaveslno", SqlDbType.Int, 0, Slno);
							CmdEmp.CommandText = "uspupdatecompensationleavestatus";
							CmdEmp.ExecuteNonQuery();
						}
						else { ErrorMessage = "Invalid leave serialno."; }
					}
					// Commits only if neither the file save nor the serial check produced a
					// message.
					if (ErrorMessage == "") { tranEmp.Commit(); }
					else { tranEmp.Rollback(); }
                   
				}
				catch (Exception e)
				{
					if (tranEmp != null && tranEmp.Connection != null) { tranEmp.Rollback(); }
					ErrorMessage = e.Message;
				}
			}
			return ErrorMessage;
		}
		//CANCEL COM LEAVE
		public string CancelStaffLeave(string UpdateQuery)
		{
			CmdEmp = new SqlCommand();
			// UpdateQuery is executed as raw text by the transactional helper, and that helper's
			// ErrorMessage is returned.
			SqlCommandExecutionWithTransaction(CommandType.Text, UpdateQuery);
			return ErrorMessage;
		}
		#region Method:Save multiple files
		/// <summary>
		/// Moves uploaded files from tempphotos to their destination folders. The three arrays are
		/// parallel and indexed by DestinationFolder's length. Entries with an empty source or
		/// destination name are skipped. For example, "a.pdf" going to leaveattachments as "doc_17"
		/// becomes doc_17.pdf, overwriting any existing file, and the temp copy is then deleted.
		/// Returns "" on success.
		/// </summary>
		private string SaveMultipleFiles(string[] DestinationFolder, string[] SourceFileName, string[] DestinationFileName)
		{
			string Msg = string.Empty;
			try
			{
				for (int i = 0; i < DestinationFolder.Length; i++)
				{
					if (SourceFileName[i] != string.Empty && DestinationFileName[i] != string.Empty)
					{
						string SourceFilePath = HttpContext.Current.Server.MapPath("tempphotos//" + SourceFileName[i]).Replace("ajax\\", "");
						string fextn = Path.GetExtension(SourceFilePath);
						// A missing source sets the message but the loop continues, so later
						// entries can still be saved.
						if (File.Exists(SourceFilePath))
						{
							string DestinationFilePath = HttpContext.Current.Server.MapPath(DestinationFolder[i] + "//" + DestinationFileName[i]).Replace("ajax\\", "");
							File.Copy(SourceFilePath, DestinationFilePath + fextn, true);
							File.Delete(SourceFilePath);
						}
						else { Msg = "File doesn't exists"; }
					}
				}
			}
			catch (Exception e) { Msg = "Error while file saving:" + e.Message; }
			// Any exception stops the loop and its message is returned with the "Error while file
			// saving:" prefix. Files already moved stay in place.
			return Msg;
		}
		#endregion
		#endregion
	}
}
