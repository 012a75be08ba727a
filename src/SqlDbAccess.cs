/*
 * Thin ADO.NET helper around one lazily opened SqlConnection, built from the "ConnectionString"
 * entry in the application config. Each public method opens the connection through CreateCommand,
 * runs one command and closes it again. Close drops the connection object, so the next call
 * creates a new one. The ExecuteNonQury overloads return false instead of throwing, while
 * GetDataSet lets exceptions propagate after cleanup.
 */
using System.Data;      
using System.Configuration;      
using System.Data.SqlClient;
using System.Web;      
      
      
namespace Belrelio.PowerEasy.API{
	internal  class SqlDbAccess{
		
	 	/// <summary>
	 	/// This is read when the object is constructed, so a missing connection-string entry throws
	 	/// at that point.
	 	/// </summary>
	 	private string _dbconnectStr = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

		/// <summary>
		/// 连接对象 
		/// </summary>
		private SqlConnection con;
	 	
		/// <summary>
		/// 根据连接字符串打开连接
		/// </summary>
		private void Open()
		{
			// The connection is created on first use or after Close has nulled it, and reopened
			// only if it is closed.
			if(con == null ) 
				con = new SqlConnection(_dbconnectStr);
			if(con.State == ConnectionState.Closed) 
				con.Open();
		} 

			/// <summary>
		/// 创建对象
		/// </summary>
		/// <param name="sqlStr">SQLT-SQL语句</param>
		/// <returns></returns>
		private SqlCommand CreateCommand(string sqlStr)
		{
			Open();
			SqlCommand cmd=new SqlCommand ();			
			cmd.CommandType =CommandType.Text; 
			cmd.CommandText=sqlStr;
			cmd.Connection=con;	
			return cmd;
		}

		#region ============= exeucteNonQuery()返回的处理 ============
		/// <summary>
		/// 操作ExeucteNonQuery()执行成功,返回true,否则返回false,只针对insert,update or delete命令
		/// </summary>
		/// <param name="sqlStr"></param>
		/// <returns></returns>
		public bool ExecuteNonQury(string sqlStr)
		{
			try
			{
				SqlCommand  cmd=CreateCommand(sqlStr);
				int i=cmd.ExecuteNonQuery();
				// ExecuteNonQuery returns -1 for statements other than INSERT, UPDATE and DELETE,
				// so those count as failure, and so does a change that affects zero rows.
				if(i == -1 || i == 0)
				{
					cmd.Dispose();
					Close();
					return false;
				}
				cmd.Dispose();
				Close(); //关闭联接
				return true;
			}
			catch
			{
				// Any exception is swallowed here and reported only as false.
				Close();
				return false ;
			}
		}
		 

		/// <summary>
		/// 操作ExeucteNonQuery()执行成功,返回true,否则返回false,并返回新加记录的流水号
		/// </summary>
		/// <param name="sqlStr"></param>
		/// <param name="id">新加记录的流水号</param>
		/// <returns></returns>
		public bool ExecuteNonQury(string sqlStr,out int id)
		{
			try
			{
				SqlCommand  cmd=CreateCommand(sqlStr);
				int i=cmd.ExecuteNonQuery();
				if(i == -1 || i == 0)
				{
					cmd.Dispose();
					Close();
					id = 0;
					return false ;
				}
				else
				{
					// select @@identity runs on the same open connection, so it sees the identity
					// produced by the statement above. If that statement produced none, the result
					// is DBNull, its empty text fails int.Parse, and the catch returns false with
					// id 0.
					cmd.Parameters.Clear();
					cmd.CommandType=CommandType.Text;
					cmd.CommandText = "select @@identity" ;//返回表最后一个自增流水号
					if (cmd.CommandText.Length>1) 
						id= int.Parse(cmd.ExecuteScalar().ToString());
					else
						id=0;
					cmd.Dispose();
					Close(); //关闭联接
					return true;
				}
			}
			catch
			{
				Close();
				id = 0;
				return false ;
			}			
		}
		#endregion

		/// <summary>
	/// 返回查询字符串的DATASET对象
	/// </summary>
	/// <param name="sqlStr">查询字符串</param>
	/// <returns> DataSet</returns>
		public DataSet GetDataSet(string sqlStr)
		{
			DataSet myDataSet =new DataSet();			
			SqlCommand cmd=CreateCommand(sqlStr);
			SqlDataAdapter da = new SqlDataAdapter(cmd);
			try
			{
				da.Fill(myDataSet);
			}
			finally
			{
				cmd.Dispose();
				Close(); //关闭联接
				da.Dispose();
			}
			return myDataSet;
		}

		/// <summary>
		/// 返回带参数查询字符串的DATASET对象
		/// </summary>
		/// <param name="sqlStr">查询字符串</param>
		/// <param name="parameters">查询参数</param>
		/// <returns> DataSet</returns>
		public DataSet GetDataSet(string sqlStr, params SqlParameter[] parameters)
		{
			DataSet myDataSet =new DataSet();			
			SqlCommand cmd=CreateCommand(sqlStr);
			// A null parameter array is allowed and runs the query without parameters.
			if (parameters != null)
				cmd.Parameters.AddRange(parameters);
			SqlDataAdapter da = new SqlDataAdapter(cmd);
			try
			{
				da.Fill(myDataSet);
			}
			finally
			{
				cmd.Dispose();
				Close(); //关闭联接
				da.Dispose();
			}
			return myDataSet;
		}
 

		/// <summary>
		/// 关闭数据库连接
		/// </summary>
		public void Close()
		{
			// Nulling the field makes the next Open build a fresh SqlConnection.
			if(con!=null) con.Close();
			this.con=null ;
		}
	} 

}
