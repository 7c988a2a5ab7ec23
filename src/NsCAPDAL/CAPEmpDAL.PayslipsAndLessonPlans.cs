/*
 * Adds data-access methods for payslips, deduction and salary-head masters, employee relaxation
 * days and deductions, birthday greetings, and lesson plans, all working through fields shared
 * across the class. Most methods follow one path: they put a fresh SqlCommand into CmdEmp, add
 * parameters with AddParameter, then call FillDataTable, FillDataSet or SqlCommandExecution and
 * return dtEmp, dsEmp or ErrorMessage. Because the command, connection, transaction and result all
 * live in instance fields, two calls running at once on one instance would overwrite each other's
 * state. The save methods open their own connection and transaction, run a delete step first and
 * then bulk-copy the new rows in that same transaction. They commit only when every step succeeds;
 * otherwise they roll back and return the exception message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace NsCAPDAL
{
    public partial class CAPEmpDAL
    {
        /// <summary>
        /// Replaces all payslips for YearMonth (optionally limited to one department) inside one
        /// transaction. Each dtMaster row becomes a header row through a stored procedure, and the
        /// dtDetails rows with the same EmpCode become its detail lines. Returns an empty string on
        /// success or the exception message after rollback.
        /// </summary>
        public string SavePaySlipDetails(DataTable dtMaster, DataTable dtDetails, string YearMonth, string DeptId)
        {

            // Reset first so that a successful run returns an empty string rather than a message
            // left over from an earlier call on this instance.
            ErrorMessage = "";
            int PayslipID = 0;
            CmdEmp = new SqlCommand();

            using (ConEmp = new SqlConnection(ConStrng))
            {

                try
                {
                    ConEmp.Open();
                    CmdEmp.Connection = ConEmp;
                    // One transaction covers the delete, every header insert and every bulk copy,
                    // so a failure on any employee undoes the whole month, including the delete.
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Transaction = tranEmp;


                    // The department filter is sent only for a real id; an empty string or "0"
                    // leaves @DeptId out, and the procedure then gets only @MonthYear.
                    if (DeptId != "" && DeptId != "0")
                    {
                        AddParameter("@DeptId", SqlDbType.Int, 0, DeptId);
                    }


                    AddParameter("@MonthYear", SqlDbType.VarChar, 10, YearMonth);



                    CmdEmp.CommandType = CommandType.StoredProcedure;

                    // Existing payslips for the month are cleared before the re-insert, which
                    // makes saving the same month twice replace the data instead of duplicating
                    // it.
                    CmdEmp.CommandText = "UspDeletePaySlipDetails";
                    CmdEmp.ExecuteNonQuery();


                    // Drops the delete parameters. @PaySlipId and @YearMonth are added once here
                    // and stay on the command for every loop pass.
                    CmdEmp.Parameters.Clear();
                    AddParameter("@PaySlipId", SqlDbType.Int, 0, 0);
                    AddParameter("@YearMonth", SqlDbType.VarChar, 10, YearMonth);
                    // The procedure writes the new header id into this output parameter, which is
                    // read after each execution at the step that sets PayslipID.
                    CmdEmp.Parameters["@PaySlipId"].Direction = ParameterDirection.Output;

                    // Each pass inserts one header, reads its generated id and bulk-copies that
                    // employee's detail lines tagged with the id.
                    foreach (DataRow MasterDr in dtMaster.Rows)
                    {
                        AddParameter("@EmpCode", SqlDbType.VarChar, 20, MasterDr["EmpCode"].ToString());
                        AddParameter("@EmpName", SqlDbType.VarChar, 100, MasterDr["EmpName"].ToString());
                        AddParameter("@EmpType", SqlDbType.VarChar, 20, MasterDr["EmpType"].ToString());
                        AddParameter("@Department", SqlDbType.VarChar, 100, MasterDr["Department"].ToString());
                        AddParameter("@DOJ", SqlDbType.VarChar, 100, MasterDr["DOJ"].ToString());
                        AddParameter("@Designation", SqlDbType.VarChar, 100, MasterDr["Designation"].ToString());
                        // LOP days and days paid arrive as trimmed text for Real parameters, so
                        // the value is converted only when the command executes.
                        AddParameter("@LopDays", SqlDbType.Real, 0, MasterDr["LOPDays"].ToString().Trim());
                        AddParameter("@NoOfDaysPaid", SqlDbType.Real, 0, MasterDr["NoOfDaysPaid"].ToString().Trim());

                        CmdEmp.CommandType = CommandType.StoredProcedure;

                        CmdEmp.CommandText = "UspSavePaySlipDetails";
                        CmdEmp.ExecuteNonQuery();


                        // The per-employee parameters are removed after each execution so the next
                        // row can add them again under the same names. Only @PaySlipId and
                        // @YearMonth remain.
                        CmdEmp.Parameters.RemoveAt("@EmpCode");
                        CmdEmp.Parameters.RemoveAt("@EmpName");
                        CmdEmp.Parameters.RemoveAt("@EmpType");
                        CmdEmp.Parameters.RemoveAt("@Department");
                        CmdEmp.Parameters.RemoveAt("@DOJ");
                        CmdEmp.Parameters.RemoveAt("@Designation");
                        CmdEmp.Parameters.RemoveAt("@LopDays");
                        CmdEmp.Parameters.RemoveAt("@NoOfDaysPaid");

                        // Takes the id the procedure just produced. If the output comes back as
                        // DBNull, Convert.ToInt32 throws, and the catch rolls back everything
                        // saved so far.
                        PayslipID = Convert.ToInt32(CmdEmp.Parameters["@PaySlipId"].Value);


                        //DtDetails

                        SqlBulkCopy Bulkcopy;
                        // Passing tranEmp enlists the bulk copy in the same transaction as the
                        // header insert. CheckConstraints makes the server enforce check
                        // constraints on the copied rows.
                        Bulkcopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.CheckConstraints, tranEmp);
                        {

                            // Rows go to the server in batches of 10, and each copy may run for up
                            // to 60 seconds.
                            Bulkcopy.BatchSize = 10;
                            Bulkcopy.BulkCopyTimeout = 60;
                            Bulkcopy.DestinationTableName = "tblPaySlipDetails";
                            // A new buffer table is built for each employee. With no
                            // ColumnMappings set, SqlBulkCopy matches columns by position, so this
                            // column order must follow tblPaySlipDetails.
                            DataTable tbl = new DataTable();
                            tbl.Columns.Add("PayslipId", typeof(int));
                            tbl.Columns.Add("HeadName", typeof(string));
                            tbl.Columns.Add("Amount", typeof(string));
                            tbl.Columns.Add("Type", typeof(string));
                            tbl.Columns.Add("SeqNo", typeof(int));
                            DataRow[] foundRows;
                            // Single quotes are doubled so the code stays one literal inside the
                            // filter; for example, AB'1 becomes EmpCode='AB''1'.
                            foundRows = dtDetails.Select("EmpCode='" + MasterDr["EmpCode"].ToString().Replace("'", "''") + "'");
                            DataRow Dr = null;

                            foreach (DataRow loopDr in foundRows)
                            {
                                Dr = tbl.NewRow();
                                // DataRow column lookup falls back to a case-insensitive match, so
                                // "PaySlipId" reaches the "PayslipId" column added above.
                                Dr["PaySlipId"] = PayslipID;
                                Dr["HeadName"] = loopDr["HeadName"].ToString();
                                Dr["Amount"] = loopDr["Amount"].ToString();
                                Dr["Type"] = loopDr["Type"].ToString();
                                // SeqNo is copied as text into an int column; the DataRow converts
                                // it on assignment, and text that cannot be converted throws and
                                // rolls back the save.
                                Dr["SeqNo"] = loopDr["SeqNo"].ToString();
                                tbl.Rows.Add(Dr);
                            }
                            tbl.AcceptChanges();
                            // An employee with no matching detail rows still gets a header; the
                            // copy then writes nothing.
                            Bulkcopy.WriteToServer(tbl);

                        }

                    }
                    // Commits only after every master row and its details have been written.
                    tranEmp.Commit();
                }
                catch (Exception Ex)
                {

                    // tranEmp is a field, so it can still hold an earlier call's transaction when
                    // Open or BeginTransaction fails. A finished transaction has a null
                    // Connection, so this check skips rolling back a stale one.
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    // The error is reported through the return value, so callers must treat any
                    // non-empty string as failure.
                    ErrorMessage = Ex.Message;
                }

            }
            return ErrorMessage;
        }
        /// <summary>
        /// Gets the deduction criteria of a deduction for employees
        /// </summary>
        public DataTable getDeductionMasterDetails(int DeductionId)
        {
            CmdEmp = new SqlCommand();
            // TinyInt limits the id to the range 0–255.
            AddParameter("@DeductionId", SqlDbType.TinyInt, 0, DeductionId);
         
            FillDataTable("uspGetDeductionCriteriaDetails");
            return dtEmp;
        }

        /// <summary>
        /// Inserts or updates a deduction criteria for employees
        /// </summary>
        public string InsertUpdateDeductionMaster(char Mode, int Id, string FromAmt, string ToAmt, string DedAmt, string DedPer,int DeductionId)
        {
            // Mode goes to the procedure unchanged. DeleteDeductionCreteria uses the same
            // procedure with 'D'.
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@Id", SqlDbType.TinyInt, 0, Id);
            // The amounts and percentage arrive as strings for Real parameters and are converted
            // when the command executes.
            AddParameter("@FromAmt", SqlDbType.Real, 0, FromAmt);
            AddParameter("@ToAmt", SqlDbType.Real, 0, ToAmt);
            AddParameter("@DedAmt", SqlDbType.Real, 0, DedAmt);
            AddParameter("@DedPer", SqlDbType.Real, 0, DedPer);
            AddParameter("@DeductionId", SqlDbType.TinyInt, 0, DeductionId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeductionMaster");
            return ErrorMessage;
        }
        /// <summary>
        /// Deletes a deduction criteria for employees
        /// </summary>
      public string DeleteDeductionCreteria(int Id)
        {
            CmdEmp = new SqlCommand();
            // Sends only Mode 'D' and Id to the insert/update procedure; the amount and deduction
            // parameters are left out.
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@Id", SqlDbType.TinyInt, 0, Id);
          SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeductionMaster");
            return ErrorMessage;
        }
      
        /// <summary>
        /// Inserts or updates a salary head
        /// </summary>
      public string InsertUpdateSalaryHeadsMaster(char Mode, int SalHeadId, string SalHeadName, string isAmtOrPercent)
      {
          // Mode and the Amount-or-Percent flag are single characters passed through as given; the
          // head id is a TinyInt.
          CmdEmp = new SqlCommand();
          AddParameter("@Mode", SqlDbType.Char, 1, Mode);
          AddParameter("@SalHeadId", SqlDbType.TinyInt, 0, SalHeadId);
          AddParameter("@SalHeadName", SqlDbType.VarChar, 50, SalHeadName);
          AddParameter("@isAmtOrPercent", SqlDbType.VarChar, 1, isAmtOrPercent);

          SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSalaryHeadsMaster");
          return ErrorMessage;
      }
      /// <summary>
      /// For Deduction Heads menu under Employee Payroll
      /// </summary>
      public string InsertUpdateDeductionHead(char Mode, int DeductionId, string DeductionHead, string isAmtOrPer) 
      {
          // Same shape as the salary-head save, but aimed at the deduction-heads procedure. Note
          // that the C# name isAmtOrPer is sent as @isAmtOrPercent.
          CmdEmp = new SqlCommand();
          AddParameter("@Mode", SqlDbType.Char, 1, Mode);
          AddParameter("@DeductionId", SqlDbType.TinyInt, 0, DeductionId);
          AddParameter("@DeductionHead", SqlDbType.VarChar, 50, DeductionHead);
          AddParameter("@isAmtOrPercent", SqlDbType.VarChar, 1, isAmtOrPer);

          SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeductionHeads");
          return ErrorMessage;
      }

      /// <summary>
      /// Gets employee deductions
      /// </summary>
      public DataSet GetDeductionHeads(int DesigId)
      {
          CmdEmp = new SqlCommand();

          // A designation of 0 or less leaves the parameter out, so the procedure runs without a
          // designation filter.
          if (DesigId > 0)
          {
              AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesigId);
          }
          FillDataSet("uspGetDeductionHeads");
          return dsEmp;
      }
      
      /// <summary>
      /// Gets employees relax days by department
      /// </summary>
      public DataTable GetEmployeesRelaxDaysByDepartment(int DepartmentId, char EmployeeCategory)
      {
       CmdEmp = new SqlCommand();

          // Both filters are always sent; the category is one character.
          AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
          AddParameter("@EmployeeType", SqlDbType.Char, 1, EmployeeCategory);          
          FillDataTable("uspGetEmployeesRelaxDaysByDepartment");
          return dtEmp;
      }


      /// <summary>
      /// Saves the given employees relax days
      /// </summary>
      public string SaveEmployeesRelaxDays(string StrEmployeeIds,DataTable dtEmpRelaxDays)
      {
          ErrorMessage = "";
          CmdEmp = new SqlCommand();
          CmdEmp.CommandType = CommandType.Text ;
          // The id list is turned into one parameter per id, not pasted into the SQL. For example,
          // "3,8" becomes In(@ListId0,@ListId1). If no ids remain, the text ends in In(), the
          // delete fails inside the try, and its message is returned.
          CmdEmp.CommandText = "Delete From tblEmployeesRelaxationDays Where EmployeeId In(" + AddIdListParameters(StrEmployeeIds) + ")";

          using (ConEmp = new SqlConnection(ConStrng))
          {
              try
              {
                  ConEmp.Open();
                  tranEmp = ConEmp.BeginTransaction();
                  CmdEmp.Connection = ConEmp;
                  CmdEmp.Transaction = tranEmp;
                  CmdEmp.ExecuteNonQuery();

                  // The caller's table is copied as is. Columns match tblEmployeesRelaxationDays
                  // by position, and rows go in batches of 60 with a 30-second limit.
                  SqlBulkCopy Bulkcopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                  Bulkcopy.BatchSize = 60;
                  Bulkcopy.BulkCopyTimeout = 30;
                  Bulkcopy.DestinationTableName = "tblEmployeesRelaxationDays";
                  Bulkcopy.WriteToServer(dtEmpRelaxDays);

                  tranEmp.Commit();

              }
              catch (Exception Ex) 
              { 
              if (tranEmp != null && tranEmp.Connection != null) 
              { 
              tranEmp.Rollback(); 
              } 
              ErrorMessage = Ex.Message; 
              }
          }
          return ErrorMessage;
      }

      private string AddIdListParameters(string Ids)
      {
          List<string> names = new List<string>();
          string[] parts = (Ids ?? "").Split(',');
          for (int i = 0; i < parts.Length; i++)
          {
              string value = parts[i].Trim();
              if (value == "")
              {
                  continue;
              }
              string name = "@ListId" + i;
              // AddWithValue with a string makes each id a string parameter, so the comparison
              // with EmployeeId depends on the server converting it.
              CmdEmp.Parameters.AddWithValue(name, value);
              names.Add(name);
          }
          return string.Join(",", names);
      }

      /// <summary>
      /// Gets employee salary heads or relax days
      /// </summary>
      public DataSet GetEmployeeSalaryHeadsByDept(int DepartmentId,string TorN)
      {
          CmdEmp = new SqlCommand();
          if (DepartmentId > 0)
          {
              AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
          }
          if (TorN != "")
          {
              AddParameter("@TorN", SqlDbType.VarChar, 1, TorN);
          }

          FillDataSet("uspGetEmployeeSalaryHeadsByDept");
          return dsEmp;
      }
      public DataSet GetDeductionHeadsByDept(int DeptId, string TorN) 
      {
          CmdEmp = new SqlCommand();
          if (DeptId > 0)
          {
              AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DeptId);
          }
          if (TorN != "")
          {
              AddParameter("@TorN", SqlDbType.VarChar, 1, TorN);
          }
          FillDataSet("uspGetEmployeeDeductionHeadsByDept");
          return dsEmp;
      } 

      public string InsertEmployeeDeductions(string StrEmployeeIds, DataTable dtEmpSalaryHeads)
      {
          ErrorMessage = "";
          CmdEmp = new SqlCommand();
          CmdEmp.CommandType = CommandType.Text;
          // "0" is appended to the id string before it is split. With a trailing comma, "5,7,"
          // becomes "5,7,0", and an empty string becomes "0", so the IN list is never empty.
          CmdEmp.CommandText = "Delete From tblEmployeeSalaryDeductions Where EmployeeId In(" + AddIdListParameters(StrEmployeeIds + "0") + ")";

          using (ConEmp = new SqlConnection(ConStrng))
          {
              try
              {
                  ConEmp.Open();
                  tranEmp = ConEmp.BeginTransaction();
                  CmdEmp.Connection = ConEmp;
                  CmdEmp.Transaction = tranEmp;
                  CmdEmp.ExecuteNonQuery();
                 


                  // Copies by column position into tblEmployeeSalaryDeductions, in batches of 60
                  // with a 30-second limit.
                  SqlBulkCopy Bulkcopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                  Bulkcopy.BatchSize = 60;
                  Bulkcopy.BulkCopyTimeout = 30;
                  Bulkcopy.DestinationTableName = "tblEmployeeSalaryDeductions";
                  Bulkcopy.WriteToServer(dtEmpSalaryHeads);

                  tranEmp.Commit();

              }
              catch (Exception Ex)
              {
                  if (tranEmp != null && tranEmp.Connection != null)
                  {
                      tranEmp.Rollback();
                  }
                  ErrorMessage = Ex.Message;
              }
          }
          return ErrorMessage;
      }
      /// <summary>
      /// Gets employee details based on employee code numbers
      /// </summary>
      public DataTable GetEmployeesByEmployeeCodes(string strEmployees)
      {
          CmdEmp = new SqlCommand();
          // All employee codes travel as one varchar string; any splitting of that string is left
          // to the procedure.
          AddParameter("@EmployeeCodes", SqlDbType.VarChar,500, strEmployees);          
          FillDataTable("uspGetEmployeesByEmployeeCodes");
          return dtEmp;
      }

      /// <summary>
      /// Lets the administrator of the cap send birthday greetings 
      /// </summary>
      public DataSet getStudentAndStatffDetailsByBirthDate(int Month, int Day, string IsStdOrEmp)
      {
          // Month and day are always sent. The student-or-employee flag is added only when it is
          // not empty.
          CmdEmp = new SqlCommand();
          AddParameter("@Month", SqlDbType.Int, 0, Month);
          AddParameter("@Day", SqlDbType.Int, 0, Day);
          if (IsStdOrEmp != "")
          {
              AddParameter("@Is_Std_OR_Emp", SqlDbType.Char, 1, IsStdOrEmp);
          }

          FillDataSet("uspGetStudentStaffDetailsByBirthDate");
          return dsEmp;
      }

      /// <summary>
      /// Gets the view status of the greeting sent to the given number
      /// </summary>
      public DataTable getGreetingViewStatus(string Number)
      {
          CmdEmp = new SqlCommand();
          // The number is the only lookup key for the greeting's view status.
          AddParameter("@Number", SqlDbType.VarChar, 25, Number);
       
          FillDataTable("uspGetGreetingViewStatus");
          return dtEmp;
      }

      /// <summary>
      /// Saves the user's greeting viewed status after greeting
      /// </summary>
      public string InsertGreetingViewedStatus(string Number)
      {
          CmdEmp = new SqlCommand();
          // Records a view for the number through a procedure and returns ErrorMessage from
          // SqlCommandExecution.
          AddParameter("@Number", SqlDbType.VarChar, 25, Number);

          SqlCommandExecution(CommandType.StoredProcedure, "uspInsertGreetingViewStatus");
          return ErrorMessage;
            
      }
      public DataSet GetEmployeesSalaryDetails(string EmployeeIds)
      {
          CmdEmp = new SqlCommand();
          // The employee ids are passed as one varchar string, not as separate parameters.
          AddParameter("@StrEmployeeIds", SqlDbType.VarChar, 200, EmployeeIds);

          FillDataSet("uspGetEmployeesSalaryDetails");
          return dsEmp;

      }
      public string SaveDeleteLPChapter(int FacultyId, int SectionId, int SubjectId, int UnitId, string ChapterName) 
      {
          // Saves a chapter for a faculty, section, subject and unit. DeleteLPChapter calls the
          // same procedure but sends only @ChapterId.
          CmdEmp = new SqlCommand();
          AddParameter("@EmployeeId", SqlDbType.Int, 0, FacultyId);
          AddParameter("@SectionId", SqlDbType.Int, 0, SectionId);
          AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
          AddParameter("@UnitId", SqlDbType.Int, 0, UnitId);
          AddParameter("@ChapterName", SqlDbType.VarChar,300, ChapterName);
          
          SqlCommandExecution(CommandType.StoredProcedure, "uspSaveDeleteLPChapters");
          return ErrorMessage;

      }

      public DataTable getLPChapter(int FacultyId, int SectionId, int SubjectId, int UnitId)
      {
          // Reads the chapters for the same four keys that SaveDeleteLPChapter stores them under.
          CmdEmp = new SqlCommand();
          AddParameter("@EmployeeId", SqlDbType.Int, 0, FacultyId);
          AddParameter("@SectionId", SqlDbType.Int, 0, SectionId);
          AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
          AddParameter("@UnitId", SqlDbType.Int, 0, UnitId);        
          FillDataTable("uspGetLPChapters");
          return dtEmp;

      }
      public string DeleteLPChapter(int ChapterId)
      {
          CmdEmp = new SqlCommand();
          // Only @ChapterId goes to the shared save/delete chapter procedure.
          AddParameter("@ChapterId", SqlDbType.Int, 0, ChapterId);
          SqlCommandExecution(CommandType.StoredProcedure, "uspSaveDeleteLPChapters");
          return ErrorMessage;
      }

      public string SaveDeleteLPPart(int FacultyId, int SectionId, int SubjectId, int UnitId,int ChapterId, string PartName) 
      {
          // Works like SaveDeleteLPChapter one level down: a part is stored under a chapter, and
          // DeleteLPPart shares this procedure.
          CmdEmp = new SqlCommand();
          AddParameter("@EmployeeId", SqlDbType.Int, 0, FacultyId);
          AddParameter("@SectionId", SqlDbType.Int, 0, SectionId);
          AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
          AddParameter("@UnitId", SqlDbType.Int, 0, UnitId);
          AddParameter("@ChapterId", SqlDbType.Int, 0, ChapterId);
          AddParameter("@PartName", SqlDbType.VarChar,300, PartName);
          
          SqlCommandExecution(CommandType.StoredProcedure, "uspSaveDeleteLPParts");
          return ErrorMessage;

      }
      public DataTable getLPPart(int FacultyId, int SectionId, int SubjectId, int UnitId,int ChapterId)
      {
          CmdEmp = new SqlCommand();
          AddParameter("@EmployeeId", SqlDbType.Int, 0, FacultyId);
          AddParameter("@SectionId", SqlDbType.Int, 0, SectionId);
          AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
          AddParameter("@UnitId", SqlDbType.Int, 0, UnitId);
          AddParameter("@ChapterId", SqlDbType.Int, 0, ChapterId);        
          FillDataTable("uspGetLPParts");
          return dtEmp;

      }
      public string DeleteLPPart(int PartId)
      {
          CmdEmp = new SqlCommand();
          // Only @PartId goes to the shared save/delete parts procedure.
          AddParameter("@PartId", SqlDbType.Int, 0, PartId);
          SqlCommandExecution(CommandType.StoredProcedure, "uspSaveDeleteLPParts");
          return ErrorMessage;
      }

      public DataTable getLPDetails(int SubjectId, int SessionId, int SectionId, bool IsForReport)
      {
          CmdEmp = new SqlCommand();        
          AddParameter("@SectionId", SqlDbType.Int, 0, SectionId);
          AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
          if (SessionId > 0)
          {
              AddParameter("@SessionId", SqlDbType.Int, 0, SessionId);
          }
          AddParameter("@IsForReport", SqlDbType.Bit, 0, IsForReport);
          FillDataTable("uspGetLPDetails");
          return dtEmp;
      }
      public DataTable getLPDetails(int SubjectId)
      {
          CmdEmp = new SqlCommand();
          AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
          AddParameter("@IsForReport", SqlDbType.Bit, 0, true);
          FillDataTable("uspGetLPDetails");
          return dtEmp;
      }

      public DataTable GetSubjectSessions(int SubjectId,int SectionId)
      {
          CmdEmp = new SqlCommand();
          AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
          AddParameter("@IsForReport",SqlDbType.Bit,0, false);
          AddParameter("@SectionId",SqlDbType.Int,0, SectionId);
          FillDataTable("uspGetLPDetails");
          return dtEmp;
      }

      public string SaveSubjectSessionConductedOn(int SerialNo, int SubjectId, int FacultyId, int SessionId,int SectionId, string ConductedOn)
      {
          CmdEmp = new SqlCommand();
          AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
          AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
          AddParameter("@FacultyId", SqlDbType.SmallInt,0, FacultyId);
          AddParameter("@SessionId", SqlDbType.TinyInt, 0, SessionId);
          AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
          AddParameter("@ConductedOn", SqlDbType.VarChar, 11, ConductedOn);
          AddParameter("@VerifiedBy", SqlDbType.Bit, 0, false);
          SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSessionConduct");
          return ErrorMessage;
      }
      public string UpdateSubjectSessionVerified(int SerialNo, bool Verified, string Remarks)
      {
          CmdEmp = new SqlCommand();
          AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
          AddParameter("@VerifiedBy", SqlDbType.Bit, 0, Verified);
          AddParameter("@Remarks", SqlDbType.VarChar, 100, Remarks);
          SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSessionConduct");
          return ErrorMessage;
      }
      public string saveLPDetails(int SubjectId, int SessionId, DataTable _dtLP, int SectionId)
      {
          ErrorMessage = "";
          using (ConEmp = new SqlConnection(ConStrng))
          {
              try
              {
                  ConEmp.Open();
                  tranEmp = ConEmp.BeginTransaction();
                  // The command is created inside the try, after the transaction starts, and bound
                  // to it before executing.
                  CmdEmp = new SqlCommand();
                  AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
                  AddParameter("@SessionId", SqlDbType.TinyInt, 0, SessionId);
                  AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);

                  CmdEmp.Connection = ConEmp;
                  CmdEmp.Transaction = tranEmp;
                  CmdEmp.CommandText = "uspDeleteLPDetails";
                  CmdEmp.CommandType = CommandType.StoredProcedure;
                  CmdEmp.ExecuteNonQuery();
                  SqlBulkCopy Bulkcopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                  Bulkcopy.BatchSize = 10;
                  // Rows go in batches of 10, and the copy must finish within 5 seconds or it
                  // throws and everything rolls back.
                  Bulkcopy.BulkCopyTimeout = 5;
                  Bulkcopy.DestinationTableName = "tblLessonPlan";
                  Bulkcopy.WriteToServer(_dtLP);
                  tranEmp.Commit();
              }
              catch (Exception Ex)
              {
                  if (tranEmp != null && tranEmp.Connection != null)
                  {
                      tranEmp.Rollback();
                  }
                  ErrorMessage = Ex.Message;
              }
          }
          return ErrorMessage;
      }
      public DataTable GetConductedSessions(int BranchId, int SemesterId, int SectionId,string ConductedOn)
      {
          CmdEmp = new SqlCommand();
          AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
          AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
          AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
          AddParameter("@ConductedOn", SqlDbType.VarChar, 10, ConductedOn);
          FillDataTable("uspGetConductedSessions");
          return dtEmp;
      }

      public string CopyLessonPlan(int SourceSubject, int DestinationSubject, int FromSection, int ToSection)
      {
          CmdEmp = new SqlCommand();
          if (SourceSubject > 0)
          {
              AddParameter("@FromSubject", SqlDbType.SmallInt, 0, SourceSubject);
          }
          AddParameter("@ToSubject", SqlDbType.SmallInt, 0, DestinationSubject);
          if (FromSection > 0)
          {
              AddParameter("@fromsectionid", SqlDbType.TinyInt, 0, FromSection);
          }
          if (ToSection > 0)
          {
              AddParameter("@tosectionid", SqlDbType.TinyInt, 0, ToSection);
          }
          SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspCopyLessonPlan");
          return ErrorMessage;
      }
      #region Lesson Plan

      public DataTable GetLPlan(int SubjectId, int EmployeeId,int NoOfSessions,int SectionId)
      {
          CmdEmp = new SqlCommand();
          AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
          AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
          if (NoOfSessions > 0) 
          {
              AddParameter("@NoOfSessions", SqlDbType.SmallInt, 0, NoOfSessions);
          }
          AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
          FillDataTable("uspGetLPlan");
          return dtEmp;
      }
      public DataTable GetLPlan(int SubjectId,int SectionId)
      {
          CmdEmp = new SqlCommand();
          AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);          
          AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
          AddParameter("@IsForReport",SqlDbType.Bit,0,true);  
          FillDataTable("uspGetLPlan");
          return dtEmp;
      }

      public DataTable GetLPlan(int SubjectId, int SectionId,out string FacultyName)
      {
          FacultyName = "";
          CmdEmp = new SqlCommand();
          AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
          AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
          AddParameter("@IsForReport", SqlDbType.Bit, 0, true);
          AddParameter("@facultynames", SqlDbType.VarChar, 500, "");
          // InputOutput lets the procedure write back into @facultynames, which starts as an empty
          // string.
          CmdEmp.Parameters["@facultynames"].Direction = ParameterDirection.InputOutput;
          
          FillDataTable("uspGetLPlan");
          // The value is read only after FillDataTable has executed the command. A DBNull from the
          // procedure becomes "" through ToString.
          FacultyName = CmdEmp.Parameters["@facultynames"].Value.ToString();
          return dtEmp;
      }
      public DataTable GetLPlanForImport(int SubjectId, int EmployeeId, int SectionId) 
      {
          CmdEmp = new SqlCommand();
          AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
          AddParameter("@employeeid", SqlDbType.SmallInt,0, EmployeeId);         
          AddParameter("@SectionId", SqlDbType.TinyInt, 0,SectionId);
          AddParameter("@isforimport", SqlDbType.Bit, 0,true);
          FillDataTable("uspGetLPlan");
          return dtEmp;
      }

      public string SaveLPlan(string DeleteQuery, DataTable DtLPlan)
      {
          ErrorMessage = string.Empty;
          CmdEmp = new SqlCommand();
          CmdEmp.CommandType = CommandType.Text;
          CmdEmp.CommandText = DeleteQuery;
          using (ConEmp = new SqlConnection(ConStrng))
          {
              try
              {
                  ConEmp.Open();
                  tranEmp = ConEmp.BeginTransaction();
                  CmdEmp.Connection = ConEmp;
                  CmdEmp.Transaction = tranEmp;
                  CmdEmp.ExecuteNonQuery();
                  // An empty DtLPlan skips the copy, so the call can be used only to delete.
                  if (DtLPlan.Rows.Count > 0)
                  {
                      // No batch size or timeout is set, so the defaults apply: all rows in one
                      // batch and a 30-second limit. Columns match tblLPlan by position.
                      SqlBulkCopy Bulkcopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                      Bulkcopy.DestinationTableName = "tblLPlan";
                      Bulkcopy.WriteToServer(DtLPlan);
                  }
                  tranEmp.Commit();
              }
              catch (Exception Ex)
              {
                  if (tranEmp != null && tranEmp.Connection != null)
                  {
                      tranEmp.Rollback();
                  }
                  ErrorMessage = Ex.Message;
              }
          }
          return ErrorMessage;
      }

      #endregion
      public DataTable GetLessonPlanNotUploadedFaculty(int CourseId, int BranchId, int SemesterId) 
      {
          CmdEmp = new SqlCommand();
          AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
          if (SemesterId >= 0)
          {
              AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
          }
          if (BranchId > 0)
          {
              AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
          }          
          FillDataTable("uspgetlessonplannotuploadedstaff");
          return dtEmp;
      }

    }
}
